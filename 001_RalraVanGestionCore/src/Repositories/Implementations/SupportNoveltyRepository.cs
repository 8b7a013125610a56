/*
 * Reads and replaces the support novelties stored in SQLite. Queries run on the adapter's
 * connection; the ticket and pending lookups filter on NoveltyTypeId in the database and then wrap
 * each row in a SupportTicket or SupportPending. Saving a new set deletes every stored novelty and
 * inserts the given ones inside one transaction, so readers see either the old set or the new one.
 */
using RalraVan.Gestion.Core.Models;
using RalraVan.Gestion.Core.Models.Support;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace RalraVan.Gestion.Core.Repositories.Implementations
{
    public class SupportNoveltyRepository : BaseSQLiteRepository<SupportNovelty>, ISupportNoveltyRepository
    {
        private readonly ISQLiteAdapter adapter;

        public SupportNoveltyRepository(ISQLiteAdapter adapter)
            : base(adapter)
        {
            this.adapter = adapter;
        }

        public async Task<List<SupportTicket>> GetAllSupportTickets()
        {
            return (await adapter.Connection.Table<SupportNovelty>().Where(x => x.NoveltyTypeId == "TICKETS").ToListAsync().ConfigureAwait(false)).Select(x => new SupportTicket(x)).ToList();
        }

        public async Task<List<SupportPending>> GetAllSupportPendings()
        {
            return (await adapter.Connection.Table<SupportNovelty>().Where(x => x.NoveltyTypeId == SupportPending.NoveltyType).ToListAsync().ConfigureAwait(false)).Select(x => new SupportPending(x)).ToList();
        }

        public async Task<List<SupportNovelty>> GetAllSupportNovelties()
        {
            return await adapter.Connection.Table<SupportNovelty>().ToListAsync().ConfigureAwait(false);
        }

        public async Task<SupportTicket> GetSupportTicketById(int id)
        {
            // Returns null when no row has the id; if several rows match, only the first is
            // wrapped.
            return (await adapter.Connection.Table<SupportNovelty>().Where(st => st.Id == id).ToListAsync().ConfigureAwait(false)).Select(x => new SupportTicket(x)).FirstOrDefault();
        }

        public async Task<List<SupportNovelty>> PersistSupportNoveltiesAsync(IEnumerable<SupportNovelty> supportNovelties)
        {
            await adapter.Connection.RunInTransactionAsync((conn) =>
            {
                conn.DeleteAll<SupportNovelty>();

                conn.InsertAll(supportNovelties);
            }).ConfigureAwait(false);

            // The returned list is built from the input sequence after the insert, not read back
            // from the database.
            return supportNovelties.ToList();
        }
    }
}
