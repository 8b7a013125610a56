/*
 * Fetches the account users from the security API through the base class's ExecuteRequest and
 * returns them as received, without saving them locally.
 */
using RalraVan.Gestion.Core.ApiClients;
using RalraVan.Gestion.Core.Models.Security;
using RalraVan.Gestion.Core.Settings;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace RalraVan.Gestion.Core.Providers
{
    /// <summary>
    /// The HTTP client and exception manager go straight to the base constructor; only the app
    /// settings are kept here.
    /// </summary>
    public class SecurityApiProvider : RalraVanGestionBaseApiProvider, ISecurityApiProvider
    {
        private readonly IAppSettings appSettings;

        public SecurityApiProvider(
            AppHttpClient httpClientSingleton,
            IApiExceptionManager apiExceptionManager,
            IAppSettings appSettings
         ) : base(httpClientSingleton, apiExceptionManager)
        {
            this.appSettings = appSettings;
        }

        public async Task<List<AccountUser>> GetAccountUsersAsync()
        {
            return await ExecuteRequest(() => GetRestServiceFor<ISecurityApi>().GetAccountUsersAsync()).ConfigureAwait(false);
        }
    }
}
