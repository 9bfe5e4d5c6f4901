/*
 * Writes a report to standard error in red as three lines: a tag derived from the marker type, the
 * formatted message, and the exception's ToString. Both reporter entry points go through the
 * channel implementation, and the synchronous one blocks on it.
 */
using Cyvatra.Libraries.CSharp.Abstractions.Reports;
using Cyvatra.Libraries.CSharp.Abstractions.Reports.Models;
using Cyvatra.Libraries.CSharp.Extensions;
using Cyvatra.Libraries.CSharp.Server.Reporters.Abstractions;
using ConsoleAlias = System.Console;

namespace Cyvatra.Libraries.CSharp.Server.Reporters.Console;

internal class ConsoleBugReporter<TType> : IBugReporter<TType>, IBugReporterChannel<TType>
{
    private readonly TextWriter console;
    /// <summary>
    /// Explicit interface members cannot be called through this without a cast; self, typed as the
    /// channel interface, is how the other members reach its ProcessAsync.
    /// </summary>
    private readonly IBugReporterChannel<TType> self;

    public ConsoleBugReporter()
    {
        console = ConsoleAlias.Error;
        self = this;
    }

    void IBugReporter<TType>.Process(Exception exception, string message, params object[] args)
    {
        var task = self.ProcessAsync(exception, message, args);
        task.Wait();
    }

    Task IBugReporter<TType>.ProcessAsync(Exception exception, string message, params object[] args)
    {
        return self.ProcessAsync(exception, message, args);
    }

    async Task IBugReporterChannel<TType>.ProcessAsync(Exception exception, string message, params object[] args)
    {
        BeforeLogging();

        await console.WriteLineAsync($"Tag: {typeof(TType).GetTag()}");
        // string.Format expects numeric placeholders: "Failed {0}" with args [42] prints "Message:
        // Failed 42", and unbalanced braces throw FormatException.
        await console.WriteLineAsync($"Message: {string.Format(message, args)}");
        await console.WriteLineAsync($"Exception: {exception}");

        AfterLogging();
    }

    private static void BeforeLogging()
    {
        // The colour is set on the process-wide console, not on the writer, and it stays until
        // AfterLogging resets it.
        ConsoleAlias.ForegroundColor = ConsoleColor.Red;
    }

    private static void AfterLogging()
    {
        ConsoleAlias.ResetColor();
    }
}
