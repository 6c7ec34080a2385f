using System.Collections.Generic;
using System.IO;
using System.Reactive;
using System.Threading.Tasks;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Clients.ZendeNix.Enums;
using Clients.ZendeNix.Models;
using Clients.ZendeNix.Payment;
using Clients.ZendeNix.WebSocket;
using Plugin.App.Enums;
using QRCoder;
using ReactiveUI;

namespace Plugin.App.Wpf.ViewModels.Configs;

/// <summary>
/// Экран гостя: QR-код операции оплаты и её состояние
/// </summary>
public class GuestQrViewModel : ReactiveObject
{
    private readonly decimal _sum;
    private readonly List<OrderItem> _items;
    private readonly List<Staff>? _staff;
    private readonly IPaymentClient _paymentClient;
    private readonly IZendeNixWebSocketClient _webSocketClient;
    private ImageSource? _qrCodeSource;
    private GuestQrViewState _state;

    public GuestQrViewModel(decimal sum, List<OrderItem> items, List<Staff>? staff, IPaymentClient paymentClient,
        IZendeNixWebSocketClient webSocketClient)
    {
        _sum = sum;
        _items = items;
        _staff = staff;
        _paymentClient = paymentClient;
        _webSocketClient = webSocketClient;
        GenerateQrCodeCommand = ReactiveCommand.CreateFromTask(GenerateQrCode);
    }

    /// <summary>
    /// Creates the operation, shows its QR code and waits on the web socket for the guest's payment.
    /// </summary>
    public ReactiveCommand<Unit, Unit> GenerateQrCodeCommand { get; }

    public ImageSource? QrCodeSource
    {
        get => _qrCodeSource;
        set => this.RaiseAndSetIfChanged(ref _qrCodeSource, value);
    }

    public GuestQrViewState State
    {
        get => _state;
        set => this.RaiseAndSetIfChanged(ref _state, value);
    }

    public string? SaleToken { get; private set; }

    /// <summary>
    /// The service's error when the operation could not be created.
    /// </summary>
    public string? Error { get; private set; }

    /// <summary>
    /// Paid or Cancel from the service's result; an undecided result leaves the state as it is.
    /// </summary>
    public void SetResult(bool? result)
    {
        if (result.HasValue)
            State = result.Value ? GuestQrViewState.Paid : GuestQrViewState.Cancel;
    }

    private async Task GenerateQrCode()
    {
        var created = await Task.Run(() => _paymentClient.Create(_sum, _items, _staff));
        if (created.Data?.Code != ResponseCode.Ok)
        {
            Error = created.Data?.Error ?? created.ErrorMessage;
            State = GuestQrViewState.Cancel;
            return;
        }

        SaleToken = created.Data.SaleToken;
        var image = new BitmapImage();
        image.BeginInit();
        image.StreamSource = new MemoryStream(PngByteQRCodeHelper.GetQRCode(created.Data.QrKey, QRCodeGenerator.ECCLevel.M, 10));
        image.EndInit();
        QrCodeSource = image;
        await _webSocketClient.PaymentWaiting(created.Data.DataSocket.WebWocketServer, SaleToken, result => SetResult(result.Result));
    }
}
