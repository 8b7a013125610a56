/*
 * Drives the product-picking screen of an order. It loads the product catalogue and the work items
 * from repositories, wraps each product in a row view model, and lets the user narrow the shown
 * rows by text, work item, stock and whether a quantity is charged. Prepare runs before Initialize
 * and fills the stock options and the "All" work item at index 0, which Initialize and the filters
 * rely on. allOrderProducts keeps every row, while OrderProducts holds the shown subset, and each
 * filter pass rebuilds the subset from the full list. A messenger subscription zeroes a row when
 * its item leaves the trolley, and GoBack may discard the stored trolley before navigating away.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using RalraVan.Gestion.Core.Commands;
using RalraVan.Gestion.Core.Extensions;
using RalraVan.Gestion.Core.Helpers;
using RalraVan.Gestion.Core.Models;
using RalraVan.Gestion.Core.MvxMessages;
using RalraVan.Gestion.Core.NavigationArgs;
using RalraVan.Gestion.Core.Repositories;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using MvvmCross.Presenters.Hints;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace RalraVan.Gestion.Core.ViewModels
{
    /// <summary>
    /// The generic argument is the navigation parameter type that MvvmCross hands to Prepare.
    /// </summary>
    public class OrdersProductsViewModel : BaseViewModel<OrdersProductsViewModelArgs>
    {
        private readonly IMvxNavigationService navigationService;
        private readonly IProductRepository productRepository;
        private readonly IWorkItemRepository workItemRepository;
        private readonly IProductShopingItemsListRepository productShopingItemsListRepository;
        private readonly ITranslatorHelper translatorHelper;
        private readonly IUserDialogs userDialogs;
        /// <summary>
        /// Set from the navigation args. When it is non-null, Initialize copies the trolley's
        /// quantities and prices onto the catalogue rows.
        /// </summary>
        private OrdersListItemViewModel ordersListItemViewModel;
        /// <summary>
        /// Holding the token in a field keeps the messenger subscription alive for as long as this
        /// view model lives.
        /// </summary>
        private readonly MvxSubscriptionToken token;
        /// <summary>
        /// Every row built in Initialize, in name-then-id order. It is never filtered, so
        /// ClearProductsFilter and the extended filter fall back to it.
        /// </summary>
        private List<OrderProductItemViewModel> allOrderProducts = new List<OrderProductItemViewModel>();
        private ObservableCollection<OrderProductItemViewModel> orderProducts =
            new ObservableCollection<OrderProductItemViewModel>();
        private ObservableCollection<WorkItem> workItems = new ObservableCollection<WorkItem>();
        private List<string> stockOptions = new List<string>();
        /// <summary>
        /// isEdit and isNew come only from the navigation args. GoBack uses them to decide whether
        /// to offer discarding the trolley and where to navigate.
        /// </summary>
        private bool isEdit;
        private bool isNew;
        private bool hasFilter = true;
        private WorkItem workItemSelected;
        private bool filterExtended = false;
        /// <summary>
        /// When true, ApplyFilter keeps only rows with ItemAmount above zero.
        /// </summary>
        private bool onlyCharged = false;
        private bool makeMultiSelect = true;
        private string stockOptionSelected;
        private int defaultStockOptionSelected;
        private int defaultWorkItemSelected;
        private string codeDescriptionFilter;
        private SandboxedCommand applyFilterCommand;
        private SandboxedCommand clearFilterCommand;
        private SandboxedCommand goBackCommand;
        private SandboxedCommand setOnlyChargedCommand;
        private MvxCommand showExtendedFilterCommand;

        public OrdersProductsViewModel(IMvxNavigationService navigationService,
            IProductRepository productRepository, IWorkItemRepository workItemRepository,
            IProductShopingItemsListRepository productShopingItemsListRepository,
            IMvxMessenger mvxMessenger,
            ITranslatorHelper translatorHelper, IUserDialogs userDialogs)
        {
            this.navigationService = navigationService;
            this.productRepository = productRepository;
            this.workItemRepository = workItemRepository;
            this.productShopingItemsListRepository = productShopingItemsListRepository;
            this.translatorHelper = translatorHelper;
            this.userDialogs = userDialogs;
            // Messages may arrive while the rows are filtered, so the handler searches
            // allOrderProducts rather than the shown list.
            token = mvxMessenger.Subscribe<RemoveShoppingTrolleyItemMessage>(CleanProductAmount);
        }

        protected override void InitializeCommands()
        {
            base.InitializeCommands();

            // Each command awaits one private method below. ShowExtendedFilter is synchronous, so
            // it gets a plain MvxCommand.
            ApplyFilterCommand = new SandboxedCommand(async () => await ApplyFilter());
            ClearFilterCommand = new SandboxedCommand(async () => await ClearFilter());
            GoBackCommand = new SandboxedCommand(async () => await GoBack());
            SetOnlyChargedCommand = new SandboxedCommand(async () => await SetOnlyCharged());
            ShowExtendedFilterCommand = new MvxCommand(() =>
            {
                ShowExtendedFilter();
            });
        }

        public override void Prepare(OrdersProductsViewModelArgs parameter)
        {
            // With a null parameter, both flags stay false and ordersListItemViewModel stays null.
            // Initialize then skips the trolley merge, and GoBack pops straight back to the order
            // list.
            if (parameter != null)
            {
                this.ordersListItemViewModel = parameter.OrdersListItemViewModel;
                this.isEdit = parameter.IsEdit;
                this.isNew = parameter.IsNew;
            }

            // Index 0, the translated "All", is what ClearFilter picks through First().
            // ApplyFilter compares the selected text against these same translated keys, so the
            // keys here and there must match.
            StockOptions = new List<string>
            {
                translatorHelper.GetString("All"),
                translatorHelper.GetString("WithStock"),
                translatorHelper.GetString("WithoutStock")
            };

            // This entry sits at index 0 with ItemId 0, which ApplyFilter reads as "assigned to
            // any work item" rather than as no restriction.
            WorkItems.Add(new WorkItem { ItemName = translatorHelper.GetString("All"), ItemId = 0 });
        }

        public override async Task Initialize()
        {
            await base.Initialize();
            // The dialog is shown on the main thread because Initialize may continue off it after
            // the awaits below.
            InvokeOnMainThread(() =>
            {
                userDialogs.ShowLoading(translatorHelper.GetString("PleaseWait"));
            }, true);
            // Products and work items are fetched one after the other, not in parallel.
            var products = await GetProductsFromDb();
            var workItems = await GetWorkItemsFromDb();

            // Example: two products both named "Bolt" with ids 7 and 3 come out as id 3, then id
            // 7; names sort first, ids only break ties.
            products = new List<Product>(products.OrderBy(p => p.ProductName).ThenBy(p => p.ProductId));

            //If we are editing we know there is something on the db associated
            if (ordersListItemViewModel != null)
            {
                // Each trolley line overwrites the matching catalogue row's Amount and SellPrice
                // before the rows are built, so the rows start with the quantities already
                // charged. For example, a trolley line with ProductId 5 and Amount 2 sets row 5 to
                // 2.
                var shoppingItemsChargedOnTrolley = await productShopingItemsListRepository.GetItemAsync();
                foreach (var prd in shoppingItemsChargedOnTrolley.Products)
                {
                    var productToChange = products.FirstOrDefault(p => p.ProductId == prd.ProductId);
                    // A product no longer in the catalogue has no row here; it stays in the trolley.
                    if (productToChange == null)
                        continue;
                    productToChange.Amount = prd.Amount;
                    // SellPrice is replaced by the unit price kept in the trolley.
                    productToChange.SellPrice = prd.SellPrice;
                }
            }

            //We add the products to the list
            for (var i = 0; i < products.Count; i++)
            {
                // Both lists hold the same item instance. ClearProductsFilter later rebuilds
                // OrderProducts from allOrderProducts, so that list is the unfiltered source, and
                // the quantities set on the shown rows stay after filtering.
                var orderProduct = new OrderProductItemViewModel(products[i], translatorHelper);
                OrderProducts.Add(orderProduct);
                allOrderProducts.Add(orderProduct);
            }

            //We also add the work items
            for (var i = 0; i < workItems.Count; i++)
            {
                WorkItems.Add(workItems[i]);
            }

            // Starts the picker on the "All" entry. This needs Prepare to have run, or
            // WorkItems[0] would not exist.
            WorkItemSelected = WorkItems[0];
            
            // Hidden only after every row and work item has been added, so the list is complete
            // when the dialog closes.
            userDialogs.HideLoading();
        }

        #region Properties

        public ObservableCollection<OrderProductItemViewModel> OrderProducts
        {
            get => orderProducts;
            private set
            {
                if (Equals(OrderProducts, value))
                    return;
                orderProducts = value;
                RaisePropertyChanged(() => OrderProducts);
            }
        }

        public ObservableCollection<WorkItem> WorkItems
        {
            get => workItems;
            private set
            {
                if (Equals(WorkItems, value))
                    return;
                workItems = value;
                RaisePropertyChanged(() => WorkItems);
            }
        }

        public List<string> StockOptions
        {
            get => stockOptions;
            private set
            {
                if (Equals(StockOptions, value))
                    return;
                stockOptions = value;
                RaisePropertyChanged(() => StockOptions);
            }
        }

        /// <summary>
        /// Changing the selection does not refilter. The choice takes effect when
        /// ApplyFilterCommand runs.
        /// </summary>
        public WorkItem WorkItemSelected
        {
            get => workItemSelected;
            set
            {
                if (Equals(workItemSelected, value))
                    return;
                workItemSelected = value;
                RaisePropertyChanged(() => WorkItemSelected);
            }
        }

        public string StockOptionSelected
        {
            get => stockOptionSelected;
            set
            {
                if (string.Equals(stockOptionSelected, value, StringComparison.Ordinal))
                    return;
                stockOptionSelected = value;
                RaisePropertyChanged(() => StockOptionSelected);
            }
        }

        public int DefaultStockOptionSelected
        {
            get => defaultStockOptionSelected;
            set
            {
                if (defaultStockOptionSelected == value)
                    return;
                defaultStockOptionSelected = value;
                RaisePropertyChanged(() => DefaultStockOptionSelected);
            }
        }

        // Index in WorkItems of the picker's starting choice: 0, the "All" entry added in Prepare.
        public int DefaultWorkItemSelected
        {
            get => defaultWorkItemSelected;
            set
            {
                if (defaultWorkItemSelected == value)
                    return;
                defaultWorkItemSelected = value;
                RaisePropertyChanged(() => DefaultWorkItemSelected);
            }
        }

        public string CodeDescriptionFilter
        {
            get => codeDescriptionFilter;
            set
            {
                // The raise-and-clear below only runs when the text actually changes, since equal
                // values return here.
                if (string.Equals(codeDescriptionFilter, value, StringComparison.Ordinal))
                    return;
                codeDescriptionFilter = value;
                RaisePropertyChanged(() => CodeDescriptionFilter);
                // Emptying the text resets every filter, not just the text. Task.Run starts
                // ClearFilter without awaiting it. Setting the text to null leads to one extra
                // round: ClearFilter then sets "", which differs from null, calls ClearFilter
                // again, and stops because "" equals "".
                if (string.IsNullOrEmpty(value))
                    Task.Run(async () => await ClearFilter());
                RaisePropertyChanged(() => CodeDescriptionFilter);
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

        /// <summary>
        /// Changed directly, it only updates the binding. SetOnlyCharged toggles it and refilters
        /// in one step.
        /// </summary>
        public bool OnlyCharged
        {
            get => onlyCharged;
            set
            {
                if (onlyCharged == value)
                    return;
                onlyCharged = value;
                RaisePropertyChanged(() => OnlyCharged);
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

        public SandboxedCommand GoBackCommand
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

        public SandboxedCommand SetOnlyChargedCommand
        {
            get => setOnlyChargedCommand;
            private set
            {
                if (Equals(setOnlyChargedCommand, value))
                    return;
                setOnlyChargedCommand = value;
                RaisePropertyChanged(() => SetOnlyChargedCommand);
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

        #endregion Properties

        #region Methods

        /// <summary>
        /// Rebuilds the shown rows from the current filter settings. The simple mode uses only the
        /// text and OnlyCharged; the extended mode also uses the work item and the stock option.
        /// </summary>
        private async Task ApplyFilter()
        {
            // Every pass starts from the full list, so the filters never stack on the previous
            // pass's result.
            ClearProductsFilter();
            // Null until a filter step runs; a step that matched nothing leaves an empty list.
            List<OrderProductItemViewModel> filterItems = null;

            // In simple mode each step replaces OrderProducts right away. If neither the text nor
            // OnlyCharged is set, the full list restored above stays.
            if (!FilterExtended)
            {
                if (!string.IsNullOrEmpty(CodeDescriptionFilter))
                {
                    filterItems = MultiWordFilter(CodeDescriptionFilter);
                    OrderProducts.Clear();
                    OrderProducts.AddRange(filterItems);
                }

                // Each step narrows filterItems once a step has run, and otherwise takes
                // OrderProducts as its input.
                if (OnlyCharged)
                {
                    if (filterItems != null)
                        filterItems = filterItems.Where(fp => fp.ItemAmount > 0).ToList();
                    else
                        filterItems = OrderProducts.Where(op => op.ItemAmount > 0).ToList();
                    OrderProducts.Clear();
                    OrderProducts.AddRange(filterItems);
                }
            }
            else
            {
                // In extended mode the steps only build filterItems, and OrderProducts is replaced
                // once at the end.
                if (!string.IsNullOrEmpty(CodeDescriptionFilter))
                    filterItems = MultiWordFilter(CodeDescriptionFilter);

                if (WorkItemSelected != null)
                {
                    // Example: with "All" selected, rows with ItemWorkItemId 3 and 8 stay, but a
                    // row whose ItemWorkItemId is 0 drops out.
                    if (WorkItemSelected.ItemId == 0)
                    {
                        if (filterItems != null)
                            filterItems = filterItems.Where(fp => fp.ItemWorkItemId != 0).ToList();
                        else
                            filterItems = OrderProducts.Where(p => p.ItemWorkItemId != 0).ToList();
                    }
                    else
                    {
                        if (filterItems != null)
                            filterItems = filterItems.Where(fp => fp.ItemWorkItemId == WorkItemSelected.ItemId).ToList();
                        else
                            filterItems = OrderProducts.Where(p => p.ItemWorkItemId == WorkItemSelected.ItemId).ToList();
                    }
                }

                // Picking the "All" text matches neither branch and leaves filterItems as it was.
                // A stock of zero or below counts as without stock.
                if (StockOptionSelected != null)
                {
                    if (filterItems != null)
                    {
                        if (StockOptionSelected == translatorHelper.GetString("WithStock"))
                            filterItems = filterItems.Where(fp => fp.ItemStock > 0).ToList();
                        else if (StockOptionSelected == translatorHelper.GetString("WithoutStock"))
                            filterItems = filterItems.Where(fp => fp.ItemStock <= 0).ToList();
                    }
                    else
                    {
                        if (StockOptionSelected == translatorHelper.GetString("WithStock"))
                            filterItems = OrderProducts.Where(fp => fp.ItemStock > 0).ToList();
                        else if (StockOptionSelected == translatorHelper.GetString("WithoutStock"))
                            filterItems = OrderProducts.Where(fp => fp.ItemStock <= 0).ToList();
                    }

                    // Because this sits inside the stock-option check, OnlyCharged applies in
                    // extended mode only once a stock option has been chosen.
                    if (OnlyCharged)
                    {
                        if (filterItems != null)
                            filterItems = filterItems.Where(fp => fp.ItemAmount > 0).ToList();
                        else
                            filterItems = OrderProducts.Where(op => op.ItemAmount > 0).ToList();
                    }
                }

                OrderProducts.Clear();
                // A null filterItems means no step ran, so every row is shown. An empty list from
                // a step that matched nothing shows no rows.
                OrderProducts.AddRange(filterItems ?? allOrderProducts);
            }

            // Raised after the in-place edits so bindings that watch the property itself also
            // refresh.
            await RaisePropertyChanged(() => OrderProducts);
        }

        private async Task ClearFilter()
        {
            // It can be reached from the Task.Run in the CodeDescriptionFilter setter, and it
            // changes bound properties and the shown collection, so the work is marshalled to the
            // main thread.
            await MainThread.InvokeOnMainThreadAsync(async () =>
            {
                // This goes through the setter. If the text was not already empty, that starts
                // another ClearFilter, which then returns early through the equality checks.
                CodeDescriptionFilter = string.Empty;
                OnlyCharged = false;
                StockOptionSelected = StockOptions.First();
                WorkItemSelected = WorkItems.First();
                ClearProductsFilter();
                await RaisePropertyChanged(() => OrderProducts);
            });
        }

        /// <summary>
        /// The same row instances are put back, so quantities entered while the list was filtered
        /// are kept.
        /// </summary>
        private void ClearProductsFilter()
        {
            OrderProducts.Clear();
            foreach (var orderProduct in allOrderProducts)
                OrderProducts.Add(orderProduct);
        }

        /// <summary>
        /// Toggles, then refilters at once, so the button both sets and shows the charged-only
        /// view.
        /// </summary>
        private async Task SetOnlyCharged()
        {
            OnlyCharged = !OnlyCharged;

            await ApplyFilter();
        }

        /// <summary>
        /// Only switches which branch ApplyFilter takes. The rows stay as they are until the next
        /// apply.
        /// </summary>
        private void ShowExtendedFilter()
        {
            FilterExtended = !FilterExtended;
        }

        private void CleanProductAmount(RemoveShoppingTrolleyItemMessage itemMessage)
        {
            // Every row is searched, shown or hidden by the filters. A message with no matching
            // item is ignored.
            var productToClean =
                allOrderProducts.FirstOrDefault(p => p.ItemCode == itemMessage.Product.ProductId);
            // Rows are matched by ItemCode against the message product's ProductId.
            if (productToClean == null)
                return;
            // Both values go to zero, so a later pass with OnlyCharged set hides this row.
            productToClean.ItemAmount = 0;
            productToClean.ItemTotalPrice = 0;
        }

        /// <summary>
        /// Leaving the screen may discard the order. The stored trolley is read first to see
        /// whether there is anything to lose.
        /// </summary>
        private async Task GoBack()
        {
            var productsInDb = await productShopingItemsListRepository.GetItemAsync();

            if (isNew || isEdit
            )
            {
                // If the repository returns null, the lifted comparison null > 0 is false, so
                // there is no prompt and nothing is deleted.
                if (productsInDb?.Products.Count > 0)
                {
                    var confirmDiscardOptions = new ConfirmConfig()
                        .SetMessage(translatorHelper.GetString("DidYouWantToDiscardYourOrder"))
                        .SetOkText(translatorHelper.GetString("Discard"))
                        .SetCancelText(translatorHelper.GetString("Cancel"));

                    var result = await userDialogs.ConfirmAsync(confirmDiscardOptions);

                    // Cancelling stays on this screen: no deletion and no navigation.
                    if (!result)
                        return;

                    // The trolley is deleted only after the user confirms the discard.
                    await productShopingItemsListRepository.DeleteItemAsync();
                }
            }

            // A new order pops the whole stack to the root. Editing, or arriving without args,
            // pops back to OrdersListViewModel.
            if (isNew)
                await navigationService.ChangePresentation(new MvxPopToRootPresentationHint(true), default);
            else
                await navigationService.ChangePresentation(
                    new MvxPopPresentationHint(typeof(OrdersListViewModel), true));
        }

        /// <summary>
        /// Matches a row when every space-separated word appears, case-insensitively, in its name
        /// or its code. Example: "red 12" keeps a row named "Red box" with code "A12", since "red"
        /// is in the name and "12" is in the code.
        /// </summary>
        private List<OrderProductItemViewModel> MultiWordFilter(string wordsToSearch)
        {
            // Extra spaces give no empty words. Text made only of spaces yields no words, and All
            // over no words is true, so every row matches.
            var words = wordsToSearch.ToLower().Split(" ".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);

            // Searches OrderProducts, which ApplyFilter has just reset to the full list, so the
            // whole catalogue is searched.
            return OrderProducts.Where(a => words.All(pi => a.ItemName.ToLower().Contains(pi)
                                                || a.ItemCode.ToLower().Contains(pi))).ToList();
        }

        private Task<List<Product>> GetProductsFromDb()
        {
            // A plain pass-through. Sorting happens in Initialize, not here.
            return productRepository.GetAllProducts();
        }

        private Task<List<WorkItem>> GetWorkItemsFromDb()
        {
            return workItemRepository.GetAllWorkItems();
        }

        #endregion Methods
    }
}
