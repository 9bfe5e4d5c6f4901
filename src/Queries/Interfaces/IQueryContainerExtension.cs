/*
 * Expiry checks and a lightweight id-and-expiry preview for any query container.
 */
using System;
using Cyvatra.Libraries.CSharp.Extensions;
using Cyvatra.Libraries.CSharp.Server.Queries.Interfaces.Model;

namespace Cyvatra.Libraries.CSharp.Server.Queries.Interfaces;

public static class IQueryContainerExtension {
    public static bool IsActual(this IQueryContainer container) {
        var now = DateTime.UtcNow;
        // The comparison is strict, so at the exact expiration instant the container already
        // counts as expired.
        return now < container.ExpirationTime;
    }

    public static bool IsExpiry(this IQueryContainer container) => !IsActual(container);

    public static QueryPreview Preview(this IQueryContainer container) {
        return new QueryPreview(container.Id, container.ExpirationTime.ToTimestamp());
    }
}
