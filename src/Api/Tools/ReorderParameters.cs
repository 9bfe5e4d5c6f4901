/*
 * Holds one value, bound by Json.NET to the JSON key new_order_number.
 */
using Newtonsoft.Json;

namespace Cyvatra.Libraries.CSharp.Server.Api.Tools
{
    public class ReorderParameters
    {
        [JsonProperty( "new_order_number" )]
        public long NewOrderNumber { get; set; }
    }
}
