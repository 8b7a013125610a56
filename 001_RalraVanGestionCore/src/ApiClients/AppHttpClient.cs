/*
 * Creates one HttpClient for the main API at BASE_URL, with HttpLoggingHandler wrapping
 * AuthenticatedHttpClientHandler, so requests carry the stored user token once the user is logged
 * in.
 */
using System;
using System.Net.Http;
using RalraVan.Gestion.Core.Settings;
using RalraVan.Gestion.Core.SecureRepository;

namespace RalraVan.Gestion.Core.ApiClients
{
    public class AppHttpClient : IAppHttpClient
    {
        public AppHttpClient(IAppSettings appSettings, ISecureStorageRepository secureStorageRepository)
        {
            this.HttpClient = new HttpClient(new HttpLoggingHandler(new AuthenticatedHttpClientHandler(appSettings, secureStorageRepository)))
            {
                BaseAddress = new Uri(Constants.BASE_URL),
                MaxResponseContentBufferSize = Int32.MaxValue,
            };
        }

        public HttpClient HttpClient { get; }
    }
}
