/*
 * Stores work items in SQLite using raw SQL on the adapter's connection. Each operation runs
 * inside RunInTransactionAsync: reading returns every row of the WorkItem table, saving clears the
 * table and inserts the given items, and deleting clears the table.
 */
using RalraVan.Gestion.Core.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace RalraVan.Gestion.Core.Repositories
{
    public class WorkItemRepository : BaseSQLiteRepository<WorkItem>, IWorkItemRepository
    {
        private readonly ISQLiteAdapter adapter;

        public WorkItemRepository(ISQLiteAdapter adapter)
            : base(adapter)
        {
            this.adapter = adapter;
        }

        public async Task<List<WorkItem>> GetAllWorkItems()
        {
            var workItems = new List<WorkItem>();

            await adapter.Connection.RunInTransactionAsync((conn) =>
            {
                workItems = conn.Query<WorkItem>("SELECT * FROM WorkItem");
            }).ConfigureAwait(false);

            return workItems;
        }

        public async Task<List<WorkItem>> PersistWorkItemsAsync(IEnumerable<WorkItem> workItems)
        {
            await adapter.Connection.RunInTransactionAsync((conn) =>
            {
                conn.Query<WorkItem>("DELETE FROM WorkItem");

                // This read comes after the DELETE in the same transaction, so it sees the table
                // just cleared, and the filter below excludes no item by Id.
                var alreadySavedWorkItems = conn.Query<WorkItem>("SELECT * FROM WorkItem");

                var workItemsToInsert = workItems.Where(wi => !alreadySavedWorkItems.Any(swi => swi.Id == wi.Id));

                if (workItemsToInsert != null)
                {
                    conn.InsertAll(workItemsToInsert);
                }
            }).ConfigureAwait(false);
            // Returns the input items as a list, not the rows read back from the table.
            return workItems.ToList();
        }

        public async Task DeleteAllWorkItemsAsync()
        {
            await adapter.Connection.RunInTransactionAsync((conn) =>
            {
                conn.Query<WorkItem>("DELETE FROM WorkItem");
            }).ConfigureAwait(false);
        }
    }
}
