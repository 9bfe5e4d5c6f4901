/*
 * Wraps the rest of the ASP.NET Core pipeline so replies leave in one JSON envelope. InvokeAsync
 * picks a path per request from optional registered options. The processing path swaps the
 * response body for a memory buffer, runs the next delegate, then reads the buffered text and
 * re-emits it by status: 2xx as it is, 422 as a logic error, anything else as an HTTP error. A
 * thrown HttpErrorResponseException or LogicErrorResponseException becomes its own body, and any
 * other exception goes to each registered IBugReporter and then becomes a 500. Processed replies
 * end in the CompleteApiResponseAsync chain, which restores the client stream and sets status,
 * JSON content type, the protocol marker and Trace-Id before writing.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Cyvatra.Libraries.CSharp.Abstractions.Reports;
using Cyvatra.Libraries.CSharp.Server.Api.Responses.Factory;
using Cyvatra.Libraries.CSharp.Server.Api.Responses.Models.Http;
using Cyvatra.Libraries.CSharp.Server.Api.Responses.Models.Logic;
using Cyvatra.Libraries.CSharp.Server.Api.Responses.Tools;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Cyvatra.Libraries.CSharp.Server.Api.Responses
{
    public class ApiResponseHandling
    {
        private readonly RequestDelegate _nextAsync;
        private readonly IServiceProvider _provider;
        private readonly ApiResponseHandlingOptions _options;

        public ApiResponseHandling(RequestDelegate nextAsync, IServiceProvider provider)
        {
            _nextAsync = nextAsync;
            _provider = provider;
            _options = provider.GetService<ApiResponseHandlingOptions>();
        }

        public async Task InvokeAsync(HttpContext context)
        {
            // Without registered options every request is processed. With options, ignore patterns
            // are checked before apply patterns, so a path matching both passes through untouched,
            // and a path matching neither falls to DefaultStrategy.
            if (null == _options)
            {
                await ProcessLikeCyvatraAsync(context)
                    .ConfigureAwait(false);
            }
            else if (_options.NeedIgnore(context))
            {
                await _nextAsync.Invoke(context)
                    .ConfigureAwait(false);
            }
            else if (_options.NeedProcess(context))
            {
                await ProcessLikeCyvatraAsync(context)
                    .ConfigureAwait(false);
            }
            else
            {
                switch (_options.DefaultStrategy)
                {
                    case ApiResponseHandlingStrategy.Default:
                        await _nextAsync.Invoke(context)
                            .ConfigureAwait(false);
                        break;
                    case ApiResponseHandlingStrategy.Cyvatra:
                        await ProcessLikeCyvatraAsync(context)
                            .ConfigureAwait(false);
                        break;
                }
            }
        }

        /// <summary>
        /// Downstream output is buffered so its status and text can be inspected and rewritten
        /// before anything reaches the client; the original stream is kept in defaultBody so it can
        /// be put back.
        /// </summary>
        private async Task ProcessLikeCyvatraAsync(HttpContext context)
        {
            using MemoryStream stream = new MemoryStream();
            using StreamReader reader = new StreamReader(stream, Encoding.Default);
            var defaultBody = context.Response.Body;
            try
            {
                // The swap must happen before the next delegate runs, otherwise downstream writes
                // go straight to the client and cannot be wrapped.
                context.Response.Body = stream;
                await _nextAsync.Invoke(context)
                    .ConfigureAwait(false);
                // Writing leaves the buffer positioned at its end; without rewinding,
                // ReadToEndAsync would return an empty string.
                reader.BaseStream.Seek(0, SeekOrigin.Begin);
                var content = await reader.ReadToEndAsync()
                    .ConfigureAwait(false);
                var statusCode = context.Response.StatusCode;
                // Success codes keep their status and text; for example a 204 with no body ends
                // with Content-Length 0 and no write.
                if (200 <= statusCode && statusCode <= 299)
                {
                    await CompleteApiResponseAsync(context, statusCode, defaultBody, content)
                        .ConfigureAwait(false);
                }
                else
                {
                    if (StatusCodes.Status422UnprocessableEntity == statusCode)
                    {
                        await CompleteLogicErroResponse(context, defaultBody, content)
                            .ConfigureAwait(false);
                    }
                    else
                    {
                        await CompleteHttpErroResponse(context, defaultBody, content)
                            .ConfigureAwait(false);
                    }
                }
            }
            catch (HttpErrorResponseException er)
            {
                await CompleteApiResponseAsync(context, er, defaultBody)
                    .ConfigureAwait(false);
            }
            catch (LogicErrorResponseException ler)
            {
                await CompleteApiResponseAsync(context, ler, defaultBody)
                    .ConfigureAwait(false);
            }
            catch (Exception e)
            {
                // Reporters run before the 500 body is written, so a reporter failure escapes this
                // catch and no structured reply is sent; the finally below hands the client's
                // stream back to the outer handlers.
                await ProcessExceptionsAsync(context.Request.Path, e)
                    .ConfigureAwait(false);
                // A factory built on this context stamps the 500 body with the current request's
                // trace id.
                var factory = new ResponsesAsExceptionsFactory(context);
                var error = factory.InternalServerError();
                await CompleteApiResponseAsync(context, error, defaultBody)
                    .ConfigureAwait(false);
            }
            finally
            {
                // Runs on every exit, including when a catch block throws, so outer middleware
                // never writes into this method's buffer, which is disposed on return.
                context.Response.Body = defaultBody;
            }
        }

        /// <summary>
        /// A 422 body already marked with the protocol header is re-emitted as written; an unmarked
        /// one is dropped and replaced by a default LogicErrorResponse, code -1, carrying only the
        /// trace id.
        /// </summary>
        private async Task CompleteLogicErroResponse(HttpContext context, Stream defaultBody, string content)
        {
            var response = context.Response;
            if (response.IsMarkedAsCyvatra())
            {
                await CompleteApiResponseAsync(context, response.StatusCode, defaultBody, content)
                    .ConfigureAwait(false);
            }
            else
            {
                var result = new LogicErrorResponse { TraceId = context.PrepareTraceIdentifier() };
                await CompleteApiResponseAsync(context, result, defaultBody)
                    .ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Unmarked error bodies are parsed as JSON and nested under Data. A body that is not JSON,
        /// for example plain text, becomes the Message. An empty body gives null Data.
        /// </summary>
        private async Task CompleteHttpErroResponse(HttpContext context, Stream defaultBody, string content)
        {
            var response = context.Response;
            // A marked body is already in the envelope format, so it is re-emitted unchanged under
            // its own status.
            if (response.IsMarkedAsCyvatra())
            {
                await CompleteApiResponseAsync(context, response.StatusCode, defaultBody, content)
                    .ConfigureAwait(false);
            }
            else
            {
                var statusCode = (HttpStatusCode)response.StatusCode;
                JToken contentObject = null;
                string message = null;
                try { contentObject = JsonConvert.DeserializeObject<JToken>(content); }
                catch (JsonException) { message = content; }
                var result = new HttpErrorResponse
                {
                    TraceId = context.PrepareTraceIdentifier(),
                    StatusCode = statusCode,
                    StatusCodeAsString = statusCode.ToString(),
                    Message = message,
                    Data = contentObject,
                };
                await CompleteApiResponseAsync(context, result, defaultBody)
                    .ConfigureAwait(false);
            }
        }

        /// <summary>
        /// All reporter calls are started first and then awaited together with WhenAll. With no
        /// reporters nothing is done, and a request without a path is reported with an empty URL.
        /// </summary>
        private async Task ProcessExceptionsAsync(PathString path, Exception exception)
        {
            var reporters = _provider.GetServices<IBugReporter>();
            if (!reporters.Any())
            {
                return;
            }

            var url = string.Empty;
            if (path.HasValue)
            {
                url = path.Value;
            }

            var operations = new System.Collections.Generic.List<Task>();
            foreach (var reporter in reporters)
            {
                var operation = reporter.ProcessExceptionAsync(url, exception, string.Empty);
                operations.Add(operation);
            }

            await Task.WhenAll(operations)
                .ConfigureAwait(false);
        }

        private Task CompleteApiResponseAsync(HttpContext context, LogicErrorResponseException exception, Stream defaultBody)
        {
            var error = exception.Response;
            return CompleteApiResponseAsync(context, error, defaultBody);
        }

        /// <summary>
        /// This overload always answers 422 and serializes TraceId as it stands; unlike the HTTP
        /// overload it does not fill a missing one.
        /// </summary>
        private Task CompleteApiResponseAsync(HttpContext context, LogicErrorResponse response, Stream defaultBody)
        {
            var statusCode = StatusCodes.Status422UnprocessableEntity;
            var content = response.ToString();
            return CompleteApiResponseAsync(context, statusCode, defaultBody, content);
        }

        private Task CompleteApiResponseAsync(HttpContext context, HttpErrorResponseException exception, Stream defaultBody)
        {
            var error = exception.Response;
            return CompleteApiResponseAsync(context, error, defaultBody);
        }

        /// <summary>
        /// A response built without a context has an empty TraceId, because PrepareTraceIdentifier
        /// returns an empty string for null, so it is filled from the current request before
        /// serializing.
        /// </summary>
        private Task CompleteApiResponseAsync(HttpContext context, HttpErrorResponse response, Stream defaultBody)
        {
            if (string.IsNullOrWhiteSpace(response.TraceId))
            {
                response.TraceId = context.PrepareTraceIdentifier();
            }

            var content = response.ToString();
            return CompleteApiResponseAsync(context, (int)response.StatusCode, defaultBody, content);
        }

        /// <summary>
        /// The Trace-Id header replaces any earlier one, so the reply carries a single value from
        /// the current Activity or the request.
        /// </summary>
        private Task CompleteApiResponseAsync(HttpContext context, int statusCode, Stream defaultBody, string content)
        {
            var id = context.PrepareTraceIdentifier();
            context.Response.AddTraceId(id);

            return CompleteApiResponseAsync(context.Response, statusCode, defaultBody, content);
        }

        private async Task CompleteApiResponseAsync(HttpResponse response, int statusCode, Stream defaultBody, string content)
        {
            // Restores the client stream first so the write below bypasses the buffer.
            response.Body = defaultBody;
            response.StatusCode = statusCode;
            response.ContentType = "application/json";
            // Marked results arrive here already carrying the header, and adding it a second time
            // would throw.
            if (false == response.IsMarkedAsCyvatra())
            {
                response.MarkAsCyvatra();
            }

            // Null, empty or whitespace-only text writes nothing and advertises a zero length.
            if (string.IsNullOrWhiteSpace(content))
            {
                response.Headers["Content-Length"] = "0";
            }
            else
            {
                // A length set downstream describes the buffered body, not the rewritten text, so
                // it is removed before writing.
                response.Headers.Remove("Content-Length");
                await response.WriteAsync(content)
                    .ConfigureAwait(false);
            }
        }
    }
}
