/*
 * Returns the account's users and a list of module permissions.
 */
using RalraVan.Gestion.Core.Models.Security;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace RalraVan.Gestion.Core.Services
{
    public interface ISecurityService
    {
        Task<List<AccountUser>> GetAccountUsersAsync();
        Task<List<AppModulePermission>> GetUserPermissionsAsync();
    }
}
