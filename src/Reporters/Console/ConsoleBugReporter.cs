/*
 * Writes an exception report to standard error with the console foreground switched to red, then
 * returns a BugReport built from the same arguments.
 */
using Cyvatra.Libraries.CSharp.Abstractions.Reports;
using Cyvatra.Libraries.CSharp.Abstractions.Reports.Models;
using Cyvatra.Libraries.CSharp.Server.Reporters.Abstractions;
using System;
using System.Threading.Tasks;
using System.IO;

namespace Cyvatra.Libraries.CSharp.Server.Reporters.Console;

internal class ConsoleBugReporter : IBugReporter, IExceptionReportChannel {
    private readonly TextWriter  console;
    private readonly IBugReporter self;

    public ConsoleBugReporter() {
        self    = this;
        // The writer is captured once, so a later Console.SetError does not redirect this
        // reporter's output.
        console = System.Console.Error;
    }

    BugReport IBugReporter.ProcessException(string tag, Exception exception, string description) {
        Task<BugReport> task = self.ProcessExceptionAsync(tag, exception, description);
        // Blocks until the writes finish, then returns the report they produced.
        task.Wait();
        return task.Result;
    }

    async Task<BugReport> IBugReporter.ProcessExceptionAsync(string tag, Exception exception, string description) {
        // The tag, the description and the exception's ToString, which includes its stack trace,
        // are written in that order between the colour change and the reset.
        BeforeLogging();
        await console.WriteLineAsync("Tag: " + tag);
        await console.WriteLineAsync("Description: " + description);
        await console.WriteLineAsync($"Exception: {exception}");
        AfterLogging();
        return new BugReport(tag, exception, description);
    }

    private void BeforeLogging()
    {
        System.Console.ForegroundColor = ConsoleColor.Red;
    }

    private void AfterLogging()
    {
        System.Console.ResetColor();
    }
}
