using System.Reactive;
using System.Threading.Tasks;
using Clients.ZendeNix.Enums;
using Clients.ZendeNix.Payment;
using Clients.ZendeNix.WebSocket;
using Plugin.App.Enums;
using Plugin.App.Wpf.ViewModels.Configs;
using ReactiveUI;

namespace Plugin.App.Wpf.ViewModels;

/// <summary>
/// Действия кассира, пока гость оплачивает
/// </summary>
public class ZendeNixActionViewModel : ReactiveObject
{
    public ZendeNixActionViewModel(GuestQrViewModel guest, IPaymentClient paymentClient, IZendeNixWebSocketClient webSocketClient)
    {
        ActionCommand = ReactiveCommand.CreateFromTask(async () =>
        {
            var cancel = await Task.Run(paymentClient.Cancel);
            webSocketClient.CloseConnection();
            if (cancel.Data?.Code == ResponseCode.Ok)
                guest.State = GuestQrViewState.Cancel;
        });

        // Only when the web socket has dropped without an answer is the service asked directly.
        ContinueCommand = ReactiveCommand.CreateFromTask(async () =>
        {
            var check = await Task.Run(() => paymentClient.CheckPayment(guest.SaleToken!));
            guest.SetResult(check.Data?.Result);
        }, RxWebSocketEvent.IsDisconnectedEvent);
    }

    /// <summary>
    /// Cancels the register's pending operation and stops the wait.
    /// </summary>
    public ReactiveCommand<Unit, Unit> ActionCommand { get; }

    public ReactiveCommand<Unit, Unit> ContinueCommand { get; }
}
