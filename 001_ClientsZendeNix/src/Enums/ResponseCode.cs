namespace Clients.ZendeNix.Enums
{
    /// <summary>
    /// Код ответа
    /// </summary>
    public enum ResponseCode
    {
        /// <summary>
        /// Ошибка
        /// </summary>
        Error = 0,
        
        /// <summary>
        /// Успех
        /// </summary>
        Ok = 1,
    }

    /// <summary>
    /// Код Ошибки
    /// </summary>
    public enum ResponseCodeError
    {
        /// <summary>
        /// Без ошибки, успех
        /// </summary>
        None = 0,
        /// <summary>
        /// Не найдена операция, параметры операции не актуальны, сумму процента от операции пересчитать
        /// </summary>
        OperationNotFound = 101,
        /// <summary>
        /// Списание по данной операции уже выполнено
        /// </summary>
        OperationDeprecated = 102,
        /// <summary>
        /// Ключ не найден
        /// </summary>
        InvalidKey = 401,
        /// <summary>
        /// Не найдена касса, передан несуществующий токен пользователя или ключ кассы
        /// </summary>
        BranchNotFound = 402,
        /// <summary>
        /// Неправильно переданы параметры запроса
        /// </summary>
        InvalidRequestParameters = 403,
        /// <summary>
        /// Установлен статус для операции R_AUTH или R_COMPLETED (операция в возврате)
        /// </summary>
        OperationInReturnStatus = 103,
        /// <summary>
        /// Если вы указали Ключ не существует
        /// </summary>
        NotFoundPos = 411,

        /// <summary>
        /// Достигнут лимит кол-ва создания касс
        /// </summary>
        PosCreationLimitExceeded = 412,
    }
}
