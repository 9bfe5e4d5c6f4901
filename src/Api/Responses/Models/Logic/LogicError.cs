using System;
using System.Collections.Generic;
using System.Linq;
using Cyvatra.Libraries.CSharp.Server.Api.Responses.Models.Logic.Tools;
using Newtonsoft.Json;

namespace Cyvatra.Libraries.CSharp.Server.Api.Responses.Models.Logic
{
    /// <summary>
    /// Record equality compares Code, CodeAsString, Message and Data, so two errors with the same
    /// code but different Data are not equal, and an "Ok" with attached data no longer counts as
    /// Ok.
    /// </summary>
    public record LogicError
    {
        public LogicError(int code = -1, 
                          string? codeAsString = null,
                          string? message = null, 
                          object? data = null)
        {
            Code = code;
            CodeAsString = codeAsString;
            Message = message;
            Data = data;
        }

        /// <summary>
        ///     Gets object that contains information about
        ///     what exactly gone wrong in the system.
        ///     In case of general error, only `Message` will have a value.
        ///     Custom error codes can be provided in a system.
        /// </summary>
        [JsonProperty("code")]
        public int Code { get; set; }

        /// <summary>
        ///     Gets a human readable error code that should help to figure out the nature 
        ///     of the error without looking looking up the number id.
        /// </summary>
        [JsonProperty("code_as_string")]
        public string? CodeAsString { get; set; }

        /// <summary>
        ///     Gets or sets a message - a lengthy description of what could have gone wrong.
        ///     The value of this property can be shown to the client.
        ///     It might contain some sensitive information. Be careful when you
        ///     put something intp the message.
        /// </summary>
        [JsonProperty("message")]
        public string? Message { get; set; }

        /// <summary>
        ///     Gets or sets any additional information that can help to better perceive
        ///     the response.
        /// </summary>
        [JsonProperty("data")]
        public object? Data { get; set; }

        /// <summary>
        /// Copies the code, readable code and message from the source and replaces its Data, so the
        /// result no longer equals the source when the data differs.
        /// </summary>
        public LogicError(LogicError source, object? data)
            : this(source.Code, source.CodeAsString, source.Message, data)
        {
        }

        /// <summary>
        /// A new instance on every access, but record value equality means it still compares equal
        /// to any other code 0 "Ok" error with no message and no data.
        /// </summary>
        public static LogicError Ok => new LogicError(code: 0, codeAsString: "Ok");

        /// <summary>
        /// Only hashes Code, CodeAsString and Message, which stays consistent with equality because
        /// equal records also agree on these three; errors differing only in Data share a hash.
        /// </summary>
        public override int GetHashCode()
        {
            return HashCode.Combine(Code, CodeAsString, Message);
        }
    }

    [Obsolete("This is obsolete class. Use `LogicErrorsSet` instead.")]
    public class LogicErrorContainer
    {
        private readonly List<LogicError> _errors;
        public LogicErrorContainer()
        {
            // The list always starts with one Ok entry, so it is never empty; the properties below
            // filter Ok entries out instead of relying on an empty list.
            _errors = new List<LogicError>();
            Add(LogicError.Ok);
        }

        public LogicErrorContainer(params LogicError[] errors) 
            : this(errors.AsEnumerable())
        {
        }

        public LogicErrorContainer(IEnumerable<LogicError>? errors)
            : this()
        {
            if (errors is null)
            {
                return;
            }

            foreach (var error in errors)
            {
                Add(error);
            }
        }

        /// <summary>
        /// True when every entry equals Ok, including the seeded one; any added non-Ok error turns
        /// it false.
        /// </summary>
        public bool IsOk => _errors.All(e => LogicError.Ok == e);
        public bool HasErrors => _errors.Any(e => LogicError.Ok != e);
        /// <summary>
        /// Returns the first non-Ok error in insertion order, or a fresh Ok when there is none, so
        /// callers never get null.
        /// </summary>
        public LogicError TopError => _errors.FirstOrDefault(e => LogicError.Ok != e) ?? LogicError.Ok;
        public LogicError[] Errors => _errors.Where(e => LogicError.Ok != e).ToArray();

        public void Add(params LogicError[] errors)
        {
            Add(errors.AsEnumerable());
        }

        public void Add(IEnumerable<LogicError>? errors)
        {
            if (errors is null)
            {
                return;
            }

            foreach (var error in errors)
            {
                _errors.Add(error);
            }
        }

        public void Add(LogicError error, IdContainer id)
        {
            Add(new LogicError(error, id));
        }

        public static LogicErrorContainer Ok => new LogicErrorContainer(LogicError.Ok);

        /// <summary>
        /// Mutates and returns the left operand, so "a + e" also changes a.
        /// </summary>
        public static LogicErrorContainer operator +(LogicErrorContainer container, LogicError error)
        {
            container.Add(error);
            return container;
        }
    }

    public class LogicErrorsSet
    {
        private readonly List<LogicError> _errors;
        public LogicErrorsSet()
        {
            // Seeded with Ok for the same reason as the older container: Errors, TopError and IsOk
            // all skip Ok entries.
            _errors = new List<LogicError>();
            Add(LogicError.Ok);
        }

        public LogicErrorsSet(params LogicError[] errors) 
            : this(errors.AsEnumerable())
        {
        }

        public LogicErrorsSet(IEnumerable<LogicError>? errors)
            : this()
        {
            if (errors is null)
            {
                return;
            }

            foreach (var error in errors)
            {
                Add(error);
            }
        }

        public bool IsOk => _errors.All(e => LogicError.Ok == e);
        public bool HasErrors => _errors.Any(e => LogicError.Ok != e);
        public LogicError TopError => _errors.FirstOrDefault(e => LogicError.Ok != e) ?? LogicError.Ok;
        public LogicError[] Errors => _errors.Where(e => LogicError.Ok != e).ToArray();

        public void Add(params LogicError[] errors)
        {
            Add(errors.AsEnumerable());
        }

        public void Add(IEnumerable<LogicError>? errors)
        {
            if (errors is null)
            {
                return;
            }

            foreach (var error in errors)
            {
                _errors.Add(error);
            }
        }

        public void Add(LogicError error, IdContainer id)
        {
            Add(new LogicError(error, id));
        }

        public static LogicErrorsSet Ok => new LogicErrorsSet(LogicError.Ok);

        /// <summary>
        /// Adds to the existing set and returns it, so "set += e" and "set + e" both change the
        /// original set.
        /// </summary>
        public static LogicErrorsSet operator +(LogicErrorsSet container, LogicError error)
        {
            container.Add(error);
            return container;
        }

        /// <summary>
        /// Lets a single error or an array be passed wherever a set is expected; each conversion
        /// builds a new set.
        /// </summary>
        public static implicit operator LogicErrorsSet(LogicError error)
        {
            return new LogicErrorsSet(error);
        }

        public static implicit operator LogicErrorsSet(LogicError[] errors)
        {
            return new LogicErrorsSet(errors);
        }
    }
}
