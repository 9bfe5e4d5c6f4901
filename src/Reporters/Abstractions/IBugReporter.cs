/*
 * Declares two reporting contracts keyed by a marker type: a channel with only async processing,
 * and a reporter with sync and async forms.
 */
namespace Cyvatra.Libraries.CSharp.Server.Reporters.Abstractions;

public interface IBugReporterChannel<out TType>
{
    Task ProcessAsync(Exception exception, string message, params object[] args);
}

public interface IBugReporter<out TType>
{
    void Process(Exception exception, string message, params object[] args);

    Task ProcessAsync(Exception exception, string message, params object[] args);
}
