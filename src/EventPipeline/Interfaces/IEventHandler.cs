/*
 * Handler contract called synchronously inside a pipeline task.
 */
namespace Cyvatra.Libraries.CSharp.Server.EventPipeline.Interfaces
{
    using System;
    using Containers;

    public interface IEventHandler
    {
        void Process(Enum @event, EventContainer container);
    }
}
