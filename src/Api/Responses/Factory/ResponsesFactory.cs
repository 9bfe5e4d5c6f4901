using System.Collections.Generic;
using System.Net;
using Cyvatra.Libraries.CSharp.Server.Api.Responses.Factory;
using Cyvatra.Libraries.CSharp.Server.Api.Responses.Models.Http;
using Cyvatra.Libraries.CSharp.Server.Api.Responses.Models.Logic;
using Cyvatra.Libraries.CSharp.Server.Api.Responses.Models.Success;
using Cyvatra.Libraries.CSharp.Server.Errors;
using Cyvatra.Libraries.CSharp.Server.Errors.Old;
using Microsoft.AspNetCore.Http;
using LogicError = Cyvatra.Libraries.CSharp.Server.Errors.LogicError;
using LogicErrorsSet = Cyvatra.Libraries.CSharp.Server.Errors.LogicErrorsSet;
using LogicErrorContainer = Cyvatra.Libraries.CSharp.Server.Errors.Old.LogicErrorContainer;
using Microsoft.AspNetCore.Mvc;

namespace Cyvatra.Libraries.CSharp.Server.Api.Responses.Factory
{
    /// <summary>
    /// Класс предназначен для создания результатов выполнения запросов к проекту.
    /// </summary>
    public class ResponsesFactory
    {
        public ResponsesFactory(HttpContext context = null)
        {
            // The context, possibly null, is passed on to the exception factory, so every error
            // result built below depends on the same context given here.
            Exceptions = new ResponsesAsExceptionsFactory(context);
        }

        // Экземпляр класса с методами-фабриками, генерящими соответствующие исключения для ответов не из 2xx класса.
        public ResponsesAsExceptionsFactory Exceptions { get; }

        /// <summary>
        /// Успешный (200 OK) результат выполнения запроса.
        /// Представляет из себя результат ответа с HTTP-кодом ответа <see cref="HttpStatusCode.OK"/>.
        /// </summary>
        /// <param name="data">Объект, возвращаемый клиенту в ответе.</param>
        /// <returns>Результат ответа.</returns>
        public ActionResult Ok(object data = null)
        {
            // data defaults to null, so Ok() without arguments returns 200 with an empty body.
            return CustomSuccessResponse(HttpStatusCode.OK, data);
        }

        /// <summary>
        /// Успешный (201 Created) результат выполнения запроса.
        /// Представляет из себя результат ответа с HTTP-кодом ответа <see cref="HttpStatusCode.Created"/>.
        /// </summary>
        /// <param name="data">Объект, возвращаемый клиенту в ответе.</param>
        /// <returns>Результат ответа.</returns>
        public ActionResult Created(object data)
        {
            return CustomSuccessResponse(HttpStatusCode.Created, data);
        }

        /// <summary>
        /// Успешный (202 Accepted) результат выполнения запроса.
        /// Представляет из себя результат ответа с HTTP-кодом ответа <see cref="HttpStatusCode.Accepted"/>.
        /// </summary>
        /// <param name="data">Объект, возвращаемый клиенту в ответе.</param>
        /// <returns>Результат ответа.</returns>
        public ActionResult Accepted(object data = null)
        {
            return CustomSuccessResponse(HttpStatusCode.Accepted, data);
        }
        
        /// <summary>
        /// Успешный (204 No Content) результат выполнения запроса.
        /// Представляет из себя результат ответа с HTTP-кодом ответа <see cref="HttpStatusCode.NoContent"/>.
        /// </summary>
        /// <returns>Результат ответа.</returns>
        public ActionResult NoContent()
        {
            // Data is always null here so that a 204 carries no body.
            return CustomSuccessResponse(HttpStatusCode.NoContent, null);
        }

        /// <summary>
        /// Успешный результат выполнения запроса с возможностью указания собственного HTTP-кода и тела ответа.
        /// </summary>
        /// <param name="statusCode">HTTP-код результата выполнения запроса.</param>
        /// <param name="data">Объект, возвращаемый клиенту в ответе.</param>
        /// <returns>Результат ответа.</returns>
        public ActionResult CustomSuccessResponse(HttpStatusCode statusCode, object data = null)
        {
            // Every success helper funnels through here; the status code is not checked, so any
            // code, including non-2xx, can be wrapped as a success.
            return new SuccessResult(statusCode, data);
        }

