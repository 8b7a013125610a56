/*
 * Replaces the stored support novelty categories with a given set, inside one transaction. The
 * table is cleared first and the supplied categories are then inserted, so an exception keeps the
 * earlier contents. Reads return plain rows, and a separate method empties the table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using RalraVan.Gestion.Core.Models;

namespace RalraVan.Gestion.Core.Repositories
{
    public class SupportNoveltyCategoryRepository : BaseSQLiteRepository<SupportNoveltyCategory>, ISupportNoveltyCategoryRepository
    {
        readonly ISQLiteAdapter adapter;

        public SupportNoveltyCategoryRepository(ISQLiteAdapter adapter) : base(adapter)
        {
            this.adapter = adapter;
        }

        public async Task<List<SupportNoveltyCategory>> GetAllSupportNoveltyCategories()
            => await adapter.Connection.Table<SupportNoveltyCategory>().ToListAsync().ConfigureAwait(false);

        public async Task<List<SupportNoveltyCategory>> PersistSupportNoveltyCategoriesAsync(IEnumerable<SupportNoveltyCategory> supportNoveltyCategories)
        {
            await this.adapter.Connection.RunInTransactionAsync((conn) =>
            {
                // Query executes the DELETE, and its empty result is ignored.
                conn.Query<SupportNoveltyCategory>("DELETE FROM SupportNoveltyCategory");
                var supportNoveltyCategoriesAlreadySaved = conn.Query<SupportNoveltyCategory>("SELECT * FROM SupportNoveltyCategory");
                var supportNoveltyCategoryInsert = supportNoveltyCategories.Where(sc => !supportNoveltyCategoriesAlreadySaved.Any(ssc => ssc.Id == sc.Id));

                if (supportNoveltyCategoryInsert is not null)
                    conn.InsertAll(supportNoveltyCategoryInsert, true);
            }).ConfigureAwait(false);

            // Returns the caller's categories as a new list, not rows read back from the database.
            return supportNoveltyCategories.ToList();
        }

        public async Task DeleteAllNoveltyCategoriesAsync()
        {
            await this.adapter.Connection.RunInTransactionAsync((conn) =>
            {
                // Empties this table only, outside any replacement.
                conn.Query<SupportNoveltyCategory>("DELETE FROM SupportNoveltyCategory");
            }).ConfigureAwait(false);
        }
    }
}
