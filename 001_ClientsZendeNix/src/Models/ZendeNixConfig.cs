namespace Clients.ZendeNix.Models;

    /// <summary>
    /// Конфигурация интеграции с сервисом ДОБРО
    /// </summary>
    public class ZendeNixConfig
    {
        /// <summary>
        /// Адрес сервера
        /// </summary>
        public string Server { get; set; }

        /// <summary>
        /// Уникальный ключ авторизации приложения
        /// </summary>
        public string ApiKey { get; set; }

        /// <summary>
        /// Ключ авторизации пользователя
        /// </summary>
        public string UserToken { get; set; }

        /// <summary>
        /// Время жизни запроса регистрации QR-кода в секундах
        /// </summary>
        public int PayLifetimeInSecond { get; set; }

        /// <summary>
        /// Ключ для идентификации кассы (ввод ключа обязателен если вы не ввели значение кассы в личном кабинете) [max length=20]
        /// </summary>
        public string PosKey { get; set; }

        /// <summary>
        /// Признак активации чаевых
        /// </summary>
        public bool? TipsActivated { get; set; }
    }
