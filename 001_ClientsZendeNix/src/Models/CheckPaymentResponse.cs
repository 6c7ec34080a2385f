using Newtonsoft.Json;

namespace Clients.ZendeNix.Models
{
    /// <summary>
    /// Данные проверки платежа
    /// </summary>
    public class CheckPaymentResponse: ResponseBase
    {
        /// <summary>
        /// Внутренний уникальный токен созданной операции. Далее, в запросах нужно будет использовать данный токен.
        /// </summary>
        [JsonProperty("sale_token")]
        public string SaleToken { get; set; }

        /// <summary>
        /// Статус операции 0 - новая, 1 – ожидание, 2 – рассчитана, 3 – проведена, 4 – отменена, 5 – отказ
        /// </summary>
        [JsonProperty("status")]
        public short Status { get; set; }

        /// <summary>
        /// результат исполнения операции (0 – отказ, 1 – успешно, null – не определён)
        /// </summary>
        [JsonProperty("result")]
        public bool? Result { get; set; }

        /// <summary>
        /// DataPay
        /// </summary>
        [JsonProperty("data_pay")]
        public DataPay DataPay { get; set; }
    }
}
