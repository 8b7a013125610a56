/*
 * Sits in an HttpClient handler chain in front of innerHandler, which does the actual sending;
 * both lines use Debug.WriteLine, so they appear only in builds that define DEBUG.
 */
using System.Diagnostics;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace RalraVan.Gestion.Core.ApiClients
{
    /// <summary>
    /// Writes one debug line per request and per response and passes both on unchanged.
    /// </summary>
    public class HttpLoggingHandler : DelegatingHandler
    {
        public HttpLoggingHandler(HttpMessageHandler innerHandler) : base(innerHandler)
        {
        }

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            Debug.WriteLine($"HTTP request: {request.Method} {request.RequestUri}");
            // If the inner send throws or is cancelled, the exception passes through and no
            // response line is written.
            var response = await base.SendAsync(request, cancellationToken).ConfigureAwait(false);
            Debug.WriteLine($"HTTP response: {(int)response.StatusCode} {request.Method} {request.RequestUri}");
            return response;
        }
    }
}
