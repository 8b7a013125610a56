/*
 * Holds one support ticket for the details screen that the ticket list opens. Prepare copies the
 * ticket from the navigation arguments, and setting TicketDetails raises a change for bindings.
 * With a null argument the ticket stays null. VersionNumber gives the app version string.
 */
namespace RalraVan.Gestion.Core.ViewModels
{
    using RalraVan.Gestion.Core.Models;
    using RalraVan.Gestion.Core.NavigationArgs;
    using Xamarin.Essentials;

    public class TicketDetailsViewModel : BaseViewModel<TicketDetailsViewModelArgs>
    {
        private SupportTicket ticketDetails;

        public TicketDetailsViewModel()
        {
        }

        public SupportTicket TicketDetails
        {
            get => ticketDetails;

            private set
            {
                if (Equals(ticketDetails, value))
                {
                    return;
                }

                ticketDetails = value;

                RaisePropertyChanged(() => TicketDetails);
            }
        }

        public string VersionNumber => AppInfo.VersionString;

        public override void Prepare(TicketDetailsViewModelArgs parameter)
        {
            if (parameter != null)
            {
                TicketDetails = parameter.TicketDetails;
            }
        }
    }
}
