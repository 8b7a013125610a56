using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using Xamarin.Essentials;
using RalraVan.Gestion.Core.Commands;
using RalraVan.Gestion.Core.Extensions;
using RalraVan.Gestion.Core.Handlers;
using RalraVan.Gestion.Core.Helpers;
using RalraVan.Gestion.Core.Models;
using RalraVan.Gestion.Core.Services;
using Permissions = Xamarin.Essentials.Permissions;

namespace RalraVan.Gestion.Core.ViewModels
{
    /// <summary>
    /// Clase CurrentAccountViewModel.
    /// </summary>
    public class CurrentAccountViewModel : BaseViewModel
    {
        #region Variables

        /// <summary>
        /// The navigation service
        /// </summary>
        private readonly IMvxNavigationService navigationService;

        /// <summary>
        /// The account service
        /// </summary>
        private readonly IAccountService accountService;

        /// <summary>
        /// The download handler
        /// </summary>
        private readonly IDownloadHandler downloadHandler;

        /// <summary>
        /// The notification handler
        /// </summary>
        private readonly INotificationHandler notificationHandler;

        /// <summary>
        /// The translator helper
        /// </summary>
        private readonly ITranslatorHelper translatorHelper;

        /// <summary>
        /// The user dialogs
        /// </summary>
        private readonly IUserDialogs userDialogs;

        /// <summary>
        /// The is from clean
        /// </summary>
        private bool isFromClean;

        /// <summary>
        /// The current account selected
        /// </summary>
        private CurrentAccount currentAccountSelected;

        /// <summary>
        /// The voucher type filter selected
        /// </summary>
        private string voucherTypeFilterSelected;

        /// <summary>
        /// The default voucher type filter selected
        /// </summary>
        private int defaultVoucherTypeFilterSelected;

        /// <summary>
        /// The filter date
        /// </summary>
        private bool filterDate;

        /// <summary>
        /// The filter extended
        /// </summary>
        private bool filterExtended;

        /// <summary>
        /// The current account selected popup open
        /// </summary>
        private bool currentAccountSelectedPopupOpen;

        /// <summary>
        /// The make multi select
        /// </summary>
        private bool makeMultiSelect;

        /// <summary>
        /// The open current account selected command
        /// </summary>
        private SandboxedCommand openCurrentAccountSelectedCommand;

        /// <summary>
        /// The close current account selected popup command
        /// </summary>
        private SandboxedCommand closeCurrentAccountSelectedPopupCommand;

        /// <summary>
        /// The open voucher pdf command
        /// </summary>
        private SandboxedCommand openVoucherPdfCommand;

        /// <summary>
        /// The apply filter command
        /// </summary>
        private SandboxedCommand applyFilterCommand;

        /// <summary>
        /// The clear filter command
        /// </summary>
        private SandboxedCommand clearFilterCommand;

        /// <summary>
        /// The go back command
        /// </summary>
        private UnsafeSandboxedCommand goBackCommand;

        /// <summary>
        /// The show extended filter command
        /// </summary>
        private MvxCommand showExtendedFilterCommand;

        #endregion

        #region Listas

        /// <summary>
        /// All current accounts.
        /// </summary>
        List<CurrentAccount> allCurrentAccounts = new List<CurrentAccount>();

        /// <summary>
        /// The current accounts
        /// </summary>
        private ObservableCollection<CurrentAccount> currentAccounts = new ObservableCollection<CurrentAccount>();

        /// <summary>
        /// The voucher types filter
        /// </summary>
        private List<string> voucherTypesFilter = new List<string>();

        /// <summary>
        /// The from date
        /// </summary>
        private DateTime fromDate = DateTime.Now;

        /// <summary>
        /// The to date
        /// </summary>
        private DateTime toDate = DateTime.Now;

        /// <summary>
        /// The has filter
        /// </summary>
        private bool hasFilter = true;

        #endregion Listas

        #region Propiedades

