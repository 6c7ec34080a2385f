using Clients.ZendeNix.Models;
using System;
using System.Threading.Tasks;

namespace Clients.ZendeNix.WebSocket
{
    /// <summary>
    /// Вебсокет
    /// </summary>
    public interface IZendeNixWebSocketClient
    {
        /// <summary>
        /// Подключиться к сокету
        /// </summary>
        /// <param name="saleToken"></param>
        /// <param name="callback"></param>
        /// <returns></returns>
        Task PaymentWaiting(string socketServer, string? saleToken, Action<OnPayCallbackResponce> callback);

        /// <summary>
        /// Закрыть соедениение
        /// </summary>

        void CloseConnection();
    }
}
