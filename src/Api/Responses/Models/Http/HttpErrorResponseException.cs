using System;

namespace Cyvatra.Libraries.CSharp.Server.Api.Responses.Models.Http
{
    /// <summary>
    /// Исключение, для ошибок с телом <see cref="HttpErrorResponse"/>.
    /// </summary>
    public class HttpErrorResponseException : Exception
    {
        /// <summary>
        /// Создать исключение для ошибок с телом <see cref="HttpErrorResponse"/>.
        /// </summary>
        /// <param name="response">Ответ с ошибкой.</param>
        public HttpErrorResponseException(HttpErrorResponse response)
        {
            // A null response is rejected here, so the middleware can read Response without a null
            // check.
            if (null == response)
            {
                throw new ArgumentNullException(nameof(response));
            }

            Response = response;
        }

        /// <summary>
        /// Ответ.
        /// </summary>
        public HttpErrorResponse Response { get; set; }
    }
}
