/*
 * Shows one account user passed in by navigation and offers password reset, deletion, saving and a
 * move to permission management. Prepare closes the screen when given null and otherwise stores
 * the user. Reset, save and delete each wait one second behind a loading overlay without calling
 * any service, and delete only clears the user's active flag in memory before refreshing every
 * bound property. Each command property builds a new command instance every time it is read.
 */
using System;
using RalraVan.Gestion.Core.Models.Security;
using Acr.UserDialogs;
using MvvmCross.Navigation;
using RalraVan.Gestion.Core.Commands;
using System.Threading.Tasks;
using Xamarin.Essentials;
using RalraVan.Gestion.Core.Resources;

namespace RalraVan.Gestion.Core.ViewModels.Security
{
    public class AccountUserDetailsViewModel : BaseViewModel<AccountUser>
    {
        #region readonly variables

        private readonly IMvxNavigationService navigationService;
        private readonly IUserDialogs userDialogs;

        #endregion

        #region public variables

        private bool _hasFilter;
        public bool HasFilter
        {
            get => _hasFilter;
            set
            {
                if (_hasFilter == value)
                    return;
                _hasFilter = value;
                RaisePropertyChanged(() => HasFilter);
            }
        }

        private bool _filterExtended;

        public bool FilterExtended
        {
            get => _filterExtended;
            set
            {
                if (_filterExtended == value)
                    return;
                _filterExtended = value;
                RaisePropertyChanged(() => FilterExtended);
            }
        }

        public string VersionNumber => AppInfo.VersionString;

        #endregion

        #region commands

        /// <summary>
        /// Gets the go back command. 
        /// </summary>
        /// <value>The go back command.</value>
        public UnsafeSandboxedCommand GoBackCommand => new UnsafeSandboxedCommand(() => navigationService.Close(this));

        /// <summary>
        /// The lambda reads AccountUser when the command runs, not when the command is built, so it
        /// passes whichever user is current at that moment.
        /// </summary>
        public UnsafeSandboxedCommand ManagePermissionsCommand => new UnsafeSandboxedCommand(() => navigationService.Navigate<ManagePermissionsViewModel, AccountUser>(AccountUser));

        public UnsafeSandboxedCommand ResetPasswordCommand => new UnsafeSandboxedCommand(ResetPassword);

        public UnsafeSandboxedCommand DeleteUserCommand => new UnsafeSandboxedCommand(DeleteUser);

        public UnsafeSandboxedCommand SaveChangesCommand => new UnsafeSandboxedCommand(SaveChanges);
        #endregion

        private AccountUser _accountUser;

        public AccountUser AccountUser
        {
            get => _accountUser;
            private set
            {
                // Setting the same user again returns early, so neither notification below is
                // raised.
                if (Equals(_accountUser, value))
                    return;
                _accountUser = value;
                // The getter of ManagePermissionsCommand builds a fresh instance, so this
                // notification makes bindings fetch a new command whenever the user changes.
                RaisePropertyChanged(() => ManagePermissionsCommand);
                RaisePropertyChanged(() => AccountUser);
            }
        }

        public AccountUserDetailsViewModel(
            IMvxNavigationService navigationService,
            IUserDialogs userDialogs)
        {
            this.navigationService = navigationService;
            this.userDialogs = userDialogs;
        }

        /// <summary>
        /// Because the method is async void, the caller cannot await it and resumes at the first
        /// await; on null the close is started and AccountUser stays unset.
        /// </summary>
        public override async void Prepare(AccountUser parameter)
        {
            if (parameter == null)
            {
                await navigationService.Close(this);
                return;
            }

            AccountUser = parameter;
        }

        private async Task ResetPassword()
        {
            var config = new ConfirmConfig().
                SetTitle(Strings.ApplicationName).
                SetMessage(Strings.AreYouSureYouWantToResetUserPassword);

            var response = await userDialogs.ConfirmAsync(config);
            // Declining the confirmation returns before the overlay is shown, so nothing else
            // happens.
            if (!response)
                return;

            userDialogs.ShowLoading(Strings.PleaseWait);
            // The one-second delay is the only work done between showing and hiding the overlay.
            await Task.Delay(1000);
            userDialogs.HideLoading();
            // The alert text is a literal string, unlike the title and button text, which come
            // from Strings.
            await userDialogs.AlertAsync("Contraseña reestablecida.", Strings.ApplicationName, Strings.Ok);
        }

        /// <summary>
        /// The entries edit AccountUser itself; as with the other actions here, nothing is sent.
        /// </summary>
        private async Task SaveChanges()
        {
            userDialogs.ShowLoading(Strings.PleaseWait);
            await Task.Delay(1000);
            userDialogs.HideLoading();
            await userDialogs.AlertAsync("Cambios guardados.", Strings.ApplicationName, Strings.Ok);
            // AlertAsync is awaited, so the screen closes only after the user dismisses the alert.
            await navigationService.Close(this);
        }

        private async Task DeleteUser()
        {
            var config = new ConfirmConfig().
                SetTitle(Strings.ApplicationName).
                SetMessage(Strings.AreYouSureYouWantToDeleteThisUser);

            var response = await userDialogs.ConfirmAsync(config);
            if (!response)
                return;

            userDialogs.ShowLoading(Strings.PleaseWait);
            await Task.Delay(1000);
            // Only the in-memory AccountUser object changes here; no service is called.
            AccountUser.ActiveStatus = false;
            // All properties are re-raised before the overlay is hidden, so bindings pick up the
            // new active status.
            await RaiseAllPropertiesChanged();
            userDialogs.HideLoading();
        }
    }
}