        /// <summary>
        /// Ошибка (400 Bad request) результат выполнения запроса.
        /// Представляет из себя результат ответа с HTTP-кодом ответа <see cref="BadRequestResult"/>.
        /// </summary>
        /// <param name="message">Сообщение с описания проблемы.</param>
        /// <param name="data">Объект, возвращаемый клиенту в ответе.</param>
        /// <returns>Результат ответа.</returns>
        public ActionResult BadRequest(string message = null, object data = null)
        {
            // Error responses are first built as exceptions and only their Response is turned into
            // a result, so the body returned here matches what a thrown exception from Exceptions
            // would carry.
            var e = Exceptions.BadRequest(message, data);
            return CustomHttpError(e);
        }

        /// <summary>
        /// Ошибка (401 Unauthorized) результат выполнения запроса.
        /// Представляет из себя результат ответа с HTTP-кодом ответа <see cref="UnauthorizedResult"/>.
        /// </summary>
        /// <param name="message">Сообщение с описания проблемы.</param>
        /// <param name="data">Объект, возвращаемый клиенту в ответе.</param>
        /// <returns>Результат ответа.</returns>
        public ActionResult Unauthorized(string message = null, object data = null)
        {
            var e = Exceptions.Unauthorized(message, data);
            return CustomHttpError(e);
        }

        /// <summary>
        /// Ошибка (403 Forbidden) результат выполнения запроса.
        /// Представляет из себя результат ответа с HTTP-кодом ответа <see cref="HttpStatusCode.Forbidden"/>.
        /// </summary>
        /// <param name="message">Сообщение с описания проблемы.</param>
        /// <param name="data">Объект, возвращаемый клиенту в ответе.</param>
        /// <returns>Результат ответа.</returns>
        public ActionResult Forbidden(string message = null, object data = null)
        {
            var e = Exceptions.Forbidden(message, data);
            return CustomHttpError(e);
        }

        /// <summary>
        /// Ошибка (404 Not Found) результат выполнения запроса.
        /// Представляет из себя результат ответа с HTTP-кодом ответа <see cref="NotFoundResult"/>.
        /// </summary>
        /// <param name="message">Сообщение с описания проблемы.</param>
        /// <param name="data">Объект, возвращаемый клиенту в ответе.</param>
        /// <returns>Результат ответа.</returns>
        public ActionResult NotFound(string message = null, object data = null)
        {
            var e = Exceptions.NotFound(message, data);
            return CustomHttpError(e);
        }

        /// <summary>
        /// Ошибка результат выполнения запроса с возможностью указания только HTTP-кода результата выполнения запроса.
        /// </summary>
        /// <param name="statusCode">HTTP-код результата выполнения запроса.</param>
        /// <param name="statusCodeAsString">HTTP-код результата выполнения запроса в формате `string`.</param>
        /// <param name="message">Сообщение с описанием проблемы.</param>
        /// <param name="data">Объект, возвращаемый клиенту в ответе.</param>
        /// <returns>Результат ответа.</returns>
        public ActionResult CustomHttpError(HttpStatusCode statusCode, string statusCodeAsString = null, string message = null, object data = null)
        {
            // Builds the exception with any status code, including 2xx ones; nothing here
            // restricts the code to the error range.
            var e = Exceptions.CustomErrorResponse(statusCode, statusCodeAsString, message, data);
            return CustomHttpError(e);
        }

        /// <summary>
        /// Ошибка результата выполнения запроса с возможностью задания произвольного HTTP-кода ответа
        /// и тела для ответа с этим HTTP-кодом.
        /// </summary>
        /// <returns>Результат ответа.</returns>
        private ActionResult CustomHttpError(HttpErrorResponseException exception)
        {
            // Only the Response of the exception is used; the exception itself is never thrown on
            // this path.
            return new HttpErrorResult(exception.Response);
        }
        
