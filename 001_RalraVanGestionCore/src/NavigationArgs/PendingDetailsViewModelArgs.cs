/*
 * Navigation parameter carrying the SupportPending whose details are to be shown.
 */
using RalraVan.Gestion.Core.Models.Support;

namespace RalraVan.Gestion.Core.NavigationArgs
{
    public class PendingDetailsViewModelArgs
    {
        public SupportPending PendingDetails { get; set; }
    }
}
