/*
 * Stores support novelties and reads them back as tickets or pendings; a single ticket is looked
 * up by int id.
 */
using RalraVan.Gestion.Core.Models;
using RalraVan.Gestion.Core.Models.Support;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace RalraVan.Gestion.Core.Repositories
{
    public interface ISupportNoveltyRepository : ISQLiteRepository<SupportNovelty>
    {
        Task<List<SupportTicket>> GetAllSupportTickets();
        Task<List<SupportPending>> GetAllSupportPendings();
        Task<SupportTicket> GetSupportTicketById(int id);
        Task<List<SupportNovelty>> PersistSupportNoveltiesAsync(IEnumerable<SupportNovelty> supportNovelties);
    }
}
