/*
 * Returns the account's users as a list in one asynchronous call.
 */
using RalraVan.Gestion.Core.Models.Security;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace RalraVan.Gestion.Core.Providers
{
    public interface ISecurityProvider
    {
        Task<List<AccountUser>> GetAccountUsersAsync();
    }
}
