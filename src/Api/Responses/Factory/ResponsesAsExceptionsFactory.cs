using System;
using System.Linq;
using System.Net;
using System.Collections.Generic;
using Cyvatra.Libraries.CSharp.Server.Errors;
using Cyvatra.Libraries.CSharp.Server.Errors.Old;
using Cyvatra.Libraries.CSharp.Server.Api.Responses.Models.Http;
using Cyvatra.Libraries.CSharp.Server.Api.Responses.Tools;
using Cyvatra.Libraries.CSharp.Server.Api.Responses.Models.Logic;
using Microsoft.AspNetCore.Http;
using LogicError = Cyvatra.Libraries.CSharp.Server.Errors.LogicError;
using LogicErrorsSet = Cyvatra.Libraries.CSharp.Server.Errors.LogicErrorsSet;
using LogicErrorContainer = Cyvatra.Libraries.CSharp.Server.Errors.Old.LogicErrorContainer;

namespace Cyvatra.Libraries.CSharp.Server.Api.Responses.Factory
{
    /// <summary>
    /// Фабрика ответов, как исключений.
    /// </summary>
    public class ResponsesAsExceptionsFactory
    {
        /// <summary>
        /// May be null. Exceptions built then carry no trace ID, and the middleware adds one when
        /// it writes the reply.
        /// </summary>
        private readonly HttpContext _context;

        /// <summary>
        /// Создать фабрику ответов, как исключений.
        /// </summary>
        /// <param name="context">Контекст выполняемого запроса.</param>
        public ResponsesAsExceptionsFactory(HttpContext context = null)
        {
            _context = context;
        }

        /// <summary>
        /// Создать ошибку с кодом <see cref="HttpStatusCode.BadRequest"/>.
        /// </summary>
        /// <param name="message">Сообщение ошибки.</param>
        /// <param name="data">Данные оошибки.</param>
        /// <returns>Исключение, для дальнейшего выбороса.</returns>
        public HttpErrorResponseException BadRequest(
            string message = null,
            object data = null)
        {
            return CustomErrorResponse(
                HttpStatusCode.BadRequest,
                "Bad Request",
                message,
                data);
        }

        /// <summary>
        /// Создать ошибку с кодом <see cref="HttpStatusCode.Unauthorized"/>.
        /// </summary>
        /// <param name="message">Сообщение ошибки.</param>
        /// <param name="data">Данные оошибки.</param>
        /// <returns>Исключение, для дальнейшего выбороса.</returns>
        public HttpErrorResponseException Unauthorized(
            string message = null,
            object data = null)
        {
            return CustomErrorResponse(
                HttpStatusCode.Unauthorized,
                "Unauthorized",
                message,
                data);
        }

        /// <summary>
        /// Создать ошибку с кодом <see cref="HttpStatusCode.Forbidden"/>.
        /// </summary>
        /// <param name="message">Сообщение ошибки.</param>
        /// <param name="data">Данные оошибки.</param>
        /// <returns>Исключение, для дальнейшего выбороса.</returns>
        public HttpErrorResponseException Forbidden(
            string message = null,
            object data = null)
        {
            return CustomErrorResponse(
                HttpStatusCode.Forbidden,
                "Forbidden",
                message,
                data);
        }

        /// <summary>
        /// Создать ошибку с кодом <see cref="HttpStatusCode.NotFound"/>.
        /// </summary>
        /// <param name="message">Сообщение ошибки.</param>
        /// <param name="data">Данные оошибки.</param>
        /// <returns>Исключение, для дальнейшего выбороса.</returns>
        public HttpErrorResponseException NotFound(
            string message = null,
            object data = null)
        {
            return CustomErrorResponse(
                HttpStatusCode.NotFound,
                "Not Found",
                message,
                data);
        }

        /// <summary>
        /// Создать ошибку с кодом <see cref="HttpStatusCode.NotFound"/>.
        /// </summary>
        /// <typeparam name="T">Тип искомой сущности.</typeparam>
        /// <param name="id">Номер искомой сущности.</param>
        /// <param name="entity">Название сущности.</param>
        /// <param name="message">Сообщение ошибки.</param>
        /// <param name="data">Данные оошибки.</param>
        /// <returns>Исключение, для дальнейшего выбороса.</returns>
        public HttpErrorResponseException NotFound<T>(
            object id,
            string entity = "",
            string message = null,
            object data = null)
        {
            entity = PrepareEntityName<T>(entity);
            // With defaults, NotFound<User>(5) gives "Not found User with ID (#5) not found.".
            message = PrepareMessage(message, $"Not found {entity} with ID (#{id}) not found.");
            return CustomErrorResponse(
                HttpStatusCode.NotFound,
                "Not Found",
                message,
                data);
        }

        private static string PrepareEntityName<T>(string entity)
        {
            if (false == string.IsNullOrWhiteSpace(entity))
            {
                return entity;
            }

            // The plain type name is used, without namespace or generic arguments. For example,
            // List<int> gives "List`1".
            return typeof(T).Name;
        }

        private static string PrepareMessage(string message, string @default)
        {
            if (false == string.IsNullOrWhiteSpace(message))
            {
                return message;
            }

            return @default;
        }

