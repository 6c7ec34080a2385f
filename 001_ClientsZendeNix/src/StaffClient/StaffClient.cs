/*
 * Fetches the staff list with an authenticated GET and hands back the untyped RestResponse,
 * leaving it to the caller to parse Content. Its RestClient is set up the same way as in the
 * payment and pos clients. A LoggingSettings built once in the constructor goes with every Execute
 * call. A thrown exception comes back as a RestResponse carrying that exception and its message.
 */
using Clients.General.Extensions;
using Clients.General.Settings;
using Clients.ZendeNix.Base;
using Clients.ZendeNix.Models;
using RestSharp;
using RestSharp.Serializers.NewtonsoftJson;
using Serilog;
using System;
using System.Net.Http;

namespace Clients.ZendeNix.StaffClient
{
    /// <inheritdoc cref="IStaffClient"/>
    public class StaffClient : IStaffClient
    {
        private const string GetStaffPath = "api/s1/staff";

        /// <summary>
        /// Built once with SentryHandling OnError and reused on every GetStaff call.
        /// </summary>
        private LoggingSettings _loggingSettings;

        public ILogger Logger { get; set; }

        public RestClient RestClient { get; set; }

        public ZendeNixConfig Settings { get; }

        public StaffClient(ILogger logger, ZendeNixConfig settings, Func<HttpMessageHandler, HttpMessageHandler>? configureMessageHandler = null)
        {
            this.Logger = logger;

            this.Settings = settings;

            _loggingSettings = new LoggingSettings
            {
                SentryHandling = General.Enums.HandlingType.OnError
            };

            System.Net.ServicePointManager.UseNagleAlgorithm = false;

            var restClientOptions = new RestClientOptions()
            {
                BaseUrl = new Uri(this.Settings.Server),
                MaxTimeout = (int)TimeSpan.FromSeconds(10).TotalMilliseconds,
                FollowRedirects = true,
                MaxRedirects = 2,
                ThrowOnDeserializationError = false,
                Expect100Continue = true,
                ConfigureMessageHandler = configureMessageHandler
            };

            this.RestClient = new RestClient(restClientOptions)
            {
                Authenticator = new Authenticator(Settings.ApiKey, Settings.UserToken)
            };

            this.RestClient.UseNewtonsoftJson();
        }

        public RestResponse GetStaff()
        {
            try
            {
                var request = new RestRequest
                {
                    Resource = GetStaffPath,
                    Method = Method.Get,
                    Timeout = (int)TimeSpan.FromSeconds(10).TotalMilliseconds
                };

                // Unlike the payment and pos calls, this passes the logging settings as well.
                return RestClient.Execute(request, Logger, _loggingSettings);
            }
            catch (Exception ex)
            {
                this.Logger.Error(ex, "При получении списка сотрудников приозошла ошибка: {ExMessage}", ex.Message);
                // The response has no status or content, so callers can tell this case apart by
                // ErrorException.
                return new RestResponse() { ErrorException = ex, ErrorMessage = ex.Message };
            }
        }
    }
}
