/*
 * Support operations: reading tickets, pendings, novelty categories and states, posting a new
 * ticket, and uploading an attachment to one.
 */
using RalraVan.Gestion.Core.Models;
using RalraVan.Gestion.Core.Models.Support;
using System.Collections.Generic;
using System.Threading.Tasks;
using RalraVan.Gestion.Core.Enums;

namespace RalraVan.Gestion.Core.Providers
{
    public interface ISupportProvider
    {
        Task<List<SupportTicket>> GetSupportTicketsAsync();
        Task<List<SupportPending>> GetSupportPendingsAsync();
        Task<List<SupportNoveltyCategory>> GetSupportNoveltyCategoriesAsync();
        Task<List<SupportNoveltyState>> GetNoveltyStatesAsync();
        Task<SupportModelRequest> PostSupportTicketAsync(SupportModelRequest supportModelRequest);
        /// <summary>
        /// Uploads the file at filePath for the novelty identified by letter and noveltyId, tagged
        /// with its FileType. The bool reports whether the upload succeeded.
        /// </summary>
        Task<bool> UploadSupportTicketFileAsync(string letter, string noveltyId, string filePath, FileType fileType);
    }
}
