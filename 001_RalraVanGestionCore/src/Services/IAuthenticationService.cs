/*
 * Authentication calls with the same shape as the authentication provider: API version, enabled
 * companies, and a login reported as a bool.
 */
using RalraVan.Gestion.Core.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace RalraVan.Gestion.Core.Services
{
    public interface IAuthenticationService
    {
        Task<string> GetApiVersionAsync();
        Task<List<EnabledCompany>> GetEnabledCompaniesAsync();
        Task<bool> LoginUserAsync(AuthenticationRequest authenticationRequest);
    }
}
