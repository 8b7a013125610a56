/*
 * Lists account users from the security service, narrows them by words typed into the name filter,
 * and opens the details or add screens. Initialize keeps the full result in
 * unfilteredAccountUserCollection and copies it into the bound AccountUsers. ApplyFilter rebuilds
 * AccountUsers from that kept list every time, so narrowing the filter and then widening it again
 * brings back earlier entries. The commands are created once in InitializeCommands, and the
 * constructor sets HasAddNew while AddNewCommand is wired to open the add-user screen.
 */
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using RalraVan.Gestion.Core.Extensions;
using MvvmCross.Navigation;
using RalraVan.Gestion.Core.Commands;
using Acr.UserDialogs;
using RalraVan.Gestion.Core.Models.Security;
using System.Collections.Generic;
using Xamarin.Essentials;
using System.Linq;
using RalraVan.Gestion.Core.Resources;
using RalraVan.Gestion.Core.Services;

namespace RalraVan.Gestion.Core.ViewModels.Security
{
    public class SecurityViewModel : BaseViewModel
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

        public string Title => Strings.Security;

        /// <summary>
        /// OpenAccountUserDetails resets this to null after navigating, so the same user can be
        /// opened again.
        /// </summary>
        private AccountUser _accountUserSelected;

        public AccountUser AccountUserSelected
        {
            get => _accountUserSelected;
            set
            {
                if (Equals(_accountUserSelected, value))
                    return;
                _accountUserSelected = value;
                RaisePropertyChanged(() => AccountUserSelected);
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

        private SandboxedCommand _applyFilterCommand;

        public SandboxedCommand ApplyFilterCommand
        {
            get => _applyFilterCommand;
            private set
            {
                if (Equals(_applyFilterCommand, value))
                    return;
                _applyFilterCommand = value;
                RaisePropertyChanged(() => ApplyFilterCommand);
            }
        }

        private SandboxedCommand<AccountUser> _openUserDetailsCommand;

        public SandboxedCommand<AccountUser> OpenUserDetailsCommand
        {
            get => _openUserDetailsCommand;
            private set
            {
                if (Equals(OpenUserDetailsCommand, value))
                    return;
                _openUserDetailsCommand = value;
                RaisePropertyChanged(() => OpenUserDetailsCommand);
            }
        }

        #endregion
        /// <summary>
        /// This master copy is never shown directly; every filter pass reads from it, so filtering
        /// does not lose data.
        /// </summary>
        private List<AccountUser> unfilteredAccountUserCollection = new List<AccountUser>();

        private ObservableCollection<AccountUser> _accountUsers = new ObservableCollection<AccountUser>();
        public ObservableCollection<AccountUser> AccountUsers
        {
            get => _accountUsers;
            private set
            {
                if (Equals(AccountUsers, value))
                    return;
                _accountUsers = value;
                RaisePropertyChanged(() => AccountUsers);
            }
        }

        private string _accountUserNameFilter;

        public string AccountUserNameFilter
        {
            get => _accountUserNameFilter;
            set
            {
                if (string.Equals(_accountUserNameFilter, value, System.StringComparison.Ordinal))
                    return;
                SetProperty(ref _accountUserNameFilter, value);
            }
        }

        public SecurityViewModel(
            IMvxNavigationService navigationService,
            IUserDialogs userDialogs,
            ISecurityService securityService)
        {
            this.navigationService = navigationService;
            this.userDialogs = userDialogs;
            this.securityService = securityService;

            // Set in the constructor, so the flag is already true before InitializeCommands and
            // Initialize run.
            HasAddNew = true;
        }

        protected override void InitializeCommands()
        {
            base.InitializeCommands();
            GoBackCommand = new UnsafeSandboxedCommand(() => navigationService.Close(this));
            // ApplyFilter runs only when this command executes; typing into AccountUserNameFilter
            // alone does not trigger it.
            ApplyFilterCommand = new SandboxedCommand(() => ApplyFilter());
            OpenUserDetailsCommand = new SandboxedCommand<AccountUser>(d => OpenAccountUserDetails(d));

            // AddNewCommand is inherited and is assigned here to open the add-user screen.
            AddNewCommand = new UnsafeSandboxedCommand(AddNewUser);
        }

        public override async Task Initialize()
        {
            await base.Initialize();
            userDialogs.ShowLoading(Strings.PleaseWait);

            try
            {
                // The field is replaced with the service's list, and AccountUsers is appended to
                // without being cleared first.
                unfilteredAccountUserCollection = await securityService.GetAccountUsersAsync();

                AccountUsers.AddRange(unfilteredAccountUserCollection);
            }
            finally
            {
                // Runs on both success and exception, so the overlay is always hidden.
                userDialogs.HideLoading();
            }
        }

        private async Task ApplyFilter()
        {
            // Cleared first so that each filter pass starts from an empty list and never stacks
            // results.
            AccountUsers.Clear();
            var filteredAccountUsers = new List<AccountUser>();

            // A null or empty filter shows the full list in the service's order. A whitespace-only
            // filter such as "  " passes this check, splits into zero words, and All over zero
            // words is true, so every user is kept but sorted.
            if (!string.IsNullOrEmpty(AccountUserNameFilter))
            {
                //  filtering using multiple words
                filteredAccountUsers = MultiWordFilter(unfilteredAccountUserCollection, AccountUserNameFilter);

                // Only the filtered branch is sorted, and it is sorted by Nombre in descending
                // order.
                AccountUsers.AddRange(filteredAccountUsers.OrderByDescending(ft => ft.Nombre));
            }
            else
                AccountUsers.AddRange(unfilteredAccountUserCollection);

            // The collection reference is unchanged, so this raises a notification for
            // AccountUsers explicitly in addition to the collection's own change events.
            await RaisePropertyChanged(() => AccountUsers);
        }

        private List<AccountUser> MultiWordFilter(IEnumerable<AccountUser> list, string wordsToSearch)
        {
            // Both sides are lower-cased and each word must appear somewhere in Nombre. For
            // example, "  Ana  Pe" gives the words "ana" and "pe"; "Ana Pérez" contains both and
            // is kept, while "Pedro" contains "pe" but not "ana" and is dropped.
            var words = wordsToSearch.ToLower().Split(" ".ToCharArray(), System.StringSplitOptions.RemoveEmptyEntries);
            return list.Where(user => words.All(mt => user.Nombre.ToLower().Contains(mt))).ToList();
        }

        private async Task OpenAccountUserDetails(AccountUser detail)
        {
            // A null tap is ignored and leaves AccountUserSelected unchanged.
            if (detail == null)
                return;
            await navigationService.Navigate<AccountUserDetailsViewModel, AccountUser>(detail);
            // The selection is cleared only after the awaited navigation call returns.
            AccountUserSelected = null;
        }

        private async Task AddNewUser()
        {
            await navigationService.Navigate<AddAccountUserViewModel>();
        }
    }
}
