/*
 * Shows the stored trolley as a list of item view models sorted by product name, with a summed
 * total, and rebuilds both from the repository each time the view appears. Removal messages
 * arriving through the MvvmCross messenger take the matching item out of the list and out of the
 * stored record, then subtract its price from the total. In new or edit mode with stored products,
 * the back command asks before discarding and deletes the stored trolley on confirmation. It then
 * pops either to the root or back to the orders list. IsNew and IsEdit, set in Prepare, steer the
 * item flag, the loading dialog and the back navigation.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using MvvmCross.Presenters.Hints;
using Xamarin.Essentials;
using RalraVan.Gestion.Core.Commands;
using RalraVan.Gestion.Core.Helpers;
using RalraVan.Gestion.Core.Models;
using RalraVan.Gestion.Core.MvxMessages;
using RalraVan.Gestion.Core.NavigationArgs;
using RalraVan.Gestion.Core.Repositories;

namespace RalraVan.Gestion.Core.ViewModels
{
    public class OrdersShoppingTrolleyViewModel : BaseViewModel<OrdersShoppingTrolleyViewModelArgs>
    {
        private readonly IMvxNavigationService navigationService;
        private readonly IProductShopingItemsListRepository productShopingItemsListRepository;
        private readonly ITranslatorHelper translatorHelper;
        private readonly IUserDialogs userDialogs;
        /// <summary>
        /// Kept in a field because the MvvmCross messenger holds subscriptions weakly and drops one
        /// once its token is collected; the subscription lives as long as this reference does.
        /// </summary>
        private readonly MvxSubscriptionToken token;

        #region Fields

        /// <summary>
        /// Created here and not replaced by any code in this class, so the list reference stays
        /// stable and the view follows Add, Remove and Clear through collection change events.
        /// </summary>
        private ObservableCollection<OrdersShoppingTrolleyItemViewModel> shoppingTrolleyOrders = new ObservableCollection<OrdersShoppingTrolleyItemViewModel>();
        private float totalPrice;

        private bool hasFilter;
        private bool filterExtended;
        private bool isEdit;
        private bool isNew;
        private bool makeMultiSelect;
        #endregion

        #region Commands

        private SandboxedCommand goBackCommand;

        #endregion

        #region Constructors

        public OrdersShoppingTrolleyViewModel(
            IMvxNavigationService navigationService,
            IProductShopingItemsListRepository productShopingItemsListRepository,
            IMvxMessenger mvxMessenger,
            ITranslatorHelper translatorHelper,
            IUserDialogs userDialogs)
        {
            this.navigationService = navigationService;
            this.productShopingItemsListRepository = productShopingItemsListRepository;
            this.translatorHelper = translatorHelper;
            this.userDialogs = userDialogs;

            // Every RemoveShoppingTrolleyItemMessage published through this messenger runs the
            // handler while the token is held, whichever screen sent it.
            token = mvxMessenger.Subscribe<RemoveShoppingTrolleyItemMessage>(async m => await RemoveShoppingTrolleyItem(m));
        }

        #endregion

        #region Command setters

        protected override void InitializeCommands()
        {
            base.InitializeCommands();

            GoBackCommand = new SandboxedCommand(() => GoBack());
        }
        #endregion

        #region Overrides

        #region BaseViewModel

        /// <summary>
        /// A null parameter leaves both flags false: the view-only mode in which ViewAppearing
        /// hides the loading dialog and GoBack pops to the orders list with no prompt.
        /// </summary>
        public override void Prepare(OrdersShoppingTrolleyViewModelArgs parameter)
        {
            if (parameter != null)
            {
                IsEdit = parameter.IsEdit;
                IsNew = parameter.IsNew;
            }
        }

        #endregion

        #region BaseViewModel
        public override void ViewCreated()
        {
            ViewAppearing();
        }

        public override async void ViewAppearing()
        {
            // The list and total are rebuilt from storage each time the view appears, so edits
            // made on other screens show up. They are cleared after the read, so the two calls that
            // overlap (ViewCreated and the first appearing) do not both add the items.
            var savedProducts = await productShopingItemsListRepository.GetItemAsync();
            ShoppingTrolleyOrders.Clear();
            TotalPrice = 0;

            if (savedProducts != null && savedProducts.Products != null && savedProducts.Products.Any())
            {
                // True in new or edit mode and false when only viewing; it is passed unchanged to
                // every item.
                var filterProductsEnabled = IsEdit || IsNew;
                // Sorting affects only the displayed order; the stored list keeps its own order,
                // which RemoveShoppingTrolleyItem searches separately.
                foreach (var ordersProduct in savedProducts.Products.OrderBy(p => p.ProductName))
                {
                    ShoppingTrolleyOrders.Add(new OrdersShoppingTrolleyItemViewModel(ordersProduct, translatorHelper, filterProductsEnabled));
                }

                // Summed after all items are added. Example: items priced 2.5 and 4 take
                // TotalPrice from 0 to 2.5 to 6.5, each step raising PropertyChanged.
                foreach (var order in ShoppingTrolleyOrders)
                {
                    TotalPrice += order.ItemTotalPrice;
                }
            }

            // In view-only mode any loading dialog is hidden once the list is built; in new or
            // edit mode it is left open here.
            if (!IsEdit && !IsNew)
            {
                userDialogs.HideLoading();
            }

            base.ViewAppearing();
        }
        #endregion
        #endregion

        #region Properties

        public ObservableCollection<OrdersShoppingTrolleyItemViewModel> ShoppingTrolleyOrders
        {
            get => shoppingTrolleyOrders;
            private set
            {
                if (Equals(ShoppingTrolleyOrders, value))
                {
                    return;
                }

                shoppingTrolleyOrders = value;
                RaisePropertyChanged(() => ShoppingTrolleyOrders);
            }
        }

        public float TotalPrice
        {
            get => totalPrice;
            private set
            {
                // Exact float comparison: writing the same value raises nothing, while any other
                // value, however close, notifies.
                if (totalPrice == value)
                {
                    return;
                }

                totalPrice = value;
                RaisePropertyChanged(() => TotalPrice);
            }
        }

        /// <summary>
        /// Looked up through the translator on every read rather than cached.
        /// </summary>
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

        /// <summary>
        /// Public setter; Prepare assigns through it, so a change raises PropertyChanged for
        /// bindings.
        /// </summary>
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
                RaisePropertyChanged(() => IsNew);
            }
        }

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

        #region Commands Methods

        /// <summary>
        /// Matches on product id, so with duplicate ids only the first item is removed from the
        /// list and from storage. A message for an item already removed changes nothing.
        /// </summary>
        async Task RemoveShoppingTrolleyItem(RemoveShoppingTrolleyItemMessage itemMessage)
        {
            var savedProducts = await productShopingItemsListRepository.GetItemAsync();

            // The list item is matched by its ItemCode against the message's ProductId, while the
            // stored product is matched by its own ProductId.
            var removedProduct = ShoppingTrolleyOrders.FirstOrDefault(i => i.ItemCode == itemMessage.Product.ProductId);
            if (removedProduct == null)
                return;
            var removedProductForSaving = savedProducts.Products.FirstOrDefault(p => p.ProductId == itemMessage.Product.ProductId);

            // Subtracted through the setter before the item goes. Example: a total of 10 and a
            // removed item worth 4 leave 6.
            TotalPrice -= removedProduct.ItemTotalPrice;
            ShoppingTrolleyOrders.Remove(removedProduct);
            savedProducts.Products.Remove(removedProductForSaving);
            // The trimmed record is written back so the next rebuild in ViewAppearing, here or on
            // the summary screen, no longer shows the product.
            await productShopingItemsListRepository.UpdateItemAsync(savedProducts);

            // Raised again after storage is written; TotalPrice was already raised by its setter,
            // and the list notification makes bindings re-read the collection reference.
            await RaisePropertyChanged(() => TotalPrice);
            await RaisePropertyChanged(() => ShoppingTrolleyOrders);
        }

        private async Task GoBack()
        {
            // Storage is read fresh instead of using the displayed list, so the prompt depends on
            // what is stored now.
            var savedProducts = await productShopingItemsListRepository.GetItemAsync();

            if (IsNew || IsEdit)
            {
                // No prompt when no trolley is stored or it is empty, as there is nothing to lose.
                if (savedProducts?.Products.Count > 0)
                {
                    var confirmConfig = new ConfirmConfig()
                                    .SetMessage(translatorHelper.GetString("DidYouWantToDiscardYourOrder"))
                                    .SetOkText(translatorHelper.GetString("Discard"))
                                    .SetCancelText(translatorHelper.GetString("Cancel"));

                    // Cancel returns here, so nothing is deleted and the screen stays.
                    if (!await userDialogs.ConfirmAsync(confirmConfig))
                    {
                        return;
                    }

                    // Deletes the whole stored trolley, remarks included, only after the user
                    // confirms.
                    await productShopingItemsListRepository.DeleteItemAsync();
                }
            }

            // Example: IsEdit true and IsNew false with products stored asks first, deletes on
            // Discard and pops back to OrdersListViewModel; IsNew true pops to the root instead.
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