        /// <summary>
        /// Gets or sets the current accounts.
        /// </summary>
        /// <value>
        /// The current accounts.
        /// </value>
        public ObservableCollection<CurrentAccount> CurrentAccounts
        {
            get => currentAccounts;
            private set
            {
                // Compares by reference for the collection, so assigning the same instance raises
                // nothing.
                if (Equals(CurrentAccounts, value))
                    return;

                currentAccounts = value;
                RaisePropertyChanged(() => CurrentAccounts);
            }
        }

        /// <summary>
        /// Gets or sets the current account selected.
        /// </summary>
        /// <value>
        /// The current account selected.
        /// </value>
        public CurrentAccount CurrentAccountSelected
        {
            get => currentAccountSelected;
            set
            {
                if (Equals(currentAccountSelected, value))
                    return;

                currentAccountSelected = value;
                RaisePropertyChanged(() => CurrentAccountSelected);
            }
        }

        /// <summary>
        /// Gets or sets the VoucherTypesFilter.
        /// </summary>
        /// <value>
        /// The VoucherTypesFilter.
        /// </value>
        public List<string> VoucherTypesFilter
        {
            get => voucherTypesFilter;
            set
            {
                if (Equals(VoucherTypesFilter, value))
                    return;

                voucherTypesFilter = value;
                RaisePropertyChanged(() => VoucherTypesFilter);
            }
        }

        /// <summary>
        /// Gets or sets the VoucherTypeFilterSelected.
        /// </summary>
        /// <value>
        /// The VoucherTypeFilterSelected.
        /// </value>
        public string VoucherTypeFilterSelected
        {
            get => voucherTypeFilterSelected;
            set
            {
                // Ordinal comparison. Two translated strings that differ only in culture rules are
                // treated as different selections.
                if (string.Equals(voucherTypeFilterSelected, value, StringComparison.Ordinal))
                    return;

                voucherTypeFilterSelected = value;
                RaisePropertyChanged(() => VoucherTypeFilterSelected);
            }
        }

        /// <summary>
        /// Gets or sets the DefaultVoucherTypeFilterSelected.
        /// </summary>
        /// <value>
        /// The DefaultVoucherTypeFilterSelected.
        /// </value>
        public int DefaultVoucherTypeFilterSelected
        {
            get => defaultVoucherTypeFilterSelected;
            set
            {
                if (defaultVoucherTypeFilterSelected == value)
                    return;

                defaultVoucherTypeFilterSelected = value;
                RaisePropertyChanged(() => DefaultVoucherTypeFilterSelected);
            }
        }

        /// <summary>
        /// Gets or sets from date.
        /// </summary>
        /// <value>
        /// From date.
        /// </value>
        public DateTime FromDate
        {
            get => fromDate;
            set
            {
                if (DateTime.Equals(fromDate, value))
                    return;

                fromDate = value;
                RaisePropertyChanged(() => FromDate);
            }
        }

        /// <summary>
        /// Gets or sets to date.
        /// </summary>
        /// <value>
        /// To date.
        /// </value>
        public DateTime ToDate
        {
            get => toDate;
            set
            {
                if (DateTime.Equals(toDate, value))
                    return;

                toDate = value;
                RaisePropertyChanged(() => ToDate);
            }
        }

        /// <summary>
        /// Gets the title.
        /// </summary>
        /// <value>
        /// The title.
        /// </value>
        public string Title => translatorHelper.GetString("CurrentAccount");

