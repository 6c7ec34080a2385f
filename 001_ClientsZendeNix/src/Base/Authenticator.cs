/*
 * Attaches the two credentials given to the constructor to each outgoing RestSharp request, as the
 * api-key and user-token headers. The payment, pos and staff clients each install one instance as
 * their RestClient authenticator, so every call they make carries both headers.
 */
using Serilog;
using System.Net.Http.Headers;
using RestSharp;
using System.Threading.Tasks;
using RestSharp.Authenticators;

namespace Clients.ZendeNix.Base
{
    /// <summary>
    /// Модуль для авторизации запросов к сервису добро
    /// </summary>
    public class Authenticator: IAuthenticator
    {
        private const string ApiKeyHeaderName = "api-key";

        private const string UserTokenHeaderName = "user-token";
        private readonly string ApiKey;
        private readonly string UserToken;
        public Authenticator(string apiKey, string userToken)
        {
            ApiKey = apiKey;
            UserToken = userToken;
        }
        public ValueTask Authenticate(RestClient client, RestRequest request)
        {
            // A null request is skipped rather than thrown on, and the work finishes
            // synchronously, so a default ValueTask is returned.
            request?.AddHeader(ApiKeyHeaderName, ApiKey).AddHeader(UserTokenHeaderName, UserToken);
            return default;
        }
    }
}
