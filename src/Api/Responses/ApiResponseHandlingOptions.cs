/*
 * Holds the URL rules that ApiResponseHandling consults per request: regular expressions for paths
 * to ignore and for paths to process, plus the strategy for paths matching neither. With the
 * defaults, both lists null and strategy Cyvatra, every request is processed.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Http;

namespace Cyvatra.Libraries.CSharp.Server.Api.Responses
{
    public class ApiResponseHandlingOptions
    {
        public string[] ApplyUrls { get; set; }

        public string[] IgnoreUrls { get; set; }

        public ApiResponseHandlingStrategy DefaultStrategy { get; set; }

        public ApiResponseHandlingOptions()
        {
            ApplyUrls = null;
            IgnoreUrls = null;
            DefaultStrategy = ApiResponseHandlingStrategy.Cyvatra;
        }

        internal bool NeedIgnore(HttpContext context)
        {
            return Check(IgnoreUrls, context);
        }

        internal bool NeedProcess(HttpContext context)
        {
            return Check(ApplyUrls, context);
        }

        /// <summary>
        /// Null or empty lists match nothing. Each pattern is an unanchored search of the request
        /// path, so "/api" matches both "/api/users" and "/v2/api"; the first hit returns true.
        /// </summary>
        private static bool Check(string[] regexs, HttpContext context)
        {
            if (null == regexs)
            {
                return false;
            }

            if (false == regexs.Any())
            {
                return false;
            }

            var path = context.Request.Path;
            foreach (var regex in regexs)
            {
                if (Regex.IsMatch(path, regex))
                {
                    return true;
                }
            }

            return false;
        }
    }
}
