/*
 * Older pairing of a result of type T with a LogicErrorContainer, kept with the same shape as
 * ResultAccessor. Constructors fill in a default value or an Ok container, status members forward
 * to the container, and the static class builds instances from a value or from errors. Result
 * holds the value, and Data is a second name for it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cyvatra.Libraries.CSharp.Server.Api.Responses.Models.Logic.Tools;

namespace Cyvatra.Libraries.CSharp.Server.Api.Responses.Models.Logic
{
    [Obsolete("This class is obsolete. Use `ResultAccessor` instead.")]
    public class ResultWithErrors<T>
    {
        /// <summary>
        /// LogicErrorContainer.Ok returns a fresh container on each read, so errors added to one
        /// instance stay in that instance.
        /// </summary>
        private readonly LogicErrorContainer _errors;

        public ResultWithErrors()
            : this(default!, LogicErrorContainer.Ok)
        {
        }

        public ResultWithErrors(T result)
            : this(result, LogicErrorContainer.Ok)
        {
        }

        public ResultWithErrors(LogicErrorContainer container)
            : this(default!, container)
        {
        }

        public ResultWithErrors(params LogicError[] errors)
            : this(default!, new LogicErrorContainer(errors))
        {
        }

        public ResultWithErrors(T result, LogicErrorContainer errors)
        {
            _errors = errors;
            Result = result;
        }

        // ReSharper disable once MemberCanBeProtected.Global
        // ReSharper disable once UnusedMember.Global
        [Obsolete("This property is obsolete. Use `Data` instead.")]
        public T Result { get; set; }
        /// <summary>
        /// Reads and writes go through Result, so both names always show the same value.
        /// </summary>
        public T Data
        {
            get => Result;
            set => Result = value;
        }
        /// <summary>
        /// The container starts with Ok entries, and these members skip anything equal to
        /// LogicError.Ok, so an instance built from errors alone reports IsOk as true only when
        /// every given error is Ok.
        /// </summary>
        public bool IsOk => _errors.IsOk;
        public bool HasErrors => _errors.HasErrors;
        public LogicError TopError => _errors.TopError;
        public LogicError[] Errors => _errors.Errors;

        public void Add(params LogicError[] errors)
        {
            Add(errors.AsEnumerable());
        }
        public void Add(IEnumerable<LogicError> errors)
        {
            foreach (var error in errors)
            {
                _errors.Add(error);
            }
        }
        /// <summary>
        /// The new error keeps the source's code, code string and message and carries id as its
        /// Data.
        /// </summary>
        public void Add(LogicError error, IdContainer id)
        {
            Add(new LogicError(error, id));
        }

        /// <summary>
        /// Each FromErrors and FromResult builds a new instance; the current Result and errors are
        /// dropped.
        /// </summary>
        public ResultWithErrors<T> FromErrors(params LogicError[] errors)
        {
            return FromErrors(errors.AsEnumerable());
        }
        public ResultWithErrors<T> FromErrors(IEnumerable<LogicError> errors)
        {
            return FromErrors(new LogicErrorContainer(errors));
        }
        public ResultWithErrors<T> FromErrors(LogicErrorContainer container) => new ResultWithErrors<T>(container);
        public ResultWithErrors<T> FromResult(T result) => new ResultWithErrors<T>(result);
    }

    [Obsolete("This class is obsolete. Use `ResultAccessor` instead.")]
    public static class ResultWithErrors
    {
        public static ResultWithErrors<T> Build<T>() => new ResultWithErrors<T>();
        public static ResultWithErrors<T> From<T>(T result) => FromResult(result);
        public static ResultWithErrors<T> From<T>(params LogicError[] errors) => FromErrors<T>(errors.AsEnumerable());
        public static ResultWithErrors<T> From<T>(IEnumerable<LogicError> errors) => FromErrors<T>(errors);
        public static ResultWithErrors<T> FromResult<T>(T result) => new ResultWithErrors<T>(result, LogicErrorContainer.Ok);
        public static ResultWithErrors<T> FromErrors<T>(params LogicError[] errors) => FromErrors<T>(errors.AsEnumerable());
        /// <summary>
        /// Result is left at default(T), so callers should check IsOk or HasErrors before reading
        /// Data.
        /// </summary>
        public static ResultWithErrors<T> FromErrors<T>(IEnumerable<LogicError> errors)
            => new ResultWithErrors<T>(default!, new LogicErrorContainer(errors));
    }
}
