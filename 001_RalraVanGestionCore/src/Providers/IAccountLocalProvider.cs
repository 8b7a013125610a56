/*
 * Extends the account provider with a call that stores current accounts locally and returns the
 * stored list.
 */
using RalraVan.Gestion.Core.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace RalraVan.Gestion.Core.Providers
{
    public interface IAccountLocalProvider : IAccountProvider
    {
        Task<List<CurrentAccount>> PersistCurrentAccountsAsync(IEnumerable<CurrentAccount> currentAccounts);
    }
}
