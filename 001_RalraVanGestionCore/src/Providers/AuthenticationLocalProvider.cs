using System.Collections.Generic;
using System.Threading.Tasks;
using RalraVan.Gestion.Core.Exceptions;
using RalraVan.Gestion.Core.Models;

namespace RalraVan.Gestion.Core.Providers
{
    /// <summary>
    /// Every member here needs the server. Each one throws NoInternetException at the call, not
    /// from an awaited task.
    /// </summary>
    public class AuthenticationLocalProvider : IAuthenticationLocalProvider
    {
        public Task<string> GetApiVersionAsync()
        {
            throw new NoInternetException();
        }

        public Task<List<EnabledCompany>> GetEnabledCompaniesAsync()
        {
            throw new NoInternetException();
        }

        public Task<bool> LoginUserAsync(AuthenticationRequest authenticationRequest)
        {
            throw new NoInternetException();
        }
    }
}
