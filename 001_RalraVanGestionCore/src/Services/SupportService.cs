/*
 * Exposes support operations, categories, states, tickets, pendings, ticket posting and file
 * upload, by creating a fresh ISupportProvider per call and returning its task untouched. It keeps
 * no state but the factory and performs no validation, so errors and empty lists come straight
 * from the provider.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using RalraVan.Gestion.Core.Enums;
using RalraVan.Gestion.Core.Models;
using RalraVan.Gestion.Core.Models.Support;
using RalraVan.Gestion.Core.Providers;

namespace RalraVan.Gestion.Core.Services
{
    public class SupportService : ISupportService
    {
        private readonly IProviderFactory providerFactory;

        public SupportService(IProviderFactory providerFactory)
        {
            this.providerFactory = providerFactory;
        }

        public Task<List<SupportNoveltyCategory>> GetSupportNoveltyCategoriesAsync()
        {
            return this.providerFactory.Create<ISupportProvider>().GetSupportNoveltyCategoriesAsync();
        }

        public Task<List<SupportNoveltyState>> GetNoveltyStatesAsync()
        {
            return this.providerFactory.Create<ISupportProvider>().GetNoveltyStatesAsync();
        }

        public Task<List<SupportTicket>> GetSupportTicketsAsync()
        {
            return this.providerFactory.Create<ISupportProvider>().GetSupportTicketsAsync();
        }

        public Task<List<SupportPending>> GetSupportPendingsAsync()
        {
            return this.providerFactory.Create<ISupportProvider>().GetSupportPendingsAsync();
        }

        /// <summary>
        /// Returns whatever SupportModelRequest the provider yields, not necessarily the instance
        /// passed in.
        /// </summary>
        public Task<SupportModelRequest> PostSupportTicketAsync(SupportModelRequest supportModelRequest)
        {
            return this.providerFactory.Create<ISupportProvider>().PostSupportTicketAsync(supportModelRequest);
        }

        /// <summary>
        /// All four arguments are forwarded as given; the file at filePath is not checked here, so
        /// a missing file surfaces only through the provider.
        /// </summary>
        public Task<bool> UploadSupportTicketFileAsync(string letter, string noveltyId, string filePath, FileType fileType)
        {
            return this.providerFactory.Create<ISupportProvider>().UploadSupportTicketFileAsync(letter, noveltyId, filePath, fileType);
        }
    }
}
