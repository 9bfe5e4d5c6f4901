/*
 * Provides a fluent path into TaskPool for handlers resolved through dependency injection. Process
 * or ProcessInChunks captures the values, WithHandler fixes the handler type and scope factory,
 * and RunAsync supplies options and starts the run. The builders only hold references; all
 * validation and work happen inside TaskPool once RunAsync is called.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using Cyvatra.Libraries.CSharp.Server.Async.Pool.Abstractions;
using Cyvatra.Libraries.CSharp.Server.Async.Pool.Models;

namespace Cyvatra.Libraries.CSharp.Server.Async.Pool
{
    public class TaskPoolBuilder<TValue>
    {
        private readonly IEnumerable<TValue> _values;

        internal TaskPoolBuilder(IEnumerable<TValue> values)
        {
            _values = values;
        }

        public TaskPoolWithHandlerBuilder<TValue, THandler> WithHandler<THandler>(IServiceScopeFactory scopeFactory)
            where THandler : class, ITaskPoolHandler<TValue>
        {
            return new TaskPoolWithHandlerBuilder<TValue, THandler>(_values, scopeFactory);
        }
    }

    /// <summary>
    /// Chunked counterpart: its handler type must accept IEnumerable&lt;TValue&gt; groups, and its
    /// RunAsync takes chunk options.
    /// </summary>
    public class TaskPoolWithChunksBuilder<TValue>
    {
        private readonly IEnumerable<TValue> _values;

        internal TaskPoolWithChunksBuilder(IEnumerable<TValue> values)
        {
            _values = values;
        }

        public TaskPoolWithHandlerWithChunksBuilder<TValue, THandler> WithHandler<THandler>(IServiceScopeFactory scopeFactory)
            where THandler : class, ITaskPoolHandler<IEnumerable<TValue>>
        {
            return new TaskPoolWithHandlerWithChunksBuilder<TValue, THandler>(_values, scopeFactory);
        }
    }

    public class TaskPoolWithHandlerBuilder<TValue, THandler> where THandler : class, ITaskPoolHandler<TValue>
    {
        private readonly IEnumerable<TValue> _values;
        private readonly IServiceScopeFactory _scopeFactory;

        internal TaskPoolWithHandlerBuilder(IEnumerable<TValue> values, IServiceScopeFactory scopeFactory)
        {
            _values = values;
            _scopeFactory = scopeFactory;
        }

        /// <summary>
        /// Each call starts a separate run with a new outer scope and enumerates the stored values
        /// again, so one builder can be run more than once.
        /// </summary>
        public Task<TaskPoolResult> RunAsync(TaskPoolOptions options)
        {
            return TaskPool.RunAsync<TValue, THandler>(_values, options, _scopeFactory);
        }


    }

        public class TaskPoolWithHandlerWithChunksBuilder<TValue, THandler> where THandler : class, ITaskPoolHandler<IEnumerable<TValue>>
    {
        private readonly IEnumerable<TValue> _values;
        private readonly IServiceScopeFactory _scopeFactory;

        internal TaskPoolWithHandlerWithChunksBuilder(IEnumerable<TValue> values, IServiceScopeFactory scopeFactory)
        {
            _values = values;
            _scopeFactory = scopeFactory;
        }

        /// <summary>
        /// Delegates to the scope-factory chunk overload, which creates one child scope per worker
        /// and disposes them all after the run.
        /// </summary>
        public Task<TaskPoolResult> RunAsync(TaskPoolWithChunksOptions options)
        {
            return TaskPool.RunWithChunkAsync<TValue, THandler>(_values, options, _scopeFactory);
        }


    }

}
