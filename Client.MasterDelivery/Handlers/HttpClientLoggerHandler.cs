/*
 * A delegating handler that passes each request unchanged to its inner handler and returns that
 * handler's response.
 */
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Client.MasterDelivery.Handlers
{
    public class HttpClientLoggerHandler : DelegatingHandler
    {
        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken) => 
            base.SendAsync(request, cancellationToken);
    }
}