        /// <summary>
        /// Ошибка результата выполнения запроса с возможностью задания кода и описания ошибки логики.
        /// Представляет из себя результат ответа с HTTP-кодом ответа <see cref="HttpStatusCode.Conflict"/>.
        /// </summary>
        /// <param name="code">Код ошибки логики. Может использоваться для обработки конкретных ошибок логики в клиенте.</param>
        /// <param name="codeAsString">Код ошибки логики в формате `string`.</param>
        /// <param name="message">Сообщение с описанием проблемы.</param>
        /// <param name="data">Объект, возвращаемый в теле ответа.</param>
        /// <returns>Результат ответа.</returns>
        public ActionResult LogicError(int code = -1, string codeAsString = null, string message = null, object data = null)
        {
            // Defaults of -1 and null let a caller send a logic error with only a message or only
            // data; this overload never checks for emptiness and always yields an error result.
            return new LogicErrorResult(code, codeAsString, message, data);
        }
        
        /// <summary>
        /// Ошибка результата выполнения запроса с возможностью задания одной ошибки логики по их обязательным полям.
        /// </summary>
        /// <param name="error">Ошибка логики с обязательными полями.</param>
        /// <param name="data">Объект, возвращаемый в теле ответа.</param>
        /// <returns>Результат ответа.</returns>
        public ActionResult LogicError(LogicError error, object data)
        {
            // The given error is copied into a new LogicError together with data, so the returned
            // result carries the extra body while the passed error object is left as given.
            return new LogicErrorResult(new LogicError(error, data));
        }
        
        /// <summary>
        /// Ошибка результата выполнения запроса с возможностью задания произвольного массива
        /// ошибок логики по их обязательным полям.
        /// </summary>
        /// <param name="errors">Произвольный массив ошибок логики с обязательными полями.</param>
        /// <returns>Результат ответа.</returns>
        public ActionResult LogicError(params LogicError[] errors)
        {
            // The params array is wrapped into a LogicErrorsSet so that an empty call goes through
            // the same empty-set check as every other overload.
            return LogicError(new LogicErrorsSet(errors));
        }

        /// <summary>
        /// Ошибка результата выполнения запроса с возможностью задания последовательности
        /// ошибок логики по их обязательным полям.
        /// </summary>
        /// <param name="errors">Последовательность ошибок логики с обязательными полями.</param>
        /// <returns>Результат ответа.</returns>
        public ActionResult LogicError(IEnumerable<LogicError> errors)
        {
            // Same route as the params overload; the sequence is handed to LogicErrorsSet, so the
            // empty-set rule applies here too.
            return LogicError(new LogicErrorsSet(errors));
        }
        
        /// <summary>
        /// Ошибка результата выполнения запроса с возможностью задания ошибок логики из контейнера ошибок логики.
        /// </summary>
        /// <param name="container">Контейнер ошибок с ошибками логики.</param>
        /// <returns>Результат ответа.</returns>
        [System.Obsolete("Method is obsolete. Use method with passing `LogicErrorsSet`.")]
        public ActionResult LogicError(LogicErrorContainer container)
        {
            // Forwards the container's errors to the sequence overload, so an empty container also
            // yields 204 rather than an error result.
            return LogicError(container.Errors);
        }

        /// <summary>
        /// Ошибка результата выполнения запроса с возможностью задания ошибок логики из множества ошибок логики.
        /// </summary>
        /// <param name="container">Множество ошибок логики с описанием ошибок.</param>
        /// <returns>Результат ответа.</returns>
        public ActionResult LogicError(LogicErrorsSet container)
        {
            // An empty set is not an error: with no logic errors the caller gets 204 No Content
            // instead of a conflict body, so an empty array or sequence passed to the overloads
            // above also ends here.
            if (container.HasErrors)
            {
                return new LogicErrorResult(container.Errors);
            }

            return NoContent();
        }

  
        /// <summary>
        /// Ошибка (500 Internal Sever Error) результат выполнения запроса.
        /// Представляет из себя результат ответа с HTTP-кодом ответа <see cref="HttpStatusCode.InternalServerError"/>.
        /// </summary>
        /// <param name="message">Сообщение с описания проблемы.</param>
        /// <param name="data">Объект, возвращаемый клиенту в ответе.</param>
        /// <returns>Результат ответа.</returns>
        public ActionResult InternalServerError(string message = null, object data = null)
        {
            // Follows the same exception-then-result path as the other HTTP errors, so the 500
            // body has the shared error layout.
            var e = Exceptions.InternalServerError(message, data);
            return CustomHttpError(e);
        }
    }
}
