/*
 * Contract for storing paged query results, finding them again by Guid or by its string form, and
 * sweeping out expired entries.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Cyvatra.Libraries.CSharp.Server.Queries.Interfaces;

public interface IQueriesStorage {
    IQueryContainer<T> Add<T>(IEnumerable<T> elements, int take);

    IQueryContainer<T> Find<T>(string id);
    IQueryContainer<T> Find<T>(Guid id);

    void ClearExpired();
}
