using System.Threading.Tasks;

namespace RalraVan.Gestion.Core.Handlers
{
    /// <summary>
    /// Downloads a file on the platform side and announces completion through an event.
    /// </summary>
    public interface IDownloadHandler
    {
        /// <summary>
        /// Download platform file to given path.
        /// </summary>
        /// <param name="url">a public file url.</param>
        /// <param name="folder">folder name</param>
        /// <param name="fileName">name of the file to save</param>
        Task DownloadFile(string url, string folder, string fileName);

        /// <summary>
        /// Event when OnFileDownloaded.
        /// </summary>
        event System.EventHandler<DownloadEventArgs> OnFileDownloaded;
    }
}
