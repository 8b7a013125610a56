/*
 * Loads the permission list from the security service and lets the user toggle access on each
 * entry while an account user, passed in by navigation, is in view. Prepare stores that user or
 * closes the screen on null, and Initialize then fills UserPermissions behind a loading overlay.
 * The commands are created once in InitializeCommands and held in properties, unlike the details
 * and add screens, which build a new command on every read. A toggle flips HasAccess on the tapped
 * item in memory only and then clears the selection.
 */
using System.Threading.Tasks;
using RalraVan.Gestion.Core.Services;
using System.Collections.ObjectModel;
using Acr.UserDialogs;
using RalraVan.Gestion.Core.Extensions;
using MvvmCross.Navigation;
using RalraVan.Gestion.Core.Commands;
using RalraVan.Gestion.Core.Models.Security;
using Xamarin.Essentials;

namespace RalraVan.Gestion.Core.ViewModels.Security
{
    public class ManagePermissionsViewModel : BaseViewModel<AccountUser>
    {
        #region readonly variables

        private readonly IMvxNavigationService navigationService;
        private readonly IUserDialogs userDialogs;
        private readonly ISecurityService securityService;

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

        private bool _makeMultiSelect;

        public bool MakeMultiSelect
        {
            get => _makeMultiSelect;
            set
            {
                if (_makeMultiSelect == value)
                    return;
                _makeMultiSelect = value;
                RaisePropertyChanged(() => MakeMultiSelect);
            }
        }

        #endregion

        #region commands

        private UnsafeSandboxedCommand _goBackCommand;

        /// <summary>
        /// Gets the go back command. 
        /// </summary>
        /// <value>The go back command.</value>
        public UnsafeSandboxedCommand GoBackCommand
        {
            get => _goBackCommand;
            private set
            {
                if (Equals(_goBackCommand, value))
                    return;
                _goBackCommand = value;
                RaisePropertyChanged(() => GoBackCommand);
            }
        }

        private SandboxedCommand<AppModulePermission> _updateCheckCommand;

        public SandboxedCommand<AppModulePermission> UpdateCheckCommand
        {
            get => _updateCheckCommand;
            private set
            {
                // The comparison reads the current value through the getter, which returns the
                // same field as the other setters use.
                if (Equals(UpdateCheckCommand, value))
                    return;
                _updateCheckCommand = value;
                RaisePropertyChanged(() => UpdateCheckCommand);
            }
        }

        #endregion

        private AccountUser _accountUser;

        public AccountUser AccountUser
        {
            get => _accountUser;
            private set
            {
                if (Equals(_accountUser, value))
                    return;
                _accountUser = value;
                RaisePropertyChanged(() => AccountUser);
            }
        }

        /// <summary>
        /// The collection starts out empty rather than null, so Initialize can append to it without
        /// creating it first.
        /// </summary>
        private ObservableCollection<AppModulePermission> _userPermissions = new ObservableCollection<AppModulePermission>();
        public ObservableCollection<AppModulePermission> UserPermissions
        {
            get => _userPermissions;
            private set
            {
                if (Equals(UserPermissions, value))
                    return;
                _userPermissions = value;
                RaisePropertyChanged(() => UserPermissions);
            }
        }

        private AppModulePermission _selectedPermission;

        public AppModulePermission SelectedPermission
        {
            get => _selectedPermission;
            set
            {
                if (Equals(_selectedPermission, value))
                    return;
                SetProperty(ref _selectedPermission, value);
            }
        }

        public ManagePermissionsViewModel(
            IMvxNavigationService navigationService,
            IUserDialogs userDialogs,
            ISecurityService securityService)
        {
            this.navigationService = navigationService;
            this.userDialogs = userDialogs;
            this.securityService = securityService;
        }

        protected override void InitializeCommands()
        {
            base.InitializeCommands();
            GoBackCommand = new UnsafeSandboxedCommand(() => navigationService.Close(this));
            // Both commands are assigned through private setters that raise change notifications,
            // so bindings receive these instances.
            UpdateCheckCommand = new SandboxedCommand<AppModulePermission>(UpdatePermission);
        }

        /// <summary>
        /// As an async void method, Prepare cannot be awaited; on null the close is started and
        /// AccountUser is left unset.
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

        public override async Task Initialize()
        {
            await base.Initialize();
            // The overlay is hidden when the load ends, whether it succeeded or threw.
            userDialogs.ShowLoading(Resources.Strings.PleaseWait);

            try
            {
                // The request takes no argument, so the list does not depend on which AccountUser
                // was passed to Prepare.
                var permissionList = await securityService.GetUserPermissionsAsync();

                // AddRange appends to the existing collection without clearing it first, so
                // entries already present stay in place.
                UserPermissions.AddRange(permissionList);
            }
            finally
            {
                // Runs on both success and exception, so a failing request never leaves the
                // overlay on screen.
                userDialogs.HideLoading();
            }
        }

        private Task UpdatePermission(AppModulePermission permission)
        {
            // A null parameter is ignored, and the method still returns a completed task.
            if (permission != null)
            {
                // Only the in-memory item is changed; no call to the security service stores it.
                permission.HasAccess = !permission.HasAccess;
                // SetProperty raises a change notification for SelectedPermission after each
                // toggle, so the binding sees it cleared.
                SelectedPermission = null;
            }

            return Task.CompletedTask;
        }
    }
}
