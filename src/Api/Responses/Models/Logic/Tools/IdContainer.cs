/*
 * Wraps any identifier under a JSON "id" property; the result types attach it as an error's Data.
 */
using Newtonsoft.Json;

namespace Cyvatra.Libraries.CSharp.Server.Api.Responses.Models.Logic.Tools
{
    public class IdContainer
    {
        [JsonProperty("id")]
        public object Id { get; set; } = default!;

        public static IdContainer From(object id)
        {
            return new IdContainer { Id = id };
        }
    }
}
