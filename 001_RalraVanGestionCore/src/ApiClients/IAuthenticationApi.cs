/*
 * Declares login-related HTTP endpoints that Refit turns into a client, covering lookups made
 * before login and the authentication post itself.
 */
using RalraVan.Gestion.Core.Models;
using System.Collections.Generic;
using System.Threading.Tasks;
using Refit;

namespace RalraVan.Gestion.Core.ApiClients
{
    /// <summary>
    /// https://github.com/reactiveui/refit
    /// </summary>
    public interface IAuthenticationApi
    {
        /// <summary>
        /// A string result gives the raw response body, not parsed JSON.
        /// </summary>
        [Get("/version")]
        Task<string> GetApiVersionAsync ();

        [Get("/login/empresashabilitadas")]
        Task<List<EnabledCompany>> GetEnabledCompaniesAsync ();

        [Post("/login/authenticate")]
        Task<UserAuthenticationResponse> LoginUserAsync ([Body]AuthenticationRequest authenticationRequest);
    }
}
