/*
 * Summary step of the order flow. Each time the view appears, the stored trolley is read and its
 * products become item view models in storage order. Their prices are summed into TotalPrice and
 * the stored remarks are copied into OrderRemarks; on disappearing, the remarks go back to
 * storage. The save command is offered in new or edit mode. It hands the items, total and remarks
 * to the orders helper while appSettings.ProductsAreBeingSaved is set, then shows a confirmation,
 * rearranges the navigation stack and deletes the stored trolley. The back command works like the
 * trolley screen's: it confirms a discard when products are stored, then pops to the root or to
 * the orders list.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Acr.UserDialogs;
using MvvmCross.Navigation;
using MvvmCross.Presenters.Hints;
using Xamarin.Essentials;
using RalraVan.Gestion.Core.Commands;
using RalraVan.Gestion.Core.Helpers;
using RalraVan.Gestion.Core.Models;
using RalraVan.Gestion.Core.NavigationArgs;
using RalraVan.Gestion.Core.Repositories;
using RalraVan.Gestion.Core.Settings;

namespace RalraVan.Gestion.Core.ViewModels
{
    public class OrdersSummaryViewModel : BaseViewModel<OrdersSummaryViewModelArgs>
    {
        private readonly IMvxNavigationService navigationService;
        private readonly IProductShopingItemsListRepository productShopingItemsListRepository;
        private readonly IOrdersHelper ordersHelper;
        private readonly ITranslatorHelper translatorHelper;
        private readonly IAppSettings appSettings;
        private readonly IUserDialogs userDialogs;
        #region Fields
        /// <summary>
        /// Not exposed to the view; it holds what the last ViewAppearing built and feeds Save's
        /// empty check and the helper calls.
        /// </summary>
        private List<OrdersShoppingTrolleyItemViewModel> shoppingTrolleyOrders = new List<OrdersShoppingTrolleyItemViewModel>();
        /// <summary>
        /// The order chosen in the orders list; read only by the EditOrder call in Save.
        /// </summary>
        private OrdersListItemViewModel ordersListItemViewModel;
        private float totalPrice;
        private string orderRemarks;

        private bool hasFilter;
        private bool filterExtended;
        private bool isEdit;
        private bool isNew;
        private bool makeMultiSelect;
        #endregion

        #region Commands

        private SandboxedCommand saveCommand;
        private SandboxedCommand goBackCommand;

        #endregion

        #region Constructors

        public OrdersSummaryViewModel(
            IMvxNavigationService navigationService,
            IProductShopingItemsListRepository productShopingItemsListRepository,
            IOrdersHelper ordersHelper,
            ITranslatorHelper translatorHelper,
            IAppSettings appSettings,
            IUserDialogs userDialogs)
        {
            this.navigationService = navigationService;
            this.productShopingItemsListRepository = productShopingItemsListRepository;
            this.ordersHelper = ordersHelper;
            this.translatorHelper = translatorHelper;
            this.appSettings = appSettings;
            this.userDialogs = userDialogs;
        }

        #endregion

        #region Command setters

        protected override void InitializeCommands()
        {
            base.InitializeCommands();

            SaveCommand = new SandboxedCommand(() => Save());
            // Each command calls its method when run, and the methods read IsEdit, IsNew and the
            // fields at that moment.
            GoBackCommand = new SandboxedCommand(() => GoBack());
        }
        #endregion

        #region Overrides

        #region BaseViewModel

        /// <summary>
        /// A null parameter leaves both flags false, which makes SaveButtonVisible false and sends
        /// GoBack to the orders list without a prompt.
        /// </summary>
        public override void Prepare(OrdersSummaryViewModelArgs parameter)
        {
            if (parameter != null)
            {
                IsEdit = parameter.IsEdit;
                IsNew = parameter.IsNew;
                ordersListItemViewModel = parameter.OrdersListItemViewModel;
            }
        }

        #endregion

        #region BaseViewModel

        public override async void ViewAppearing()
        {
            var savedProducts = await productShopingItemsListRepository.GetItemAsync();

            // With no stored record or no product list, the previous items, total and remarks stay
            // as they were.
            if (savedProducts != null && savedProducts.Products != null)
            {
                // Cleared before refilling, so repeated appearances do not add the same products
                // twice.
                shoppingTrolleyOrders.Clear();
                TotalPrice = 0;

                foreach (var ordersProduct in savedProducts.Products)
                {
                    // Only IsEdit is passed as the item flag here, whereas the trolley screen
                    // passes IsEdit or IsNew, so in new mode the summary items get false.
                    shoppingTrolleyOrders.Add(new OrdersShoppingTrolleyItemViewModel(ordersProduct, translatorHelper, IsEdit));
                }

                foreach (var order in shoppingTrolleyOrders)
                {
                    // Example: stored items of 3 and 1.5 take TotalPrice from 0 to 3 to 4.5.
                    TotalPrice += order.ItemTotalPrice;
                }

                // Overwrites whatever the field held with the stored remarks, which
                // ViewDisappearing last wrote.
                OrderRemarks = savedProducts.OrderRemarks;
            }

            base.ViewAppearing();
        }

        /// <summary>
        /// Writes the typed remarks to the stored trolley, if it still exists, for ViewAppearing to
        /// read back.
        /// </summary>
        public override async void ViewDisappearing()
        {
            var savedProducts = await productShopingItemsListRepository.GetItemAsync();

            if (savedProducts != null)
            {
                savedProducts.OrderRemarks = OrderRemarks;
                await productShopingItemsListRepository.UpdateItemAsync(savedProducts);
            }

            base.ViewDisappearing();
        }

        #endregion
        #endregion

        #region Properties

        public float TotalPrice
        {
            get => totalPrice;
            private set
            {
                if (totalPrice == value)
                {
                    return;
                }

                totalPrice = value;
                RaisePropertyChanged(() => TotalPrice);
            }
        }

        public string OrderRemarks
        {
            get => orderRemarks;
            set
            {
                // Ordinal comparison, so a change of case alone counts as a change and is
                // notified; null and empty also count as different.
                if (string.Equals(orderRemarks, value, StringComparison.Ordinal))
                {
                    return;
                }

                orderRemarks = value;
                RaisePropertyChanged(() => OrderRemarks);
            }
        }

        public string Title => translatorHelper.GetString("Orders");

        public string VersionNumber => AppInfo.VersionString;

        public bool HasFilter
        {
            get => hasFilter;
            set
            {
                if (hasFilter == value)
                {
                    return;
                }

                hasFilter = value;
                RaisePropertyChanged(() => HasFilter);
            }
        }

        public bool FilterExtended
        {
            get => filterExtended;
            set
            {
                if (filterExtended == value)
                {
                    return;
                }

                filterExtended = value;
                RaisePropertyChanged(() => FilterExtended);
            }
        }

        public bool IsEdit
        {
            get => isEdit;
            set
            {
                if (isEdit == value)
                {
                    return;
                }

                isEdit = value;
                // SaveButtonVisible depends on both flags, so it is raised whenever either one
                // changes.
                RaisePropertyChanged(() => SaveButtonVisible);
                RaisePropertyChanged(() => IsEdit);
            }
        }

        public bool IsNew
        {
            get => isNew;
            set
            {
                if (isNew == value)
                {
                    return;
                }

                isNew = value;
                RaisePropertyChanged(() => SaveButtonVisible);
                RaisePropertyChanged(() => IsNew);
            }
        }

        /// <summary>
        /// Example: IsNew true and IsEdit false gives true; both false gives false.
        /// </summary>
        public bool SaveButtonVisible => IsEdit || IsNew;

        public bool MakeMultiSelect
        {
            get => makeMultiSelect;
            set
            {
                if (makeMultiSelect == value)
                {
                    return;
                }

                makeMultiSelect = value;
                RaisePropertyChanged(() => MakeMultiSelect);
            }
        }

        public SandboxedCommand SaveCommand
        {
            get => saveCommand;
            private set
            {
                if (Equals(saveCommand, value))
                {
                    return;
                }

                saveCommand = value;
                RaisePropertyChanged(() => SaveCommand);
            }
        }

        public SandboxedCommand GoBackCommand
        {
            get => goBackCommand;
            private set
            {
                if (Equals(goBackCommand, value))
                {
                    return;
                }

                goBackCommand = value;
                RaisePropertyChanged(() => GoBackCommand);
            }
        }

        #endregion

        #region Commands Functions

        private async Task Save()
        {
            // Checks the list built by the last ViewAppearing, not storage; when it is empty, only
            // an alert is shown and neither the flag nor storage changes.
            if (shoppingTrolleyOrders.Count <= 0)
            {
                userDialogs.Alert(translatorHelper.GetString("YouDidNotAddAnyProduct"), translatorHelper.GetString("ApplicationName"), translatorHelper.GetString("Ok"));
                return;
            }

            userDialogs.ShowLoading(translatorHelper.GetString("PleaseWait"));
            // The flag marks a save in progress so the root view model does not also save the same
            // products; it is cleared at the end of this method, or when the save fails.
            appSettings.ProductsAreBeingSaved = true;

            // Editing updates the order chosen in the list; any other mode stores a new order. A
            // failed save hides the loading and clears the flag before the error goes on.
            try
            {
                // Both helper calls receive the same list and total built by ViewAppearing and the
                // remarks as currently typed.
                if (IsEdit)
                {
                    await ordersHelper.EditOrder(shoppingTrolleyOrders, ordersListItemViewModel, TotalPrice, OrderRemarks);
                }
                else
                {
                    await ordersHelper.SaveOrders(shoppingTrolleyOrders, TotalPrice, OrderRemarks);
                }
            }
            catch
            {
                userDialogs.HideLoading();
                appSettings.ProductsAreBeingSaved = false;
                // The bare throw rethrows the original exception with its stack trace; nothing
                // after the try runs, so the stored trolley is kept.
                throw;
            }

            userDialogs.HideLoading();
            // The alert is awaited, so navigation starts only after the user dismisses it.
            await userDialogs.AlertAsync(translatorHelper.GetString("OrderSavedSuccessfully"), translatorHelper.GetString("ApplicationName"), translatorHelper.GetString("Ok"));
            // An orders list left below the flow (an edit starts there) is removed, a new list is
            // opened and the root then removed from the stack, so the user lands on one orders list
            // with the flow closed.
            await navigationService.ChangePresentation(new MvxRemovePresentationHint(typeof(OrdersListViewModel)));
            await navigationService.Navigate<OrdersListViewModel>();
            await navigationService.ChangePresentation(new MvxRemovePresentationHint(typeof(OrdersRootViewModel)));
            // The stored trolley is deleted only after the navigation steps, and the flag is
            // cleared after that, so a save stays marked in progress until its record is gone.
            await productShopingItemsListRepository.DeleteItemAsync();
            appSettings.ProductsAreBeingSaved = false;
        }

        private async Task GoBack()
        {
            // Read fresh from storage, so the prompt depends on what is stored now rather than on
            // the built list.
            var savedProducts = await productShopingItemsListRepository.GetItemAsync();

            if (IsNew || IsEdit)
            {
                // No prompt when no trolley is stored or it has no products.
                if (savedProducts?.Products.Count > 0)
                {
                    var confirmConfig = new ConfirmConfig()
                                    .SetMessage(translatorHelper.GetString("DidYouWantToDiscardYourOrder"))
                                    .SetOkText(translatorHelper.GetString("Discard"))
                                    .SetCancelText(translatorHelper.GetString("Cancel"));

                    // Cancel returns with nothing deleted and no navigation.
                    if (!await userDialogs.ConfirmAsync(confirmConfig))
                    {
                        return;
                    }

                    // A confirmed discard deletes the whole stored record, remarks included,
                    // before leaving.
                    await productShopingItemsListRepository.DeleteItemAsync();
                }
            }

            // New orders pop to the root of the stack; edit and view-only modes pop back to
            // OrdersListViewModel.
            if (IsNew)
            {
                await navigationService.ChangePresentation(new MvxPopToRootPresentationHint(animate: true));
            }
            else
            {
                await navigationService.ChangePresentation(new MvxPopPresentationHint(typeof(OrdersListViewModel), animate: true));
            }
        }
        #endregion
    }
}
