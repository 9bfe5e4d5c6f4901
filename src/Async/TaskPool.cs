/*
 * Runs an async action on each element of a sequence while capping how many run at once. The
 * generic pool wraps a non-generic pool that feeds indices through ParallelForEachAsync. Each
 * index call ignores its number and takes the next element from a shared enumerator under a lock,
 * so elements are handed out in enumeration order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Dasync.Collections;

namespace Cyvatra.Libraries.CSharp.Server.Async
{
    public class TaskPool<TType>
    {
        private TaskPool pool;
        private IEnumerable<TType> elements;
        private IEnumerator<TType> enumerator;
        private readonly Func<TType, Task> actionOnItem;
        private readonly object enumeratorLock = new object();

        public TaskPool(
            IEnumerable<TType> elements,
            int limit = 10,
            Func<TType, Task> actionOnItem = null)
        {
            this.pool = new TaskPool(limit, this.WrapperActionOnItem);
            this.elements = elements;
            this.enumerator = elements.GetEnumerator();
            this.actionOnItem = actionOnItem;
        }

        private Task WrapperActionOnItem(int number)
        {
            if (this.actionOnItem == null)
            {
                return Task.CompletedTask;
            }

            try
            {
                TType element;
                // Calls run concurrently, so the lock keeps MoveNext and Current paired for each
                // call.
                lock (this.enumeratorLock)
                {
                    this.enumerator.MoveNext();
                    element = this.enumerator.Current;
                }

                return this.actionOnItem(element);
            }
            catch (Exception exception)
            {
                // Synchronous throws become a faulted task, so they surface through the pool like
                // async failures.
                return Task.FromException(exception);
            }
        }

        public async Task RunAsync()
        {
            try
            {
                // Count() enumerates the sequence separately, giving one wrapper call per element.
                await this.pool.RunAsync(this.elements.Count());
            }
            finally
            {
                // The used enumerator is released and a fresh one taken, so a later run starts
                // again from the first element.
                this.enumerator.Dispose();
                this.enumerator = this.elements.GetEnumerator();
            }
        }
    }


    public class TaskPool
    {
        private readonly int limit;
        private readonly Func<int, Task> actionOnItem;

        public TaskPool(
            int limit = 10,
            Func<int, Task> actionOnItem = null)
        {
            this.limit = limit;
            this.actionOnItem = actionOnItem;
        }

        public Task RunAsync(int count)
        {
            if (this.actionOnItem == null)
            {
                return Task.CompletedTask;
            }

            // For a count of 3 this gives [0, 1, 2]. A count of zero or less gives an empty list,
            // so nothing runs.
            var numbersList = new List<int>();
            for (var i = 0; i < count; i++)
            {
                numbersList.Add(i);
            }

            // The limit is the most items in flight at once.
            return numbersList.ParallelForEachAsync(this.actionOnItem, this.limit);
        }

        public static Task RunAsync(int limit, int count, Func<int, Task> actionOnItem)
        {
            var pool = new TaskPool(limit, actionOnItem);
            return pool.RunAsync(count);
        }
    }
}
