/*
 * Forwards each authentication call to a provider freshly obtained from the factory and returns
 * the provider's task unchanged, adding no caching or checks.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using RalraVan.Gestion.Core.Models;
using RalraVan.Gestion.Core.Providers;

namespace RalraVan.Gestion.Core.Services
{
    public class AuthenticationService : IAuthenticationService
    {
        private readonly IProviderFactory providerFactory;

        public AuthenticationService(IProviderFactory providerFactory)
        {
            this.providerFactory = providerFactory;
        }

        /// <summary>
        /// Explicit interface implementations: these members can be called only through an
        /// IAuthenticationService reference, not through an AuthenticationService variable.
        /// </summary>
        Task<string> IAuthenticationService.GetApiVersionAsync()
            => this.providerFactory.Create<IAuthenticationProvider>().GetApiVersionAsync();

        Task<List<EnabledCompany>> IAuthenticationService.GetEnabledCompaniesAsync()
            => this.providerFactory.Create<IAuthenticationProvider>().GetEnabledCompaniesAsync();

        Task<bool> IAuthenticationService.LoginUserAsync(AuthenticationRequest authenticationRequest)
            => this.providerFactory.Create<IAuthenticationProvider>().LoginUserAsync(authenticationRequest);
    }
}
