/*
 * MVC action result that writes an HttpErrorResponse body as JSON with the chosen status and the
 * protocol marker header, so the middleware's error path re-emits it unchanged instead of nesting
 * it under Data.
 */
using System.Net;
using System.Threading.Tasks;
using Cyvatra.Libraries.CSharp.Server.Api.Responses.Tools;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;

namespace Cyvatra.Libraries.CSharp.Server.Api.Responses.Models.Http
{
    public class HttpErrorResult : ActionResult
    {
        private readonly HttpStatusCode _statusCode;
        private readonly string _statusCodeAsString;
        private readonly string _message;
        private readonly object _data;

        public HttpErrorResult(HttpStatusCode statusCode, string statusCodeAsString = "", string message = "", object data = null)
        {
            _statusCode = statusCode;
            _statusCodeAsString = statusCodeAsString;
            _message = message;
            _data = data;
        }

        /// <summary>
        /// The response's TraceId is not carried over; a fresh one is read from the request when
        /// the result executes.
        /// </summary>
        public HttpErrorResult(HttpErrorResponse response) : this(response.StatusCode, response.StatusCodeAsString, response.Message, response.Data)
        {
        }

        public override async Task ExecuteResultAsync(ActionContext context)
        {
            await base.ExecuteResultAsync(context)
                .ConfigureAwait(false);

            // An empty or whitespace code string falls back to the enum name, for example
            // HttpStatusCode.NotFound gives "NotFound"; since the default argument is an empty
            // string, this applies whenever no name is passed.
            var statusCodeAsString = _statusCodeAsString;
            if (string.IsNullOrWhiteSpace(statusCodeAsString))
            {
                statusCodeAsString = _statusCode.ToString();
            }

            var httpErrorResponse = new HttpErrorResponse()
            {
                TraceId = context.HttpContext.PrepareTraceIdentifier(),
                StatusCode = _statusCode,
                StatusCodeAsString = statusCodeAsString,
                Message = _message,
                Data = _data,
            };
            var body = httpErrorResponse.ToString();
            var response = context.HttpContext.Response;
            response.ContentType = "application/json";
            response.StatusCode = (int)_statusCode;
            response.MarkAsCyvatra();
            await response.WriteAsync(body)
                .ConfigureAwait(false);
        }
    }
}
