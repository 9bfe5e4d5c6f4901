/*
 * Process-wide static queue that producers fill with Add and that EventsPipelineHandler consumes,
 * in the order the containers were added.
 */
namespace Cyvatra.Libraries.CSharp.Server.EventPipeline
{
    using System.Collections.Concurrent;
    using Containers;

    public static class EventsQueue
    {
        static EventsQueue()
        {
            Events = new BlockingCollection<EventContainer>();
        }

        internal static BlockingCollection<EventContainer> Events { get; }

        public static void Add(params EventContainer[] containers)
        {
            // Containers are added one at a time, so the consumer may start on the first before
            // the rest are queued.
            foreach (var container in containers)
            {
                Events.Add(container);
            }
        }
    }
}
