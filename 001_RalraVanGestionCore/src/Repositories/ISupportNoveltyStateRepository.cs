/*
 * SQLite storage for novelty states: reading all of them, saving a batch and getting it back, or
 * deleting them all.
 */
using RalraVan.Gestion.Core.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace RalraVan.Gestion.Core.Repositories
{
    public interface ISupportNoveltyStateRepository : ISQLiteRepository<SupportNoveltyState>
    {
        Task<List<SupportNoveltyState>> GetAllNoveltyStates();
        Task<List<SupportNoveltyState>> PersistSupportNoveltyStatesAsync(IEnumerable<SupportNoveltyState> supportNoveltyStates);
        Task DeleteSupportNoveltyStatesAsync();
    }
}
