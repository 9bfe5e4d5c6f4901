/*
 * Wraps one identifier as a serializable object under the JSON name id. The error sets' Add
 * overloads store it as a copied error's Data.
 */
using JetBrains.Annotations;
using Newtonsoft.Json;


namespace Cyvatra.Libraries.CSharp.Server.Errors.Models
{
    [PublicAPI]
    public class IdContainer
    {
        [JsonProperty("id")] public object? Id { get; set; }


        public static IdContainer From(object id) => new()
                                                     {
                                                         Id = id
                                                     };
    }
}
