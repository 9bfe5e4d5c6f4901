/*
 * The non-generic base exposes id and expiry, so containers of any element type can share one
 * store and one expiry check. The generic interface adds paging.
 */
using System;
using Cyvatra.Libraries.CSharp.Server.Queries.Interfaces.Model;

namespace Cyvatra.Libraries.CSharp.Server.Queries.Interfaces;

public interface IQueryContainer {
    Guid Id { get; }
    DateTime ExpirationTime { get; }
}

public interface IQueryContainer<T> : IQueryContainer {
    Query<T> First { get; }
    Query<T> Next  { get; }
    void     Reset();
}
