/*
 * Handles sign-in and related lookups against the authentication API. A login stores the returned
 * token and client code in secure storage and marks the app settings as logged in with the
 * client's name, so later code can read the session from those two places. The version and
 * enabled-company calls return only what the API sends and store nothing.
 */
using RalraVan.Gestion.Core.ApiClients;
using RalraVan.Gestion.Core.Models;
using RalraVan.Gestion.Core.SecureRepository;
using RalraVan.Gestion.Core.Settings;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace RalraVan.Gestion.Core.Providers
{
    public class AuthenticationApiProvider : RalraVanGestionBaseApiProvider, IAuthenticationApiProvider
    {
        private readonly ISecureStorageRepository secureStorageRepository;
        private readonly IAppSettings appSettings;

        public AuthenticationApiProvider(
            AppHttpClient httpClientSingleton,
            IApiExceptionManager apiExceptionManager,
            ISecureStorageRepository secureStorageRepository,
            IAppSettings appSettings
        ) : base(httpClientSingleton, apiExceptionManager)
        {
            this.secureStorageRepository = secureStorageRepository;
            this.appSettings = appSettings;
        }

        public async Task<string> GetApiVersionAsync()
        {
            return await ExecuteRequest(() => GetRestServiceFor<IAuthenticationApi>().GetApiVersionAsync()).ConfigureAwait(false);
        }

        public async Task<bool> LoginUserAsync(AuthenticationRequest authenticationRequest)
        {
            var authenticationResponse = await ExecuteRequest(() => GetRestServiceFor<IAuthenticationApi>().LoginUserAsync(authenticationRequest)).ConfigureAwait(false);

            // The token and client code are written before IsLoggedIn is set, so the flag turns
            // true only after both secure-storage writes have finished.
            await secureStorageRepository.SetUserToken(authenticationResponse.Token);
            await secureStorageRepository.SetUserCode(authenticationResponse.Data.ClientCode);
            appSettings.IsLoggedIn = true;
            appSettings.Username = authenticationResponse.Data.ClientName;

            // Returns true whenever the method completes; it has no path that returns false.
            return true;
        }

        public async Task<List<EnabledCompany>> GetEnabledCompaniesAsync()
        {
            return await ExecuteRequest(() => GetRestServiceFor<IAuthenticationApi>().GetEnabledCompaniesAsync()).ConfigureAwait(false);
        }
    }
}
