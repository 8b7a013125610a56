/*
 * Replaces the stored support novelty states with a supplied set inside a single transaction. The
 * table is cleared and the given states are then inserted, so an exception during the insert
 * leaves the previous rows intact. Reads return bare rows, and a separate method empties the
 * table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using RalraVan.Gestion.Core.Models;

namespace RalraVan.Gestion.Core.Repositories
{
    public class SupportNoveltyStateRepository : BaseSQLiteRepository<SupportNoveltyState>, ISupportNoveltyStateRepository
    {
        readonly ISQLiteAdapter adapter;

        public SupportNoveltyStateRepository(ISQLiteAdapter adapter) : base(adapter)
        {
            this.adapter = adapter;
        }

        public async Task<List<SupportNoveltyState>> GetAllNoveltyStates()
            => await adapter.Connection.Table<SupportNoveltyState>().ToListAsync().ConfigureAwait(false);

        public async Task<List<SupportNoveltyState>> PersistSupportNoveltyStatesAsync(IEnumerable<SupportNoveltyState> supportNoveltyStates)
        {
            await this.adapter.Connection.RunInTransactionAsync((conn) =>
            {
                // The DELETE runs through Query, and its empty result is discarded.
                conn.Query<SupportNoveltyState>("DELETE FROM SupportNoveltyState");
                var supportNoveltyStatesAlreadySaved = conn.Query<SupportNoveltyState>("SELECT * FROM SupportNoveltyState");
                var supportNoveltyStateInsert = supportNoveltyStates.Where(sns => !supportNoveltyStatesAlreadySaved.Any(ssns => ssns.Id == sns.Id));

                if (supportNoveltyStateInsert is not null)
                    conn.InsertAll(supportNoveltyStateInsert, true);
            }).ConfigureAwait(false);

            // Returns the caller's states as a new list.
            return supportNoveltyStates.ToList();
        }

        public async Task DeleteSupportNoveltyStatesAsync()
        {
            await this.adapter.Connection.RunInTransactionAsync((conn) =>
            {
                // Clears every row of this table only.
                conn.Query<SupportNoveltyState>("DELETE FROM SupportNoveltyState");
            }).ConfigureAwait(false);
        }
    }
}
