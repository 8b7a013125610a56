using System.Collections.Generic;
using System.Threading.Tasks;
using RalraVan.Gestion.Core.Exceptions;
using RalraVan.Gestion.Core.Models.Security;

namespace RalraVan.Gestion.Core.Providers
{
    /// <summary>
    /// Account users are only available online, so the call throws NoInternetException immediately.
    /// </summary>
    public class SecurityLocalProvider : ISecurityLocalProvider
    {
        public Task<List<AccountUser>> GetAccountUsersAsync()
        {
            throw new NoInternetException();
        }
    }
}
