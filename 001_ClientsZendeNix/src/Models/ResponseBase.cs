using Clients.ZendeNix.Enums;
using Newtonsoft.Json;

namespace Clients.ZendeNix.Models
{
    /// <summary>
    /// ответ об общей ошибки запроса
    /// </summary>
    public class ResponseBase
    {
        /// <summary>
        /// состояние ответа (0 – отказ, 1 – успешно)
        /// </summary>
        [JsonProperty("code")]
        public ResponseCode Code { get; set; }

        /// <summary>
        /// код возможной ошибки (если код = 0)
        /// </summary>
        [JsonProperty("CodeError")]
        public ResponseCodeError CodeError { get; set; }

        /// <summary>
        /// текст ошибки (если код = 0)
        /// </summary>
        [JsonProperty("error")]
        public string Error { get; set; }
    }
}
