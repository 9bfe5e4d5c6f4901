/*
 * One page of results as sent to clients: the container id, the expiry as a timestamp, the page's
 * data and its Navigation.
 */
using Cyvatra.Libraries.CSharp.Extensions;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Cyvatra.Libraries.CSharp.Server.Queries.Interfaces.Model;

public class Query<T> {
    [JsonProperty("id")]                   
    public Guid Id { get; }
    [JsonProperty("expiration_time")]      
    public long ExpirationTime { get; }
    [JsonProperty("data")]                 
    public IEnumerable<T> Data { get; }
    [JsonProperty("navigation")]           
    public Navigation Navigation { get; }

    public Query() {
        Id         = Guid.Empty;
        ExpirationTime = 0;
        Data       = new List<T>();
        Navigation = new Navigation();
    }

    public Query(Guid id, DateTime expirationTime, IEnumerable<T> selection, Navigation navigation) : this() {
        Id         = id;
        ExpirationTime = expirationTime.ToTimestamp();
        // Copying the selection into a List enumerates it now, so a lazy Skip/Take sequence is
        // materialized into a fixed page.
        Data       = new List<T>(selection);
        Navigation = navigation;
    }

    public static Query<T> Empty() {
        return new Query<T>();
    }
}
