/*
 * Collects a full name, email and cell number for a new account user. The add command shows a
 * one-second loading overlay, then an alert that echoes the three values, and closes the screen
 * after the alert is dismissed. Nothing is validated or sent to any service, so the entered values
 * exist only in this view model's fields.
 */
using System;
using Acr.UserDialogs;
using MvvmCross.Navigation;
using RalraVan.Gestion.Core.Commands;
using System.Threading.Tasks;
using Xamarin.Essentials;
using RalraVan.Gestion.Core.Resources;

namespace RalraVan.Gestion.Core.ViewModels.Security
{
    public class AddAccountUserViewModel : BaseViewModel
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
        /// A new command instance is built each time this property is read.
        /// </summary>
        public UnsafeSandboxedCommand AddUserCommand => new UnsafeSandboxedCommand(AddUser);
        #endregion

        private string _fullName;
        public string FullName
        {
            get => _fullName;
            set
            {
                // The comparison is ordinal, so a change in letter case alone counts as a new
                // value; an identical string returns before SetProperty and raises no
                // notification.
                if (string.Equals(_fullName, value, StringComparison.Ordinal))
                    return;
                SetProperty(ref _fullName, value);
            }
        }

        private string _email;
        public string Email
        {
            get => _email;
            set
            {
                if (string.Equals(_email, value, StringComparison.Ordinal))
                    return;
                SetProperty(ref _email, value);
            }
        }

        private string _cellNumber;
        public string CellNumber
        {
            get => _cellNumber;
            set
            {
                if (string.Equals(_cellNumber, value, StringComparison.Ordinal))
                    return;
                SetProperty(ref _cellNumber, value);
            }
        }

        public AddAccountUserViewModel(
            IMvxNavigationService navigationService,
            IUserDialogs userDialogs)
        {
            this.navigationService = navigationService;
            this.userDialogs = userDialogs;
        }

        private async Task AddUser()
        {
            userDialogs.ShowLoading(Strings.PleaseWait);
            await Task.Delay(1000);
            userDialogs.HideLoading();
            // A field that was never entered is null, and string interpolation formats null as
            // empty text, so its line shows only the label.
            await userDialogs.AlertAsync($"Usuario agregado con exito:{Environment.NewLine}Nombre: {FullName}{Environment.NewLine}Email: {Email}{Environment.NewLine}Telefono: {CellNumber}", Strings.ApplicationName, Strings.Ok);
            // Runs after AlertAsync completes, that is, once the user has dismissed the alert.
            await navigationService.Close(this);
        }
    }
}
