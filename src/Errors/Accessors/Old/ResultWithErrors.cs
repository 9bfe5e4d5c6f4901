/*
 * Carries an optional result value together with a LogicErrorContainer, and exposes the
 * container's success flags and errors through read-only properties. The generic class stores the
 * container reference it is given and forwards every Add to it. Errors added later therefore
 * change IsOk, TopError and Errors on that same instance. The non-generic static class, and the
 * generic class's own FromErrors and FromResult, only build new instances. None of them reads or
 * changes the instance they are called on.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using JetBrains.Annotations;

using Cyvatra.Libraries.CSharp.Server.Errors.Models;
using Cyvatra.Libraries.CSharp.Server.Errors.Old;


namespace Cyvatra.Libraries.CSharp.Server.Errors.Accessors.Old
{
    [Obsolete("This class is obsolete. Use `ResultAccessor` instead.")]
    [PublicAPI]
    public sealed class ResultWithErrors<TResultData>
    {
        /// <summary>
        /// Never replaced after construction. Add mutates it in place, and a container passed to a
        /// constructor is stored as is, so other holders of that container see the same errors.
        /// </summary>
        private readonly LogicErrorContainer _errors;


        /// <summary>
        /// Each access of LogicErrorContainer.Ok builds a fresh container, so results made this way
        /// never share an error list.
        /// </summary>
        public ResultWithErrors() : this(default, LogicErrorContainer.Ok)    { }
        public ResultWithErrors(TResultData   result)                       : this(result, LogicErrorContainer.Ok) {}


        public ResultWithErrors(LogicErrorContainer container)                                   : this(default,  container) {}
        /// <summary>
        /// The container starts with an Ok entry and then receives these errors, so passing no
        /// errors still gives IsOk true.
        /// </summary>
        public ResultWithErrors(params LogicError[]  errors) : this(default, new LogicErrorContainer(errors)) {}


        public ResultWithErrors(TResultData? result, LogicErrorContainer errors)
        {
            _errors = errors;
            Result  = result;
        }


        [Obsolete("This property is obsolete. Use `Data` instead.")] public TResultData? Result { get; }
        /// <summary>
        /// Returns the same value as Result, which is set once in the constructor and cannot change
        /// afterwards.
        /// </summary>
        public TResultData? Data       { get                                                                                                   => Result;        }
        public bool   IsOk      { get                                                                                                   => _errors.IsOk;  }
        public bool   HasErrors { get                                                                                                   => _errors.HasErrors;  }
        public LogicError      TopError { get                                                                                                   => _errors.TopError;  }
        public LogicError[]    Errors   { get                                                                                                   => _errors.Errors; }
        public void Add(params LogicError[]                             errors)                                                                 => Add(errors.AsEnumerable());
        public void Add(IEnumerable<LogicError> errors) { foreach (LogicError? error in errors) _errors.Add(error); }

        /// <summary>
        /// Adds a copy of error whose Data is replaced by id, leaving the passed error unchanged. A
        /// null id gives a copy with null Data.
        /// </summary>
        public void Add(LogicError error, IdContainer? id)                                        => Add(new LogicError(error, id));


        public ResultWithErrors<TResultData> FromErrors(params LogicError[]                                 errors)    => FromErrors(errors.AsEnumerable());
        public ResultWithErrors<TResultData> FromErrors(IEnumerable<LogicError> errors) => FromErrors(new LogicErrorContainer(errors));
        public ResultWithErrors<TResultData> FromErrors(LogicErrorContainer container)             => new(container);

        public ResultWithErrors<TResultData> FromResult(TResultData result) => new(result);
    }


    [Obsolete("This class is obsolete. Use `ResultAccessor` instead.")]
    [PublicAPI]
    public static class ResultWithErrors
    {
        public static ResultWithErrors<TResultData> Build  <TResultData>()                                     => new();
        public static ResultWithErrors<TResultData> From   <TResultData>(TResultData               result) => FromResult<TResultData>(result);
        public static ResultWithErrors<TResultData> From   <TResultData>(params LogicError[]       errors) => FromErrors<TResultData>(errors.AsEnumerable());
        public static ResultWithErrors<TResultData> From   <TResultData>(IEnumerable<LogicError> errors) => FromErrors<TResultData>(errors);
        public static ResultWithErrors<TResultData> FromResult <TResultData>(TResultData result) => new(result, LogicErrorContainer.Ok);

        public static ResultWithErrors<TResultData> FromErrors <TResultData>(params LogicError[] errors) => FromErrors<TResultData>(errors.AsEnumerable());
        public static ResultWithErrors<TResultData> FromErrors <TResultData>(IEnumerable<LogicError>        errors) => new(default, new LogicErrorContainer(errors));
    }
}
