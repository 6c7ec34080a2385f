namespace Plugin.App.Services;

/// <summary>
/// Постоянные плагина
/// </summary>
public class GeneralConstantsService
{
    /// <summary>
    /// Ключ типа оплаты в кассовой программе
    /// </summary>
    public string PaymentSystemKey => "ZendeNixQr";

    /// <summary>
    /// Название типа оплаты
    /// </summary>
    public string PaymentSystemName => "ZendeNix QR";
}
