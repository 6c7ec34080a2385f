using Newtonsoft.Json;

namespace Clients.ZendeNix.Models
{
    /// <summary>
    /// Данные создания оплаты
    /// </summary>
    public class CreateResponse: ResponseBase
    {
        /// <summary>
        /// QR ключ
        /// </summary>
        [JsonProperty("qrKey")]
        public string QrKey { get; set; }

        /// <summary>
        /// Внутренний уникальный токен созданной операции. Далее, в запросах нужно будет использовать данный токен
        /// </summary>
        [JsonProperty("sale_token")]
        public string SaleToken { get; set; }

        /// <summary>
        /// Параметры подключения к сокету
        /// </summary>
        [JsonProperty("data_socket")]
        public SocketData DataSocket { get; set; }
    }
}
