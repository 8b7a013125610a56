/*
 * Support calls with the same shape as the support provider: reading tickets, pendings, novelty
 * categories and states, and posting tickets.
 */
using RalraVan.Gestion.Core.Models;
using RalraVan.Gestion.Core.Models.Support;
using System.Collections.Generic;
using System.Threading.Tasks;
using RalraVan.Gestion.Core.Enums;

namespace RalraVan.Gestion.Core.Services
{
    public interface ISupportService
    {
        Task<List<SupportTicket>> GetSupportTicketsAsync();
        Task<List<SupportPending>> GetSupportPendingsAsync();
        Task<List<SupportNoveltyCategory>> GetSupportNoveltyCategoriesAsync();
        Task<List<SupportNoveltyState>> GetNoveltyStatesAsync();
        Task<SupportModelRequest> PostSupportTicketAsync(SupportModelRequest supportModelRequest);
        /// <summary>
        /// Uploads the file at filePath for the novelty given by letter and noveltyId, tagged with
        /// its FileType, and reports success as a bool.
        /// </summary>
        Task<bool> UploadSupportTicketFileAsync(string letter, string noveltyId, string filePath, FileType fileType);
    }
}
