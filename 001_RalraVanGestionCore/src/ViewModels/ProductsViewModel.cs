/*
 * Loads every product and work item from the repositories, keeps the sorted product list as a
 * master copy, and exposes a bound Products collection that the filter commands rebuild from that
 * copy. It relies on the MvvmCross order of Prepare before Initialize: Prepare seeds the stock
 * options and an "All" work item with id 0, and Initialize appends the stored work items after it
 * and selects it. Every filter run first restores Products from the master list, then narrows it
 * by a multi-word text search and, in extended mode, by work item and stock. Clearing resets each
 * filter input to its first option and restores the full list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using MvvmCross.Commands;
using RalraVan.Gestion.Core.Commands;
using System.Collections.ObjectModel;
using RalraVan.Gestion.Core.Models;
using RalraVan.Gestion.Core.Repositories;
using Xamarin.Essentials;
using RalraVan.Gestion.Core.Extensions;
using Acr.UserDialogs;
using RalraVan.Gestion.Core.Helpers;

namespace RalraVan.Gestion.Core.ViewModels
{
    /// <summary>
    /// Screen state for browsing products; filter inputs are bound properties, and the commands
    /// read them only when run.
    /// </summary>
    public class ProductsViewModel : BaseViewModel
    {
        private readonly IMvxNavigationService navigationService;
        private readonly IProductRepository productRepository;
        private readonly IWorkItemRepository workItemRepository;
        private readonly ITranslatorHelper translatorHelper;
        private readonly IUserDialogs userDialogs;

        /// <summary>
        /// Master copy of all loaded products, sorted; filters never change it, and it stays empty
        /// until the main-thread part of Initialize has run, so a filter applied earlier yields an
        /// empty list.
        /// </summary>
        private List<Product> allProducts = new List<Product>();
        private WorkItem workItemSelected;
        private string stockOptionSelected;
        private int defaultStockOptionSelected;
        private string codeDescriptionFilter;
        private ObservableCollection<Product> products = new ObservableCollection<Product>();
        private ObservableCollection<WorkItem> workItems = new ObservableCollection<WorkItem>();
        private List<string> stockOptions = new List<string>();
        private bool hasFilter = true;
        private bool filterExtended;
        private bool makeMultiSelect;
        private SandboxedCommand applyFilterCommand;
        private SandboxedCommand clearFilterCommand;
        private UnsafeSandboxedCommand goBackCommand;
        private MvxCommand showExtendedFilterCommand;

        public ProductsViewModel(IMvxNavigationService navigationService
            , IProductRepository productRepository
            , IWorkItemRepository workItemRepository
            , ITranslatorHelper translatorHelper
            , IUserDialogs userDialogs)
        {
            this.navigationService = navigationService;
            this.productRepository = productRepository;
            this.workItemRepository = workItemRepository;
            this.translatorHelper = translatorHelper;
            this.userDialogs = userDialogs;
        }

        #region Commands
        /// <summary>
        /// ApplyFilter and ClearFilter run inside SandboxedCommand, GoBack closes this view model
        /// through the navigation service, and ShowExtendedFilter only toggles FilterExtended.
        /// </summary>
        protected override void InitializeCommands()
        {
            base.InitializeCommands();

            ApplyFilterCommand = new SandboxedCommand(ApplyFilter);

            ClearFilterCommand = new SandboxedCommand(ClearFilter);

            GoBackCommand = new UnsafeSandboxedCommand(async () => await navigationService.Close(this));

            ShowExtendedFilterCommand = new MvxCommand(() => ShowExtendedFilter());
        }
        #endregion

        #region Lifecycle
        public override void Prepare()
        {
            base.Prepare();

            // ApplyFilter compares the selected stock option with these same translated strings,
            // so the first entry ("All") matches neither test and applies no stock filter.
            StockOptions = new List<string> { translatorHelper.GetString("All"), translatorHelper.GetString("WithStock"), translatorHelper.GetString("WithoutStock") };

            // Id 0 acts as the "All" entry: ApplyFilter treats it as keeping products whose
            // WorkItemId is not 0, and ClearFilter and Initialize select it because it is first.
            WorkItems.Add(new WorkItem { ItemName = translatorHelper.GetString("All"), ItemId = 0 });
        }

        public async override Task Initialize()
        {
            await base.Initialize();

            // The loading dialog is shown on the main thread before the loads start.
            InvokeOnMainThread(() => userDialogs.ShowLoading(translatorHelper.GetString("PleaseWait")));

            // ConfigureAwait(false) lets the code after these awaits run off the main thread,
            // which is why the collection updates below are marshalled back with
            // InvokeOnMainThread.
            var listProducts = await GetProductsFromDb().ConfigureAwait(false);
            var listWorkItems = await GetWorkItemsFromDb().ConfigureAwait(false);

            InvokeOnMainThread(async () =>
            {
                await Task.Delay(500);

                // Sorted by name, then by id for equal names; e.g. two products named "Bolt" with
                // ids "B2" and "B1" end up as B1, B2.
                listProducts = new List<Product>(listProducts.OrderBy(p => p.ProductName).ThenBy(p => p.ProductId));

                for (int i = 0; i < listProducts.Count; i++)
                {
                    Products.Add(listProducts[i]);
                }

                for (int i = 0; i < listWorkItems.Count; i++)
                {
                    WorkItems.Add(listWorkItems[i]);
                }

                // The master list is the same sorted list whose items were just added to Products.
                allProducts = listProducts;
                // Index 0 is the "All" work item added in Prepare, since the stored ones were
                // appended after it.
                WorkItemSelected = WorkItems[0];

                await RaisePropertyChanged(() => Products);
                await Task.Delay(1000);
                userDialogs.HideLoading();
            });
        }
        #endregion

        #region Properties
        public ObservableCollection<Product> Products
        {
            get => products;
            private set => SetProperty(ref products, value);
        }

        public ObservableCollection<WorkItem> WorkItems
        {
            get => workItems;
            private set => SetProperty(ref workItems, value);
        }

        public List<string> StockOptions
        {
            get => stockOptions;
            private set => SetProperty(ref stockOptions, value);
        }

        public WorkItem WorkItemSelected
        {
            get => workItemSelected;
            set => SetProperty(ref workItemSelected, value);
        }

        public string StockOptionSelected
        {
            get => stockOptionSelected;
            set => SetProperty(ref stockOptionSelected, value);
        }

        public int DefaultStockOptionSelected
        {
            get => defaultStockOptionSelected;
            set => SetProperty(ref defaultStockOptionSelected, value);
        }

        public string CodeDescriptionFilter
        {
            get => codeDescriptionFilter;
            set => SetProperty(ref codeDescriptionFilter, value);
        }

        public string Title => translatorHelper.GetString("Products");

        public bool HasFilter
        {
            get => hasFilter;
            set => SetProperty(ref hasFilter, value);
        }

        public bool FilterExtended
        {
            get => filterExtended;
            set => SetProperty(ref filterExtended, value);
        }

        public bool MakeMultiSelect
        {
            get => makeMultiSelect;
            set => SetProperty(ref makeMultiSelect, value);
        }

        public string VersionNumber => AppInfo.VersionString;

        public SandboxedCommand ApplyFilterCommand
        {
            get => applyFilterCommand;
            private set => SetProperty(ref applyFilterCommand, value);
        }

        public SandboxedCommand ClearFilterCommand
        {
            get => clearFilterCommand;
            private set => SetProperty(ref clearFilterCommand, value);
        }

        public UnsafeSandboxedCommand GoBackCommand
        {
            get => goBackCommand;
            private set => SetProperty(ref goBackCommand, value);
        }

        public MvxCommand ShowExtendedFilterCommand
        {
            get => showExtendedFilterCommand;
            private set => SetProperty(ref showExtendedFilterCommand, value);
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Restoring the full list first means each run filters from scratch instead of narrowing
        /// the previous result.
        /// </summary>
        private async Task ApplyFilter()
        {
            ClearProductsFilter();

            List<Product> listFiltered = null;
            if (!FilterExtended)
            {
                if (!string.IsNullOrEmpty(CodeDescriptionFilter))
                {
                    // MultiWordFilter reads Products, which ClearProductsFilter has just reset to
                    // every product.
                    listFiltered = MultiWordFilter(CodeDescriptionFilter);

                    Products.Clear();
                    Products.AddRange(listFiltered);
                }
            }
            else
            {
                if (!string.IsNullOrEmpty(CodeDescriptionFilter))
                {
                    listFiltered = MultiWordFilter(CodeDescriptionFilter);
                }

                // In the extended filter, a null listFiltered means no earlier step ran, so each
                // step then starts from the full Products list instead; an empty one stays empty.
                if (WorkItemSelected != null)
                {
                    // Choosing "All" keeps products with any work item and drops those whose
                    // WorkItemId is 0.
                    if (WorkItemSelected.ItemId == 0)
                    {
                        if (listFiltered != null)
                        {
                            listFiltered = listFiltered.Where(fp => fp.WorkItemId != 0).ToList();
                        }
                        else
                        {
                            listFiltered = Products.Where(p => p.WorkItemId != 0).ToList();
                        }
                    }
                    else
                    {
                        if (listFiltered != null)
                        {
                            listFiltered = listFiltered.Where(fp => fp.WorkItemId == WorkItemSelected.ItemId).ToList();
                        }
                        else
                        {
                            listFiltered = Products.Where(p => p.WorkItemId == WorkItemSelected.ItemId).ToList();
                        }
                    }
                }

                // A stock option other than the two translated values, such as "All", leaves
                // listFiltered as it was, including null.
                if (StockOptionSelected != null)
                {
                    if (listFiltered != null)
                    {
                        if (StockOptionSelected == translatorHelper.GetString("WithStock"))
                        {
                            listFiltered = listFiltered.Where(fp => fp.Stock > 0).ToList();
                        }
                        else if (StockOptionSelected == translatorHelper.GetString("WithoutStock"))
                        {
                            listFiltered = listFiltered.Where(fp => fp.Stock <= 0).ToList();
                        }
                    }
                    else
                    {
                        if (StockOptionSelected == translatorHelper.GetString("WithStock"))
                        {
                            listFiltered = Products.Where(fp => fp.Stock > 0).ToList();
                        }
                        else if (StockOptionSelected == translatorHelper.GetString("WithoutStock"))
                        {
                            listFiltered = Products.Where(fp => fp.Stock <= 0).ToList();
                        }
                    }
                }

                Products.Clear();
                // Null means no step narrowed anything; e.g. empty text, no work item selected and
                // stock "All" show every product. An empty list stays empty.
                Products.AddRange(listFiltered ?? allProducts);
            }

            await RaisePropertyChanged(() => Products);
        }

        /// <summary>
        /// Runs on the main thread because it changes bound properties and the collection; First()
        /// throws on an empty list, so it relies on Prepare having filled StockOptions and
        /// WorkItems.
        /// </summary>
        private async Task ClearFilter()
        {
            await MainThread.InvokeOnMainThreadAsync(async () =>
            {
                CodeDescriptionFilter = string.Empty; 
                StockOptionSelected = StockOptions.First();
                WorkItemSelected = WorkItems.First();

                ClearProductsFilter();

                await RaisePropertyChanged(() => Products);
            });
        }

        /// <summary>
        /// Refills the existing collection item by item rather than replacing it, so bindings keep
        /// the same Products instance.
        /// </summary>
        private void ClearProductsFilter()
        {
            Products.Clear();
            foreach (var product in allProducts)
            {
                Products.Add(product);
            }
        }

        /// <summary>
        /// Only flips the flag; ApplyFilter reads it to decide between text-only and extended
        /// filtering.
        /// </summary>
        private void ShowExtendedFilter() => FilterExtended = !FilterExtended;

        /// <summary>
        /// Lowercases the input and splits on spaces, dropping empty parts; a product matches only
        /// if every word appears in its lowercased name or id. E.g. "red  box" gives ["red","box"]:
        /// "Red Box Large" matches, "Red Lamp" does not. Input of spaces alone gives no words, and
        /// All over no words is true, so every product matches.
        /// </summary>
        private List<Product> MultiWordFilter(string wordsToSearch)
        {
            var words = wordsToSearch.ToLower().Split(" ".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);

            return Products.Where(a => words.All(pi => a.ProductName.ToLower().Contains(pi) || a.ProductId.ToLower().Contains(pi))).ToList();
        }

        /// <summary>
        /// Thin wrapper so Initialize awaits the repository call directly.
        /// </summary>
        private Task<List<Product>> GetProductsFromDb() => productRepository.GetAllProducts();

        private Task<List<WorkItem>> GetWorkItemsFromDb() => workItemRepository.GetAllWorkItems();
        #endregion
    }
}
