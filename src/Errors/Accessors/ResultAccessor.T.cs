/*
 * Pairs an optional data value with a LogicErrorsSet. IsOk, HasErrors, TopError and Errors are
 * read live from the set, so an Add after construction shows up in them at once.
 */
using System.Collections.Generic;
using System.Linq;

using JetBrains.Annotations;

using Cyvatra.Libraries.CSharp.Server.Errors.Models;


namespace Cyvatra.Libraries.CSharp.Server.Errors.Accessors
{
    [PublicAPI]
    public sealed class ResultAccessor<TResultData>
    {
        private readonly LogicErrorsSet _errors;


        public ResultAccessor() : this(default, LogicErrorsSet.Ok) {}


        public ResultAccessor(TResultData? data) : this(data, LogicErrorsSet.Ok) {}
        /// <summary>
        /// Takes only the container's non-Ok errors and builds a new set from them through
        /// LogicErrorsSet's implicit conversion from an array. Later changes to the old container
        /// do not reach this accessor.
        /// </summary>
        public ResultAccessor(Cyvatra.Libraries.CSharp.Server.Errors.Old.LogicErrorContainer container) : this(default, container.Errors) {}


        /// <summary>
        /// Stores the given set itself rather than a copy, so errors added here are also added for
        /// every other holder of that set.
        /// </summary>
        public ResultAccessor(LogicErrorsSet container)                     : this(default,          container) {}
        public ResultAccessor(params LogicError[]  errors)                  : this(default, new LogicErrorsSet(errors)) {}
        public ResultAccessor(IEnumerable<LogicError>  errors) : this(default, new LogicErrorsSet(errors)) {}


        public ResultAccessor(TResultData? data, LogicErrorsSet errors)
        {
            _errors = errors;
            Data    = data;
        }


        public TResultData? Data       { get; }
        public bool         IsOk       => _errors.IsOk;
        public bool         HasErrors  => _errors.HasErrors;
        public LogicError   TopError   => _errors.TopError;
        public LogicError[] Errors     => _errors.Errors;


        public void Add(params LogicError[] errors) => Add(errors.AsEnumerable());


        public void Add(IEnumerable<LogicError> errors)
        {
            foreach (LogicError error in errors) _errors.Add(error);
        }


        public void Add(LogicError error, IdContainer? id) => Add(new LogicError(error, id));
    }
}
