/*
 * Holds an in-memory snapshot of a result set and serves it page by page. Each Next call returns
 * the page at the current skip and then moves skip forward by the page size. Reset rewinds to the
 * start. Each in-range page pushes the expiry ten minutes ahead, and QueriesStorage.ClearExpired
 * uses that expiry to drop idle containers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cyvatra.Libraries.CSharp.Extensions;
using Cyvatra.Libraries.CSharp.Server.Queries.Interfaces;
using Cyvatra.Libraries.CSharp.Server.Queries.Interfaces.Model;

namespace Cyvatra.Libraries.CSharp.Server.Queries.Implementations;

internal class Container<T> : IQueryContainer<T> {
    Guid IQueryContainer.      Id             => id;
    DateTime IQueryContainer.  ExpirationTime => expirationTime;

    /// <summary>
    /// First goes through Next, so it returns the page at the current position and advances just as
    /// Next does. Call Reset to start again from the first page.
    /// </summary>
    Query<T>       IQueryContainer<T>.First => self.Next;

    Query<T> IQueryContainer<T>.Next {
        get {
            // Past the end, this returns an empty page without advancing or extending expiry. With
            // 25 elements and 10 per page, skips 0, 10 and 20 give pages; skip 30 is past the end,
            // as skip 20 is with 20 elements.
            if (skip >= elementsInQuery) {
                return new Query<T>(id, expirationTime, new List<T>(), BuildNavigation(0));
            }

            // The page and its Navigation are built before skip moves, so the page number reflects
            // this page's own offset.
            Query<T> query = BuildQuery();
            skip           += take;
            expirationTime =  DateTime.UtcNow.AddMinutes(10);
            return query;
        }
    }

    /// <summary>
    /// Lets the class call its own explicit interface members.
    /// </summary>
    private readonly IQueryContainer<T> self;
    
    private List<T> elements;

    private Guid     id;
    private DateTime expirationTime;

    private int take;
    private int skip;

    private int elementsInQuery;

    public Container(IEnumerable<T> data, int elementsPerPage) {
        self     = this;
        elements = data.ToList();

        id             = Guid.NewGuid();
        expirationTime = DateTime.UtcNow.AddMinutes(10);

        take = elementsPerPage;
        skip = 0;
        elementsInQuery = elements.Count;
    }

    private Query<T> BuildQuery() {
        IEnumerable<T> query = elements.Skip(skip).Take(take);
        Navigation     navigation = BuildNavigation(query.Count());
        return new Query<T>(id, expirationTime, query, navigation);
    }

    private Navigation BuildNavigation(int selectedCount) {
        return new Navigation(selectedCount, take, skip, elementsInQuery);
    }

    void IQueryContainer<T>.Reset() {
        skip = 0;
    }
}
