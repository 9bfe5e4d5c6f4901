/*
 * Represents an API result as an exception that carries an HTTP status code plus optional
 * exception text and reason, so the same object can be thrown or returned. ToString fills a
 * dictionary through the virtual CollectFields chain and serializes it with Json.NET. The generic
 * subclass lets the base add its fields first, then appends the payload under "data".
 */
using System.Collections.Generic;
using System.Net;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Cyvatra.Libraries.CSharp.Server.Api.Responses
{
    public class ApiResponse<TData> : ApiResponse

    {
        public TData Data { get; set; }

        public ApiResponse() : base( HttpStatusCode.OK )
        {
        }

        public ApiResponse( TData data ) : this( HttpStatusCode.OK, data )
        {
        }


        public ApiResponse( HttpStatusCode statusCode, TData data ) : base( statusCode )
        {
            Data = data;
        }

        protected override void CollectFields( Dictionary<string, object> container )
        {
            base.CollectFields( container );

            // Is value type.
            var type = typeof( TData );
            // Null reference-type payloads are left out, while value types, nullable ones
            // included, are always written, so an int payload of 0 still yields "data":0.
            if ( !type.IsValueType && Data == null )
            {
                return;
            }

            container[ "data" ] = Data;
        }
    }

    public class ApiResponse : System.Exception
    {
        /// <summary>
        /// One settings instance is shared by every ToString call; the camel-case resolver shapes
        /// member names inside serialized payload objects, and Formatting.None emits single-line
        /// JSON.
        /// </summary>
        private static readonly JsonSerializerSettings settings = new JsonSerializerSettings
                                                                  {
                                                                      ContractResolver =
                                                                          new CamelCasePropertyNamesContractResolver
                                                                          {
                                                                              IgnoreSerializableInterface = false
                                                                          },
                                                                      Formatting = Formatting.None
                                                                  };

        public HttpStatusCode StatusCode { get; set; }

        public string Exception { get; set; }

        public string Reason { get; set; }

        public ApiResponse() : this( HttpStatusCode.OK )
        {
        }

        public ApiResponse( HttpStatusCode statusCode ) : this( statusCode, string.Empty, string.Empty )
        {
        }

        public ApiResponse( HttpStatusCode statusCode,
                            string exception,
                            string reason )
        {
            StatusCode = statusCode;
            Exception = exception;
            Reason = reason;
        }


        /// <summary>
        /// Only exactly 200 counts as success, so a 201 or 204 response reports IsFail.
        /// </summary>
        public bool IsSuccess => StatusCode == HttpStatusCode.OK;

        public bool IsFail => !IsSuccess;

        protected virtual void CollectFields( Dictionary<string, object> container )
        {
            // Always written, and as the enum's numeric value under default Json.NET settings, so
            // NotFound gives 404; null or empty exception and reason strings are omitted from the
            // output.
            container[ "status_code" ] = StatusCode;

            if ( !string.IsNullOrEmpty( Exception ) )
            {
                container[ "exception" ] = Exception;
            }

            if ( !string.IsNullOrEmpty( Reason ) )
            {
                container[ "reason" ] = Reason;
            }
        }


        public override string ToString()
        {
            var container = new Dictionary<string, object>();
            CollectFields( container );
            var result = JsonConvert.SerializeObject( container, settings );

            return result;
        }
    }
}
