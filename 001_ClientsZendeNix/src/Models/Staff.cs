using Newtonsoft.Json;

namespace Clients.ZendeNix.Models
{
    /// <summary>
    /// список сотрудников, для которых необходимо создать бонусный счет
    /// </summary>
    public class Staff
    {
        /// <summary>
        /// Имя сотрудника
        /// </summary>
        [JsonProperty("name")] public string Name { get; set; }

        /// <summary>
        /// Телефонный номер сотрудника
        /// </summary>
        [JsonProperty("phone")] public string Phone { get; set; }
    }
}
