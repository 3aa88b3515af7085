/*
 * Wraps HttpClient so that a JSON request can be sent and its reply parsed into a typed result in
 * one awaited call, with bodies written to an optional Serilog logger. Execute serializes the
 * payload with ToJson, appends the path to the client's base address, logs and sends the request,
 * then passes the response to LogResponseMessage before reading the body again to parse it.
 * GetClient builds the client these calls rely on, with the bearer token and timeout from the
 * configuration.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Client.MasterDelivery.Models;
using Newtonsoft.Json;
using Serilog;

namespace Client.MasterDelivery.Extensions
{
    public static class HttpClientExtension
    {
        private static readonly string _templateRequestString = "Request: {RestAction} called {RequestUri}.\r\nBody: {Content}";
        private static readonly string _templateResponseString = "Response: {RestAction} called {RequestUri}. HttpStatus: {StatusCode}.\r\nBody: {Content}";

        public static async Task<T> Execute<T>(this HttpClient client, string path, HttpMethod method, object content = null, ILogger logger = null)
        {
            // This runs even when there is no payload, and serializing null gives the text "null",
            // so a GET logs that body but attaches no content. Null properties are left out, so
            // unset optional fields never reach the server.
            var json = content.ToJson(Formatting.Indented);

            // The path is joined by plain string concatenation, so the base address must end in
            // '/'. Uri adds one to a server string that has only a scheme and host, but a server
            // string with its own path must end in '/' itself.
            var message = new HttpRequestMessage
            {
                RequestUri = new Uri($"{client.BaseAddress}{path}"),
                Method = method
            };

            if (content is not null)
            {
                message.Content = new StringContent(json, Encoding.UTF8, "application/json");
            }

            try
            {
                logger?.Information(_templateRequestString, message.Method, message.RequestUri.AbsoluteUri, json);

                var response = await client.SendAsync(message);
                
                LogResponseMessage(response, message, logger);

                var data = await response.Content.ReadAsStringAsync();

                if (response.IsSuccessStatusCode)
                {
                    if (response.StatusCode == HttpStatusCode.NoContent)
                    {
                        // A 204 reply has no body to parse, so the value true is converted to T.
                        // Execute<bool> and Execute<dynamic> get true, while a T that true cannot
                        // convert to throws, and the general catch below turns that into default.
                        return (T)Convert.ChangeType(true, typeof(T));
                    }

                    return JsonConvert.DeserializeObject<T>(data, new JsonSerializerSettings
                        {NullValueHandling = NullValueHandling.Ignore});
                }

                // The raw response body becomes the exception message, so the server's error text
                // reaches the caller.
                throw new HttpRequestException(data);
            }
            catch (HttpRequestException e)
            {
                logger?.Error(e, "При выполнении запроса произошел сбой: " + e.Message);
                throw;
            }
            catch (Exception e)
            {
                // Any other failure, such as a parse error or the TaskCanceledException that a
                // timeout raises, is logged and not rethrown. The method then returns default(T),
                // which is null for reference types and false for bool.
                logger?.Error(e, "При выполнении запроса произошел не предвиденный сбой: " + e.Message);
                return default;
            }
        }

        public static HttpClient GetClient(this MasterDeliveryConfig config, TimeSpan timeout, ILogger logger = null)
        {
            try
            {
                // Fails if Server is null or not an absolute URI. The failure is logged and null
                // is returned, so callers must handle a missing client.
                return new HttpClient
                {
                    Timeout = timeout,
                    BaseAddress = new Uri(config.Server),
                    DefaultRequestHeaders =
                    {
                        Authorization = new AuthenticationHeaderValue("Bearer", config.Token)
                    }
                };
            }
            catch (Exception e)
            {
                logger?.Error(e, "При создании Http клиента произошел сбой: {ex}", e.Message);
                return null;
            }
        }
        private static void LogResponseMessage(HttpResponseMessage responseMessage,
            HttpRequestMessage requestMessage = null, ILogger logger = null)
        {
            if (responseMessage.IsSuccessStatusCode)
            {
                logger?.Information(_templateResponseString, requestMessage.Method.Method, requestMessage.RequestUri.AbsoluteUri,
                    responseMessage.StatusCode,
                    responseMessage.Content.ReadAsStringAsync().Result.ToJson(Formatting.Indented));

                return;
            }

            logger?.Error(_templateResponseString, requestMessage.Method.Method, requestMessage.RequestUri.AbsoluteUri,
                responseMessage.StatusCode,
                responseMessage.Content.ReadAsStringAsync().Result.ToJson(Formatting.Indented));
        }


        private static string CombineAddress(this HttpClient client, Uri uri)
        {
            if (uri.IsAbsoluteUri)
            {
                return uri.AbsoluteUri;
            }

            if (client is null || client.BaseAddress is null)
            {
                return uri.AbsoluteUri;
            }

            return $"{client.BaseAddress.AbsoluteUri}{uri}";
        }
    }
}
