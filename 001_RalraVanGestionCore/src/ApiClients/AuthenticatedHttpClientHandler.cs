/*
 * Adds the stored user token to outgoing requests as a "Token" header, but only while the app
 * settings report a logged-in user. It also turns on gzip decompression for responses.
 * AppHttpClient and TurnosHttpClient put it at the inner end of their handler chains, where
 * base.SendAsync sends the request.
 */
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using RalraVan.Gestion.Core.Settings;
using RalraVan.Gestion.Core.SecureRepository;

namespace RalraVan.Gestion.Core.ApiClients
{
    public class AuthenticatedHttpClientHandler : HttpClientHandler
    {
        private readonly IAppSettings appSettings;
        private readonly ISecureStorageRepository secureStorageRepository;

        public AuthenticatedHttpClientHandler(IAppSettings appSettings, ISecureStorageRepository secureStorageRepository)
        {
            this.appSettings = appSettings;
            this.secureStorageRepository = secureStorageRepository;
            this.AutomaticDecompression = DecompressionMethods.GZip;
        }

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken
           cancellationToken)
        {
            if (appSettings.IsLoggedIn)
            {
                // A null or empty token leaves the request without the header. The token is read a
                // second time before it is added.
                if (!string.IsNullOrEmpty(await secureStorageRepository.GetUserToken()))
                {
                    var encryptedUserToken = await secureStorageRepository.GetUserToken();
                    request.Headers.Add("Token", encryptedUserToken);
                }
            }
            return await base.SendAsync(request, cancellationToken).ConfigureAwait(false);
        }
    }
}
