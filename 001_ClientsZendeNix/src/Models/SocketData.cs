using Newtonsoft.Json;

namespace Clients.ZendeNix.Models
{
    /// <summary>
    /// данные удаленного сервера
    /// </summary>
    public class SocketData
    {
        /// <summary>
        /// Адрес сокет сервера
        /// </summary>
        [JsonProperty("socket_server")]
        public string SocketServer { get; set; }

        /// <summary>
        /// Адрес сервера вебсокета
        /// </summary>
        [JsonProperty("web_socket_server")]
        public string WebWocketServer { get; set; }

        /// <summary>
        /// Токен сокет подключения
        /// </summary>
        [JsonProperty("access_token")]
        public string AccessToken { get; set; }
    }
}
