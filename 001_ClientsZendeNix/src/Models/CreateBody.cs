/*
 * JSON body posted when a payment operation is created; PaymentClient.Create fills it from its
 * arguments and the config. Key and Staff carry their own ignore-when-null setting, unlike Items.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Clients.ZendeNix.Models
{
    /// <summary>
    /// Параметры запроса операции
    /// </summary>
    public class CreateBody
    {
        [JsonProperty("cost")] public decimal Cost { get; set; }

        [JsonProperty("duration")] public int Duration { get; set; }

        [JsonProperty("items")] public OrderItem[]? Items { get; set; }

        [JsonProperty("key", NullValueHandling = NullValueHandling.Ignore)] public string? Key { get; set; }

        [JsonProperty("staff", NullValueHandling = NullValueHandling.Ignore)] public List<Staff>? Staff { get; set; }
    }
}
