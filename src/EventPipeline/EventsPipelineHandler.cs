/*
 * Drains the static event queue and fans each event out to every handler type registered for it.
 * For each subscriber type, a Task.Run resolves the handler from its own DI scope, calls it as a
 * sync or async handler and reports any exception. The running task is then handed to the tasks
 * queue, which tracks its completion. The loop ends when the token is cancelled.
 */
namespace Cyvatra.Libraries.CSharp.Server.EventPipeline
{
    using Extensions;
    using System;
    using System.Threading;
    using System.Threading.Tasks;
    using Microsoft.Extensions.DependencyInjection;
    using Interfaces;
    using Abstractions.Reports;
    using Async.Interfaces;

    public class EventsPipelineHandler : IEventsPipelineHandler
    {
        private readonly IServiceScopeFactory scopeFactory;
        private readonly ITasksQueue queue;
        private readonly string tag = typeof(EventsPipelineHandler).GetTag();

        public EventsPipelineHandler(
            IServiceScopeFactory scopeFactory,
            ITasksQueue queue)
        {
            this.scopeFactory = scopeFactory;
            this.queue = queue;
        }

        async Task IEventsPipelineHandler.ProcessAsync(CancellationToken token)
        {
            while (!token.IsCancellationRequested)
            {
                try
                {
                    // The events collection is shared static state. This enumeration blocks until
                    // an event arrives and throws OperationCanceledException on cancellation,
                    // which breaks the loop.
                    foreach (var container in EventsQueue.Events.GetConsumingEnumerable(token))
                    {
                        // Awaiting covers only the dispatch: handlers are not awaited, so they run
                        // concurrently with later events.
                        await ProcesEventAsync(container);
                    }
                }
                catch (OperationCanceledException)
                {
                    break;
                }
            }
        }

        private async Task ProcesEventAsync(Containers.EventContainer container)
        {
            // Get returns a copied list, so subscriptions added during dispatch do not affect this
            // event.
            var subscribers = EventsRegistar.Get(container.Event);
            // This scope only supplies the reporter for failures to start a handler. Each handler
            // gets its own scope in LaunchHandler, because this one is disposed when the method
            // returns while handlers may still be running.
            using var scope = this.scopeFactory.CreateScope();
            var reporter = scope.ServiceProvider.GetService<IBugReporter>();
            foreach (var subscriberType in subscribers)
            {
                try
                {
                    var task = LaunchHandler(container, subscriberType);
                    this.queue.Add(task);
                }
                catch (Exception exception)
                {
                    await reporter.ProcessExceptionAsync(this.tag, exception, $"Problem with create instance of {subscriberType}.");
                }
            }
        }

        private Task LaunchHandler(Containers.EventContainer container, Type subscriberType)
        {
            return Task.Run(async () =>
            {
                using var scope = this.scopeFactory.CreateScope();
                // An unregistered type yields null, which matches neither case, so the handler is
                // not called. A type implementing both interfaces takes the synchronous case.
                var handler = scope.ServiceProvider.GetService(subscriberType);
                var reporter = scope.ServiceProvider.GetService<IBugReporter>();
                try
                {
                    switch (handler)
                    {
                        case IEventHandler syncHandler:
                            syncHandler.Process(container.Event, container);
                            break;

                        case IAsyncEventHandler asyncHandler:
                            await asyncHandler.ProcessAsync(container.Event, container);
                            break;
                    }
                }
                catch (Exception exception)
                {
                    // Exceptions are reported here, so the task completes without fault and
                    // TasksQueue has nothing further to report for it.
                    await reporter.ProcessExceptionAsync(this.tag, exception);
                }
            });
        }
    }
}
