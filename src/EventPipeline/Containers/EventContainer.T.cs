/*
 * Typed event container whose Model hides the base Model. The base gets no model, so reading Model
 * through the base type gives null.
 */
namespace Cyvatra.Libraries.CSharp.Server.EventPipeline.Containers
{
    using System;

    public class EventContainer<TModel> : EventContainer
    {
        public EventContainer(Enum @event, long? sourceId = default, TModel model = default) : base(@event, sourceId)
        {
            this.Model = model;
        }

        public new TModel Model { get; }
    }
}
