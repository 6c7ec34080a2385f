/*
 * Sends payment operations to the service over one RestClient, built in the constructor from
 * ZendeNixConfig, whose Authenticator adds the api-key and user-token headers to every request.
 * Create posts a CreateBody, Cancel posts the configured pos key, Return posts a sale token and
 * CheckPayment queries by sale token. Each method catches any exception thrown while building or
 * sending its request and returns a RestResponse whose Data has Code Error, CodeError None and the
 * exception text. Callers therefore check Data.Code instead of catching. The sale token from
 * Create's response is what Return and CheckPayment take.
 */
using Clients.General.Extensions;
using Clients.General.Settings;
using Clients.ZendeNix.Base;
using Clients.ZendeNix.Enums;
using Clients.ZendeNix.Models;
using RestSharp;
using RestSharp.Serializers.NewtonsoftJson;
using Serilog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;

namespace Clients.ZendeNix.Payment
{
    /// <inheritdoc cref="IPaymentClient"/>
    public class PaymentClient : IPaymentClient
    {
        private const string PaymentCreatePath = "api/s1/operation/create";

        private const string PaymentCancelPath = "api/s1/operation/cancel";

        private const string PaymentReturnPath = "api/s1/operation/return";

        private const string PaymentCheckStatusPath = @"/operation/result";
        public ILogger Logger { get; set; }

        public RestClient RestClient { get; set; }

        public ZendeNixConfig Settings { get; }

        public PaymentClient(ILogger logger, ZendeNixConfig settings, Func<HttpMessageHandler, HttpMessageHandler>? configureMessageHandler = null)
        {
            this.Logger = logger;

            this.Settings = settings;

            // This is a static, process-wide flag, not a per-client setting; PosClient and
            // StaffClient set it too.
            System.Net.ServicePointManager.UseNagleAlgorithm = false;

            // Client-wide defaults: a 10 s timeout, which requests that set their own Timeout
            // replace, at most 2 redirects, and deserialization failures left in the response
            // instead of thrown. There is also an optional hook for wrapping the HTTP message
            // handler.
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

            // The Newtonsoft serializer makes the JsonProperty names on the models apply to both
            // request bodies and parsed responses.
            this.RestClient.UseNewtonsoftJson();
        }

        /// <summary>
        /// The body gets cost, the configured lifetime as duration, the items as an array, the
        /// configured pos key and the staff list. Example: Create(150m, items) with
        /// PayLifetimeInSecond 120 sends cost 150 and duration 120. A null items list becomes a
        /// null items value.
        /// </summary>
        public RestResponse<CreateResponse> Create(decimal cost, List<OrderItem> items, List<Staff>? staff = null)
        {
            try
            {
                // A 5 s timeout, shorter than the 30 s used by Cancel and Return.
                var request = new RestRequest
                {
                    Resource = PaymentCreatePath,
                    Method = Method.Post,
                    Timeout = (int)TimeSpan.FromSeconds(5).TotalMilliseconds
                }.AddJsonBody(
                    new CreateBody
                    {
                        Cost = cost,
                        Duration = this.Settings.PayLifetimeInSecond,
                        Items = items?.ToArray(),
                        Key = this.Settings.PosKey,
                        Staff = staff
                    }, "application/json");

                return RestClient.Execute<CreateResponse>(request, Logger);
            }
            catch (Exception ex)
            {
                // The exception text is copied into Data.Error as well as ErrorMessage, so callers
                // that read only Data still see why it failed.
                Logger.Error(ex, "При создании оерации оплаты произошел сбой: {ExMessage}", ex.Message);
                var result = new RestResponse<CreateResponse>
                {
                    Data = new CreateResponse
                    {
                        Code = ResponseCode.Error,
                        CodeError = ResponseCodeError.None,
                        Error = ex.Message
                    }
                };
                result.ErrorException = ex;
                result.ErrorMessage = ex.Message;
                return result;
            }
        }

        public RestResponse<CreateResponse> Create(decimal cost)
        {
            // The empty list becomes an empty items array in the body, and the null staff is
            // omitted.
            return Create(cost, Enumerable.Empty<OrderItem>().ToList(), null);
        }

        public RestResponse<CancelResponse> Cancel()
        {
            try
            {
                // The body carries only the configured pos key; no sale token is sent.
                var request = new RestRequest
                {
                    Resource = PaymentCancelPath,
                    Method = Method.Post,
                    Timeout = (int)TimeSpan.FromSeconds(30).TotalMilliseconds
                }.AddJsonBody(new
                {
                    key = Settings.PosKey
                }, "application/json");

                return RestClient.Execute<CancelResponse>(request, Logger);

            }
            catch (Exception ex)
            {
                Logger.Error(ex, "при отмене последней операции произошел сбой: {ExMessage}", ex.Message);
                var result = new RestResponse<CancelResponse>
                {
                    Data = new CancelResponse
                    {
                        Code = ResponseCode.Error,
                        CodeError = ResponseCodeError.None,
                        Error = ex.Message
                    }
                };
                result.ErrorException = ex;
                result.ErrorMessage = ex.Message;
                return result;
            }
        }

        public RestResponse<ReturnResponse> Return(string saleToken)
        {
            try
            {
                var request = new RestRequest
                {
                    Resource = PaymentReturnPath,
                    Method = Method.Post,
                    Timeout = (int)TimeSpan.FromSeconds(30).TotalMilliseconds
                }.AddJsonBody(new
                {
                    sale_token = saleToken
                }, "application/json");

                // Return is the only call that goes through SafeExecute rather than Execute, and
                // it passes waitBetweenTry 25.
                return RestClient.SafeExecute<ReturnResponse>(request, Logger, waitBetweenTry: 25);
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "При возврате средств за оплаченную операцию произошел сбой: {ExMessage}", ex.Message);
                var result = new RestResponse<ReturnResponse>
                {
                    Data = new ReturnResponse
                    {
                        Code = ResponseCode.Error,
                        CodeError = ResponseCodeError.None,
                        Error = ex.Message
                    }
                };
                result.ErrorException = ex;
                result.ErrorMessage = ex.Message;
                return result;
            }
        }

        public RestResponse<CheckPaymentResponse> CheckPayment(string saleToken)
        {
            try
            {
                // A GET with the token in the sale_token query parameter, with a 10 s timeout.
                var request = new RestRequest
                {
                    Resource = PaymentCheckStatusPath,
                    Method = Method.Get,
                    Timeout = (int)TimeSpan.FromSeconds(10).TotalMilliseconds
                }.AddQueryParameter("sale_token", saleToken);

                return RestClient.Execute<CheckPaymentResponse>(request, Logger);

            }
            catch (Exception ex)
            {
                Logger.Error(ex, "При проверки статуса платежа произошел сбой: {ExMessage}", ex.Message);
                // Result is set to null, the value the model treats as not determined, so a failed
                // check is never read as a refusal or a success.
                var result = new RestResponse<CheckPaymentResponse>
                {
                    Data = new CheckPaymentResponse
                    {
                        Code = ResponseCode.Error,
                        CodeError = ResponseCodeError.None,
                        Error = ex.Message,
                        Result = null
                    }
                };
                result.ErrorException = ex;
                result.ErrorMessage = ex.Message;
                return result;
            }
        }
    }
}
