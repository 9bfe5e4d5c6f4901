using System;
using System.Collections.Generic;
using System.Linq;

namespace Cyvatra.Libraries.CSharp.Server.Api.Responses.Models.Logic
{
    /// <summary>
    /// Container for logic errors and result.
    /// Provide library API.
    /// </summary>
    [Obsolete("This is obsolete class. Use `ResultAccessor` instead.")]
    public static class ResultAccessor
    {
        /// <summary>
        /// Create object result without initial result.
        /// </summary>
        /// <typeparam name="T">Type value that will be returned.</typeparam>
        /// <returns><see cref="ResultWithErrors{T}"/> without result.</returns>
        public static ResultWithErrors<T> Build<T>() => new ResultWithErrors<T>();

        /// <summary>
        /// Create object result with initial result.
        /// </summary>
        /// <typeparam name="T">Type value that will be returned.</typeparam>
        /// <param name="result">Value result.</param>
        /// <returns><see cref="ResultWithErrors{T}"/> with result.</returns>
        public static ResultWithErrors<T> From<T>(T result)
            => FromResult(result);

        /// <summary>
        /// Create object result with initial collection of errors
        /// </summary>
        /// <typeparam name="T">Type value that will be returned.</typeparam>
        /// <param name="errors">Collection of errors.</param>
        /// <returns><see cref="ResultWithErrors{T}"/> with errors.</returns>
        public static ResultWithErrors<T> From<T>(params LogicError[] errors)
            => FromErrors<T>(errors.AsEnumerable());

        /// <summary>
        /// Create object result with initial collection of errors
        /// </summary>
        /// <typeparam name="T">Type value that will be returned.</typeparam>
        /// <param name="errors">Collection of errors.</param>
        /// <returns><see cref="ResultWithErrors{T}"/> with errors.</returns>
        public static ResultWithErrors<T> From<T>(IEnumerable<LogicError> errors)
            => FromErrors<T>(errors);

        /// <summary>
        /// Create object result with initial result.
        /// </summary>
        /// <typeparam name="T">Type value that will be returned.</typeparam>
        /// <param name="result">Value result.</param>
        /// <returns><see cref="ResultWithErrors{T}"/> with result.</returns>
        public static ResultWithErrors<T> FromResult<T>(T result)
            => new ResultWithErrors<T>(result, LogicErrorContainer.Ok);

        /// <summary>
        /// Create object result with initial collection of errors
        /// </summary>
        /// <typeparam name="T">Type value that will be returned.</typeparam>
        /// <param name="errors">Collection of errors.</param>
        /// <returns><see cref="ResultWithErrors{T}"/> with errors.</returns>
        public static ResultWithErrors<T> FromErrors<T>(params LogicError[] errors)
            => FromErrors<T>(errors.AsEnumerable());

        /// <summary>
        /// Create object result with initial collection of errors
        /// </summary>
        /// <typeparam name="T">Type value that will be returned.</typeparam>
        /// <param name="errors">Collection of errors.</param>
        /// <returns><see cref="ResultWithErrors{T}"/> with errors.</returns>
        public static ResultWithErrors<T> FromErrors<T>(IEnumerable<LogicError> errors)
            => new ResultWithErrors<T>(default(T), new LogicErrorContainer(errors));
    }
}
