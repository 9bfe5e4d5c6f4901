/*
 * Checks that events added to the static EventsQueue reach handlers subscribed through
 * EventsRegistar while the pipeline runs as a hosted service over a TasksQueue. It also checks
 * that TasksQueue runs queued delegates and tasks, that it reports a faulted task to the
 * IBugReporter under the "ITasksQueue" tag, and that it accepts Run again afterwards. The note
 * handlers record what they see in static queues, which the tests read after polling with
 * WaitUntil. The handlers are registered as scoped services and subscribed by type before the host
 * starts.
 */
using System.Collections.Concurrent;
using Cyvatra.Libraries.CSharp.Abstractions.Reports;
using Cyvatra.Libraries.CSharp.Server.Async.Implementations;
using Cyvatra.Libraries.CSharp.Server.Async.Interfaces;
using Cyvatra.Libraries.CSharp.Server.EventPipeline;
using Cyvatra.Libraries.CSharp.Server.EventPipeline.Containers;
using Cyvatra.Libraries.CSharp.Server.EventPipeline.Interfaces;
using Cyvatra.Libraries.CSharp.Server.Tests.Support;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Xunit;

namespace Cyvatra.Libraries.CSharp.Server.Tests.Background;

/// <summary>
/// Two event values: the sync handler is subscribed to both and the async handler only to Created.
/// </summary>
public enum NoteEvent
{
    Created,
    Removed,
}

public class SyncNoteHandler : IEventHandler
{
    /// <summary>
    /// The queue is static so the test can read it whichever handler instance ran, and concurrent
    /// because handling can happen on other threads. Nothing in this file clears it, and the one
    /// test using it expects exactly two entries.
    /// </summary>
    public static readonly ConcurrentQueue<string> Seen = new();

    /// <summary>
    /// Records event, source ID and model, for example "Created:5:note five". For the generic
    /// container built with "note six", the test expects "Removed:6:", so the model read through
    /// the base type comes out empty there.
    /// </summary>
    public void Process(Enum @event, EventContainer container) => Seen.Enqueue($"{@event}:{container.SourceID}:{container.Model}");
}

public class AsyncNoteHandler : IAsyncEventHandler
{
    public static readonly ConcurrentQueue<string> Seen = new();

    public async Task ProcessAsync(Enum @event, EventContainer container)
    {
        // Yielding first means the method hands back an unfinished task and records only in its
        // continuation, so this handler really completes asynchronously.
        await Task.Yield();
        Seen.Enqueue($"{@event}:{container.SourceID}:{container.Model}");
    }
}

/// <summary>
/// The event pipeline in a generic host, and the task queue under it.
/// </summary>
public class EventPipelineTests
{
    /// <summary>
    /// Polls every 10 ms for at most 1000 rounds, about ten seconds, then asserts once more so that
    /// a timeout fails the test instead of hanging it.
    /// </summary>
    private static async Task WaitUntil(Func<bool> condition)
    {
        for (var i = 0; i < 1000 && !condition(); i++)
            await Task.Delay(10);
        Assert.True(condition());
    }

