using RalraVan.Gestion.Core.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace RalraVan.Gestion.Core.Repositories
{
    /// <summary>
    /// Local store of work items.
    /// </summary>
    public interface IWorkItemRepository : ISQLiteRepository<WorkItem>
    {
        /// <summary>
        /// Gets all workItems in the repository as an asynchronous operation.
        /// </summary>
        Task<List<WorkItem>> GetAllWorkItems();

        Task<List<WorkItem>> PersistWorkItemsAsync(IEnumerable<WorkItem> workItems);
        /// <summary>
        /// Clears the whole work item table.
        /// </summary>
        Task DeleteAllWorkItemsAsync();
    }
}
