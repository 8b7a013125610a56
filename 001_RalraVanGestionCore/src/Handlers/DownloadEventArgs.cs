/*
 * Event data that tells handlers whether a downloaded file was saved.
 */
using System;

namespace RalraVan.Gestion.Core.Handlers
{
    public class DownloadEventArgs : EventArgs
    {
        public bool FileSaved;
        public DownloadEventArgs(bool fileSaved)
        {
            FileSaved = fileSaved;
        }
    }
}
