/*
 * Holds the HttpClient for the turnos service, which starts at TURNOS_BASE_URL, and lets static
 * callers swap its base address at runtime. Each constructor call overwrites the static Instance,
 * so ChangeUrl and CurrentUrl act on the most recently built object.
 */
using System;
using System.Net.Http;
using RalraVan.Gestion.Core.Settings;
using RalraVan.Gestion.Core.SecureRepository;

namespace RalraVan.Gestion.Core.ApiClients
{
    public class TurnosHttpClient : IAppHttpClient
    {
        static TurnosHttpClient Instance;

        readonly IAppSettings appSettings;
        readonly ISecureStorageRepository secureStorageRepository;

        public TurnosHttpClient(IAppSettings appSettings, ISecureStorageRepository secureStorageRepository)
        {
            Instance = this;
            this.HttpClient = new HttpClient(new HttpLoggingHandler(new AuthenticatedHttpClientHandler(appSettings, secureStorageRepository)))
            {
                BaseAddress = new Uri(Constants.TURNOS_BASE_URL),
                MaxResponseContentBufferSize = Int32.MaxValue,
            };

            this.appSettings = appSettings;
            this.secureStorageRepository = secureStorageRepository;
        }

        public HttpClient HttpClient { get; set; }

        public static void ChangeUrl(string baseAddress)
        {
            if (Instance == null)
            {
                throw new Exception("No Instance");
            }

            // BaseAddress cannot be changed on an HttpClient after its first request, so a whole
            // new client is built from the stored settings and storage. Code that still holds the
            // old HttpClient keeps the old address.
            Instance.HttpClient = new HttpClient(new HttpLoggingHandler(new AuthenticatedHttpClientHandler(Instance.appSettings, Instance.secureStorageRepository)))
            {
                BaseAddress = new Uri(baseAddress),
                MaxResponseContentBufferSize = Int32.MaxValue,
            };
        }

        /// <summary>
        /// Null until an instance has been constructed.
        /// </summary>
        public static string CurrentUrl => Instance?.HttpClient.BaseAddress.AbsoluteUri;

    }
}
