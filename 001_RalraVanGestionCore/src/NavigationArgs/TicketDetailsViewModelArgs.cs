/*
 * Navigation parameter carrying the SupportTicket for the ticket details view model.
 */
using RalraVan.Gestion.Core.Models;

namespace RalraVan.Gestion.Core.NavigationArgs
{
    public class TicketDetailsViewModelArgs
    {
        public SupportTicket TicketDetails { get; set; }
    }
}
