/*
 * Shows the signed-in customer's stored orders and lets the user filter, edit, send and delete
 * them. Initialize reads the user code from secure storage, loads that customer's orders, sorts
 * them and builds two separate item view models per order: one for the bound OrdersLists
 * collection and one for allOrdersListItemViewModels, the unfiltered master list. Filtering always
 * restores the displayed collection from the master list before narrowing it, so filters never
 * stack. Sending and deleting act on the repositories and then update both lists. The commands
 * built in InitializeCommands are the view's only entry points to the private methods.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using RalraVan.Gestion.Core.Commands;
using RalraVan.Gestion.Core.Extensions;
using RalraVan.Gestion.Core.Helpers;
using RalraVan.Gestion.Core.Models;
using RalraVan.Gestion.Core.NavigationArgs;
using RalraVan.Gestion.Core.Repositories;
using RalraVan.Gestion.Core.SecureRepository;
using RalraVan.Gestion.Core.Services;
using Xamarin.Essentials;

namespace RalraVan.Gestion.Core.ViewModels
{
    public class OrdersListViewModel : BaseViewModel
    {
        private readonly IMvxNavigationService navigationService;
        private readonly IProductsService productsService;
        private readonly IOrdersListRepository ordersListRepository;
        private readonly IProductShopingItemsListRepository productShopingItemsListRepository;
        private readonly IAccountService accountService;
        private readonly IOrdersHelper ordersHelper;
        private readonly ITranslatorHelper translatorHelper;
        private readonly IUserDialogs userDialogs;
        private readonly ISecureStorageRepository secureStorageRepository;

        private OrdersListItemViewModel ordersListSelected;
        /// <summary>
        /// The collection bound to the view. Its contents are replaced in place by the filter
        /// methods, so the instance the view is bound to stays the same.
        /// </summary>
        private ObservableCollection<OrdersListItemViewModel> ordersLists = new ObservableCollection<OrdersListItemViewModel>();
        private List<string> ordersListStateFilter = new List<string>();
        private string ordersListStateFilterSelected;
        private int defaultOrdersListStateFilterSelected;
        /// <summary>
        /// Both dates start with the current time of day, but every comparison in ApplyFilter uses
        /// only .Date, so the time part has no effect.
        /// </summary>
        private DateTime fromDate = DateTime.Now;
        private DateTime toDate = DateTime.Now;
        private bool hasFilter = true;
        private bool filterExtended;
        private bool filterDate;
        private bool makeMultiSelect;
        private SandboxedCommand applyFilterCommand;
        private SandboxedCommand clearFilterCommand;
        private UnsafeSandboxedCommand goBackCommand;
        private SandboxedCommand editOrderCommand;
        private SandboxedCommand<OrdersListItemViewModel> sendOrderCommand;
        private SandboxedCommand<OrdersListItemViewModel> deleteOrderCommand;
        private MvxCommand showExtendedFilterCommand;
        /// <summary>
        /// Master list of every loaded order. Filters rebuild OrdersLists from it, and SendOrder
        /// and DeleteOrder keep it in step by matching ItemId.
        /// </summary>
        private List<OrdersListItemViewModel> allOrdersListItemViewModels =
            new List<OrdersListItemViewModel>();

        public OrdersListViewModel(IMvxNavigationService navigationService, IProductsService productsService, IOrdersListRepository ordersListRepository,
            IProductShopingItemsListRepository productShopingItemsListRepository, IAccountService accountService, IOrdersHelper ordersHelper,
            ITranslatorHelper translatorHelper, IUserDialogs userDialogs, ISecureStorageRepository secureStorageRepository)
        {
            this.navigationService = navigationService;
            this.productsService = productsService;
            this.ordersListRepository = ordersListRepository;
            this.productShopingItemsListRepository = productShopingItemsListRepository;
            this.accountService = accountService;
            this.ordersHelper = ordersHelper;
            this.translatorHelper = translatorHelper;
            this.userDialogs = userDialogs;
            this.secureStorageRepository = secureStorageRepository;
        }

        /// <summary>
        /// Each command wraps one private method. SendOrderCommand and DeleteOrderCommand receive
        /// the list item passed as the command parameter.
        /// </summary>
        protected override void InitializeCommands()
        {
            base.InitializeCommands();

            ApplyFilterCommand = new SandboxedCommand(() => ApplyFilter());
            ClearFilterCommand = new SandboxedCommand(() => ClearFilter());
            GoBackCommand = new UnsafeSandboxedCommand(() => navigationService.Close(this));
            ShowExtendedFilterCommand = new MvxCommand(() => ShowExtendedFilter());
            EditOrderCommand = new SandboxedCommand(() => EditOrder());
            SendOrderCommand = new SandboxedCommand<OrdersListItemViewModel>((so) => SendOrder(so));
            DeleteOrderCommand = new SandboxedCommand<OrdersListItemViewModel>((od) => DeleteOrder(od));
        }

        /// <summary>
        /// The filter choices are translated strings. ApplyFilter compares the selection against
        /// the same translated keys, so the keys used here and there must match. "All" is at index
        /// 0, which is the entry ClearFilter selects through FirstOrDefault.
        /// </summary>
        public override void Prepare()
        {
            base.Prepare();

            OrdersListStateFilter = new List<string>
            {
                translatorHelper.GetString("All"),
                translatorHelper.GetString("NotSent"),
                translatorHelper.GetString("Sent"),
            };
        }

        /// <summary>
        /// The loading dialog is shown before the stored user code is read and hidden once both
        /// lists are filled. The code must parse as a long, or long.Parse throws before HideLoading
        /// runs.
        /// </summary>
        public override async Task Initialize()
        {
            await base.Initialize();

            userDialogs.ShowLoading(translatorHelper.GetString("PleaseWait"));

            string customerCode = await secureStorageRepository.GetUserCode();

            // OrderBy(Status) puts false before true, so unsent orders come first, each group
            // newest first. For example, sent on day 5, unsent on day 1 and unsent on day 3
            // become: unsent day 3, unsent day 1, sent day 5.
            foreach (var ol in (await GetOrdersListsFromDb(long.Parse(customerCode))).OrderBy(ol => ol.Status).ThenByDescending(ol => ol.OrderDate))
            {
                // Two distinct instances are created for each order. The displayed one and the
                // master one are different objects even though they wrap the same OrdersList.
                OrdersLists.Add(new OrdersListItemViewModel(ol, this));
                allOrdersListItemViewModels.Add(new OrdersListItemViewModel(ol, this));
            }

            userDialogs.HideLoading();
        }

        #region public properties

        public ObservableCollection<OrdersListItemViewModel> OrdersLists
        {
            get => ordersLists;
            private set
            {
                if (Equals(OrdersLists, value))
                    return;

                ordersLists = value;
                RaisePropertyChanged(() => OrdersLists);
            }
        }

        public OrdersListItemViewModel OrdersListSelected
        {
            get => ordersListSelected;
            set
            {
                if (Equals(ordersListSelected, value))
                    return;

                ordersListSelected = value;
                RaisePropertyChanged(() => OrdersListSelected);
            }
        }

        public List<string> OrdersListStateFilter
        {
            get => ordersListStateFilter;
            private set
            {
                if (Equals(OrdersListStateFilter, value))
                    return;

                ordersListStateFilter = value;
                RaisePropertyChanged(() => OrdersListStateFilter);
            }
        }

        public string OrdersListStateFilterSelected
        {
            get => ordersListStateFilterSelected;
            set
            {
                // string.Equals compares ordinally, so only an exact match of the selected text
                // skips the notification.
                if (string.Equals(ordersListStateFilterSelected, value))
                    return;

                ordersListStateFilterSelected = value;
                RaisePropertyChanged(() => OrdersListStateFilterSelected);
            }
        }

        public int DefaultOrdersListStateFilterSelected
        {
            get => defaultOrdersListStateFilterSelected;
            set
            {
                if (defaultOrdersListStateFilterSelected == value)
                    return;

                defaultOrdersListStateFilterSelected = value;
                RaisePropertyChanged(() => DefaultOrdersListStateFilterSelected);
            }
        }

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
        /// Translated again on every read, with no caching.
        /// </summary>
        public string Title { get => translatorHelper.GetString("MyOrders"); }

        public string VersionNumber { get => AppInfo.VersionString; }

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

        public bool FilterDate
        {
            get => filterDate;
            set
            {
                if (filterDate == value)
                    return;

                filterDate = value;
                RaisePropertyChanged(() => FilterDate);
                RaisePropertyChanged(() => FilterDate);

                // Turning the date filter off resets both bounds to today at midnight, so a later
                // ApplyFilter with FilterDate off ignores the old range.
                if (!filterDate)
                {
                    FromDate = DateTime.Today;
                    ToDate = DateTime.Today;
                }
            }
        }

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

        public SandboxedCommand EditOrderCommand
        {
            get => editOrderCommand;
            private set
            {
                if (Equals(editOrderCommand, value))
                    return;

                editOrderCommand = value;
                RaisePropertyChanged(() => EditOrderCommand);
            }
        }

        public SandboxedCommand<OrdersListItemViewModel> SendOrderCommand
        {
            get => sendOrderCommand;
            private set
            {
                if (Equals(SendOrderCommand, value))
                    return;

                sendOrderCommand = value;
                RaisePropertyChanged(() => SendOrderCommand);
            }
        }

        public SandboxedCommand<OrdersListItemViewModel> DeleteOrderCommand
        {
            get => deleteOrderCommand;
            private set
            {
                if (Equals(DeleteOrderCommand, value))
                    return;

                deleteOrderCommand = value;
                RaisePropertyChanged(() => DeleteOrderCommand);
            }
        }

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

        #endregion

        #region private methods

        /// <summary>
        /// Starts from the full master list, then applies the state filter and then the optional
        /// date filter. ItemStatus true means the order has been sent. A selection that matches
        /// none of the three choices, such as null, leaves filtered empty at this point.
        /// </summary>
        private async Task ApplyFilter()
        {
            ClearOrdersListsFilter();

            var filtered = new List<OrdersListItemViewModel>();

            if (OrdersListStateFilterSelected == translatorHelper.GetString("All"))
                filtered = OrdersLists.ToList();
            else if (OrdersListStateFilterSelected == translatorHelper.GetString("NotSent"))
                filtered = OrdersLists.Where(ol => !ol.ItemStatus).ToList();
            else if (OrdersListStateFilterSelected == translatorHelper.GetString("Sent"))
                filtered = OrdersLists.Where(ol => ol.ItemStatus).ToList();

            // The date range is applied only when the date switch is on. With the switch off and
            // no state selected, the list ends up empty.
            if (FilterDate)
            {
                if (OrdersListStateFilterSelected != null)
                {
                    // Both bounds are inclusive and compared by calendar day. With FromDate day 3
                    // and ToDate day 5, an order placed late on day 5 is kept. If FromDate is
                    // after ToDate, nothing matches.
                    filtered = filtered.Where(ol => ol.ItemOrderDate.Date >= FromDate.Date &&
                                                    ol.ItemOrderDate.Date <= ToDate.Date).ToList();
                }
                else
                {
                    // With no state selected, the date range is applied to every order.
                    filtered = OrdersLists.Where(ol => ol.ItemOrderDate.Date >= FromDate.Date &&
                                                       ol.ItemOrderDate.Date <= ToDate.Date).ToList();
                }
            }

            // Clearing and re-adding keeps the same ObservableCollection instance, so the existing
            // binding receives the change notifications.
            OrdersLists.Clear();
            OrdersLists.AddRange(filtered);

            await RaisePropertyChanged(() => OrdersLists);
        }

        /// <summary>
        /// Shows every order again and resets the controls. The state goes back to the first choice
        /// ("All"), both dates go to today and the date switch goes off. Setting FilterDate to
        /// false also resets the dates when it was on.
        /// </summary>
        private async Task ClearFilter()
        {
            ClearOrdersListsFilter();

            OrdersListStateFilterSelected = OrdersListStateFilter.FirstOrDefault();
            FromDate = DateTime.Today;
            ToDate = DateTime.Today;
            FilterDate = false;

            await RaisePropertyChanged(() => OrdersLists);
        }

        /// <summary>
        /// After this runs, the displayed collection holds the master instances rather than the
        /// ones created for it in Initialize.
        /// </summary>
        private void ClearOrdersListsFilter()
        {
            OrdersLists.Clear();

            foreach (var od in allOrdersListItemViewModels)
            {
                OrdersLists.Add(od);
            }
        }

        /// <summary>
        /// Copies the selected order's trolley into the stored shopping list, with the amounts
        /// taken from the order, and then opens OrdersRootViewModel. Selection is cleared at the
        /// end, except after the "OrderNotAvailable" alert, which returns early and leaves the item
        /// selected.
        /// </summary>
        private async Task EditOrder()
        {
            if (OrdersListSelected != null)
            {
                if (OrdersListSelected.ItemShoppingTrolleyOrders == null)
                {
                    userDialogs.Alert(translatorHelper.GetString("OrderNotAvailable"),
                                      translatorHelper.GetString("ApplicationName"),
                                      translatorHelper.GetString("Ok"));

                    return;
                }

                userDialogs.ShowLoading(translatorHelper.GetString("PleaseWait"));

                // The stored shopping list is deleted before the rebuilt one is persisted below.
                await productShopingItemsListRepository.DeleteItemAsync();

                var productOrderUpdated = new ObservableCollection<Product>();

                foreach (var shpProduct in OrdersListSelected.ItemShoppingTrolleyOrders)
                {
                    productOrderUpdated.Add(shpProduct);
                }

                // Amounts come only from the first OrdersList in ItemOrdersList, so that list must
                // not be empty. Every ProductId in its OrderProducts must also exist in the
                // trolley copy, because the result of FirstOrDefault is used directly. Each
                // ordered amount is cast to float and overwrites Amount on the matching product.
                foreach (var itemOrder in OrdersListSelected.ItemOrdersList.First().OrderProducts)
                {
                    foreach (var modifiedProduct in productOrderUpdated)
                    {
                        productOrderUpdated.FirstOrDefault(p => p.ProductId == itemOrder.ProductId).Amount =
                            (float)itemOrder.Amount;
                    }
                }

                // The remarks and the updated products form the shopping list that the orders
                // screen starts from.
                var productShopingItem = new ProductShopingItemsList
                {
                    OrderRemarks = OrdersListSelected.ItemOrderRemarks,
                    Products = productOrderUpdated.ToList()
                };

                await productShopingItemsListRepository.PersistItemAsync(productShopingItem);

                // Unsent orders open with IsEdit true. Sent orders open with IsEdit false and
                // IsNew false.
                if (!OrdersListSelected.ItemStatus)
                    await navigationService.Navigate<OrdersRootViewModel, OrdersRootViewModelArgs>(new OrdersRootViewModelArgs
                    {
                        IsEdit = true,
                        SelectedOrdersListItemViewModel = OrdersListSelected
                    });
                else
                    await navigationService.Navigate<OrdersRootViewModel, OrdersRootViewModelArgs>(new OrdersRootViewModelArgs
                    {
                        IsEdit = false,
                        IsNew = false,
                        SelectedOrdersListItemViewModel = OrdersListSelected
                    });
            }

            OrdersListSelected = null;
        }

        /// <summary>
        /// Asks for confirmation, checks prices against the current catalogue, posts the order and
        /// then marks it sent locally and in the repository. Nothing happens if the user cancels.
        /// </summary>
        private async Task SendOrder(OrdersListItemViewModel orderToSend)
        {
            var confirmConfig = new ConfirmConfig().SetTitle(translatorHelper.GetString("ApplicationName"))
                                                   .SetMessage(translatorHelper.GetString("AreYouSureYouWantToSendThisOrder"));

            if (!await userDialogs.ConfirmAsync(confirmConfig))
                return;

            userDialogs.ShowLoading(translatorHelper.GetString("PleaseWait"));

            var products = await productsService.GetProductsAsync();

            // Trolley products missing from the catalogue are skipped. Each product whose
            // SellPrice differs from the catalogue price raises its own alert on the main thread,
            // which also hides the loading dialog. The loop then carries on and the order is still
            // posted.
            foreach (var product in orderToSend.ItemShoppingTrolleyOrders)
            {
                var catalogueProduct = products.FirstOrDefault(p => p.ProductId == product.ProductId);

                if (catalogueProduct != null)
                {
                    if (product.SellPrice != catalogueProduct.SellPrice)
                    {
                        InvokeOnMainThread(() =>
                        {
                            userDialogs.HideLoading();
                            userDialogs.Alert(translatorHelper.GetString("SomeProductsDoNotHaveTheUpdatedPrice"),
                                              translatorHelper.GetString("ApplicationName"),
                                              translatorHelper.GetString("Ok"));
                        });
                    }
                }
            }

            // Local status changes only after PostOrderAsync completes, so an exception here
            // leaves the order marked unsent in both lists and in the repository.
            await accountService.PostOrderAsync(orderToSend.ItemOrdersList);
            orderToSend.ItemStatus = true;

            // The master instance is a different object from a displayed one created in
            // Initialize, so it is matched by ItemId and updated too. The displayed list is not
            // re-filtered, so under a "NotSent" filter the sent order stays visible until the
            // filter is applied again.
            foreach (var sentItem in allOrdersListItemViewModels.Where(o => o.ItemId == orderToSend.ItemId))
                sentItem.ItemStatus = true;

            // The stored record is reloaded by id and saved with Status true, so the order is
            // shown as sent the next time Initialize loads it.
            var order = await ordersListRepository.GetOrdersListById(orderToSend.ItemId);
            order.Status = true;

            await ordersListRepository.UpdateOrdersListAsync(order);

            userDialogs.HideLoading();
        }

        /// <summary>
        /// Asks for confirmation, deletes the order through the helper and then removes it from
        /// both lists. The displayed item is removed by reference. The master copy may be a
        /// different instance, so it is removed by ItemId.
        /// </summary>
        private async Task DeleteOrder(OrdersListItemViewModel orderToDelete)
        {
            var confirmConfig = new ConfirmConfig().SetTitle(translatorHelper.GetString("ApplicationName"))
                                                   .SetMessage(translatorHelper.GetString("AreYouSureYouWantToDeleteThisOrder"));

            if (!await userDialogs.ConfirmAsync(confirmConfig))
                return;

            userDialogs.ShowLoading(translatorHelper.GetString("PleaseWait"));

            await ordersHelper.DeleteOrderList(orderToDelete.ItemId);
            OrdersLists.Remove(orderToDelete);
            allOrdersListItemViewModels.RemoveAll(o => o.ItemId == orderToDelete.ItemId);

            await RaisePropertyChanged(() => OrdersLists);

            userDialogs.HideLoading();
        }

        /// <summary>
        /// Each call flips FilterExtended, which the view uses to show or hide the extended filter.
        /// </summary>
        private void ShowExtendedFilter() => FilterExtended = !FilterExtended;

        /// <summary>
        /// Loads the orders for the customer code that Initialize parsed from secure storage.
        /// </summary>
        private Task<List<OrdersList>> GetOrdersListsFromDb(long customerCode) => ordersListRepository.GetAllOrdersListsByCustomerCode(customerCode);

        #endregion
    }
}
