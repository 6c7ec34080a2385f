namespace Clients.General.Enums
{
    /// <summary>
    /// Когда ответ передается в обработку ошибок
    /// </summary>
    public enum HandlingType
    {
        /// <summary>
        /// Только неуспешный ответ
        /// </summary>
        OnError = 1,
    }
}
