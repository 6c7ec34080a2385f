/*
 * Runs RestSharp requests synchronously and logs around each one: the request URI goes out before
 * sending, and the outcome after, at a level chosen by LogResponse. The generic Execute passes no
 * logging settings, so its failures always log as warnings. The non-generic Execute takes settings
 * that can raise failures to errors. SafeExecute builds its retries on the generic Execute, so
 * every try is logged on its own.
 */
using Clients.General.Enums;
using Clients.General.Settings;
using RestSharp;
using Serilog;
using System.Threading;

namespace Clients.General.Extensions
{
    /// <summary>
    /// Выполнение запросов с логированием
    /// </summary>
    public static class RestClientExtensions
    {
        /// <summary>
        /// Runs the request and logs it and its outcome. An HTTP or transport error does not throw:
        /// it stays in the response.
        /// </summary>
        public static RestResponse<T> Execute<T>(this RestClient client, RestRequest request, ILogger logger)
        {
            LogRequest(client, request, logger);
            // Waiting on the task blocks the calling thread until the response arrives, which
            // keeps these methods synchronous for their callers.
            var response = client.ExecuteAsync<T>(request).GetAwaiter().GetResult();
            LogResponse(request, response, logger, null);
            return response;
        }

        public static RestResponse Execute(this RestClient client, RestRequest request, ILogger logger, LoggingSettings? loggingSettings)
        {
            LogRequest(client, request, logger);
            var response = client.ExecuteAsync(request).GetAwaiter().GetResult();
            LogResponse(request, response, logger, loggingSettings);
            return response;
        }

        /// <summary>
        /// Runs the request up to three times while it fails, waiting waitBetweenTry milliseconds
        /// between tries, and returns the last response.
        /// </summary>
        public static RestResponse<T> SafeExecute<T>(this RestClient client, RestRequest request, ILogger logger, int waitBetweenTry)
        {
            const int tries = 3;
            var response = client.Execute<T>(request, logger);
            // Counting starts at 2 because the first try already ran above, so there are at most
            // three requests and two waits; with waitBetweenTry 500 that adds at most one second
            // of sleep. A successful response ends the loop at once.
            for (var attempt = 2; attempt <= tries && !response.IsSuccessful; attempt++)
            {
                // This blocks the caller's thread; a value of -1 sleeps forever and any other
                // negative value throws.
                Thread.Sleep(waitBetweenTry);
                logger.Warning("Retry {Attempt} of {Tries}: {Method} {Resource}", attempt, tries, request.Method, request.Resource);
                response = client.Execute<T>(request, logger);
            }

            return response;
        }

        private static void LogRequest(RestClient client, RestRequest request, ILogger logger)
        {
            logger.Information("Request {Method} {Url}", request.Method, client.BuildUri(request));
        }

        private static void LogResponse(RestRequest request, RestResponse response, ILogger logger, LoggingSettings? loggingSettings)
        {
            if (response.IsSuccessful)
            {
                // StatusCode is cast to int so the log shows the number, for example 404.
                logger.Information("Response {Resource}: {StatusCode} {Content}", request.Resource, (int)response.StatusCode, response.Content);
            }
            else if (loggingSettings?.SentryHandling == HandlingType.OnError)
            {
                // This branch needs settings with SentryHandling set to OnError. The generic
                // Execute passes null, so its failures fall through to the warning below.
                logger.Error(response.ErrorException, "Request {Resource} failed: {StatusCode} {Content} {ErrorMessage}",
                    request.Resource, (int)response.StatusCode, response.Content, response.ErrorMessage);
            }
            else
            {
                // A transport failure has status 0 and no content, so here ErrorMessage carries
                // the cause.
                logger.Warning("Request {Resource} failed: {StatusCode} {Content} {ErrorMessage}",
                    request.Resource, (int)response.StatusCode, response.Content, response.ErrorMessage);
            }
        }
    }
}
