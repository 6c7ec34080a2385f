namespace Plugin.App.Enums;

/// <summary>
/// Состояние оплаты на экране гостя
/// </summary>
public enum GuestQrViewState
{
    /// <summary>
    /// Ожидание оплаты
    /// </summary>
    Waiting,

    /// <summary>
    /// Оплачено
    /// </summary>
    Paid,

    /// <summary>
    /// Отмена
    /// </summary>
    Cancel,
}
