/*
 * Builds the navigation drawer's item list and handles item selection. The constructor creates
 * each entry with a translated label, an icon name and a target view model type, then removes the
 * appointment entries by matching their labels. MasterItemSelectedCommand calls
 * MasterItemSelected, which picks out the Sync and CloseSession entries by comparing translated
 * labels. For any other entry it raises the drawer interaction and navigates to the item's target
 * type. Closing the session clears the stored credentials and returns to LoginViewModel.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using RalraVan.Gestion.Core.Commands;
using RalraVan.Gestion.Core.Helpers;
using RalraVan.Gestion.Core.Models;
using RalraVan.Gestion.Core.Settings;
using RalraVan.Gestion.Core.SecureRepository;
using RalraVan.Gestion.Core.Repositories;
using RalraVan.Gestion.Core.ViewModels.Turnos;

namespace RalraVan.Gestion.Core.ViewModels
{
    public class MenuViewModel : BaseViewModel
    {
        #region Fields

        private readonly IMvxNavigationService navigationService;
        private readonly IAppSettings appSettings;
        private readonly ISecureStorageRepository secureStorageRepository;
        private readonly ISyncHelper syncHelper;
        private readonly ITranslatorHelper translatorHelper;
        private readonly IUserDialogs userDialogs;
        private readonly IProductShopingItemsListRepository productShopingItemsListRepository;
        private ObservableCollection<MasterDetailItem> _masterDetailsItems;
        private string _username;
        private MasterDetailItem _masterSelectedItem;
        /// <summary>
        /// Raised just before a selected item's navigation and exposed to the view as
        /// OpenCloseDrawerInteraction.
        /// </summary>
        private MvxInteraction openCloseDrawerInteraction = new MvxInteraction();
        private SandboxedCommand<MasterDetailItem> _masterItemSelectedCommand;

        #endregion

        #region Constructors

        public MenuViewModel(
			IMvxNavigationService navigationService,
			IAppSettings appSettings,
			ISecureStorageRepository secureStorageRepository,
			ISyncHelper syncHelper,
			ITranslatorHelper translatorHelper,
			IUserDialogs userDialogs,
            IProductShopingItemsListRepository productShopingItemsListRepository)
		{
			this.navigationService = navigationService;
			this.appSettings = appSettings;
			this.secureStorageRepository = secureStorageRepository;
			this.syncHelper = syncHelper;
			this.translatorHelper = translatorHelper;
			this.userDialogs = userDialogs;
            this.productShopingItemsListRepository = productShopingItemsListRepository;

			// Fourteen entries are created here, and the two appointment entries are removed below
			// when their labels match. Sync and CloseSession both target MainViewModel, but
			// MasterItemSelected recognises them by label: CloseSession never reaches that
			// navigation, while Sync reaches it after its alert.
			MasterDetailsItems = new ObservableCollection<MasterDetailItem>()
			{
                new MasterDetailItem { LabelText = this.translatorHelper.GetString("NewTicket"), ImageSource = "ic_menu_ticket_request", TargetType = typeof(TicketRequestViewModel)},
				new MasterDetailItem { LabelText = this.translatorHelper.GetString("MyTickets"), ImageSource = "ic_menu_my_tickets", TargetType = typeof(MyTicketsViewModel)},
				new MasterDetailItem { LabelText = this.translatorHelper.GetString("MyPendings"), ImageSource = "ic_menu_my_pendings", TargetType = typeof(MyPendingsViewModel) },
				new MasterDetailItem { LabelText = this.translatorHelper.GetString("NewOrder"), ImageSource = "ic_menu_orders", TargetType = typeof(OrdersRootViewModel) },
				new MasterDetailItem { LabelText = this.translatorHelper.GetString("MyOrders"), ImageSource = "ic_menu_orders_list", TargetType = typeof(OrdersListViewModel) },
				new MasterDetailItem { LabelText = this.translatorHelper.GetString("CurrentAccount"), ImageSource = "ic_menu_current_account", TargetType = typeof(CurrentAccountViewModel) },
				new MasterDetailItem { LabelText = this.translatorHelper.GetString("PendingVouchers"), ImageSource = "ic_menu_pending_vouchers", TargetType = typeof(OpenVouchersViewModel) },
				new MasterDetailItem { LabelText = this.translatorHelper.GetString("Products"), ImageSource = "ic_menu_products", TargetType = typeof(ProductsViewModel) },
				new MasterDetailItem { LabelText = this.translatorHelper.GetString("Config"), ImageSource = "ic_menu_config", TargetType = typeof(ConfigViewModel) },
                new MasterDetailItem { LabelText = this.translatorHelper.GetString("NewAppointment"), ImageSource = "ic_menu_ticket_request", TargetType = typeof(NuevoTurnoViewModel)},
                new MasterDetailItem { LabelText = this.translatorHelper.GetString("MyAppointments"), ImageSource = "ic_menu_my_tickets", TargetType = typeof(MisTurnosViewModel)},
				new MasterDetailItem { LabelText = this.translatorHelper.GetString("Sync"), ImageSource = "ic_menu_sync", TargetType = typeof(MainViewModel) },
                new MasterDetailItem { LabelText = this.translatorHelper.GetString("AboutUs"), ImageSource = "ic_menu_about", TargetType = typeof(AboutUsViewModel) },
                new MasterDetailItem { LabelText = this.translatorHelper.GetString("CloseSession"), ImageSource = "ic_menu_logout", TargetType = typeof(MainViewModel) },
            };

			// Read only once, at construction, so a later change to appSettings.Username does not
			// show up here.
			Username = this.appSettings.Username;
            var menuItemsToRemove = new List<string>
            {
             //Ocultar TurnoItems
               this.translatorHelper.GetString("NewAppointment"),
               this.translatorHelper.GetString("MyAppointments"),
            };

            // Entries are removed by their translated labels, so the removal works only while
            // GetString returns the same text as when the list was built.
            RemoveMenuItemByConfig(menuItemsToRemove);
		}

		#endregion

		#region Properties

		public ObservableCollection<MasterDetailItem> MasterDetailsItems
		{
			get => _masterDetailsItems;
			private set
			{
				if (Equals(MasterDetailsItems, value))
				{
					return;
				}

				_masterDetailsItems = value;
				RaisePropertyChanged(() => MasterDetailsItems);
			}
		}

		public string Username
		{
			get => _username;
			set
			{
				if (string.Equals(_username, value, StringComparison.Ordinal))
				{
					return;
				}

				_username = value;
				RaisePropertyChanged(() => Username);
			}
		}

		public MasterDetailItem MasterSelectedItem
		{
			get => _masterSelectedItem;
			set
			{
				if (Equals(_masterSelectedItem, value))
					return;
				SetProperty(ref _masterSelectedItem, value);
			}
		}

		public IMvxInteraction OpenCloseDrawerInteraction => openCloseDrawerInteraction;

		public SandboxedCommand<MasterDetailItem> MasterItemSelectedCommand
		{
			get => _masterItemSelectedCommand;
			set
			{
				if (Equals(MasterItemSelectedCommand, value))
					return;
				_masterItemSelectedCommand = value;
				RaisePropertyChanged(() => MasterItemSelectedCommand);
			}
		}

		/// <summary>
		/// Expression-bodied, so each read of this property builds a new command instance.
		/// </summary>
		public UnsafeSandboxedCommand OpenHiddenOptionsCommand => new UnsafeSandboxedCommand(() => navigationService.Navigate<HiddenSettingsViewModel>());

		#endregion

		#region Methods

		protected override void InitializeCommands()
		{
			base.InitializeCommands();
			// Unlike LoginCommand, no error handler is passed to this command.
			MasterItemSelectedCommand = new SandboxedCommand<MasterDetailItem>(async item => await MasterItemSelected(item));
		}

		private async Task MasterItemSelected(MasterDetailItem item)
		{
			// A null argument returns before any state changes, including the selection reset
			// below.
			if (item == null)
			{
				return;
			}

			// Clearing the selection first lets the same item be chosen again, even when the
			// user cancels the close-session confirmation.
			MasterSelectedItem = null;

			// Entries are identified by comparing LabelText with a freshly translated string
			// rather than by TargetType, because Sync and CloseSession share MainViewModel as
			// their target. No return follows the alert, so a Sync selection goes on to the drawer
			// interaction and the navigation to MainViewModel at the end of the method.
			if (item.LabelText.Equals(translatorHelper.GetString("Sync")))
			{
				userDialogs.ShowLoading(translatorHelper.GetString("SynchronizingPleaseWait"));
				await syncHelper.Sync();
				userDialogs.HideLoading();
				userDialogs.Alert(
					translatorHelper.GetString("SyncSuccessful"),
					translatorHelper.GetString("ApplicationName"),
					translatorHelper.GetString("Ok")
				);
			}

			if (item.LabelText.Equals(translatorHelper.GetString("CloseSession")))
			{
				// Declining the confirmation returns without raising the drawer interaction or
				// navigating; the selection has already been cleared above.
				if (!await userDialogs.ConfirmAsync(
					translatorHelper.GetString("DoYouReallyWantToCloseSession"),
					translatorHelper.GetString("ApplicationName")
				))
				{
					return;
				}

				// The logout steps run in an awaited main-thread callback, so this method finishes
				// only after navigation to LoginViewModel has completed and the dialog has been
				// hidden.
				await Xamarin.Essentials.MainThread.InvokeOnMainThreadAsync(async () =>
				{
					userDialogs.ShowLoading(translatorHelper.GetString("PleaseWait"));

					// Session state is cleared in settings and in secure storage before navigating
					// to LoginViewModel. The user id key is removed, while the username is set to
					// empty.
					appSettings.ClearValue("CurrentUserId");
					appSettings.IsLoggedIn = false;
					appSettings.Username = string.Empty;

					await secureStorageRepository.SetUserToken(string.Empty);
					await secureStorageRepository.SetUserCode(string.Empty);

					await navigationService.Navigate<LoginViewModel>();

					userDialogs.HideLoading();
				});

				// Returning here keeps CloseSession from falling through to the navigation to its
				// MainViewModel target.
				return;
			}

			// Raised before the navigation is awaited, so the drawer signal goes out even if the
			// navigation then throws.
			openCloseDrawerInteraction.Raise();
			await navigationService.Navigate(item.TargetType);
		}

		private void RemoveMenuItemByConfig(IEnumerable<string> menuItems)
		{
			foreach (var menuItem in menuItems)
			{
				// Only the first entry with a matching label is removed. A label with no match
				// gives null from FirstOrDefault, and Remove(null) then finds nothing and returns
				// false.
				MasterDetailsItems.Remove(MasterDetailsItems.FirstOrDefault(mdi => mdi.LabelText == menuItem));
			}
		}

		#endregion
	}
}
