/*
 * Supplies the trace id used in bodies and in the Trace-Id header: the current Activity's TraceId
 * when one exists, otherwise the request's TraceIdentifier, and an empty string for a null
 * context.
 */
using System.Diagnostics;
using Microsoft.AspNetCore.Http;

namespace Cyvatra.Libraries.CSharp.Server.Api.Responses.Tools
{
    internal static class HttpContextExtensions
    {
        internal static string PrepareTraceIdentifier(this HttpContext context)
        {
            if (null == context)
            {
                return string.Empty;
            }

            var id = Activity.Current?.TraceId.ToString();
            if (string.IsNullOrWhiteSpace(id))
            {
                return context.TraceIdentifier;
            }

            return id;
        }
    }
}