        /// <summary>
        /// Создать логическую ошибку.
        /// </summary>
        /// <param name="code">Код.</param>
        /// <param name="codeAsString">Код в виде строки.</param>
        /// <param name="message">Сообщение.</param>
        /// <param name="data">Данные.</param>
        /// <returns>Исключение, для дальнейшего выбороса.</returns>
        public LogicErrorResponseException LogicError(
            int code = -1,
            string codeAsString = null,
            string message = null,
            object data = null)
        {
            // errors is passed as null so that LogicErrorResponse builds its single-entry Errors
            // list itself. No trace ID is set on this path.
            return CustomErrorResponse(
                code,
                codeAsString,
                message,
                data,
                null);
        }

        /// <summary>
        /// Создать логическую ошибку.
        /// </summary>
        /// <param name="error">Логическая ошибка.</param>
        /// <param name="data">Данные.</param>
        /// <returns>Исключение, для дальнейшего выбороса.</returns>
        public LogicErrorResponseException LogicError(LogicError error, object data)
        {
            // Data passed here becomes the Data of the new error built from error.
            var newError = new LogicError(error, data);
            return CustomErrorResponse(
                newError.Code,
                newError.CodeAsString,
                newError.Message,
                newError.Data,
                null);
        }

        /// <summary>
        /// Создать список ошибок.
        /// </summary>
        /// <param name="errors">Логические ошибки.</param>
        /// <returns>Исключение, для дальнейшего выбороса.</returns>
        public LogicErrorResponseException LogicError(params LogicError[] errors)
        {
            return LogicError(new LogicErrorsSet(errors));
        }

        /// <summary>
        /// Создать список ошибок.
        /// </summary>
        /// <param name="errors">Логические ошибки.</param>
        /// <returns>Исключение, для дальнейшего выбороса.</returns>
        public LogicErrorResponseException LogicError(IEnumerable<LogicError> errors)
        {
            return LogicError(new LogicErrorsSet(errors));
        }

        /// <summary>
        /// Создать список ошибок.
        /// </summary>
        /// <param name="container">Список ошибок.</param>
        /// <returns>Исключение, для дальнейшего выбороса.</returns>
        [Obsolete("Method is obsolete. Use method with passing `LogicErrorsSet`.")]
        public LogicErrorResponseException LogicError(LogicErrorContainer container)
        {
            return LogicError(container.Errors);
        }

        /// <summary>
        /// Создать список ошибок.
        /// </summary>
        /// <param name="container">Список ошибок.</param>
        /// <returns>Исключение, для дальнейшего выбороса.</returns>
        public LogicErrorResponseException LogicError(LogicErrorsSet container)
        {
            // An empty set is rejected, because a 422 body needs at least one top error.
            if (container.IsOk)
            {
                throw new ArgumentException("container can't be empty.");
            }

            var firstError = container.TopError;

            // This path builds the response itself, so every error of the set is passed, the top
            // one included, as the single-error constructors list it.
            return CustomErrorResponse(
                firstError.Code,
                firstError.CodeAsString,
                firstError.Message,
                firstError.Data,
                container.Errors);
        }

        /// <summary>
        /// Создать ошибку с кодом <see cref="HttpStatusCode.InternalServerError"/>.
        /// </summary>
        /// <param name="message">Сообщение ошибки.</param>
        /// <param name="data">Данные оошибки.</param>
        /// <returns>Исключение, для дальнейшего выбороса.</returns>
        public HttpErrorResponseException InternalServerError(
            string message = null,
            object data = null)
        {
            return CustomErrorResponse(
                HttpStatusCode.InternalServerError,
                "Internal Server Error",
                message,
                data);
        }

        /// <summary>
        /// Создать кастомную ошибку.
        /// </summary>
        /// <param name="statusCode">Код состояния.</param>
        /// <param name="statusCodeAsString">Код состояния в виде строки или константы.</param>
        /// <param name="message">Сообщение.</param>
        /// <param name="data">Данные.</param>
        /// <returns>Исключение, для дальнейшего выбороса.</returns>
        public HttpErrorResponseException CustomErrorResponse(
            HttpStatusCode statusCode,
            string statusCodeAsString = null,
            string message = null,
            object data = null)
        {
            var response = new HttpErrorResponse(
                statusCode,
                statusCodeAsString,
                message,
                data,
                _context);
            return new HttpErrorResponseException(response);
        }

        /// <summary>
        /// Создать кастомную ошибку.
        /// </summary>
        /// <param name="code">Код.</param>
        /// <param name="codeAsString">Код в виде строки.</param>
        /// <param name="message">Сообщение.</param>
        /// <param name="data">Данные.</param>
        /// <param name="errors">Набор логических ошибок.</param>
        /// <returns>Исключение, для дальнейшего выбороса.</returns>
        public LogicErrorResponseException CustomErrorResponse(
            int code,
            string codeAsString = null,
            string message = null,
            object data = null,
            IEnumerable<LogicError> errors = null)
        {
            LogicErrorResponse response;
            // null means "no extra list", and the response then holds only the given error. A
            // non-null list, even an empty one, is used as the entire errors set.
            if (null == errors)
            {
                response = new LogicErrorResponse(code, codeAsString, message, data);
            }
            else
            {
                response = new LogicErrorResponse
                {
                    TraceId = _context?.PrepareTraceIdentifier(),
                    Code = code,
                    CodeAsString = codeAsString,
                    Message = message,
                    Data = data,
                    Errors = errors,
                };
            }

            return new LogicErrorResponseException(response);
        }
    }
}
