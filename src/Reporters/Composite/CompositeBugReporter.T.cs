/*
 * Forwards each report to every channel registered for the same marker type and waits for them
 * all; the synchronous form blocks on the asynchronous one.
 */
using Cyvatra.Libraries.CSharp.Server.Reporters.Abstractions;

namespace Cyvatra.Libraries.CSharp.Server.Reporters.Composite;

internal class CompositeBugReporter<TType> : IBugReporter<TType>
{
    private readonly IEnumerable<IBugReporterChannel<TType>> _channels;
    private readonly IBugReporter<TType> self;

    public CompositeBugReporter(IEnumerable<IBugReporterChannel<TType>> channels)
    {
        _channels = channels;
        self = this;
    }

    void IBugReporter<TType>.Process(Exception exception, string message, params object[] args)
    {
        var task = self.ProcessAsync(exception, message, args);
        // Wait blocks the calling thread and wraps any channel failure in an AggregateException.
        task.Wait();
    }

    async Task IBugReporter<TType>.ProcessAsync(Exception exception, string message, params object[] args)
    {
        var tasks = new List<Task>();

        // Every channel task is started before any is awaited, so the channels run concurrently;
        // with no channels, WhenAll on the empty list completes at once.
        foreach (var channel in _channels)
        {
            var task = channel.ProcessAsync(exception, message, args);
            tasks.Add(task);
        }

        await Task.WhenAll(tasks);
    }
}
