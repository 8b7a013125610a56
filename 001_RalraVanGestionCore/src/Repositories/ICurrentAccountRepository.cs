/*
 * SQLite storage for current accounts. It reads all accounts or one by long id, saves a batch and
 * returns it, and clears every stored account.
 */
using RalraVan.Gestion.Core.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace RalraVan.Gestion.Core.Repositories
{
    public interface ICurrentAccountRepository : ISQLiteRepository<CurrentAccount>
    {
        Task<List<CurrentAccount>> GetAllCurrentAccounts();
        Task<CurrentAccount> GetCurrentAccountById(long id);
        Task<List<CurrentAccount>> PersistCurrentAccountAsync(IEnumerable<CurrentAccount> currentAccounts);
        Task DeleteAllCurrentAccountsAsync();
    }
}
