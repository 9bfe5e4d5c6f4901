/*
 * Id and expiry timestamp of a stored query, without its data.
 */
using Newtonsoft.Json;
using System;

namespace Cyvatra.Libraries.CSharp.Server.Queries.Interfaces.Model;

public class QueryPreview {
    [JsonProperty("id")]
    public Guid Id { get; }
    [JsonProperty("expiration_time")]
    public long ExpirationTime { get; }

    public QueryPreview() : this(Guid.Empty, 0) { }

    /// <summary>
    /// Marks this constructor for Newtonsoft deserialization, which is how the get-only properties
    /// receive their values.
    /// </summary>
    [JsonConstructor]
    public QueryPreview(Guid id, long expirationTime) {
        Id             = id;
        ExpirationTime = expirationTime;
    }
}
