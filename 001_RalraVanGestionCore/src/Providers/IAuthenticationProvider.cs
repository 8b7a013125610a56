/*
 * Reads the API version, lists enabled companies, and logs a user in, reporting the outcome as a
 * bool.
 */
using RalraVan.Gestion.Core.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace RalraVan.Gestion.Core.Providers
{
    public interface IAuthenticationProvider
    {
        Task<string> GetApiVersionAsync();
        Task<List<EnabledCompany>> GetEnabledCompaniesAsync();
        Task<bool> LoginUserAsync(AuthenticationRequest authenticationRequest);
    }
}
