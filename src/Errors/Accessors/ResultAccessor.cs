using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using Newtonsoft.Json;

namespace Cyvatra.Libraries.CSharp.Server.Errors.Accessors
{
    /// <summary>
    ///     Entry point for creating <see cref="ResultAccessor" /> instances
    /// </summary>
    [PublicAPI]
    public static class ResultAccessor
    {
        /// <summary>
        ///     Gets a blank <see cref="ResultAccessor{TResultData}" />
        /// </summary>
        /// <typeparam name="TResultData">The type of data that should be in the result</typeparam>
        /// <returns>The <see cref="ResultAccessor{TResultData}" /> instance</returns>
        public static ResultAccessor<TResultData> Build<TResultData>()
            => new();

        /// <summary>
        ///     Gets a populated <see cref="ResultAccessor{TResultData}" /> based on either a result to return or error to provide
        /// </summary>
        /// <param name="data">The data to provide</param>
        /// <typeparam name="TResultData">The type of data that should be in the result</typeparam>
        /// <returns>The <see cref="ResultAccessor{TResultData}" /> instance</returns>
        public static ResultAccessor<TResultData> From<TResultData>(TResultData data)
            => FromResult(data);

        /// <summary>
        ///     Gets a populated <see cref="ResultAccessor{TResultData}" /> based on either a result to return or error to provide
        /// </summary>
        /// <param name="errors">The errors to provide</param>
        /// <typeparam name="TResultData">The type of data that should be in the result</typeparam>
        /// <returns>The <see cref="ResultAccessor{TResultData}" /> instance</returns>
        public static ResultAccessor<TResultData> From<TResultData>(params LogicError[] errors)
            => FromErrors<TResultData>(errors.AsEnumerable());

        /// <summary>
        ///     Gets a populated <see cref="ResultAccessor{TResultData}" /> based on either a result to return or error to provide
        /// </summary>
        /// <param name="errors">The errors to provide</param>
        /// <typeparam name="TResultData">The type of data that should be in the result</typeparam>
        /// <returns>The <see cref="ResultAccessor{TResultData}" /> instance</returns>
        public static ResultAccessor<TResultData> From<TResultData>(IEnumerable<LogicError> errors)
            => FromErrors<TResultData>(errors);

        /// <summary>
        ///     Gets a populated <see cref="ResultAccessor{TResultData}" /> containing successful data
        /// </summary>
        /// <param name="result">The result to return</param>
        /// <typeparam name="TResultData">The type of data that should be in the result</typeparam>
        /// <returns>The <see cref="ResultAccessor{TResultData}" /> instance</returns>
        public static ResultAccessor<TResultData> FromResult<TResultData>(TResultData result)
            => new(result, LogicErrorsSet.Ok);

        /// <summary>
        ///     Gets a populated <see cref="ResultAccessor{TResultData}" /> containing failed data
        /// </summary>
        /// <param name="errors">The errors to add</param>
        /// <typeparam name="TResultData">The type of data that should be in the result</typeparam>
        /// <returns>The <see cref="ResultAccessor{TResultData}" /> instance</returns>
        public static ResultAccessor<TResultData> FromErrors<TResultData>(params LogicError[] errors)
            => FromErrors<TResultData>(errors.AsEnumerable());

        /// <summary>
        ///     Gets a populated <see cref="ResultAccessor{TResultData}" /> containing failed data
        /// </summary>
        /// <param name="errors">The errors to add</param>
        /// <typeparam name="TResultData">The type of data that should be in the result</typeparam>
        /// <returns>The <see cref="ResultAccessor{TResultData}" /> instance</returns>
        public static ResultAccessor<TResultData> FromErrors<TResultData>(IEnumerable<LogicError> errors)
            => new(default, new LogicErrorsSet(errors));
    }
}
