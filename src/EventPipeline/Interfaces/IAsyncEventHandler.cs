/*
 * Handler contract that the pipeline awaits, given the event value and its container.
 */
namespace Cyvatra.Libraries.CSharp.Server.EventPipeline.Interfaces
{
    using System;
    using System.Threading.Tasks;
    using Containers;

    public interface IAsyncEventHandler
    {
        Task ProcessAsync(Enum @event, EventContainer container);
    }
}
