/*
 * Runs queued tasks on one dedicated thread. Add puts a task, or an action wrapped in an unstarted
 * task, into a blocking collection, and Run starts the thread once. The thread's loop takes each
 * task, starts it if it was only created, and keeps it in a pool until it completes. Faulted tasks
 * in the pool are passed to the bug reporter only when a later item arrives. Stop cancels the
 * shared token, which ends both the consuming loop and the outer retry loop.
 */
namespace Cyvatra.Libraries.CSharp.Server.Async.Implementations
{
    using Extensions;
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using Interfaces;
    using Abstractions.Reports;

    public class TasksQueue : ITasksQueue
    {
        private readonly IBugReporter reporter;
        private readonly Thread thread;
        private readonly BlockingCollection<Task> tasks;
        private readonly CancellationTokenSource cancellationTokenSource;
        private readonly CancellationToken cancellationToken;
        private readonly ITasksQueue self;
        private readonly string tag = typeof(ITasksQueue).GetTag();

        public TasksQueue(IBugReporter reporter)
        {
            this.reporter = reporter;
            // The async lambda becomes an async void ThreadStart. The thread blocks inside the
            // consuming enumeration, but after an await that does not finish synchronously, the
            // loop resumes off this thread.
            this.thread = new Thread(async () => await this.Run());
            this.tasks = new BlockingCollection<Task>();
            this.cancellationTokenSource = new CancellationTokenSource();
            this.cancellationToken = this.cancellationTokenSource.Token;
            // Explicit interface members are only reachable through the interface, so self lets
            // Add(Action) call Add(Task).
            this.self = this;
        }

        int ITasksQueue.Count => this.tasks.Count;

        void ITasksQueue.Add(Task task)
        {
            if (task is null) { return; }
            this.tasks.Add(task);
        }

        void ITasksQueue.Add(Action action)
        {
            if (action is null) { return; }
            // The wrapper is created unstarted (Status Created), so nothing runs until
            // ProcessAsync dequeues and starts it.
            this.self.Add(new Task(() => action.Invoke()));
        }

        void ITasksQueue.Run()
        {
            // Starts the thread only once; a later call sees it started, alive or ended, and returns.
            if (thread?.ThreadState != ThreadState.Unstarted) { return; }
            this.thread.Start();
        }

        private async Task Run()
        {
            // After Stop, the enumeration throws OperationCanceledException, which the catch
            // reports before this condition ends the loop. Any other exception restarts
            // ProcessAsync with a fresh pool, so tasks in the old pool are no longer tracked.
            while (!cancellationToken.IsCancellationRequested)
            {
                try
                {
                    await this.ProcessAsync();
                }
                catch (Exception exception)
                {
                    await this.reporter.ProcessExceptionAsync(this.tag, exception);
                }
            }
        }

        private async Task ProcessAsync()
        {
            var pool = new List<Task>();
            // Blocks until an item arrives or the token is cancelled; each task is removed from
            // the collection as it is yielded.
            foreach (var task in tasks.GetConsumingEnumerable(this.cancellationToken))
            {
                // A task that is already completed is dropped without reporting, even if it
                // faulted.
                if (task.IsCompleted) { continue; }
                // A task from Task.Run is already running, and calling Start on it would throw, so
                // it is only pooled. Other non-Created statuses also skip Start below.
                if (task.Status == TaskStatus.Running)
                {
                    pool.Add(task);
                    continue;
                }
                if (task.Status == TaskStatus.Created)
                {
                    task.Start();
                }

                pool.Add(task);
                // Example: the pool holds A (faulted), B (running) and C (just added); finished is
                // [A], A's AggregateException goes to the reporter, and the pool becomes [B, C].
                var finished = pool.Where(t => t.IsCompleted).ToList();
                foreach (var exception in finished.Where(t => t.IsFaulted).Select(t => t.Exception))
                {
                    await this.reporter.ProcessExceptionAsync(this.tag, exception);
                }
                pool = pool.Except(finished).ToList();
            }
        }

        void ITasksQueue.Stop()
        {
            this.cancellationTokenSource.Cancel();
        }
    }
}
