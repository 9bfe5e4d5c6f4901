using Cyvatra.Libraries.CSharp.Server.Errors;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Cyvatra.Libraries.CSharp.Server.Api.Responses.Models.Logic
{
    /// <summary>
    /// Логическая ошибка.
    /// </summary>
    public class LogicErrorResponse
    {
        /// <summary>
        /// Создать логическую ошибку.
        /// </summary>
        /// <param name="code">Код.</param>
        /// <param name="codeAsString">Код в виде строки.</param>
        /// <param name="message">Сообщение.</param>
        /// <param name="data">Данные.</param>
        public LogicErrorResponse(int code = -1, string codeAsString = null, string message = null, object data = null)
        {
            // The constructor leaves TraceId null. ApiResponseHandling fills it only when the
            // response is built by the middleware itself, not when it arrives through an
            // exception. The top-level fields are duplicated as the only entry of Errors.
            TraceId = null;
            Code = code;
            CodeAsString = codeAsString;
            Message = message;
            Data = data;
            var error = new Errors.LogicError(code, codeAsString, message, data);
            Errors = new[] { error };
        }

        /// <summary>
        /// Идентификатор трейса.
        /// </summary>
        [JsonProperty("trace_id")]
        public string TraceId { get; set; }

        /// <summary>
        /// Код.
        /// </summary>
        [JsonProperty("code")]
        public int Code { get; set; }

        /// <summary>
        /// Код в виде строки.
        /// </summary>
        [JsonProperty("code_as_string")]
        public string CodeAsString { get; set; }

        /// <summary>
        /// Сообщение об ошибке.
        /// </summary>
        [JsonProperty("message")]
        public string Message { get; set; }

        /// <summary>
        /// Данные относительно ошибки.
        /// </summary>
        [JsonProperty("data")]
        public object Data { get; set; }

        /// <summary>
        /// Логические ошибки.
        /// </summary>
        [JsonProperty("errors")]
        public IEnumerable<Errors.LogicError> Errors { get; set; }

        /// <summary>
        /// Конвертировать в строку.
        /// </summary>
        /// <returns>Ответ в виде строки.</returns>
        public override string ToString()
        {
            // Serialized with the JsonProperty names: trace_id, code, code_as_string, message,
            // data, errors.
            return JsonConvert.SerializeObject(this);
        }
    }
}
