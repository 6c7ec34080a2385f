using Newtonsoft.Json;

namespace Clients.ZendeNix.Models
{
    /// <summary>
    /// Список товаров/услуг
    /// </summary>
    public class OrderItem
    {
        /// <summary>
        /// Наименование
        /// </summary>
        [JsonProperty("title")] public string Title { get; set; }

        /// <summary>
        /// Количество
        /// </summary>
        [JsonProperty("amount")] public decimal Amount { get; set; }

        /// <summary>
        /// Цена
        /// </summary>
        [JsonProperty("price")] public decimal Price { get; set; }
    }
}
