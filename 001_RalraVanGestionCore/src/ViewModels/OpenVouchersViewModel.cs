/*
 * Shows the open current-account vouchers and lets the user filter them by record-book type and by
 * date. It also downloads a voucher's PDF. Initialize fetches the accounts, keeps those with a
 * non-zero BalanceFee in allCurrentAccounts as the master list, and runs ApplyFilter. Each time
 * ApplyFilter runs, it rebuilds the bound CurrentAccounts collection from that master list and
 * recomputes running balances over the visible rows. MvvmCross calls Prepare before Initialize,
 * and Prepare fills the type options and the selection that ApplyFilter compares against.
 * OpenVoucherPdf gets a download link, checks storage permission and hands the file to
 * IDownloadHandler, whose OnFileDownloaded event triggers the completion notification.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using MvvmCross.Commands;
using MvvmCross.Logging;
using MvvmCross.Navigation;
using RalraVan.Gestion.Core.Commands;
using RalraVan.Gestion.Core.Extensions;
using RalraVan.Gestion.Core.Handlers;
using RalraVan.Gestion.Core.Helpers;
using RalraVan.Gestion.Core.Models;
using RalraVan.Gestion.Core.Services;
using Xamarin.Essentials;

namespace RalraVan.Gestion.Core.ViewModels
{
    public class OpenVouchersViewModel : BaseViewModel
    {
        #region Attributes

        private readonly IMvxNavigationService navigationService;
        private readonly IAccountService accountService;
        private readonly IDownloadHandler downloadHandler;
        private readonly INotificationHandler notificationHandler;
        private readonly ITranslatorHelper translatorHelper;
        private readonly IUserDialogs userDialogs;

        /// <summary>
        /// While true, ApplyFilter returns without touching the list; ClearFilter sets it only
        /// while resetting the filter properties and clears it before its own ApplyFilter call.
        /// </summary>
        private bool isFromClean;

        /// <summary>
        /// Master list, filled once in Initialize; every filter pass starts again from it, so
        /// filters never narrow an already filtered list.
        /// </summary>
        private List<CurrentAccount> allCurrentAccounts = new List<CurrentAccount>();
        private ObservableCollection<CurrentAccount> _currentAccounts = new ObservableCollection<CurrentAccount>();
        private CurrentAccount _currentAccountSelected;
        private List<string> _voucherTypesFilter = new List<string>();
        private string _voucherTypeFilterSelected;
        /// <summary>
        /// Index into VoucherTypesFilter used by Prepare; must stay within the three options, and 0
        /// selects the "VoucherGetAll" entry.
        /// </summary>
        private int _defaultVoucherTypeFilterSelected;
        /// <summary>
        /// Starts with the current time, but every comparison uses only the .Date part, so the time
        /// part has no effect.
        /// </summary>
        private DateTime _fromDate = DateTime.Now;
        private DateTime _toDate = DateTime.Now;
        private bool _hasFilter = true;
        private bool _filterDate;
        private bool _filterExtended;
        private bool _currentAccountSelectedPopupOpen;
        private bool _makeMultiSelect;

        #endregion

        #region Commands

        private SandboxedCommand _openCurrentAccountSelectedCommand;
        private SandboxedCommand _closeCurrentAccountSelectedPopupCommand;
        private SandboxedCommand _openVoucherPdfCommand;
        private SandboxedCommand _applyFilterCommand;
        private SandboxedCommand _clearFilterCommand;
        private UnsafeSandboxedCommand _goBackCommand;
        private MvxCommand _showExtendedFilterCommand;

        #endregion

        #region Constructor

        public OpenVouchersViewModel(
            IMvxNavigationService navigationService,
            IAccountService accountService,
            IDownloadHandler downloadHandler,
            INotificationHandler notificationHandler,
            ITranslatorHelper translatorHelper,
            IUserDialogs userDialogs)
        {
            this.navigationService = navigationService;
            this.accountService = accountService;
            this.downloadHandler = downloadHandler;
            this.notificationHandler = notificationHandler;
            this.translatorHelper = translatorHelper;
            this.userDialogs = userDialogs;

            // Subscribed once here so that a download started by OpenVoucherPdf can report
            // completion through OnFileDownloaded.
            this.downloadHandler.OnFileDownloaded += OnFileDownloaded;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Runs from the base constructor before the injected fields are assigned, so GoBackCommand
        /// reads navigationService inside its lambda, at execution time.
        /// </summary>
        protected override void InitializeCommands()
        {
            base.InitializeCommands();

            OpenCurrentAccountSelectedCommand = new SandboxedCommand(OpenCurrentAccountSelected);
            CloseCurrentAccountSelectedPopupCommand = new SandboxedCommand(CloseCurrentAccountSelectedPopup);
            OpenVoucherPdfCommand = new SandboxedCommand(OpenVoucherPdf);
            ApplyFilterCommand = new SandboxedCommand(ApplyFilter);
            ClearFilterCommand = new SandboxedCommand(ClearFilter);
            GoBackCommand = new UnsafeSandboxedCommand(() => navigationService.Close(this));
            // A plain MvxCommand, unlike the sandboxed ones, because toggling a flag needs no
            // async handling.
            ShowExtendedFilterCommand = new MvxCommand(() => ShowExtendedFilter());
        }

        /// <summary>
        /// The option order matters: index 0 is "all", 1 is record book yes, 2 is record book no,
        /// and ApplyFilter matches the selected label against these same translated strings.
        /// </summary>
        public override void Prepare()
        {
            base.Prepare();

            VoucherTypesFilter = new List<string>
            {
                translatorHelper.GetString("VoucherGetAll"),
                translatorHelper.GetString("VoucherRecordbookYes"),
                translatorHelper.GetString("VoucherRecordbookNO")
            };
            RaisePropertyChanged(() => VoucherTypesFilter);
            // With the default index 0, the "VoucherGetAll" label becomes the selection used by
            // the first filter pass.
            VoucherTypeFilterSelected = VoucherTypesFilter[DefaultVoucherTypeFilterSelected];
        }

        /// <summary>
        /// The loading dialog stays up from the account fetch through the first filter pass.
        /// </summary>
        public override async Task Initialize()
        {
            await base.Initialize();

            userDialogs.ShowLoading(translatorHelper.GetString("PleaseWait"));

            try
            {
                List<CurrentAccount> currentAccounts = await accountService.GetCurrentAccountsAsync();

                // Running balance over all fetched rows in service order; example: fees 100, -30,
                // 50 give balances 100, 70, 120. Rows with a zero fee leave the total unchanged,
                // so dropping them next keeps the balances correct.
                decimal total = 0;
                foreach (CurrentAccount currentAccount in currentAccounts)
                {
                    currentAccount.Balance = total + currentAccount.BalanceFee;
                    total = currentAccount.Balance;
                }

                // The same objects go into the shown collection and the master list, so later
                // balance recomputation in ApplyFilter also changes the objects held in
                // allCurrentAccounts.
                foreach (CurrentAccount currentAccount in currentAccounts.Where(ca => ca.BalanceFee != decimal.Zero))
                {
                    CurrentAccounts.Add(currentAccount);
                    allCurrentAccounts.Add(currentAccount);
                }

                // Runs the filter once at load, under the default type selected in Prepare.
                await ApplyFilter();
            }
            finally
            {
                // Runs even when the service call or the filter throws; the exception still leaves
                // Initialize after the dialog is hidden.
                userDialogs.HideLoading();
            }
        }

        #endregion

        #region Properties

        public ObservableCollection<CurrentAccount> CurrentAccounts
        {
            get => _currentAccounts;
            private set
            {
                if (Equals(CurrentAccounts, value)) { return; }
                _currentAccounts = value;
                RaisePropertyChanged(() => CurrentAccounts);
            }
        }

        /// <summary>
        /// Set by the view's list selection; OpenCurrentAccountSelected and OpenVoucherPdf act on
        /// it.
        /// </summary>
        public CurrentAccount CurrentAccountSelected
        {
            get => _currentAccountSelected;
            set
            {
                if (Equals(_currentAccountSelected, value)) { return; }
                _currentAccountSelected = value;
                RaisePropertyChanged(() => CurrentAccountSelected);
            }
        }

        public List<string> VoucherTypesFilter
        {
            get => _voucherTypesFilter;
            set
            {
                if (Equals(VoucherTypesFilter, value)) { return; }
                _voucherTypesFilter = value;
                RaisePropertyChanged(() => VoucherTypesFilter);
            }
        }

        public string VoucherTypeFilterSelected
        {
            get => _voucherTypeFilterSelected;
            set
            {
                // Ordinal comparison, the same kind of exact match ApplyFilter uses against the
                // translated labels.
                if (string.Equals(_voucherTypeFilterSelected, value, StringComparison.Ordinal)) { return; }
                _voucherTypeFilterSelected = value;
                RaisePropertyChanged(() => VoucherTypeFilterSelected);
            }
        }

        public int DefaultVoucherTypeFilterSelected
        {
            get => _defaultVoucherTypeFilterSelected;
            set
            {
                if (_defaultVoucherTypeFilterSelected == value) { return; }
                _defaultVoucherTypeFilterSelected = value;
                RaisePropertyChanged(() => DefaultVoucherTypeFilterSelected);
            }
        }

        public DateTime FromDate
        {
            get => _fromDate;
            set
            {
                if (DateTime.Equals(_fromDate, value)) { return; }
                _fromDate = value;
                RaisePropertyChanged(() => FromDate);
            }
        }

        public DateTime ToDate
        {
            get => _toDate;
            set
            {
                if (DateTime.Equals(_toDate, value)) { return; }
                _toDate = value;
                RaisePropertyChanged(() => ToDate);
            }
        }

        public string Title => translatorHelper.GetString("PendingVouchers");

        public bool HasFilter
        {
            get => _hasFilter;
            set
            {
                if (_hasFilter == value) { return; }
                _hasFilter = value;
                RaisePropertyChanged(() => HasFilter);
            }
        }

        public bool FilterDate
        {
            get => _filterDate;
            set
            {
                if (_filterDate == value) { return; }
                _filterDate = value;
                RaisePropertyChanged(() => FilterDate);
                RaisePropertyChanged(() => FilterDate);

                // Turning the date filter off resets both dates to today; turning it on keeps
                // whatever dates were set.
                if (!_filterDate)
                {
                    FromDate = DateTime.Today;
                    ToDate = DateTime.Today;
                }
            }
        }

        public bool FilterExtended
        {
            get => _filterExtended;
            set
            {
                if (_filterExtended == value) { return; }
                _filterExtended = value;
                RaisePropertyChanged(() => FilterExtended);
            }
        }

        public bool CurrentAccountSelectedPopupOpen
        {
            get => _currentAccountSelectedPopupOpen;
            set
            {
                if (_currentAccountSelectedPopupOpen == value) { return; }
                _currentAccountSelectedPopupOpen = value;
                RaisePropertyChanged(() => CurrentAccountSelectedPopupOpen);
            }
        }

        public bool MakeMultiSelect
        {
            get => _makeMultiSelect;
            set
            {
                if (_makeMultiSelect == value) { return; }
                _makeMultiSelect = value;
                RaisePropertyChanged(() => MakeMultiSelect);
            }
        }

        /// <summary>
        /// Read from the app package through Xamarin.Essentials AppInfo.
        /// </summary>
        public string VersionNumber => AppInfo.VersionString;

        public SandboxedCommand OpenCurrentAccountSelectedCommand
        {
            get => _openCurrentAccountSelectedCommand;
            private set
            {
                if (Equals(_openCurrentAccountSelectedCommand, value)) { return; }
                _openCurrentAccountSelectedCommand = value;
                RaisePropertyChanged(() => OpenCurrentAccountSelectedCommand);
            }
        }

        public SandboxedCommand CloseCurrentAccountSelectedPopupCommand
        {
            get => _closeCurrentAccountSelectedPopupCommand;
            private set
            {
                if (Equals(_closeCurrentAccountSelectedPopupCommand, value)) { return; }
                _closeCurrentAccountSelectedPopupCommand = value;
                RaisePropertyChanged(() => CloseCurrentAccountSelectedPopupCommand);
            }
        }

        public SandboxedCommand OpenVoucherPdfCommand
        {
            get => _openVoucherPdfCommand;
            private set
            {
                if (Equals(_openVoucherPdfCommand, value)) { return; }
                _openVoucherPdfCommand = value;
                RaisePropertyChanged(() => OpenVoucherPdfCommand);
            }
        }

        public SandboxedCommand ApplyFilterCommand
        {
            get => _applyFilterCommand;
            private set
            {
                if (Equals(_applyFilterCommand, value)) { return; }
                _applyFilterCommand = value;
                RaisePropertyChanged(() => ApplyFilterCommand);
            }
        }

        public SandboxedCommand ClearFilterCommand
        {
            get => _clearFilterCommand;
            private set
            {
                if (Equals(_clearFilterCommand, value)) { return; }
                _clearFilterCommand = value;
                RaisePropertyChanged(() => ClearFilterCommand);
            }
        }

        public UnsafeSandboxedCommand GoBackCommand
        {
            get => _goBackCommand;
            private set
            {
                if (Equals(_goBackCommand, value)) { return; }
                _goBackCommand = value;
                RaisePropertyChanged(() => GoBackCommand);
            }
        }

        public MvxCommand ShowExtendedFilterCommand
        {
            get => _showExtendedFilterCommand;
            private set
            {
                if (Equals(_showExtendedFilterCommand, value)) { return; }
                _showExtendedFilterCommand = value;
                RaisePropertyChanged(() => ShowExtendedFilterCommand);
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Opens the detail popup only when a row is selected; otherwise it does nothing.
        /// </summary>
        private Task OpenCurrentAccountSelected()
        {
            if (CurrentAccountSelected != null)
            {
                CurrentAccountSelectedPopupOpen = true;
            }

            return Task.CompletedTask;
        }

        /// <summary>
        /// Clears the selection before closing, so reopening requires a new pick.
        /// </summary>
        private async Task CloseCurrentAccountSelectedPopup()
        {
            CurrentAccountSelected = null;
            CurrentAccountSelectedPopupOpen = false;
            await RaisePropertyChanged(() => CurrentAccountSelected);
        }

        /// <summary>
        /// Does nothing when the service returns null. The PDF is fetched before permission is
        /// checked, so a denied permission discards the response.
        /// </summary>
        private async Task OpenVoucherPdf()
        {
            VoucherPdfResponse response = await accountService.GetVoucherPdfAsync(CurrentAccountSelected);
            if (response != null)
            {
                // Relative folder handed to the download handler together with the server-supplied
                // file name.
                string folderPath = "Northwind/Gestion/PDFs";

                if (await CheckStoragePermission())
                {
                    // Completion is reported later through OnFileDownloaded, not by this call.
                    await downloadHandler.DownloadFile(response.URLDownLoad, folderPath, response.FileName);
                }
            }
        }

        private async Task ApplyFilter()
        {
            if (!isFromClean)
            {
                // Restores the full list first, so each pass filters from the master list rather
                // than from the previous result.
                ClearOpenVouchersFilter();
                // Starting point when no type is selected: all master rows, including
                // opening-balance ones.
                List<CurrentAccount> filteredCurrentAccounts = CurrentAccounts.ToList();

                // With no type selected, every voucher stays.
                if (VoucherTypeFilterSelected != null)
                {
                    if (VoucherTypeFilterSelected == translatorHelper.GetString("VoucherGetAll"))
                    {
                        // "All" drops rows whose VoucherTypeId is "SALDOINICIAL" unless their
                        // TransmitterCenter is negative. Example: such a row with center -1 stays;
                        // with center 0 it is removed.
                        filteredCurrentAccounts = CurrentAccounts.Where(ca => ca.VoucherTypeId != "SALDOINICIAL" || ca.TransmitterCenter < 0)
                            .ToList();
                    }
                    else if (VoucherTypeFilterSelected == translatorHelper.GetString("VoucherRecordbookYes"))
                    {
                        // Record book yes keeps record-book rows with a non-negative
                        // TransmitterCenter, so rows with a negative center appear only under
                        // "all".
                        filteredCurrentAccounts = CurrentAccounts.Where(ca => ca.RecordBook && ca.TransmitterCenter >= 0)
                            .ToList();
                    }
                    else
                    {
                        // Any other selected text, including the record book no label, keeps the
                        // rows that are not in the record book and have a non-negative
                        // TransmitterCenter.
                        filteredCurrentAccounts = CurrentAccounts.Where(ca => !ca.RecordBook && ca.TransmitterCenter >= 0)
                            .ToList();
                    }
                }

                if (FilterDate)
                {
                    // With a type selected, the date range narrows its rows, so a type that matched
                    // nothing stays empty; with none, it is taken over all vouchers.
                    if (VoucherTypeFilterSelected != null)
                    {
                        // Both branches compare whole days and include both ends. If FromDate
                        // falls after ToDate, the range branch leaves the list empty.
                        filteredCurrentAccounts = FromDate.Date == ToDate.Date
                            ? filteredCurrentAccounts.Where(ca => ca.Date.Date == FromDate.Date)
                                .ToList()
                            : filteredCurrentAccounts.Where(ca => ca.Date.Date >= FromDate.Date && ca.Date.Date <= ToDate.Date)
                                .ToList();
                    }
                    else
                    {
                        filteredCurrentAccounts = FromDate.Date == ToDate.Date
                            ? CurrentAccounts.Where(ca => ca.Date.Date == FromDate.Date)
                                .ToList()
                            : CurrentAccounts.Where(ca => ca.Date.Date >= FromDate.Date && ca.Date.Date <= ToDate.Date)
                                .ToList();
                    }
                }

                // Balances are recomputed over the visible rows only. Example: if filtering leaves
                // fees 100 and 50, the balances become 100 and 150, and these values stay on the
                // shared objects until the next pass.
                decimal total = 0;
                foreach (CurrentAccount currentAccount in filteredCurrentAccounts)
                {
                    currentAccount.Balance = total + currentAccount.BalanceFee;
                    total = currentAccount.Balance;
                }

                // Replaces the contents in place, so views stay bound to the same collection
                // instance.
                CurrentAccounts.Clear();
                CurrentAccounts.AddRange(filteredCurrentAccounts);
                await RaisePropertyChanged(() => CurrentAccounts);
            }
        }

        private async Task ClearFilter()
        {
            // Set the flag while resetting the properties; this keeps ApplyFilter idle during the
            // reset.
            isFromClean = true;
            // The first option is the "all" label, matching the default used by Prepare.
            VoucherTypeFilterSelected = VoucherTypesFilter.FirstOrDefault();
            // Setting this to false already resets both dates to today; the explicit assignments
            // below also cover the case where it was already false.
            FilterDate = false;
            FromDate = DateTime.Today;
            ToDate = DateTime.Today;
            // Cleared before the call below; otherwise ApplyFilter would skip the refresh.
            isFromClean = false;
            await ApplyFilter();
        }

        /// <summary>
        /// Checks read and write storage permission. If either is missing it requests both, and
        /// returns true only when both end up granted.
        /// </summary>
        private async Task<bool> CheckStoragePermission()
        {
            PermissionStatus storageReadStatus = await Permissions.CheckStatusAsync<Permissions.StorageRead>();
            PermissionStatus storageWriteStatus = await Permissions.CheckStatusAsync<Permissions.StorageWrite>();

            if (storageReadStatus != PermissionStatus.Granted || storageWriteStatus != PermissionStatus.Granted)
            {
                storageReadStatus = await Permissions.RequestAsync<Permissions.StorageRead>();
                storageWriteStatus = await Permissions.RequestAsync<Permissions.StorageWrite>();
            }

            return storageReadStatus == PermissionStatus.Granted && storageWriteStatus == PermissionStatus.Granted;
        }

        /// <summary>
        /// Notifies only when the file was saved; a failed save shows nothing.
        /// </summary>
        private void OnFileDownloaded(object sender, DownloadEventArgs e)
        {
            if (e.FileSaved)
            {
                notificationHandler.Show(translatorHelper.GetString("DownloadedCompleted"),
                    translatorHelper.GetString("YourFileHasBeenDownloadedCorrectly"));
            }
        }

        /// <summary>
        /// Refills the bound collection from the master list one item at a time;
        /// ObservableCollection raises a change event for each Add.
        /// </summary>
        private void ClearOpenVouchersFilter()
        {
            CurrentAccounts.Clear();

            foreach (CurrentAccount currentAccount in allCurrentAccounts)
            {
                CurrentAccounts.Add(currentAccount);
            }
        }

        /// <summary>
        /// Toggles the extended filter panel flag; each call flips its current value.
        /// </summary>
        private void ShowExtendedFilter() => FilterExtended = !FilterExtended;

        #endregion
    }
}
