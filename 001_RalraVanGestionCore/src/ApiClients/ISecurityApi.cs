/*
 * Declares a Refit endpoint that fetches account users from the security route, deserialized into
 * a list of AccountUser.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Refit;
using RalraVan.Gestion.Core.Models.Security;

namespace RalraVan.Gestion.Core.ApiClients
{
    /// <summary>
    /// https://github.com/reactiveui/refit
    /// </summary>
    public interface ISecurityApi
    {
        [Get("/security/accountUsers")]
        Task<List<AccountUser>> GetAccountUsersAsync();
    }
}
