using Newtonsoft.Json;

namespace Clients.ZendeNix.Models
{
    /// <summary>
    /// Данные о состоянии операции
    /// </summary>
    public class OnPayCallbackResponce
    {
        /// <summary>
        /// Внутренний токен
        /// </summary>
        [JsonProperty("sale_token")]
        public string? SaleToken { get; set; }

        /// <summary>
        /// Результат обработки (0 - отказ, 1 - успешно)
        /// </summary>
        [JsonProperty("result")]
        public bool? Result { get; set; }

        /// <summary>
        /// Статус обработки. Всегда=3
        /// </summary>
        [JsonProperty("status")]
        public short Status { get; set; }

        /// <summary>
        /// Внутренняя информация об операции
        /// </summary>
        [JsonProperty("data_pay")]
        public DataPay DataPay { get; set; }
    }
}
