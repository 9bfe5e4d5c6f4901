/*
 * Collects logic errors in insertion order and treats any entry unequal to LogicError.Ok as an
 * error. Each instance starts with one Ok entry, which the read properties filter out, so IsOk is
 * always the opposite of HasErrors.
 */
using System.Collections.Generic;
using System.Linq;

using JetBrains.Annotations;

using Cyvatra.Libraries.CSharp.Server.Errors.Models;


namespace Cyvatra.Libraries.CSharp.Server.Errors
{
    [PublicAPI]
    public sealed class LogicErrorsSet
    {
        private readonly List<LogicError> _errors;


        public LogicErrorsSet()
        {
            _errors = new List<LogicError>();
            Add(LogicError.Ok);
        }


        public LogicErrorsSet(params LogicError[] errors) : this(errors.AsEnumerable()) {}


        public LogicErrorsSet(IEnumerable<LogicError> errors) : this() => Add(errors);


        public bool        IsOk        => _errors.All(e => LogicError.Ok == e);
        public bool        HasErrors   => _errors.Any(e => LogicError.Ok != e);
        /// <summary>
        /// Returns the earliest added error; for example, after adding A then B it is A. With no
        /// errors it falls back to a fresh Ok.
        /// </summary>
        public LogicError  TopError    => _errors.FirstOrDefault(e => LogicError.Ok != e) ?? LogicError.Ok;
        /// <summary>
        /// Builds a new array on each read, so changing the returned array never changes the set.
        /// </summary>
        public LogicError[]  Errors     => _errors.Where(e => LogicError.Ok != e).ToArray();


        public void Add(params LogicError[] errors) => Add(errors.AsEnumerable());


        public void Add(IEnumerable<LogicError>? errors)
        {
            // A null sequence is ignored instead of throwing.
            if (errors == null) return;


            _errors.AddRange(errors);
        }


        public void Add(LogicError error, IdContainer? id) => Add(new LogicError(error, id));


        public static LogicErrorsSet Ok => new(LogicError.Ok);


        /// <summary>
        /// Adds to the left operand itself and returns it, so a + e also changes a.
        /// </summary>
        public static LogicErrorsSet operator +(LogicErrorsSet container, LogicError               error)
        {
            container.Add(error);
            return container;
        }
        public static implicit operator        LogicErrorsSet (LogicError                          error) => new(error);
        public static implicit operator        LogicErrorsSet (LogicError[]                        errors) => new(errors);
    }
}
