/*
 * Runs an asynchronous handler over every item of a sequence with bounded parallelism and reports
 * how many items succeeded. The public overloads funnel into the RunAsync that takes a handler
 * factory. That overload has ProcessAsync start several workers, each with its own handler,
 * sharing one concurrent queue and one linked cancellation source, and each keeps dequeuing until
 * the queue is empty. Once every worker has finished, faulted workers are gathered into an
 * AggregateException; otherwise their counts are summed. Chunk overloads first group items with
 * ChunkBy, and scope-based overloads resolve each worker's handler from its own DI child scope.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using Cyvatra.Libraries.CSharp.Extensions;
using Cyvatra.Libraries.CSharp.Server.Async.Pool.Abstractions;
using Cyvatra.Libraries.CSharp.Server.Async.Pool.Models;

namespace Cyvatra.Libraries.CSharp.Server.Async.Pool
{
    public static class TaskPool
    {
        public static Task<TaskPoolResult> RunAsync<T>(IEnumerable<T> values, Func<T, Task> actionOnItem)
        {
            return RunAsync(values, TaskPoolOptions.Default, actionOnItem);
        }

        public static Task<TaskPoolResult> RunAsync<T>(IEnumerable<T> values, int? concurrentTasks, Func<T, Task> actionOnItem)
        {
            return RunAsync(values, new TaskPoolOptions(concurrentTasks), actionOnItem);
        }

        public static Task<TaskPoolResult> RunAsync<T>(IEnumerable<T> values, CancellationToken cancellationToken, Func<T, Task> actionOnItem)
        {
            return RunAsync(values, new TaskPoolOptions(cancellationToken), actionOnItem);
        }

        public static Task<TaskPoolResult> RunAsync<T>(IEnumerable<T> values, int? concurrentTasks, CancellationToken cancellationToken, Func<T, Task> actionOnItem)
        {
            return RunAsync(values, new TaskPoolOptions(concurrentTasks, cancellationToken), actionOnItem);
        }

        /// <summary>
        /// Each worker gets its own DefaultTaskPoolHandler wrapping the same delegate, so the
        /// delegate may run on several items at once.
        /// </summary>
        public static Task<TaskPoolResult> RunAsync<T>(IEnumerable<T> values, TaskPoolOptions options, Func<T, Task> actionOnItem)
        {
            if (actionOnItem is null)
                throw new ArgumentNullException(nameof(actionOnItem));
            return RunAsync(values, options, () => new DefaultTaskPoolHandler<T>(actionOnItem));
        }

        public static Task<TaskPoolResult> RunWithChunkAsync<T>(IEnumerable<T> values, int chunkSize, Func<IEnumerable<T>, Task> actionOnItem)
        {
            return RunWithChunkAsync(values, new TaskPoolWithChunksOptions(chunkSize), actionOnItem);
        }

        public static Task<TaskPoolResult> RunWithChunkAsync<T>(IEnumerable<T> values, int chunkSize, int? concurrentTasks, Func<IEnumerable<T>, Task> actionOnItem)
        {
            return RunWithChunkAsync(values, new TaskPoolWithChunksOptions(chunkSize, concurrentTasks), actionOnItem);
        }

        public static Task<TaskPoolResult> RunWithChunkAsync<T>(IEnumerable<T> values, int chunkSize, int? concurrentTasks, CancellationToken cancellationToken, Func<IEnumerable<T>, Task> actionOnItem)
        {
            return RunWithChunkAsync(values, new TaskPoolWithChunksOptions(chunkSize, concurrentTasks, cancellationToken), actionOnItem);
        }

        public static Task<TaskPoolResult> RunWithChunkAsync<T>(IEnumerable<T> values, int chunkSize, TaskPoolOptions options, Func<IEnumerable<T>, Task> actionOnItem)
        {
            return RunWithChunkAsync(values, new TaskPoolWithChunksOptions(chunkSize, options), actionOnItem);
        }

        /// <summary>
        /// Each group produced by ChunkBy becomes one queue item, so concurrency, TotalCount and
        /// SucceedCount all refer to groups rather than single values.
        /// </summary>
        public static Task<TaskPoolResult> RunWithChunkAsync<T>(IEnumerable<T> values, TaskPoolWithChunksOptions options, Func<IEnumerable<T>, Task> actionOnItem)
        {
            if (values is null)
                throw new ArgumentNullException(nameof(values));
            if (actionOnItem == null)
                throw new ArgumentNullException(nameof(actionOnItem));
            var vals = values.ChunkBy(options.ChunkSize);
            return RunAsync(vals, options, () => new DefaultTaskPoolHandler<IEnumerable<T>>(actionOnItem));
        }

        public static Task<TaskPoolResult> RunAsync<T>(IEnumerable<T> values, Func<ITaskPoolHandler<T>> handlerFactory)
        {
            return RunAsync(values, TaskPoolOptions.Default, handlerFactory);
        }

        public static Task<TaskPoolResult> RunAsync<T>(IEnumerable<T> values, int? concurrentTasks, Func<ITaskPoolHandler<T>> handlerFactory)
        {
            return RunAsync(values, new TaskPoolOptions(concurrentTasks), handlerFactory);
        }

        public static Task<TaskPoolResult> RunAsync<T>(IEnumerable<T> values, CancellationToken cancellationToken, Func<ITaskPoolHandler<T>> handlerFactory)
        {
            return RunAsync(values, new TaskPoolOptions(cancellationToken), handlerFactory);
        }

        public static Task<TaskPoolResult> RunAsync<T>(IEnumerable<T> values, int? concurrentTasks, CancellationToken cancellationToken, Func<ITaskPoolHandler<T>> handlerFactory)
        {
            return RunAsync(values, new TaskPoolOptions(concurrentTasks, cancellationToken), handlerFactory);
        }

        /// <summary>
        /// The outer scope is disposed only after the awaited run completes, by which point the
        /// child scopes created from it have already been disposed.
        /// </summary>
        public static async Task<TaskPoolResult> RunAsync<T, THandler>(IEnumerable<T> values, TaskPoolOptions options, IServiceScopeFactory scopeFactory)  where THandler : class, ITaskPoolHandler<T>
        {
            using var scope = scopeFactory.CreateScope();
            return await RunAsync<T, THandler>(values, options, scope);
        }

        public static async Task<TaskPoolResult> RunAsync<T, THandler>(IEnumerable<T> values, TaskPoolOptions options, IServiceScope scope) where THandler : class, ITaskPoolHandler<T>
        {
            var handlerScopes = new List<IServiceScope>();
            try
            {
                return await RunAsync(values,
                            options, 
                            () => 
                            { 
                                // Each worker gets its own child scope, so scoped services such as
                                // a DbContext are not shared across parallel handlers. These child
                                // scopes are disposed once every worker has finished.
                                var handlerScope = scope.ServiceProvider.CreateScope(); 
                                // The factory is called only from the launch loop in ProcessAsync,
                                // one call at a time, so this plain list is never added to
                                // concurrently.
                                handlerScopes.Add(handlerScope);
                                // GetRequiredService looks up the concrete THandler type, so
                                // THandler itself must be registered in the container, or the
                                // factory throws while workers are being launched.
                                return (ITaskPoolHandler<T>)handlerScope.ServiceProvider.GetRequiredService<THandler>();
                            });
            }
            finally
            {
                // Disposal sits in finally, so the child scopes are released whether the run
                // returned a result or threw.
                handlerScopes.ForEach(s => s.Dispose());
            }
        }


        public static async Task<TaskPoolResult> RunAsync<T>(IEnumerable<T> values, TaskPoolOptions options, Func<ITaskPoolHandler<T>> handlerFactory)
        {
            if (values is null)
                throw new ArgumentNullException(nameof(values));
            if (options is null)
                throw new ArgumentNullException(nameof(options));
            if (handlerFactory is null)
                throw new ArgumentNullException(nameof(handlerFactory));

            var results = await ProcessAsync(values, options, handlerFactory);

            // A worker is faulted only when a handler threw under FailureOnError or an
            // unrecognised policy, because HandleOnError rethrows in those cases. Each collected
            // Exception is that worker task's own AggregateException wrapping the handler's
            // exception.
            var failed = results.Where(w => w.IsFaulted);
            if (failed.Any())
                throw new AggregateException("Multiple Errors Occured.", failed.Select(w => w.Exception));

            // TotalCount enumerates values again, so it reflects the whole input even when
            // cancellation left items unprocessed. For example, 10 values cancelled after 4 were
            // handled give TotalCount 10 and SucceedCount of at most 4.
            return new TaskPoolResult()
            {
                TotalCount = values.Count(),
                SucceedCount = results.Sum(e => e.Result.SucceedCount)
            };
        }

        /// <summary>
        /// Returns the worker tasks rather than their results, so RunAsync can check which ones
        /// faulted. The await casts to non-generic Task because
        /// ConfigureAwaitOptions.SuppressThrowing is not accepted for Task&lt;TResult&gt;.
        /// </summary>
        private static async Task<IEnumerable<Task<TaskPoolHandlerResult>>> ProcessAsync<T>(IEnumerable<T> values, TaskPoolOptions options, Func<ITaskPoolHandler<T>> handlerFactory)
        {
            // Example: ConcurrentTasks 4 with 10 values gives 4 workers, null with 10 values gives
            // 10, and 4 with 2 values gives 2. An empty sequence gives 0 workers and a run that
            // completes at once.
            var concurrentTasks = PrepareCountConcurrentTasks(options, values.Count());
            var tasks = new List<Task<TaskPoolHandlerResult>>(capacity: concurrentTasks);

            // The queue is filled once up front and workers only dequeue from it, so each value
            // goes to at most one worker.
            var queue = new ConcurrentQueue<T>(values);
            // The linked source lets HandleOnError cancel the workers' shared token without
            // touching the caller's token, while a cancellation from the caller still reaches
            // every worker.
            using var tokenSource = CancellationTokenSource.CreateLinkedTokenSource(options.CancellationToken);

            for (var i = 0; i < concurrentTasks; i++)
            {
                var handler = handlerFactory();
                var task = LaunchHandlerAsync(handler, queue, options.FailPolicy, tokenSource);
                tasks.Add(task);
            }
            
            // Waits for every worker without rethrowing; RunAsync reads the faulted ones.
            await ((Task)Task.WhenAll(tasks)).ConfigureAwait(ConfigureAwaitOptions.SuppressThrowing);
            
            return tasks;
        }
        
        /// <summary>
        /// A negative ConcurrentTasks throws. Zero creates no workers, so nothing is processed and
        /// SucceedCount is 0 while TotalCount still counts every value.
        /// </summary>
        private static int PrepareCountConcurrentTasks(TaskPoolOptions options, int valuesCount)
        {
            var result = int.MaxValue;
            if (options.ConcurrentTasks.HasValue)
                result = options.ConcurrentTasks.Value;
            
            result = Math.Min(result, valuesCount);
            if(0 > result)
                throw new ArgumentException(paramName: nameof(result), message: $"{nameof(result)} is less then zero.");

            return result;
        }
        
        private static async Task<TaskPoolHandlerResult> LaunchHandlerAsync<T>(
            ITaskPoolHandler<T> handler, 
            ConcurrentQueue<T> queue, 
            TaskPoolFailPolicy failPolicy,
            CancellationTokenSource cancellationTokenSource)
        {
            // Yielding makes this method return to the launch loop at once, so the remaining
            // workers are created without waiting for this one to reach its first real await.
            await Task.Yield();
            var token = cancellationTokenSource.Token;
            var isSuccessful = true;
            int totalCounter = 0;
            int succeedCounter = 0;

            // Cancellation is checked after a successful dequeue, so the value just taken is
            // dropped without being processed or counted.
            while (queue.TryDequeue(out var value))
            {
                if (token.IsCancellationRequested)
                {
                    isSuccessful = false;
                    break;
                }

                // totalCounter counts attempted items; succeedCounter counts those whose handler
                // returned without throwing.
                totalCounter++;
                try
                {
                    
                    // The handler receives the linked token, so it can observe a cancellation
                    // triggered by another worker's failure.
                    await handler.ProcessAsync(value, token);
                    succeedCounter++;
                }
                catch (Exception exception)
                {
                    isSuccessful = false;
                    // Under ContinueOnError this returns and the loop keeps dequeuing; under any
                    // other policy it throws out of the loop and faults this worker.
                    HandleOnError(exception, failPolicy, cancellationTokenSource);
                }
            }

            // IsSuccessful is false when any item failed or the loop stopped because of
            // cancellation.
            return new TaskPoolHandlerResult
            {
                IsSuccessful = isSuccessful,
                TotalCount = totalCounter,
                SucceedCount = succeedCounter
            };
        }

        /// <summary>
        /// Cancelling before rethrowing lets the other workers stop at their next dequeue. Any
        /// unrecognised policy value takes the FailureOnError path.
        /// </summary>
        private static void HandleOnError(Exception exception, TaskPoolFailPolicy failPolicy, CancellationTokenSource cancellationTokenSource)
        {
            switch (failPolicy)
            {
                case TaskPoolFailPolicy.ContinueOnError:
                    break;
                case TaskPoolFailPolicy.FailureOnError:
                default:
                    cancellationTokenSource.Cancel();
                    throw exception;
            }
        }

        public static Task<TaskPoolResult> RunWithChunkAsync<T>(IEnumerable<T> values, int chunkSize, Func<ITaskPoolHandler<IEnumerable<T>>> handlerFactory)
        {
            return RunWithChunkAsync(values, new TaskPoolWithChunksOptions(chunkSize), handlerFactory);
        }

        public static Task<TaskPoolResult> RunWithChunkAsync<T>(IEnumerable<T> values, int chunkSize, int? concurrentTasks, Func<ITaskPoolHandler<IEnumerable<T>>> handlerFactory)
        {
            return RunWithChunkAsync(values, new TaskPoolWithChunksOptions(chunkSize, concurrentTasks), handlerFactory);
        }

        public static Task<TaskPoolResult> RunWithChunkAsync<T>(IEnumerable<T> values, int chunkSize, int? concurrentTasks, CancellationToken cancellationToken, Func<ITaskPoolHandler<IEnumerable<T>>> handlerFactory)
        {
            return RunWithChunkAsync(values, new TaskPoolWithChunksOptions(chunkSize, concurrentTasks, cancellationToken), handlerFactory);
        }

        public static Task<TaskPoolResult> RunWithChunkAsync<T>(IEnumerable<T> values, int chunkSize, TaskPoolOptions options, Func<ITaskPoolHandler<IEnumerable<T>>> handlerFactory)
        {
            return RunWithChunkAsync(values, new TaskPoolWithChunksOptions(chunkSize, options), handlerFactory);
        }

        public static async Task<TaskPoolResult> RunWithChunkAsync<T, THandler>(IEnumerable<T> values, TaskPoolWithChunksOptions options, IServiceScopeFactory scopeFactory) where THandler : class, ITaskPoolHandler<IEnumerable<T>>
        {
            using var scope = scopeFactory.CreateScope();
            return await RunWithChunkAsync<T, THandler>(values, options, scope);
        }

        public static async Task<TaskPoolResult> RunWithChunkAsync<T, THandler>(IEnumerable<T> values, TaskPoolWithChunksOptions options, IServiceScope scope) where THandler : class, ITaskPoolHandler<IEnumerable<T>>
        {
            var handlerScopes = new List<IServiceScope>();
            try
            {
                return await RunWithChunkAsync(values,
                            options, 
                            () => 
                            { 
                                // As in the non-chunked overload, each worker gets its own child
                                // scope, which the finally block disposes after the run.
                                var handlerScope = scope.ServiceProvider.CreateScope(); 
                                handlerScopes.Add(handlerScope);
                                return (ITaskPoolHandler<IEnumerable<T>>)handlerScope.ServiceProvider.GetRequiredService<THandler>();
                            });
            }
            finally
            {
                handlerScopes.ForEach(s => s.Dispose());
            }
        }

        /// <summary>
        /// Groups values the same way as the delegate chunk overload, but each worker uses whatever
        /// handler the factory returns.
        /// </summary>
        public static Task<TaskPoolResult> RunWithChunkAsync<T>(IEnumerable<T> values, TaskPoolWithChunksOptions options, Func<ITaskPoolHandler<IEnumerable<T>>> handlerFactory)
        {
            if (values is null)
                throw new ArgumentNullException(nameof(values));
            if (handlerFactory == null)
                throw new ArgumentNullException(nameof(handlerFactory));

            var vals = values.ChunkBy(options.ChunkSize);

            return RunAsync(vals, options, handlerFactory);
        }

        /// <summary>
        /// Starts the fluent form: the builder keeps the values, and its later RunAsync calls the
        /// scope-factory overload.
        /// </summary>
        public static TaskPoolBuilder<TValue> Process<TValue>(IEnumerable<TValue> values)
        {
            return new TaskPoolBuilder<TValue>(values);
        }

        public static TaskPoolWithChunksBuilder<TValue> ProcessInChunks<TValue>(IEnumerable<TValue> values)
        {
            return new TaskPoolWithChunksBuilder<TValue>(values);
        }
    }
}
