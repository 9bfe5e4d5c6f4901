/*
 * Static registry that maps event values to handler types. The Subscribe methods fill it, and the
 * pipeline handler reads it for each dispatched event. It is a plain list of pairs, so a type
 * subscribed twice to the same event appears twice and receives that event twice.
 */
namespace Cyvatra.Libraries.CSharp.Server.EventPipeline
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Interfaces;

    public static class EventsRegistar
    {
        public static void SubscribeHandler<THandler>(params Enum[] events)
            where THandler : IEventHandler
        {
            Subscribe(typeof(THandler), events);
        }

        public static void SubscribeAsyncHandler<THandler>(params Enum[] events)
            where THandler : IAsyncEventHandler
        {
            Subscribe(typeof(THandler), events);
        }

        /// <summary>
        /// Unlike the generic overloads, this accepts any Type unchecked; a type implementing
        /// neither handler interface is stored but never invoked.
        /// </summary>
        public static void Subscribe(Type subscriber, params Enum[] events)
        {
            // The list itself is the lock object that Subscribe and Get share.
            lock (subscribers)
            {
                // Build is lazy, so AddRange enumerates it here, inside the lock.
                var pairs = Container.Build(subscriber, events);
                subscribers.AddRange(pairs);
            }
        }

        internal static IEnumerable<Type> Get(Enum @event)
        {
            lock (subscribers)
            {
                // Equals on boxed enums compares both type and value, so equal numbers from
                // different enum types do not match. ToList copies the matches, so callers iterate
                // the copy after the lock is released.
                return subscribers.Where(c => object.Equals(c.Event, @event)).Select(c => c.Subscriber).ToList();
            }
        }

        private static readonly List<Container> subscribers = new();

        private class Container
        {
            private Container(Enum @event, Type subscriber)
            {
                this.Event = @event;
                this.Subscriber = subscriber;
            }

            public Enum Event { get; }

            public Type Subscriber { get; }

            internal static IEnumerable<Container> Build(Type subscriber, Enum[] events)
            {
                foreach (var @event in events)
                {
                    yield return new Container(@event, subscriber);
                }
            }
        }
    }
}
