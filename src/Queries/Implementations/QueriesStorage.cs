/*
 * Keeps paged query containers in a thread-safe dictionary keyed by their Guid. Later requests
 * fetch further pages by id until the container expires and ClearExpired removes it.
 */
using Cyvatra.Libraries.CSharp.Server.Queries.Interfaces;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace Cyvatra.Libraries.CSharp.Server.Queries.Implementations;

public class QueriesStorage : IQueriesStorage {
    private ConcurrentDictionary<Guid, IQueryContainer> containers;
    private readonly IQueriesStorage                    self;

    public QueriesStorage() {
        containers = new ConcurrentDictionary<Guid, IQueryContainer>();
        self     = this;
    }

    IQueryContainer<T> IQueriesStorage.Add<T>(IEnumerable<T> elements, int take) {
        IQueryContainer<T> container = new Container<T>(elements.ToArray(), take);
        containers.AddOrUpdate(container.Id, container, (k, v) => container);
        return container;
    }

    IQueryContainer<T> IQueriesStorage.Find<T>(string id) {
        try {
            // A null or malformed id makes the Guid constructor throw. That case falls back to a
            // lookup of Guid.Empty instead of propagating the exception.
            return self.Find<T>(new Guid(id));
        } catch {
            return self.Find<T>(Guid.Empty);
        }
    }

    IQueryContainer<T> IQueriesStorage.Find<T>(Guid id) {
        if (containers.TryGetValue(id, out IQueryContainer container)) {
            // A container stored with a different element type is not an IQueryContainer<T>, so
            // the cast yields null.
            return container as IQueryContainer<T>;
        }

        return null;
    }

    void IQueriesStorage.ClearExpired() {
        // ConcurrentDictionary allows entries to be removed during enumeration, so expired
        // containers are dropped in the same pass.
        foreach ((Guid k, IQueryContainer v) in containers) {
            if (v.IsExpiry()) {
                containers.Remove(k, out _);
            }
        }
    }
}
