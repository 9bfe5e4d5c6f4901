using System;

namespace Cyvatra.Libraries.CSharp.Server.Api.Responses.Models.Logic
{
    /// <summary>
    /// Исключение, для ошибок с телом <see cref="LogicErrorResponse"/>.
    /// </summary>
    public class LogicErrorResponseException : Exception
    {
        /// <summary>
        /// Создать исключение для ошибок с телом <see cref="LogicErrorResponse"/>.
        /// </summary>
        /// <param name="response">Ответ с ошибкой.</param>
        public LogicErrorResponseException(LogicErrorResponse response)
        {
            // A null response is rejected here, so the catch handlers in ApiResponseHandling can
            // read Response without a null check.
            if (null == response)
            {
                throw new ArgumentNullException(nameof(response));
            }

            Response = response;
        }

        /// <summary>
        /// Ответ.
        /// </summary>
        public LogicErrorResponse Response { get; }
    }
}
