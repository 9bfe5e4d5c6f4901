/*
 * MVC action result that sets a status, JSON content type and the protocol marker, then serializes
 * the data as the body. With null data nothing is written, and when the middleware re-emits the
 * buffered reply an empty body ends with Content-Length 0.
 */
using System.Net;
using System.Threading.Tasks;
using Cyvatra.Libraries.CSharp.Server.Api.Responses.Tools;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;

namespace Cyvatra.Libraries.CSharp.Server.Api.Responses.Models.Success
{
    public class SuccessResult : ActionResult
    {
        private readonly HttpStatusCode _statusCode;
        private readonly object _data;

        public SuccessResult(HttpStatusCode statusCode, object data = null)
        {
            _statusCode = statusCode;
            _data = data;
        }

        public override async Task ExecuteResultAsync(ActionContext context)
        {
            await base.ExecuteResultAsync(context)
                .ConfigureAwait(false);
            var response = context.HttpContext.Response;
            response.ContentType = "application/json";
            response.StatusCode = (int)_statusCode;
            response.MarkAsCyvatra();

            if (_data != null)
            {
                var json = JsonConvert.SerializeObject(_data);
                await response.WriteAsync(json);
            }
        }
    }
}
