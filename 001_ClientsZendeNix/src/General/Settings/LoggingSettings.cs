using Clients.General.Enums;

namespace Clients.General.Settings
{
    /// <summary>
    /// Настройки логирования запросов
    /// </summary>
    public class LoggingSettings
    {
        /// <summary>
        /// With OnError a failed response is logged as an error, with its exception; unset, as a
        /// warning.
        /// </summary>
        public HandlingType? SentryHandling { get; set; }
    }
}