        /// <summary>
        /// Gets or sets a value indicating whether this instance has filter.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance has filter; otherwise, <c>false</c>.
        /// </value>
        public bool HasFilter
        {
            get => hasFilter;
            set
            {
                if (hasFilter == value)
                    return;

                hasFilter = value;
                RaisePropertyChanged(() => HasFilter);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [Filter date is checked].
        /// </summary>
        /// <value>
        /// <c>true</c> if [Filter date is checked]; otherwise, <c>false</c>.
        /// </value>
        public bool FilterDate
        {
            get => filterDate;
            set
            {
                if (filterDate == value)
                    return;

                filterDate = value;
                RaisePropertyChanged(() => FilterDate);

                // The change notification fires twice here, so views bound to FilterDate receive
                // it twice per change.
                RaisePropertyChanged(() => FilterDate);

                // Turning the date filter off resets both dates to today, so switching it back on
                // starts from a one-day range.
                if (!filterDate)
                {
                    FromDate = DateTime.Today;
                    ToDate = DateTime.Today;
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether  [filter is checked extended].
        /// </summary>
        /// <value>
        /// <c>true</c> if  [filter is checked extended]; otherwise, <c>false</c>.
        /// </value>
        public bool FilterExtended
        {
            get => filterExtended;
            set
            {
                if (filterExtended == value)
                    return;

                filterExtended = value;
                RaisePropertyChanged(() => FilterExtended);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [current account selected popup open].
        /// </summary>
        /// <value>
        /// <c>true</c> if [current account selected popup open]; otherwise, <c>false</c>.
        /// </value>
        public bool CurrentAccountSelectedPopupOpen
        {
            get => currentAccountSelectedPopupOpen;
            set
            {
                if (currentAccountSelectedPopupOpen == value)
                    return;

                currentAccountSelectedPopupOpen = value;
                RaisePropertyChanged(() => CurrentAccountSelectedPopupOpen);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [make multi select].
        /// </summary>
        /// <value>
        /// <c>true</c> if [make multi select]; otherwise, <c>false</c>.
        /// </value>
        public bool MakeMultiSelect
        {
            get => makeMultiSelect;
            set
            {
                if (makeMultiSelect == value)
                    return;

                makeMultiSelect = value;
                RaisePropertyChanged(() => MakeMultiSelect);
            }
        }

        /// <summary>
        /// Gets the version number.
        /// </summary>
        /// <value>
        /// The version number.
        /// </value>
        public string VersionNumber => AppInfo.VersionString;

        /// <summary>
        /// Gets the open current account detail command.
        /// </summary>
        /// <value>
        /// The open current account detail command.
        /// </value>
        public SandboxedCommand OpenCurrentAccountSelectedCommand
        {
            get => openCurrentAccountSelectedCommand;
            private set
            {
                if (Equals(openCurrentAccountSelectedCommand, value))
                    return;

                openCurrentAccountSelectedCommand = value;
                RaisePropertyChanged(() => OpenCurrentAccountSelectedCommand);
            }
        }

        /// <summary>
        /// Gets the close current account popup command.
        /// </summary>
        /// <value>
        /// The close current account popup command.
        /// </value>
        public SandboxedCommand CloseCurrentAccountSelectedPopupCommand
        {
            get => closeCurrentAccountSelectedPopupCommand;
            private set
            {
                if (Equals(closeCurrentAccountSelectedPopupCommand, value))
                    return;

                closeCurrentAccountSelectedPopupCommand = value;
                RaisePropertyChanged(() => CloseCurrentAccountSelectedPopupCommand);
            }
        }

        /// <summary>
        /// Gets the open voucher PDF command.
        /// </summary>
        /// <value>
        /// The open voucher PDF command.
        /// </value>
        public SandboxedCommand OpenVoucherPdfCommand
        {
            get => openVoucherPdfCommand;
            private set
            {
                if (Equals(openVoucherPdfCommand, value))
                    return;

                openVoucherPdfCommand = value;
                RaisePropertyChanged(() => OpenVoucherPdfCommand);
            }
        }

        /// <summary>
        /// Gets the apply filter command.
        /// </summary>
        /// <value>
        /// The apply filter command.
        /// </value>
        public SandboxedCommand ApplyFilterCommand
        {
            get => applyFilterCommand;
            private set
            {
                if (Equals(applyFilterCommand, value))
                    return;

                applyFilterCommand = value;
                RaisePropertyChanged(() => ApplyFilterCommand);
            }
        }

        /// <summary>
        /// Gets the clear filter command.
        /// </summary>
        /// <value>
        /// The clear filter command.
        /// </value>
        public SandboxedCommand ClearFilterCommand
        {
            get => clearFilterCommand;
            private set
            {
                if (Equals(clearFilterCommand, value))
                    return;

                clearFilterCommand = value;
                RaisePropertyChanged(() => ClearFilterCommand);
            }
        }

        /// <summary>
        /// Gets the go back command.
        /// </summary>
        /// <value>
        /// The go back command.
        /// </value>
        public UnsafeSandboxedCommand GoBackCommand
        {
            get => goBackCommand;
            private set
            {
                if (Equals(goBackCommand, value))
                    return;

                goBackCommand = value;
                RaisePropertyChanged(() => GoBackCommand);
            }
        }

        /// <summary>
        /// Gets the show extended filter command.
        /// </summary>
        /// <value>
        /// The show extended filter command.
        /// </value>
        public MvxCommand ShowExtendedFilterCommand
        {
            get => showExtendedFilterCommand;
            private set
            {
                if (Equals(showExtendedFilterCommand, value))
                    return;

                showExtendedFilterCommand = value;
                RaisePropertyChanged(() => ShowExtendedFilterCommand);
            }
        }

        #endregion Propiedades

        /// <summary>
        /// Initializes a new instance of the <see cref="CurrentAccountViewModel" /> class.
        /// </summary>
        /// <param name="navigationService">The navigation service.</param>
        /// <param name="accountService">The account service.</param>
        /// <param name="downloadHandler">The download handler.</param>
        /// <param name="notificationHandler">The notification handler.</param>
        /// <param name="translatorHelper">The translator helper.</param>
        /// <param name="userDialogs">The user dialogs.</param>
        public CurrentAccountViewModel(IMvxNavigationService navigationService, IAccountService accountService, IDownloadHandler downloadHandler, INotificationHandler notificationHandler, ITranslatorHelper translatorHelper, IUserDialogs userDialogs)
        {
            this.navigationService = navigationService;
            this.accountService = accountService;
            this.downloadHandler = downloadHandler;
            this.notificationHandler = notificationHandler;
            this.translatorHelper = translatorHelper;
            this.userDialogs = userDialogs;

            // Subscribed for the lifetime of the handler. Download completion is reported through
            // this event, not through the awaited DownloadFile call.
            downloadHandler.OnFileDownloaded += OnFileDownloaded;
        }

        /// <summary>
        /// Initializes the commands.
        /// </summary>
        protected override void InitializeCommands()
        {
            base.InitializeCommands();

            OpenCurrentAccountSelectedCommand = new SandboxedCommand(() => OpenCurrentAccountSelected());
            CloseCurrentAccountSelectedPopupCommand = new SandboxedCommand(() => CloseCurrentAccountSelectedPopup());
            OpenVoucherPdfCommand = new SandboxedCommand(() => OpenVoucherPdf());
            ApplyFilterCommand = new SandboxedCommand(() => ApplyFilter());
            ClearFilterCommand = new SandboxedCommand(() => ClearFilter());
            // Closing is wrapped in the unsafe command variant, unlike the other commands here.
            GoBackCommand = new UnsafeSandboxedCommand(() => navigationService.Close(this));
            ShowExtendedFilterCommand = new MvxCommand(() => ShowExtendedFilter());
        }

        /// <summary>
        /// Prepares this instance.
        /// </summary>
        public override void Prepare()
        {
            base.Prepare();

            // Order matters: index 0 is the "all" option that ClearFilter selects, and ApplyFilter
            // matches against these same three strings.
            VoucherTypesFilter = new List<string> { translatorHelper.GetString("VoucherGetAll"), translatorHelper.GetString("VoucherRecordbookYes"), translatorHelper.GetString("VoucherRecordbookNO") };
            // The setter already raises this when the list instance changes.
            RaisePropertyChanged(() => VoucherTypesFilter);
            // The page opens under the default option, so the first ApplyFilter has a type selected.
            VoucherTypeFilterSelected = VoucherTypesFilter[DefaultVoucherTypeFilterSelected];
        }

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        /// <returns></returns>
        public override async Task Initialize()
        {
            await base.Initialize();
            // The loading dialog stays up until the load and the first filter pass have finished.
            userDialogs.ShowLoading(translatorHelper.GetString("PleaseWait"));

            try
            {
                var allAccounts = await accountService.GetCurrentAccountsAsync();

                decimal balance = 0;
                foreach (CurrentAccount account in allAccounts)
                {
                    // Running balance: each row adds its Debit and subtracts its Assets from the
                    // previous row's balance, starting at zero, so the result depends on the order the
                    // service returns. Example: Debit 100, Assets 30 gives 70; then Debit 0, Assets 20
                    // gives 50.
                    account.Balance = balance + account.Debit - account.Assets;
                    balance = account.Balance;
                }

                // Both collections hold the same instances, so balances written later by ApplyFilter
                // also change the objects kept in allCurrentAccounts.
                foreach (CurrentAccount currentAccount in allAccounts)
                {
                    CurrentAccounts.Add(currentAccount);
                    allCurrentAccounts.Add(currentAccount);
                }

                // The filter recomputes balances over the visible rows, replacing the full-list
                // balances computed above.
                await ApplyFilter();
            }
            finally
            {
                userDialogs.HideLoading();
            }
        }

        /// <summary>
        /// Opens the current account selected.
        /// </summary>
        /// <returns></returns>
        private Task OpenCurrentAccountSelected()
        {
            // The detail popup opens only when a row is selected. With no selection, the command
            // does nothing.
            if (CurrentAccountSelected != null)
                CurrentAccountSelectedPopupOpen = true;

            return Task.CompletedTask;
        }

        /// <summary>
        /// Closes the current account selected popup.
        /// </summary>
        /// <returns></returns>
        private async Task CloseCurrentAccountSelectedPopup()
        {
            // Clearing the selection lets the same row be chosen again, because the setter ignores
            // a value equal to the current one.
            CurrentAccountSelected = null;
            CurrentAccountSelectedPopupOpen = false;
            await RaisePropertyChanged(() => CurrentAccountSelected);
        }

        /// <summary>
        /// Opens the voucher PDF.
        /// </summary>
        /// <returns></returns>
        private async Task OpenVoucherPdf()
        {
            // Uses the selected row as it stands. The result is null when no voucher file exists
            // for it.
            var voucherPdfAddress = await accountService.GetVoucherPdfAsync(CurrentAccountSelected);
            // A missing voucher is reported to the user and the download is not attempted.
            if (voucherPdfAddress == null)
            {
                userDialogs.Alert(translatorHelper.GetString("TheFileIsNotAvailable"), translatorHelper.GetString("ApplicationName"), translatorHelper.GetString("Ok"));
                return;
            }

            var folderPath = "Fabrikam/Gestion/PDFs";
            // The download starts only when both storage permissions are granted. If either is
            // refused, the command ends without a message.
            if (await CheckStoragePermission())
                await downloadHandler.DownloadFile(voucherPdfAddress.URLDownLoad, folderPath, voucherPdfAddress.FileName);
        }

        /// <summary>
        /// Applies the filter.
        /// </summary>
        /// <returns></returns>
        private async Task ApplyFilter()
        {
            // While ClearFilter is resetting the filter properties, this flag turns the method
            // into a no-op; the real pass runs once the flag is cleared.
            if (!isFromClean)
            {
                // Filtering always starts again from the complete list, never from the previous
                // filtered result.
                ClearCurrentAccountFilter();

                // With no type selected, every row stays.
                var filteredCurrentAccounts = CurrentAccounts.ToList();

                if (VoucherTypeFilterSelected != null)
                {
                    // The selection is compared with translated strings, so it must be one of the
                    // values built in Prepare under the current language. "All" drops rows whose
                    // VoucherTypeId is "SALDOINICIAL" unless their TransmitterCenter is negative.
                    // The other two options drop every row with a negative TransmitterCenter. Any
                    // value other than the first two is treated as the third option.
                    if (VoucherTypeFilterSelected == translatorHelper.GetString("VoucherGetAll"))
                        filteredCurrentAccounts = CurrentAccounts.Where(ca => ca.VoucherTypeId != "SALDOINICIAL" || ca.TransmitterCenter < 0).ToList();
                    else if (VoucherTypeFilterSelected == translatorHelper.GetString("VoucherRecordbookYes"))
                        filteredCurrentAccounts = CurrentAccounts.Where(ca => ca.RecordBook && !(ca.TransmitterCenter < 0)).ToList();
                    else
                        filteredCurrentAccounts = CurrentAccounts.Where(ca => !ca.RecordBook && !(ca.TransmitterCenter < 0)).ToList();
                }

                if (FilterDate)
                {
                    // With a type selected, the date filter narrows its rows, even none. Otherwise
                    // it takes the whole list. Only the date part is compared and both
                    // ends are inclusive. Example: from 1 March to 3 March keeps rows on 1, 2 and
                    // 3 March at any time of day.
                    if (VoucherTypeFilterSelected != null)
                        filteredCurrentAccounts = FromDate.Date == ToDate.Date ? filteredCurrentAccounts.Where(ca => ca.Date.Date == FromDate.Date).ToList() : filteredCurrentAccounts.Where(ca => ca.Date.Date >= FromDate.Date && ca.Date.Date <= ToDate.Date).ToList();
                    else
                        filteredCurrentAccounts = FromDate.Date == ToDate.Date ? CurrentAccounts.Where(ca => ca.Date.Date == FromDate.Date).ToList() : CurrentAccounts.Where(ca => ca.Date.Date >= FromDate.Date && ca.Date.Date <= ToDate.Date).ToList();
                }

                // The balance restarts at zero for the filtered rows, so the balance shown is
                // relative to the visible movements only, not the true account balance.
                decimal balance = 0;
                foreach (CurrentAccount account in filteredCurrentAccounts)
                {
                    account.Balance = balance + account.Debit - account.Assets;
                    balance = account.Balance;
                }

                // The collection is cleared and refilled in place rather than replaced, so bound
                // views keep the same ObservableCollection instance.
                CurrentAccounts.Clear();
                CurrentAccounts.AddRange(filteredCurrentAccounts);
                await RaisePropertyChanged(() => CurrentAccounts);
            }
        }

        /// <summary>
        /// Clears the filter.
        /// </summary>
        /// <returns></returns>
        private async Task ClearFilter()
        {
            // The flag is set before the properties are reset and cleared before the final call,
            // so exactly one filter pass runs with the reset values.
            isFromClean = true;
            // Picks the "all" option built first in Prepare. If the list is empty, this gives
            // null.
            VoucherTypeFilterSelected = VoucherTypesFilter.FirstOrDefault();
            FilterDate = false;
            FromDate = DateTime.Today;
            ToDate = DateTime.Today;
            isFromClean = false;

            await ApplyFilter();
        }

        /// <summary>
        /// Checks the storage permission.
        /// </summary>
        /// <returns></returns>
        private async Task<bool> CheckStoragePermission()
        {
            var storageReadStatus = await Permissions.CheckStatusAsync<Permissions.StorageRead>();
            var storageWriteStatus = await Permissions.CheckStatusAsync<Permissions.StorageWrite>();

            // If either permission is missing, both are requested again. The result reflects the
            // statuses after the request, not the earlier check.
            if (storageReadStatus != PermissionStatus.Granted || storageWriteStatus != PermissionStatus.Granted)
            {
                storageReadStatus = await Permissions.RequestAsync<Permissions.StorageRead>();
                storageWriteStatus = await Permissions.RequestAsync<Permissions.StorageWrite>();
            }

            // Both read and write must be granted. A partial grant counts as refused.
            return storageReadStatus == PermissionStatus.Granted && storageWriteStatus == PermissionStatus.Granted;
        }

        /// <summary>
        /// Called when [file downloaded].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="DownloadEventArgs"/> instance containing the event data.</param>
        private void OnFileDownloaded(object sender, DownloadEventArgs e)
        {
            // The notification appears only for files actually saved. Failed downloads produce no
            // notification.
            if (e.FileSaved)
                notificationHandler.Show(translatorHelper.GetString("DownloadedCompleted"), translatorHelper.GetString("YourFileHasBeenDownloadedCorrectly"));
        }

        /// <summary>
        /// Clears the current account filter.
        /// </summary>
        private void ClearCurrentAccountFilter()
        {
            CurrentAccounts.Clear();

            foreach (CurrentAccount currentAccount in allCurrentAccounts)
                CurrentAccounts.Add(currentAccount);
        }

        /// <summary>
        /// Shows the extended filter.
        /// </summary>
        private void ShowExtendedFilter()
        {
            // Each call flips the panel state. Two calls restore the original visibility.
            FilterExtended = !FilterExtended;
        }
    }
}
