/*
 * Wraps a per-item delegate as a pool handler, so the delegate overloads of TaskPool can reuse the
 * handler-based worker loop.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Cyvatra.Libraries.CSharp.Server.Async.Pool.Abstractions;

namespace Cyvatra.Libraries.CSharp.Server.Async.Pool
{
    internal class DefaultTaskPoolHandler<TValue> : ITaskPoolHandler<TValue>
    {
        private readonly Func<TValue, Task> _actionOnItem;

        internal DefaultTaskPoolHandler(Func<TValue, Task> actionOnItem)
        {
            _actionOnItem = actionOnItem;
        }

        async Task ITaskPoolHandler<TValue>.ProcessAsync(TValue value, CancellationToken cancellationToken)
        {
            // With a null delegate every item returns at once and is counted as a success.
            if (_actionOnItem is null) return;
            await _actionOnItem(value);
        }
    }
}
