/*
 * Opens the order flow. Prepare copies the new and edit flags and the chosen order from the
 * navigation args into fields. Load makes sure a trolley record exists in storage, creating and
 * persisting an empty one if the repository returns none. ShowInitialViewModelsCommand then starts
 * the child screens with those same field values: the products, trolley and summary screens in new
 * or edit mode, and only the trolley and summary otherwise. Every navigation is started before any
 * is awaited, and the command completes once they all have.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using MvvmCross.Navigation;
using RalraVan.Gestion.Core.Commands;
using RalraVan.Gestion.Core.Helpers;
using RalraVan.Gestion.Core.Models;
using RalraVan.Gestion.Core.NavigationArgs;
using RalraVan.Gestion.Core.Repositories;
using RalraVan.Gestion.Core.Settings;

namespace RalraVan.Gestion.Core.ViewModels
{
    public class OrdersRootViewModel : BaseViewModel<OrdersRootViewModelArgs>
    {
        private readonly IMvxNavigationService navigationService;
        private readonly IProductShopingItemsListRepository productShopingItemsListRepository;
        private readonly IAppSettings appSettings;
        private readonly IOrdersHelper ordersHelper;
        private readonly ITranslatorHelper translatorHelper;

        /// <summary>
        /// Mode flags taken from the navigation args; with no args both stay false, which selects
        /// the view-only branch of ShowInitialViewModels.
        /// </summary>
        private bool isNew;
        private bool isEdit;
        /// <summary>
        /// The order chosen in the orders list, handed unchanged to the products and summary
        /// screens; null when the args carry none.
        /// </summary>
        private OrdersListItemViewModel selectedOrdersListItemViewModel;

        #region Commands

        private UnsafeSandboxedCommand showInitialViewModelsCommand;

        #endregion

        #region Constructors

        public OrdersRootViewModel(
            IMvxNavigationService navigationService,
            IProductShopingItemsListRepository productShopingItemsListRepository,
            IAppSettings appSettings,
            IOrdersHelper ordersHelper,
            ITranslatorHelper translatorHelper)
        {
            this.navigationService = navigationService;
            this.productShopingItemsListRepository = productShopingItemsListRepository;
            this.appSettings = appSettings;
            this.ordersHelper = ordersHelper;
            this.translatorHelper = translatorHelper;
        }

        #endregion

        #region Command setters

        protected override void InitializeCommands()
        {
            base.InitializeCommands();

            // The lambda reads isNew, isEdit and selectedOrdersListItemViewModel when the command
            // runs, not when it is built, so values set by Prepare before execution are the ones
            // used.
            ShowInitialViewModelsCommand = new UnsafeSandboxedCommand(() => ShowInitialViewModels());
        }

        #endregion

        #region Overrides

        #region BaseViewModel

        /// <summary>
        /// A null parameter returns without touching the fields, leaving them at their defaults of
        /// false, false and null.
        /// </summary>
        public override void Prepare(OrdersRootViewModelArgs parameter)
        {
            if (parameter != null)
            {
                isEdit = parameter.IsEdit;
                isNew = parameter.IsNew;
                selectedOrdersListItemViewModel = parameter.SelectedOrdersListItemViewModel;
            }
        }

        protected override async Task Load()
        {
            // An existing record is kept as found, products and remarks included; only a missing
            // one is replaced.
            var savedProducts = await productShopingItemsListRepository.GetItemAsync();

            if (savedProducts == null)
            {
                // Empty list and empty strings rather than nulls, so later readers such as the
                // trolley screen's GoBack, which reads Products.Count, find values to work with.
                savedProducts = new ProductShopingItemsList()
                {
                    Products = new List<Product>(),
                    OrderRemarks = string.Empty,
                    ProductsBlobbed = string.Empty
                };

                // Awaited before base.Load, so the new record has been handed to the repository
                // before the base loading starts.
                await productShopingItemsListRepository.PersistItemAsync(savedProducts);
            }

            await base.Load();
        }

        #endregion
        #endregion

        #region Properties

        public UnsafeSandboxedCommand ShowInitialViewModelsCommand
        {
            get => showInitialViewModelsCommand;
            private set
            {
                if (Equals(showInitialViewModelsCommand, value))
                {
                    return;
                }

                showInitialViewModelsCommand = value;
                RaisePropertyChanged(() => ShowInitialViewModelsCommand);
            }
        }

        #endregion

        #region Commands Functions

        /// <summary>
        /// Each Navigate call starts at once and only its task is collected, so the screens are
        /// requested in the order listed without waiting on one another.
        /// </summary>
        private async Task ShowInitialViewModels()
        {
            var navigationTasks = new List<Task>();

            // Example: IsNew true and IsEdit false gives three navigations, products then trolley
            // then summary; both false gives the trolley and summary only. Every screen receives
            // the same two flags.
            if (isNew || isEdit)
            {
                navigationTasks.Add(navigationService.Navigate<OrdersProductsViewModel, OrdersProductsViewModelArgs>(new OrdersProductsViewModelArgs
                {
                    OrdersListItemViewModel = selectedOrdersListItemViewModel,
                    IsEdit = isEdit,
                    IsNew = isNew
                }));

                navigationTasks.Add(navigationService.Navigate<OrdersShoppingTrolleyViewModel, OrdersShoppingTrolleyViewModelArgs>(new OrdersShoppingTrolleyViewModelArgs
                {
                    IsEdit = isEdit,
                    IsNew = isNew
                }));

                navigationTasks.Add(navigationService.Navigate<OrdersSummaryViewModel, OrdersSummaryViewModelArgs>(new OrdersSummaryViewModelArgs
                {
                    IsEdit = isEdit,
                    IsNew = isNew,
                    OrdersListItemViewModel = selectedOrdersListItemViewModel
                }));
            }
            else
            {
                navigationTasks.Add(navigationService.Navigate<OrdersShoppingTrolleyViewModel, OrdersShoppingTrolleyViewModelArgs>(new OrdersShoppingTrolleyViewModelArgs
                {
                    IsEdit = isEdit,
                    IsNew = isNew
                }));

                navigationTasks.Add(navigationService.Navigate<OrdersSummaryViewModel, OrdersSummaryViewModelArgs>(new OrdersSummaryViewModelArgs
                {
                    IsEdit = isEdit,
                    IsNew = isNew,
                    OrdersListItemViewModel = selectedOrdersListItemViewModel
                }));
            }

            // Task.WhenAll finishes after every navigation task has ended; if any of them faults,
            // awaiting it rethrows that exception.
            await Task.WhenAll(navigationTasks);
        }

        private async Task SaveProductToOrderList()
        {
            if (isNew && appSettings.ProductsAreBeingSaved == false)
            {
                var savedProducts = await productShopingItemsListRepository.GetItemAsync();

                if (savedProducts != null)
                {
                    if (savedProducts.Products.Count > 0)
                    {
                        var shoppingTrolleyOrders = new List<OrdersShoppingTrolleyItemViewModel>();
                        float totalPrice = 0;

                        foreach (var ordersProduct in savedProducts.Products)
                        {
                            shoppingTrolleyOrders.Add(new OrdersShoppingTrolleyItemViewModel(ordersProduct, translatorHelper, false));
                        }

                        foreach (var order in shoppingTrolleyOrders)
                        {
                            totalPrice += order.ItemTotalPrice;
                        }

                        Task.Run(() => ordersHelper.SaveOrders(shoppingTrolleyOrders, totalPrice, savedProducts.OrderRemarks)).ConfigureAwait(false);
                    }
                }
            }
        }
        #endregion
    }
}
