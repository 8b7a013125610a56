/*
 * Holds one support pending record for a details screen. Prepare copies the record from the
 * navigation arguments, and setting PendingDetails raises a change for bindings. A null argument
 * leaves the record null. VersionNumber exposes the installed app's version string.
 */
namespace RalraVan.Gestion.Core.ViewModels
{
    using RalraVan.Gestion.Core.Models.Support;
    using RalraVan.Gestion.Core.NavigationArgs;
    using Xamarin.Essentials;

    public class PendingDetailsViewModel : BaseViewModel<PendingDetailsViewModelArgs>
    {
        private SupportPending pendingDetails;

        public PendingDetailsViewModel()
        {
        }

        public SupportPending PendingDetails
        {
            get => pendingDetails;

            private set
            {
                if (Equals(pendingDetails, value))
                {
                    return;
                }

                pendingDetails = value;

                RaisePropertyChanged(() => PendingDetails);
            }
        }

        public string VersionNumber => AppInfo.VersionString;

        public override void Prepare(PendingDetailsViewModelArgs parameter)
        {
            if (parameter != null)
            {
                PendingDetails = parameter.PendingDetails;
            }
        }
    }
}
