/*
 * Presents one Product as a bindable row of an order screen and keeps a stored shopping list in
 * step with the quantity the user picks. The constructor copies the product's values into
 * change-notifying properties and wires four commands: three change the amount and one only shows
 * an alert. Each amount command takes a static semaphore and loads the stored list through
 * IProductShopingItemsListRepository. It then changes ItemAmount and product.Amount, replaces the
 * product's entry in that list with this row's Product, and writes the list back. Because the gate
 * is static, amount changes from every row run one after another, so each reads the list the
 * previous one saved.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Acr.UserDialogs;
using MvvmCross;
using RalraVan.Gestion.Core.Commands;
using RalraVan.Gestion.Core.Repositories;
using RalraVan.Gestion.Core.Models;
using RalraVan.Gestion.Core.Helpers;


namespace RalraVan.Gestion.Core.ViewModels
{
    public class OrderProductItemViewModel : BaseNotifyPropertyChanged
    {
        #region Variables

        SandboxedCommand increaseItemAmountCommand;
        SandboxedCommand decreaseItemAmountCommand;
        SandboxedCommand editPricelessItemCommand;
        SandboxedCommand<string> assignItemAmountCommand;

        /// <summary>
        /// Kept for the row's whole life. The amount commands write product.Amount and put this
        /// same instance into the in-memory list before it is passed to UpdateItemAsync.
        /// </summary>
        Product product;

        string itemCode;
        string itemName;
        string itemDescription;

        float itemPrice;
        float itemStock;
        float itemAmount;

        int itemPackaging;
        int itemWorkItemId;

        float itemTotalPrice;

        bool itemIsChangeable;
        bool itemIsBonifiable;
        bool selectedCheckIsVisible;
        bool isSelected;

        readonly ITranslatorHelper translatorHelper;
        #endregion

        #region Constructor

        /// <summary>
        /// The product must not be null, because SetItemData reads its members straight away.
        /// </summary>
        public OrderProductItemViewModel(Product product, ITranslatorHelper translatorHelper)
        {
            this.product = product;
            this.translatorHelper = translatorHelper;
            SetItemData();

            EditPricelessItemCommand = new SandboxedCommand(() => { return EditPricelessItem(); });
            IncreaseItemAmountCommand = new SandboxedCommand(() => { return IncreaseItemAmount(); });
            DecreaseItemAmountCommand = new SandboxedCommand(() => { return DecreaseItemAmount(); });
            AssignItemAmountCommand = new SandboxedCommand<string>((amount) => { return AssignItemAmount(amount); });
        }
        #endregion

        #region Public Parameters
        
        public string ItemCode
        {
            get { return itemCode; }
            set
            {
                if (string.Equals(itemCode, value, StringComparison.Ordinal)) return;
                itemCode = value;
                RaisePropertyChanged(() => ItemCode);
            }
        }

        
        public string ItemName
        {
            get { return itemName; }
            set
            {
                if (string.Equals(itemName, value, StringComparison.Ordinal)) return;
                itemName = value;
                RaisePropertyChanged(() => ItemName);
            }
        }

        
        public string ItemDescription
        {
            get { return itemDescription; }
            set
            {
                if (string.Equals(itemDescription, value, StringComparison.Ordinal)) return;
                itemDescription = value;
                RaisePropertyChanged(() => ItemDescription);
            }
        }

        
        public float ItemPrice
        {
            get { return itemPrice; }
            set
            {
                if (itemPrice == value) return; itemPrice = value;
                RaisePropertyChanged(() => ItemPrice);
            }
        }

        
        public float ItemStock
        {
            get { return itemStock; }
            set
            {
                if (itemStock == value) return; itemStock = value;
                RaisePropertyChanged(() => ItemStock);
            }
        }

        
        public float ItemAmount
        {
            get { return itemAmount; }
            set
            {
                if (itemAmount == value) return; itemAmount = value;
                RaisePropertyChanged(() => ItemAmount);
                RaisePropertyChanged(() => ItemAmount);

                // Every amount change, including those made by the commands, recomputes the total
                // from the current ItemPrice. For example, price 2.5 and amount 4 give 10. A
                // change of ItemPrice alone does not recompute the total.
                ItemTotalPrice = ItemPrice * ItemAmount;
                RaisePropertyChanged(() => ItemTotalPrice);
            }
        }

        
        public int ItemPackaging
        {
            get { return itemPackaging; }
            set
            {
                if (itemPackaging == value) return; itemPackaging = value;
                RaisePropertyChanged(() => ItemPackaging);
            }
        }

        
        public int ItemWorkItemId
        {
            get { return itemWorkItemId; }
            set
            {
                if (itemWorkItemId == value) return; itemWorkItemId = value;
                RaisePropertyChanged(() => ItemWorkItemId);
            }
        }

        
        public float ItemTotalPrice
        {
            get { return itemTotalPrice; }
            set
            {
                if (itemTotalPrice == value) return;
                itemTotalPrice = value;
                RaisePropertyChanged(() => ItemTotalPrice);
            }
        }

        
        public bool ItemIsChangeable
        {
            get { return itemIsChangeable; }
            set
            {
                if (itemIsChangeable == value) return;
                itemIsChangeable = value;
                RaisePropertyChanged(() => ItemIsChangeable);
            }
        }

        
        public bool ItemIsBonifiable
        {
            get { return itemIsBonifiable; }
            set
            {
                if (itemIsBonifiable == value) return;
                itemIsBonifiable = value;
                RaisePropertyChanged(() => ItemIsBonifiable);
            }
        }
        
        public bool SelectedCheckIsVisible
        {
            get { return selectedCheckIsVisible; }
            set
            {
                if (selectedCheckIsVisible == value) return;
                selectedCheckIsVisible = value;
                RaisePropertyChanged(() => SelectedCheckIsVisible);
            }
        }

        
        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                if (isSelected == value) return;
                isSelected = value;
                RaisePropertyChanged(() => IsSelected);
            }
        }

        #endregion

        #region Commands

        public SandboxedCommand IncreaseItemAmountCommand
        {
            get => increaseItemAmountCommand;
            private set
            {
                if (Equals(increaseItemAmountCommand, value)) return;
                increaseItemAmountCommand = value;
                RaisePropertyChanged(() => IncreaseItemAmountCommand);
            }
        }

        
        public SandboxedCommand DecreaseItemAmountCommand
        {
            get => decreaseItemAmountCommand;
            private set
            {
                if (Equals(decreaseItemAmountCommand, value)) return;
                decreaseItemAmountCommand = value;
                RaisePropertyChanged(() => DecreaseItemAmountCommand);
            }
        }

        
        public SandboxedCommand EditPricelessItemCommand
        {
            get => editPricelessItemCommand;
            private set
            {
                if (Equals(editPricelessItemCommand, value)) return;
                editPricelessItemCommand = value;
                RaisePropertyChanged(() => EditPricelessItemCommand);
            }
        }

        
        public SandboxedCommand<string> AssignItemAmountCommand
        {
            get => assignItemAmountCommand;
            private set
            {
                if (Equals(AssignItemAmountCommand, value)) return;
                assignItemAmountCommand = value;
                RaisePropertyChanged(() => AssignItemAmountCommand);
            }
        }

        /// <summary>
        /// Static, so one gate is shared by every row: typed, increased and decreased amounts from
        /// different rows are applied one at a time.
        /// </summary>
        private static SemaphoreSlim semSlimLocker = new SemaphoreSlim(1, 1);

        #endregion

        #region Private Methods

        /// <summary>
        /// ItemAmount is assigned after ItemPrice, so its setter computes the total with the
        /// product's price rather than the default 0. With SellPrice 3 and Amount 2, the row starts
        /// with a total of 6. If Amount is 0, the setter returns early and the total stays at its
        /// default of 0.
        /// </summary>
        private void SetItemData()
        {
            ItemCode = product.ProductId;
            ItemName = product.ProductName;
            ItemPrice = product.SellPrice;
            ItemStock = product.Stock;
            ItemIsChangeable = product.Changeable;
            ItemIsBonifiable = product.IsBonifiable;
            ItemPackaging = product.Packaging;
            ItemWorkItemId = product.WorkItemId;
            ItemAmount = product.Amount;
        }

        /// <summary>
        /// Shows a translated alert and returns a completed task without waiting for the user to
        /// close it. IUserDialogs is resolved from the MvvmCross container on each call.
        /// </summary>
        private Task EditPricelessItem()
        {
            var dialogs = Mvx.IoCProvider.Resolve<IUserDialogs>();
            dialogs.Alert(translatorHelper.GetString("YouCantEditThisItemBecauseItHasntPrice"), translatorHelper.GetString("ApplicationName"), translatorHelper.GetString("Ok"));
            return Task.CompletedTask;
        }

        /// <summary>
        /// Adds one unit, mirrors the new amount into the Product, and saves the stored list with
        /// this product's entry replaced.
        /// </summary>
        private async Task IncreaseItemAmount()
        {
            // Waits for the shared gate before reading the list. The finally block releases it
            // even when the repository throws, so one failure does not block every row.
            await semSlimLocker.WaitAsync();
            try
            {
                var productShopingItemsListRepository = Mvx.IoCProvider.Resolve<IProductShopingItemsListRepository>();
                var productShopingItemsList = await productShopingItemsListRepository.GetItemAsync();
                ItemAmount += 1;
                ItemTotalPrice = ItemPrice * ItemAmount;

                // The row's own Product is mutated and then stored in the cart list.
                product.Amount = ItemAmount;

                // If no list is stored, or it has no Products collection, the row still shows the
                // new amount and product.Amount changes, but nothing is saved.
                if (productShopingItemsList != null && productShopingItemsList.Products != null)
                {
                    // Only the first entry with the same ProductId is removed before this row's
                    // Product is appended. The list therefore keeps one entry per product as long
                    // as it held at most one before.
                    if (productShopingItemsList.Products.Any(p => p.ProductId == product.ProductId))
                    {
                        var itemToRemove = productShopingItemsList.Products.Where(p => p.ProductId == product.ProductId).FirstOrDefault();

                        if (itemToRemove != null)
                        {
                            productShopingItemsList.Products.Remove(itemToRemove);
                        }
                    }
                    // The product is appended at the end, so a product whose amount changes moves
                    // to the last position in the stored list.
                    productShopingItemsList.Products.Add(product);
                    await productShopingItemsListRepository.UpdateItemAsync(productShopingItemsList);
                }
            }
            finally
            {
                semSlimLocker.Release();
            }
        }

        /// <summary>
        /// Takes one unit away, mirrors the amount into the Product, and saves the stored list,
        /// dropping the product from it once the amount reaches 0.
        /// </summary>
        private async Task DecreaseItemAmount()
        {
            await semSlimLocker.WaitAsync();
            try
            {
                var productShopingItemsListRepository = Mvx.IoCProvider.Resolve<IProductShopingItemsListRepository>();
                var productShopingItemsList = await productShopingItemsListRepository.GetItemAsync();
                // At 0 nothing happens, not even a save, so this command never takes the amount
                // below 0. With a fractional amount such as 0.5, it can still step down to -0.5.
                if (ItemAmount > 0)
                {
                    ItemAmount -= 1;
                    ItemTotalPrice = ItemPrice * ItemAmount;

                    product.Amount = ItemAmount;
                    if (productShopingItemsList != null && productShopingItemsList.Products != null)
                    {
                        if (productShopingItemsList.Products.Any(p => p.ProductId == product.ProductId))
                        {
                            var itemToRemove = productShopingItemsList.Products.Where(p => p.ProductId == product.ProductId).FirstOrDefault();

                            if (itemToRemove != null)
                            {
                                productShopingItemsList.Products.Remove(itemToRemove);
                            }
                        }

                        // Reaching 0 removes the product from the stored list. For example, amount
                        // 1 becomes 0, the old entry is removed, nothing is added, and the shorter
                        // list is saved.
                        if (ItemAmount > 0)
                        {
                            productShopingItemsList.Products.Add(product);
                        }
                        await productShopingItemsListRepository.UpdateItemAsync(productShopingItemsList);
                    }
                }
            }
            finally
            {
                semSlimLocker.Release();
            }
        }

        /// <summary>
        /// Replaces the amount with a typed value, mirrors it into the Product, and saves the
        /// stored list with this product's entry replaced.
        /// </summary>
        private async Task AssignItemAmount(string amount)
        {
            await semSlimLocker.WaitAsync();
            try
            {
                var productShopingItemsListRepository = Mvx.IoCProvider.Resolve<IProductShopingItemsListRepository>();
                var productShopingItemsList = await productShopingItemsListRepository.GetItemAsync();

                // float.Parse uses the current culture and throws on text that is not a number,
                // such as an empty string. The exception leaves the method after the finally block
                // releases the gate, with no amount changed. The parsed value is used as is, with
                // no lower bound.
                ItemAmount = float.Parse(amount);
                ItemTotalPrice = ItemPrice * ItemAmount;

                product.Amount = ItemAmount;

                if (productShopingItemsList != null && productShopingItemsList.Products != null)
                {
                    if (productShopingItemsList.Products.Any(p => p.ProductId == product.ProductId))
                    {
                        // First is reached only after Any has found a match, so it does not throw
                        // here.
                        var itemToRemove = productShopingItemsList.Products.Where(p => p.ProductId == product.ProductId).First();

                        if (itemToRemove != null)
                        {
                            productShopingItemsList.Products.Remove(itemToRemove);
                        }
                    }
                    // Unlike DecreaseItemAmount, the product is re-added whatever the amount, so
                    // typing 0 keeps an entry with Amount 0 in the stored list.
                    productShopingItemsList.Products.Add(product);
                    await productShopingItemsListRepository.UpdateItemAsync(productShopingItemsList);
                }
            }
            finally
            {
                semSlimLocker.Release();
            }
        }

        #endregion
    }
}
