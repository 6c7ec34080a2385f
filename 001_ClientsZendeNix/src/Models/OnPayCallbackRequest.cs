using Newtonsoft.Json;

namespace Clients.ZendeNix.Models
{
    /// <summary>
    /// Данные о параметрах операции
    /// </summary>
    public class OnPayCallbackRequest
    {
        /// <summary>
        /// Внутренний уникальный токен созданной операции. После получения данного токена необходимо обратиться(через rest_api) для добавления операции в обработку( в очередь )
        /// </summary>
        [JsonProperty("sale_token")]
        public string? SaleToken { get; set; }
    }
}
