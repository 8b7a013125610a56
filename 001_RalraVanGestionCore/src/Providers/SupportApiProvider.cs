/*
 * Talks to the support API. It fetches support novelties, their categories and their states,
 * saving each set through the local support provider before returning it, and it also creates
 * tickets and uploads a file attached to a ticket. Tickets and pendings have no endpoints of their
 * own: both are filtered out of a fresh novelty download, which also rewrites the local novelty
 * store on each call. Uploads read the file from disk, label it with a MIME type chosen from the
 * FileType and send it as a Refit ByteArrayPart.
 */
using Refit;
using RalraVan.Gestion.Core.ApiClients;
using RalraVan.Gestion.Core.Enums;
using RalraVan.Gestion.Core.Models;
using RalraVan.Gestion.Core.Models.Support;
using RalraVan.Gestion.Core.Settings;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace RalraVan.Gestion.Core.Providers
{
    public class SupportApiProvider : RalraVanGestionBaseApiProvider, ISupportApiProvider
    {
        private readonly ISupportLocalProvider supportLocalProvider;
        private readonly IAppSettings appSettings;

        public SupportApiProvider(
            AppHttpClient httpClientSingleton,
            IApiExceptionManager apiExceptionManager,
            ISupportLocalProvider supportLocalProvider,
            IAppSettings appSettings
         ) : base(httpClientSingleton, apiExceptionManager)
        {
            this.supportLocalProvider = supportLocalProvider;
            this.appSettings = appSettings;
        }

        public async Task<List<SupportTicket>> GetSupportTicketsAsync()
        {
            // Calls GetSupportNoveltiesAsync, so each call downloads and persists all novelties
            // again; it then keeps those whose NoveltyTypeId is exactly "TICKETS" (the comparison
            // is case-sensitive) and wraps each one in a SupportTicket.
            return (await GetSupportNoveltiesAsync().ConfigureAwait(false)).Where(x => x.NoveltyTypeId == "TICKETS").Select(x => new SupportTicket(x)).ToList();
        }

        public async Task<List<SupportPending>> GetSupportPendingsAsync()
        {
            return (await GetSupportNoveltiesAsync().ConfigureAwait(false)).Where(x => x.NoveltyTypeId == SupportPending.NoveltyType).Select(x => new SupportPending(x)).ToList();
        }

        public async Task<List<SupportNovelty>> GetSupportNoveltiesAsync()
        {
            // AmountOfCompletedTicketsDays from the app settings is read at call time and sent as
            // the request argument.
            var supportNovelties = await ExecuteRequest(() => GetRestServiceFor<ISupportApi>().GetSupportNoveltiesAsync(appSettings.AmountOfCompletedTicketsDays)).ConfigureAwait(false);

            return await supportLocalProvider.PersistSupportNoveltiesAsync(supportNovelties).ConfigureAwait(false);
        }

        public async Task<List<SupportNoveltyCategory>> GetSupportNoveltyCategoriesAsync()
        {
            var supportNoveltyCategories = await ExecuteRequest(() => GetRestServiceFor<ISupportApi>().GetCategoriesAsync()).ConfigureAwait(false);

            return await supportLocalProvider.PersistSupportNoveltyCategoriesAsync(supportNoveltyCategories).ConfigureAwait(false);
        }

        public async Task<List<SupportNoveltyState>> GetNoveltyStatesAsync()
        {
            var supportNoveltyStates = await ExecuteRequest(() => GetRestServiceFor<ISupportApi>().GetNoveltyStatesAsync()).ConfigureAwait(false);

            return await supportLocalProvider.PersistSupportNoveltyStatesAsync(supportNoveltyStates).ConfigureAwait(false);
        }

        public async Task<SupportModelRequest> PostSupportTicketAsync(SupportModelRequest supportModelRequest)
        {
            return await ExecuteRequest(() => GetRestServiceFor<ISupportApi>().PostSupportTicketAsync(supportModelRequest)).ConfigureAwait(false);
        }

        public async Task<bool> UploadSupportTicketFileAsync(string letter, string noveltyId, string filePath, FileType fileType)
        {
            // The name is the text after the last '/', so /data/files/photo.jpg gives photo.jpg; a
            // path with no '/' is used whole as the name.
            var filePathSplitted = filePath.Split('/');
            var fileName = filePathSplitted[filePathSplitted.Length - 1];
            string contentType = string.Empty;

            // A FileType with no case here leaves the content type as an empty string.
            switch (fileType)
            {
                case FileType.Imagen:
                    contentType = "image/jpeg";
                    break;
                case FileType.Video:
                    contentType = "video/mp4";
                    break;
                case FileType.Audio:
                    contentType = "audio/mp3";
                    break;
            }

            var file = new ByteArrayPart(System.IO.File.ReadAllBytes(filePath), fileName, contentType);

            var responseMessage = await ExecuteRequest(() => GetRestServiceFor<ISupportApi>().UploadSupportTicketFileAsync(letter, noveltyId, file)).ConfigureAwait(false);

            // EnsureSuccessStatusCode throws for any status outside 200–299, so the check below
            // only separates 200, which returns true, from other success codes such as 201 or 204,
            // which return false.
            responseMessage.EnsureSuccessStatusCode();

            if (responseMessage.StatusCode == HttpStatusCode.OK)
            {
                return true;
            }

            return false;
        }
    }
}
