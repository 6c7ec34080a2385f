using Newtonsoft.Json;

namespace Clients.ZendeNix.Models
{
    /// <summary>
    /// Данные о возврате операции
    /// </summary>
    public class ReturnResponse : ResponseBase
    {
    }
}
