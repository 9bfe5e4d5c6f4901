/*
 * Carries an event value, an optional source id and an optional payload, and stamps the UTC time
 * of construction.
 */
namespace Cyvatra.Libraries.CSharp.Server.EventPipeline.Containers
{
    using System;

    public class EventContainer
    {
        public EventContainer(Enum @event, long? sourceId = default, object model = default)
        {
            this.Event = @event;
            this.SourceID = sourceId;
            this.Model = model;
            // Set in the constructor, so it records when the container was built, not when it is
            // handled.
            this.FireDate = DateTime.UtcNow;
        }

        public Enum Event { get; }

        public long? SourceID { get; }

        public object Model { get; }

        public DateTime FireDate { get; }
    }
}
