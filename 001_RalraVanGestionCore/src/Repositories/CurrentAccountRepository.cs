/*
 * Stores current accounts by adding only the accounts whose Id is not already present, so rows
 * that already exist are never overwritten. The stored Ids are read before the insert transaction
 * opens. The reads here return plain rows without loading relationships. Deleting everything loads
 * all rows first and then removes them recursively in one transaction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using RalraVan.Gestion.Core.Models;
using SQLiteNetExtensions.Extensions;

namespace RalraVan.Gestion.Core.Repositories
{
    public class CurrentAccountRepository : BaseSQLiteRepository<CurrentAccount>, ICurrentAccountRepository
    {
        readonly ISQLiteAdapter adapter;

        public CurrentAccountRepository(ISQLiteAdapter adapter) : base(adapter)
        {
            this.adapter = adapter;
        }

        /// <summary>
        /// Reads rows only, with no relationships loaded.
        /// </summary>
        public async Task<List<CurrentAccount>> GetAllCurrentAccounts()
            => await this.adapter.Connection.Table<CurrentAccount>().ToListAsync().ConfigureAwait(false);

        /// <summary>
        /// Returns null when no account has the given Id.
        /// </summary>
        public async Task<CurrentAccount> GetCurrentAccountById(long id)
            => (await this.adapter.Connection.Table<CurrentAccount>().Where(ca => ca.Id == id).ToListAsync().ConfigureAwait(false))
                .FirstOrDefault();

        public async Task<List<CurrentAccount>> PersistCurrentAccountAsync(IEnumerable<CurrentAccount> currentAccounts)
        {
            // This snapshot is taken outside the transaction that inserts.
            var currentAccountsAlreadySaved = await this.GetAllCurrentAccounts();

            await this.adapter.Connection.RunInTransactionAsync((conn) =>
            {
                // For example, with Ids 1 and 2 stored and input Ids 2 and 3, only 3 is inserted.
                var currentAccountInsert = currentAccounts.Where(ca => !currentAccountsAlreadySaved.Any(sca => sca.Id == ca.Id));

                if (currentAccountInsert is not null)
                    conn.InsertAll(currentAccountInsert, true);
            }).ConfigureAwait(false);

            // Returns every account passed in, including the ones that were skipped as already
            // stored.
            return currentAccounts.ToList();
        }

        public async Task DeleteAllCurrentAccountsAsync()
        {
            var currentAccounts = await this.GetAllCurrentAccounts();

            await this.adapter.Connection.RunInTransactionAsync((conn) =>
            {
                // Recursive delete, so related rows marked for cascade deletion go too.
                conn.DeleteAll(currentAccounts, true);
            }).ConfigureAwait(false);
        }
    }
}
