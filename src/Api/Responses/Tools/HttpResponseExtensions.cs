/*
 * Manages the two headers this code sets: a protocol marker whose presence tells the middleware a
 * body is already in its envelope format, and the Trace-Id header.
 */
using Microsoft.AspNetCore.Http;

namespace Cyvatra.Libraries.CSharp.Server.Api.Responses.Tools
{
    internal static class HttpResponseExtensions
    {
        private static readonly string _traceIdHeader = "Trace-Id";

        private static readonly string _cyvatraProtocolHeader = "Cyvatra-Protocol-Version";

        private static readonly string _cyvatraProtocolVersion = "3.0";

        /// <summary>
        /// Only the header's presence is checked; its version value is never compared.
        /// </summary>
        internal static bool IsMarkedAsCyvatra(this HttpResponse response)
        {
            return response.Headers.ContainsKey(_cyvatraProtocolHeader);
        }

        internal static void MarkAsCyvatra(this HttpResponse response)
        {
            // Headers.Add throws if the header already exists, so callers must check
            // IsMarkedAsCyvatra first when a reply may already be marked.
            response.Headers.Add(_cyvatraProtocolHeader, _cyvatraProtocolVersion);
        }

        internal static void UnmarkAsCyvatra(this HttpResponse response)
        {
            if (response.IsMarkedAsCyvatra())
            {
                response.Headers.Remove(_cyvatraProtocolHeader);
            }
        }

        /// <summary>
        /// Removing first lets repeated calls replace the value, since a bare Add on an existing
        /// key would throw.
        /// </summary>
        internal static void AddTraceId(this HttpResponse response, string traceId)
        {
            if (response.Headers.ContainsKey(_traceIdHeader))
            {
                response.Headers.Remove(_traceIdHeader);
            }

            response.Headers.Add(_traceIdHeader, traceId);
        }
    }
}
