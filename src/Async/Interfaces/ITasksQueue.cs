/*
 * Contract for a queue that accepts tasks or actions, starts with Run and stops with Stop.
 */
namespace Cyvatra.Libraries.CSharp.Server.Async.Interfaces
{
    using System;
    using System.Threading.Tasks;

    public interface ITasksQueue
    {
        int Count { get; }

        void Add(Task task);

        void Add(Action action);

        void Run();

        void Stop();
    }
}
