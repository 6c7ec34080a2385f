/*
 * Waits for a single payment result over a websocket. PaymentWaiting opens a connection to the
 * given server, sends the sale token as JSON, reads one message into the buffer field and decodes
 * it as OnPayCallbackResponce. The socket, buffer and cancellation source are instance fields
 * shared by every call. CloseWebSocketConnection cancels the token, aborts and disposes the
 * socket, then replaces the buffer and the token source so the next PaymentWaiting starts fresh.
 * Dropped connections are published through RxWebSocketEvent.
 */
using Clients.ZendeNix.Models;
using Newtonsoft.Json;
using Serilog;
using System;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Clients.ZendeNix.WebSocket
{
    public class ZendeNixWebSocketClient : IZendeNixWebSocketClient, IDisposable
    {
        /// <summary>
        /// Null until the first PaymentWaiting; each connect replaces it with a new socket.
        /// </summary>
        ClientWebSocket? _webSocketClient;
        private readonly ILogger? _logger;
        /// <summary>
        /// Cancelled on every close and then replaced, because a cancelled source can't be used
        /// again.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource = new CancellationTokenSource();
        /// <summary>
        /// Receive buffer, replaced with a fresh 2048-byte array after every close.
        /// </summary>
        private ArraySegment<byte> _buffer = new ArraySegment<byte>(new byte[2048]);

        public ZendeNixWebSocketClient(ILogger logger)
        {
            _logger = logger;
        }

        /// <summary>
        /// Disposes only the current socket, if one has been created.
        /// </summary>
        public void Dispose()
        {
            _webSocketClient?.Dispose();
            _logger?.Information("[{0}] Disposing websocket client", nameof(ZendeNixWebSocketClient));
        }

        /// <summary>
        /// Creates a new socket for each wait and connects it under the given token, so a cancel
        /// during the handshake stops it. Failures are logged and rethrown to PaymentWaiting's
        /// catch.
        /// </summary>
        private async Task InitWebSocketClient(string url, CancellationToken cancellationToken = default)
        {
            try
            {
                _webSocketClient = new ClientWebSocket();
                // Keep-alive frames every 5 s hold the connection open while it waits idle for the
                // result.
                _webSocketClient.Options.KeepAliveInterval = TimeSpan.FromSeconds(5);
                await _webSocketClient.ConnectAsync(new Uri(url), cancellationToken);
            }
            catch(Exception ex)
            {
                _logger?.Information(ex, "[{0}] Failed to create websocket client: {1}", nameof(ZendeNixWebSocketClient), ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Example: token abc becomes the UTF-8 bytes of {"sale_token":"abc"}, sent as a single
        /// text frame.
        /// </summary>
        private ArraySegment<byte> SerializeMessage(string saleToken)
        {
            try
            {
                var request = new OnPayCallbackRequest()
                {
                    SaleToken = saleToken
                };

                _logger.Information("[{0}] message to send server:\r\n{@1}", nameof(ZendeNixWebSocketClient), request);
                return new ArraySegment<byte>(Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(request)));
            }
            catch(Exception ex)
            {
                _logger?.Information(ex, "[{0}] Failed to serialize message: {1}", nameof(ZendeNixWebSocketClient), ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Decodes the segment's bytes as UTF-8 JSON. A literal null gives a null result; a parse
        /// error is logged as an error and rethrown.
        /// </summary>
        private OnPayCallbackResponce? DeserializeMessage(ArraySegment<byte> message)
        {
            try
            {
                var response = JsonConvert.DeserializeObject<OnPayCallbackResponce>(Encoding.UTF8.GetString(message.Array, message.Offset, message.Count));
                _logger?.Information("[{0}] Received message:\r\n{@1}", nameof(ZendeNixWebSocketClient), response);
                return response;
            }
            catch (Exception ex)
            {
                _logger?.Error(ex, "[{0}] Failed to decode message: {1}", nameof(ZendeNixWebSocketClient), ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Sends the sale token, then waits for exactly one reply and passes it to callback. Any
        /// failure, including cancellation through CloseConnection, is logged, raises the
        /// disconnect flag and tears the connection down, so the returned task never faults.
        /// </summary>
        public async Task PaymentWaiting(string socketServer, string saleToken, Action<OnPayCallbackResponce> callback)
        {
            try
            {
                // The flag is reset to false first, so subscribers see each new wait start as
                // connected.
                RxWebSocketEvent.IsDisconnected(false);
                // The token passed here is the one CloseConnection cancels, so a close can
                // interrupt the connect as well as the receive.
                await InitWebSocketClient(socketServer, _cancellationTokenSource.Token);
                _logger?.Information("[{0}] status WebSocket connect: {1}", nameof(ZendeNixWebSocketClient),  _webSocketClient!.State);

                // If the socket is not open, no message is sent, the callback is not called, the
                // flag stays false and the connection is closed.
                if (_webSocketClient.State == WebSocketState.Open)
                {
                    // The whole request goes as one text frame, with endOfMessage set to true.
                    await _webSocketClient.SendAsync(SerializeMessage(saleToken), WebSocketMessageType.Text, true, _cancellationTokenSource.Token);
                    // This blocks until the server pushes a message or the token is cancelled. The
                    // buffer is held here, so a CloseConnection that replaces it can't empty the reply.
                    var buffer = _buffer;
                    var received = await _webSocketClient.ReceiveAsync(buffer, _cancellationTokenSource.Token);

                    // A close frame, an empty message or a literal JSON null is no reply: callback is
                    // not invoked and the disconnect flag is raised.
                    var response = received.MessageType == WebSocketMessageType.Close ? null : DeserializeMessage(buffer);
                    if (response == null)
                        RxWebSocketEvent.IsDisconnected(true);
                    else
                        callback.Invoke(response);
                }

                // The close runs after every reply, so each call handles exactly one payment and a
                // new call opens a new connection.
                CloseWebSocketConnection();
            }
            catch (Exception ex)
            {
                _logger?.Information(ex, "[{0}] Failed to executing method {1}: {2}", nameof(PaymentWaiting), nameof(PaymentWaiting), ex.Message);
                // The flag is raised before closing, so subscribers learn of the failure even if
                // the close itself throws.
                RxWebSocketEvent.IsDisconnected(true);
                CloseWebSocketConnection();
            }
        }

        /// <summary>
        /// Order matters: cancelling first ends any pending send or receive, Abort then drops the
        /// socket without a close handshake, and only after that are the buffer and token source
        /// replaced. Any exception is logged and not rethrown, so this can run from
        /// PaymentWaiting's catch without throwing again.
        /// </summary>
        private void CloseWebSocketConnection()
        {
            try
            {
                _cancellationTokenSource.Cancel();
                _webSocketClient!.Abort();
                _webSocketClient.Dispose();
                _buffer = new ArraySegment<byte>(new byte[2048]);
                // Without a new source, the next PaymentWaiting would start with a cancelled token
                // and fail at once.
                _cancellationTokenSource = new CancellationTokenSource();
                _logger?.Information("[{0}] WebSocket connection closed.", nameof(ZendeNixWebSocketClient));
            }
            catch (Exception ex) 
            { 
                _logger?.Error(ex, @"Error while closing web socket: {Ex}", ex.Message); 
            }
        }

        /// <summary>
        /// When a wait is pending, the close steps run a second time from PaymentWaiting's catch.
        /// </summary>
        public void CloseConnection()
        {
            CloseWebSocketConnection();
        }
    }
}
