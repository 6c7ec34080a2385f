using Newtonsoft.Json;

namespace Clients.ZendeNix.Models
{
    /// <summary>
    /// расширенные данные о кассах
    /// </summary>
    public class PosData
    {
        /// <summary>
        /// Наименование кассы
        /// </summary>
        [JsonProperty("name")]
        public string PosName { get; set; }

        /// <summary>
        /// Ключ кассы для идентификации
        /// </summary>
        [JsonProperty("key")]
        public string PosKey { get; set; }

        /// <summary>
        /// Статус кассы (активность)
        /// </summary>
        [JsonProperty("active")]
        public bool IsEnabled { get; set; }
    }
}
