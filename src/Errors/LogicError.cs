/*
 * Describes one logic error as a numeric code, a string code, a message and arbitrary data,
 * serialized by Newtonsoft.Json under snake_case names.
 */
using System;

using Newtonsoft.Json;


namespace Cyvatra.Libraries.CSharp.Server.Errors
{
    public sealed record LogicError
    {
        public LogicError(int code = -1, string? codeAsString = null, string? message = null, object? data = null)
        {
            Code         = code;
            CodeAsString = codeAsString;
            Message      = message;
            Data         = data;
        }


        public LogicError(LogicError source, object? data)
            : this(source.Code, source.CodeAsString, source.Message, data) {}


        /// <summary>
        /// Builds a new instance on each access. Record equality matches it only for code 0, code
        /// string Ok, null message and null data.
        /// </summary>
        public static LogicError Ok => new(codeAsString: "Ok", code: 0);


        [JsonProperty("code")]             public int     Code         { get; set; }
        [JsonProperty("code_as_string")]   public string? CodeAsString { get; set; }
        [JsonProperty("message")]          public string? Message      { get; set; }
        [JsonProperty("data")]             public object? Data         { get; set; }


        /// <summary>
        /// Data is left out of the hash while record equality still compares it, so errors
        /// differing only in Data share a hash code yet compare unequal.
        /// </summary>
        public override int GetHashCode() => HashCode.Combine(Code, CodeAsString, Message);
    }
}
