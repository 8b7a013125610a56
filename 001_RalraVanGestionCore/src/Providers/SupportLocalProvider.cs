/*
 * Support provider that works without a connection. Novelty categories, novelty states, tickets
 * and pendings are read from local repositories. Persist calls hand the given items to the
 * matching repository and return its list. Tickets and pendings have no repository of their own;
 * both are read through the novelty repository. Uploading a ticket file and posting a ticket need
 * the server and throw NoInternetException synchronously.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using RalraVan.Gestion.Core.Enums;
using RalraVan.Gestion.Core.Exceptions;
using RalraVan.Gestion.Core.Models;
using RalraVan.Gestion.Core.Models.Support;
using RalraVan.Gestion.Core.Repositories;

namespace RalraVan.Gestion.Core.Providers
{
    public class SupportLocalProvider : ISupportLocalProvider
    {
        readonly ISupportNoveltyCategoryRepository supportNoveltyCategoryRepository;

        readonly ISupportNoveltyStateRepository supportNoveltyStateRepository;

        readonly ISupportNoveltyRepository supportNoveltyRepository;

        /// <summary>
        /// None of the three repositories is null-checked; a null argument shows up only as a
        /// NullReferenceException when a method using it is first called.
        /// </summary>
        public SupportLocalProvider
            (
            ISupportNoveltyCategoryRepository supportNoveltyCategoryRepository,
            ISupportNoveltyStateRepository supportNoveltyStateRepository,
            ISupportNoveltyRepository supportNoveltyRepository
            )
        {
            this.supportNoveltyCategoryRepository = supportNoveltyCategoryRepository;
            this.supportNoveltyStateRepository = supportNoveltyStateRepository;
            this.supportNoveltyRepository = supportNoveltyRepository;
        }

        public Task<List<SupportNoveltyCategory>> GetSupportNoveltyCategoriesAsync()
            => GetSupportCategoriesFromDb();

        public Task<List<SupportNoveltyCategory>> PersistSupportNoveltyCategoriesAsync(
            IEnumerable<SupportNoveltyCategory> supportCategories)
        {
            return supportNoveltyCategoryRepository.PersistSupportNoveltyCategoriesAsync(supportCategories);
        }

        /// <summary>
        /// The getter and PersistSupportNoveltyStatesAsync have differently shaped names but use
        /// the same state repository.
        /// </summary>
        public Task<List<SupportNoveltyState>> GetNoveltyStatesAsync() => GetSupportNoveltyStatesFromDb();

        public Task<List<SupportNoveltyState>> PersistSupportNoveltyStatesAsync(
            IEnumerable<SupportNoveltyState> supportNoveltyStates)
        {
            return supportNoveltyStateRepository.PersistSupportNoveltyStatesAsync(supportNoveltyStates);
        }

        public Task<List<SupportTicket>> GetSupportTicketsAsync() => GetSupportTicketsFromDb();

        public Task<List<SupportPending>> GetSupportPendingsAsync() => GetSupportPendingsFromDb();

        /// <summary>
        /// Both ticket and pending reads come from this same repository, so persisted novelties are
        /// what those reads later return.
        /// </summary>
        public Task<List<SupportNovelty>> PersistSupportNoveltiesAsync(IEnumerable<SupportNovelty> supportNovelties)
        {
            return supportNoveltyRepository.PersistSupportNoveltiesAsync(supportNovelties);
        }

        /// <summary>
        /// Throws before any argument is looked at, so an invalid path, id or file type still
        /// produces NoInternetException rather than a validation error.
        /// </summary>
        public Task<bool> UploadSupportTicketFileAsync(string letter, string noveltyId, string filePath, FileType fileType)
        {
            throw new NoInternetException();
        }

        /// <summary>
        /// Nothing is stored locally for later sending; the request is dropped along with the
        /// exception.
        /// </summary>
        public Task<SupportModelRequest> PostSupportTicketAsync(SupportModelRequest supportModelRequest)
        {
            throw new NoInternetException();
        }

        Task<List<SupportNoveltyCategory>> GetSupportCategoriesFromDb()
            => supportNoveltyCategoryRepository.GetAllSupportNoveltyCategories();

        Task<List<SupportNoveltyState>> GetSupportNoveltyStatesFromDb() => supportNoveltyStateRepository.GetAllNoveltyStates();

        Task<List<SupportTicket>> GetSupportTicketsFromDb() => supportNoveltyRepository.GetAllSupportTickets();

        Task<List<SupportPending>> GetSupportPendingsFromDb() => supportNoveltyRepository.GetAllSupportPendings();
    }
}
