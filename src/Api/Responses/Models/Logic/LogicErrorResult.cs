/*
 * MVC action result that answers with status 422 and a LogicErrorResponse body. The top-level
 * code, code string, message and data come from the first error, and the errors list holds that
 * error followed by any later non-null ones. The reply is marked with the protocol header, so the
 * middleware's 422 branch passes it through instead of replacing it.
 */
using Microsoft.AspNetCore.Mvc;
using System;
using System.Threading.Tasks;
using Cyvatra.Libraries.CSharp.Server.Errors;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Microsoft.AspNetCore.Http;
using Cyvatra.Libraries.CSharp.Server.Api.Responses.Tools;

namespace Cyvatra.Libraries.CSharp.Server.Api.Responses.Models.Logic
{
    public class LogicErrorResult : ActionResult
    {
        private readonly Errors.LogicError _error;
        private readonly List<Errors.LogicError> _errors;

        public LogicErrorResult(int code = -1, string codeAsString = null, string message = null, object data = null) : this(new Errors.LogicError(code, codeAsString, message, data))
        {
        }

        public LogicErrorResult(Errors.LogicError error)
        {
            if (null == error)
            {
                throw new ArgumentNullException(nameof(error));
            }

            _error = error;

            _errors = new List<Errors.LogicError> { error };
        }

        /// <summary>
        /// A null or empty sequence, or one whose first element is null, reaches the single-error
        /// constructor as null and throws ArgumentNullException. Skip(1) keeps the first error from
        /// being listed twice; for [A, null, B] the top error is A and the list is [A, B].
        /// </summary>
        public LogicErrorResult(IEnumerable<Errors.LogicError> errors) : this(errors?.FirstOrDefault())
        {
            Add(errors.Skip(1));
        }

        private void Add(Errors.LogicError error)
        {
            Add(new[] { error });
        }

        /// <summary>
        /// Null entries are skipped rather than causing a failure.
        /// </summary>
        private void Add(IEnumerable<Errors.LogicError> errors)
        {
            if (null == errors)
            {
                throw new ArgumentNullException(nameof(errors));
            }

            foreach (var error in errors)
            {
                if (null == error)
                {
                    continue;
                }

                _errors.Add(error);
            }
        }

        public override async Task ExecuteResultAsync(ActionContext context)
        {
            await base.ExecuteResultAsync(context)
                .ConfigureAwait(false);
            var response = new LogicErrorResponse
            {
                TraceId = context.HttpContext.PrepareTraceIdentifier(),
                Code = _error.Code,
                CodeAsString = _error.CodeAsString,
                Message = _error.Message,
                Data = _error.Data,
                Errors = _errors,
            };
            var body = response.ToString();
            var httpResponse = context.HttpContext.Response;
            httpResponse.ContentType = "application/json";
            httpResponse.StatusCode = StatusCodes.Status422UnprocessableEntity;
            httpResponse.MarkAsCyvatra();
            await httpResponse.WriteAsync(body)
                .ConfigureAwait(false);
        }
    }
}
