using Newtonsoft.Json;

namespace Clients.ZendeNix.Models
{
    /// <summary>
    /// Данные об операции оплаты
    /// </summary>
    public class DataPay
    {
        /// <summary>
        /// исходная стоимость операции указанная при создании
        /// </summary>
        [JsonProperty("start_cost")]
        public decimal StartCost { get; set; }

        /// <summary>
        /// Изменённая стоимость клиента с учётом бонусов/акций
        /// </summary>
        [JsonProperty("cost")]
        public decimal Cost { get; set; }

        /// <summary>
        /// чаевые
        /// </summary>
        [JsonProperty("tips")]
        public decimal Tips { get; set; }

        /// <summary>
        /// Сумма списанных бонусов в total_cost
        /// </summary>
        [JsonProperty("cashback_spend")]
        public decimal CashbackSpend { get; set; }

        /// <summary>
        /// Сумма начисленного кэшбэка
        /// </summary>
        [JsonProperty("cashback_client")]
        public decimal CashbackClient { get; set; }

        /// <summary>
        /// Сумма эквайринга (оплата происходила через банк партнера)
        /// </summary>
        [JsonProperty("eqv")]
        public decimal Eqv { get; set; }

        /// <summary>
        /// Финальная суммаотQR начислений/списаний
        /// </summary>
        [JsonProperty("total_cost")]
        public decimal TotalCost { get; set; }
    }
}