    [Fact]
    public async Task QueuedEventsReachTheirSyncAndAsyncHandlers()
    {
        var reporter = new RecordingReporter();
        var builder = Host.CreateApplicationBuilder();
        // The reporter is a shared instance so the test can inspect its reports afterwards. The
        // task queue and the pipeline handler are singletons.
        builder.Services
            .AddSingleton<IBugReporter>(reporter)
            .AddSingleton<ITasksQueue, TasksQueue>()
            .AddSingleton<IEventsPipelineHandler, EventsPipelineHandler>()
            .AddHostedService<EventsPipelineHostedService>()
            .AddScoped<SyncNoteHandler>()
            .AddScoped<AsyncNoteHandler>();
        using var host = builder.Build();
        // TasksQueue processes nothing until Run is called, so the test starts it before starting
        // the host.
        host.Services.GetRequiredService<ITasksQueue>().Run();
        // Subscriptions are keyed by event value: the sync handler takes Created and Removed, the
        // async handler only Created.
        EventsRegistar.SubscribeHandler<SyncNoteHandler>(NoteEvent.Created, NoteEvent.Removed);
        EventsRegistar.SubscribeAsyncHandler<AsyncNoteHandler>(NoteEvent.Created);
        await host.StartAsync();

        // One non-generic container and one generic EventContainer<string>. The sync handler
        // should see both and the async handler only Created, which is why the wait is for counts
        // 2 and 1.
        EventsQueue.Add(new EventContainer(NoteEvent.Created, 5, "note five"), new EventContainer<string>(NoteEvent.Removed, 6, "note six"));
        await WaitUntil(() => SyncNoteHandler.Seen.Count == 2 && AsyncNoteHandler.Seen.Count == 1);
        await host.StopAsync();

        // Sorted before comparing because the handlers may finish in either order.
        Assert.Equal(new[] { "Created:5:note five", "Removed:6:" }, SyncNoteHandler.Seen.OrderBy(s => s));
        Assert.Equal("Created:5:note five", Assert.Single(AsyncNoteHandler.Seen));
        Assert.Empty(reporter.Reports);
    }

    [Fact]
    public async Task TasksQueueRunsQueuedWorkAndReportsAFaultedTask()
    {
        var reporter = new RecordingReporter();
        // Built directly from the reporter, without the container.
        ITasksQueue queue = new TasksQueue(reporter);
        var ran = new TaskCompletionSource();
        queue.Run();

        // The delegate overload. Awaiting the completion source proves that the queue actually ran
        // it.
        queue.Add(() => ran.SetResult());
        await ran.Task;
        // The task is created but not started; the queue is expected to run it, fault, and pass
        // the failure to the reporter.
        var faulted = new Task(() => throw new InvalidOperationException("task failed"));
        queue.Add(faulted);
        await WaitUntil(() => faulted.IsCompleted);
        // One more item is added after the fault, and only then does the test wait for the report.
        queue.Add(() => { });
        await WaitUntil(() => !reporter.Reports.IsEmpty);
        queue.Stop();

        var report = reporter.Reports.First();
        Assert.Equal("ITasksQueue", report.Tag);
        // The report's exception wraps the one the task threw; the original message is found on
        // its inner exception.
        Assert.Equal("task failed", report.Exception.InnerException.Message);
    }

    /// <summary>
    /// Its async path waits 20 ms before recording, so the report arrives late; its sync path
    /// records at once.
    /// </summary>
    private class SlowReporter : IBugReporter
    {
        public RecordingReporter Recorded { get; } = new();

        public Abstractions.Reports.Models.BugReport ProcessException(string tag, Exception exception, string description = "")
            => Recorded.ProcessException(tag, exception, description);

        public async Task<Abstractions.Reports.Models.BugReport> ProcessExceptionAsync(string tag, Exception exception, string description = "")
        {
            await Task.Delay(20);
            return Recorded.ProcessException(tag, exception, description);
        }
    }

    [Fact]
    public async Task TasksQueueRunsAgainAfterItsThreadLeftTheLoop()
    {
        var reporter = new SlowReporter();
        ITasksQueue queue = new TasksQueue(reporter);
        queue.Run();
        var faulted = new Task(() => throw new InvalidOperationException("task failed"));
        queue.Add(faulted);
        await WaitUntil(() => faulted.IsCompleted);
        queue.Add(() => { });
        await WaitUntil(() => !reporter.Recorded.Reports.IsEmpty);

        // Run is called a second time once the report has arrived, and work added after that is
        // expected to run to completion.
        queue.Run();
        var ran = new TaskCompletionSource();
        queue.Add(() => ran.SetResult());
        await ran.Task;
        queue.Stop();
    }
}
