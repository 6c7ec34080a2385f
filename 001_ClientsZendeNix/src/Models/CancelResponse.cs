using Newtonsoft.Json;

namespace Clients.ZendeNix.Models
{
    /// <summary>
    /// Данные отмены операции оплаты
    /// </summary>
    public class CancelResponse : ResponseBase
    {
    }
}
