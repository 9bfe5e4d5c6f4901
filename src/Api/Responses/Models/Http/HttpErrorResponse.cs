using Cyvatra.Libraries.CSharp.Server.Api.Responses.Tools;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;
using System.Net;

namespace Cyvatra.Libraries.CSharp.Server.Api.Responses.Models.Http
{
    /// <summary>
    /// Ошибка Http.
    /// </summary>
    public class HttpErrorResponse
    {
        /// <summary>
        /// Создать ошибку Http.
        /// </summary>
        public HttpErrorResponse()
        {
            // The parameterless form defaults to 400 Bad Request with no trace ID.
            TraceId = null;
            StatusCode = HttpStatusCode.BadRequest;
            StatusCodeAsString = HttpStatusCode.BadRequest.ToString();
            Message = null;
            Data = null;
        }

        /// <summary>
        /// Создать ошибку Http.
        /// </summary>
        /// <param name="statusCode">Код состояния.</param>
        /// <param name="statusCodeAsString">Код состояния в виде строки или константы.</param>
        /// <param name="message">Сообщение.</param>
        /// <param name="data">Данные.</param>
        /// <param name="context">Выполняемый <see cref="HttpContext"/>.</param>
        public HttpErrorResponse(
            HttpStatusCode statusCode,
            string statusCodeAsString = null,
            string message = null,
            object data = null,
            HttpContext context = null)
        {
            // A null context gives an empty trace ID, not null. ApiResponseHandling treats an
            // empty one as missing and fills it in.
            TraceId = context.PrepareTraceIdentifier();
            StatusCode = statusCode;
            // Unlike HttpErrorResult, a null statusCodeAsString is not replaced by the enum name
            // here.
            StatusCodeAsString = statusCodeAsString;
            Message = message;
            Data = data;
        }

        /// <summary>
        /// Идентификатор трейса.
        /// </summary>
        [JsonProperty("trace_id")]
        public string TraceId { get; set; }

        /// <summary>
        /// Код состояния.
        /// </summary>
        [JsonProperty("status_code")]
        public HttpStatusCode StatusCode { get; set; }

        /// <summary>
        /// Код состояния в виде строки или константы.
        /// </summary>
        [JsonProperty("status_code_as_string")]
        public string StatusCodeAsString { get; set; }

        /// <summary>
        /// Сообщение.
        /// </summary>
        [JsonProperty("message")]
        public string Message { get; set; }

        /// <summary>
        /// Данные.
        /// </summary>
        [JsonProperty("data")]
        public object Data { get; set; }

        /// <summary>
        /// Конвертировать в строку.
        /// </summary>
        /// <returns>Тело запроса с ошибкой в виде строки.</returns>
        public override string ToString()
        {
            // StatusCode serializes as its number, for example 404, because no enum converter is
            // applied. status_code_as_string carries the name.
            return JsonConvert.SerializeObject(this);
        }
    }
}
