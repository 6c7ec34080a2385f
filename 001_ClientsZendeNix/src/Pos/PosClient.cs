/*
 * Lists and creates cash desks (PosData) on the service through a private RestClient, configured
 * like the payment client's and signed by the same Authenticator. GetPos returns the raw
 * RestResponse and turns a thrown exception into a response holding an empty list. GetPosList
 * builds on GetPos and reduces any failure to an empty list. CreatePost returns the created
 * PosData, or null on failure. Failures are logged, not thrown.
 */
using Clients.General.Extensions;
using Clients.General.Settings;
using Clients.ZendeNix.Base;
using Clients.ZendeNix.Models;
using RestSharp;
using RestSharp.Serializers.NewtonsoftJson;
using Serilog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;

namespace Clients.ZendeNix.Pos
{
    public class PosClient : IPosClient
    {
        /// <summary>
        /// Kept private, unlike the payment client's, so callers can't swap or reconfigure it.
        /// </summary>
        private readonly RestClient _client;
        private readonly ILogger _logger;

        private const string PosListPath = "api/s1/accounts";

        private const string PosCreatePath = "api/s1/account/create";

        /// <summary>
        /// The settings are read here only and not stored, so later changes to the config object
        /// have no effect on this client.
        /// </summary>
        public PosClient(ILogger logger, ZendeNixConfig settings, Func<HttpMessageHandler, HttpMessageHandler>? configureMessageHandler = null)
        {
            _logger = logger;

            System.Net.ServicePointManager.UseNagleAlgorithm = false;

            var restClientOptions = new RestClientOptions()
            {
                BaseUrl = new Uri(settings.Server),
                MaxTimeout = (int)TimeSpan.FromSeconds(10).TotalMilliseconds,
                FollowRedirects = true,
                MaxRedirects = 2,
                ThrowOnDeserializationError = false,
                Expect100Continue = true,
                ConfigureMessageHandler = configureMessageHandler
            };

            this._client = new RestClient(restClientOptions)
            {
                Authenticator = new Authenticator(settings.ApiKey, settings.UserToken)
            };

            this._client.UseNewtonsoftJson();
        }

        public RestResponse<List<PosData>> GetPos()
        {
            try
            {
                var request = new RestRequest
                {
                    Resource = PosListPath,
                    Method = Method.Get,
                    Timeout = (int)TimeSpan.FromSeconds(10).TotalMilliseconds
                };

                return _client.Execute<List<PosData>>(request, _logger);
            }
            catch (Exception ex)
            {
                this._logger.Error(ex, "{ExMessage}", ex.Message);
                // Data is an empty list rather than null, so callers that read only Data can
                // enumerate it.
                var result = new RestResponse<List<PosData>>() { Data = Enumerable.Empty<PosData>().ToList() };
                result.ErrorException = ex;
                result.ErrorMessage = ex.Message;
                return result;

            }
        }

        public List<PosData>? GetPosList()
        {
            try
            {
                var response = GetPos();
                // IsSuccessful needs both a completed transfer and a 2xx status. Otherwise the
                // response body becomes the exception message, which is caught just below and
                // logged.
                if (!response.IsSuccessful)
                {
                    throw new Exception(response.Content);
                }

                // On success this is whatever was parsed from the body, which may still be null.
                return response.Data;
            }
            catch (Exception ex) { _logger?.Error(ex, "При запросе списка касс произошел сбой: {ExMessage}", ex.Message); }
            // Reached only after a failure.
            return new List<PosData>();
        }

        /// <summary>
        /// Posts the desk name as the JSON field name and expects the created desk back in the
        /// body.
        /// </summary>
        public PosData? CreatePost(string posName)
        {
            try
            {
                var request = new RestRequest
                {
                    Resource = PosCreatePath,
                    Method = Method.Post,
                    Timeout = (int)TimeSpan.FromSeconds(10).TotalMilliseconds
                }.AddJsonBody(new
                {
                    name = posName
                }, "application/json");

                var response = _client.Execute<PosData>(request, _logger);
                if (!response.IsSuccessful)
                {
                    throw new Exception(response.Content);
                }

                return response.Data;
            }
            catch (Exception ex) { _logger?.Error(ex, "При запросе создания кассы произошел сбой: {ExMessage}", ex.Message); }
            // Reached only after a failure; callers must check for null.
            return null;
        }
    }
}
