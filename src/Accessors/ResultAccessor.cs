/*
 * Pairs a value of type T with a LogicErrorsSet so a call can return data and any logic errors
 * together. The generic class holds both and forwards its status queries to the set, and the
 * static class offers factories for the usual cases. Instances are mutable: Data can be set and
 * errors added after construction.
 */
using System.Collections.Generic;
using System.Linq;
using Cyvatra.Libraries.CSharp.Server.Api.Responses.Models.Logic;
using Cyvatra.Libraries.CSharp.Server.Api.Responses.Models.Logic.Tools;

namespace Cyvatra.Libraries.CSharp.Server.Accessors
{
    public class ResultAccessor<T>
    {
        /// <summary>
        /// Each constructor gives its instance a set of its own, because LogicErrorsSet.Ok builds a
        /// new instance on every read, so adding errors here never changes another accessor.
        /// </summary>
        private readonly LogicErrorsSet _errors;
        public ResultAccessor()
            : this(data: default!, errors: LogicErrorsSet.Ok)
        {
        }

        public ResultAccessor(T data)
            : this(data, errors: LogicErrorsSet.Ok)
        {
        }

        public ResultAccessor(LogicErrorsSet container)
            : this(data: default!, container)
        {
        }

        public ResultAccessor(params LogicError[]? errors)
            : this(data: default!, new LogicErrorsSet(errors))
        {
        }

        public ResultAccessor(T data, LogicErrorsSet errors)
        {
            _errors = errors;
            Data = data;
        }

        // ReSharper disable once MemberCanBeProtected.Global
        public T Data { get; set; }
        /// <summary>
        /// The set always starts with LogicError.Ok entries, which these members ignore. For
        /// example, a default accessor holds [Ok, Ok]; after Add(new LogicError(code: 5)), IsOk is
        /// false, HasErrors is true and TopError is the code 5 error.
        /// </summary>
        public bool IsOk => _errors.IsOk;
        public bool HasErrors => _errors.HasErrors;
        public LogicError TopError => _errors.TopError;
        public LogicError[] Errors => _errors.Errors;

        public void Add(params LogicError[]? errors)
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
        /// <summary>
        /// Copies the code, code string and message from error and puts id in Data, leaving the
        /// passed error unchanged.
        /// </summary>
        public void Add(LogicError error, IdContainer id)
        {
            Add(new LogicError(error, id));
        }

        /// <summary>
        /// These return a new accessor; this instance's Data and errors are not carried over.
        /// </summary>
        public ResultAccessor<T> FromErrors(params LogicError[] errors)
        {
            return FromErrors(errors.AsEnumerable());
        }
        public ResultAccessor<T> FromErrors(IEnumerable<LogicError> errors)
        {
            return FromErrors(new LogicErrorsSet(errors));
        }
        public ResultAccessor<T> FromErrors(LogicErrorsSet container) => new ResultAccessor<T>(container);
        public ResultAccessor<T> FromResult(T data) => new ResultAccessor<T>(data);
    }

    public static class ResultAccessor
    {
        public static ResultAccessor<T> Build<T>() => new ResultAccessor<T>();
        public static ResultAccessor<T> From<T>(T data) => FromResult(data);
        public static ResultAccessor<T> From<T>(params LogicError[]? errors) => FromErrors<T>(errors.AsEnumerable());
        public static ResultAccessor<T> From<T>(IEnumerable<LogicError> errors) => FromErrors<T>(errors);
        public static ResultAccessor<T> FromResult<T>(T result) => new ResultAccessor<T>(result, LogicErrorsSet.Ok);
        public static ResultAccessor<T> FromErrors<T>(params LogicError[]? errors) => FromErrors<T>(errors.AsEnumerable()!);

        public static ResultAccessor<T> FromErrors<T>(IEnumerable<LogicError> errors)
            => new ResultAccessor<T>(default!, new LogicErrorsSet(errors));
    }
}
