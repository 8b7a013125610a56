/*
 * Presents one Product as a row of the shopping trolley with an optional remove action. The
 * constructor copies the product's values into change-notifying properties, computes the line
 * total once, and sets ItemStatus from mustShowRemoveIcon. Removal is confirmed in a translated
 * dialog and then announced through the MvvmCross messenger as a RemoveShoppingTrolleyItemMessage
 * carrying this row and its product. The row changes no list itself, so a subscriber to that
 * message has to do the removal.
 */
using Acr.UserDialogs;
using MvvmCross;
using MvvmCross.Plugin.Messenger;
using RalraVan.Gestion.Core.Commands;
using RalraVan.Gestion.Core.Helpers;
using RalraVan.Gestion.Core.Models;
using RalraVan.Gestion.Core.MvxMessages;
using System;
using System.Threading.Tasks;


namespace RalraVan.Gestion.Core.ViewModels
{
    public class OrdersShoppingTrolleyItemViewModel : BaseNotifyPropertyChanged
    {
        #region Variables

        Product product;

        string itemCode;
        string itemName;
        string itemDescription;

        float itemPrice;
        float itemStock;
        float itemTotalPrice;
        float itemAmount;

        bool itemStatus;

        SandboxedCommand removeItemCommand;

        private readonly ITranslatorHelper translatorHelper;

        #endregion

        #region Constructor

        public OrdersShoppingTrolleyItemViewModel(Product product, ITranslatorHelper translatorHelper, bool mustShowRemoveIcon)
        {
            this.product = product;
            this.translatorHelper = translatorHelper;
            SetItemData();

            // The lambda reads this.product when it runs. The field is set only by the
            // constructor, so this is the same product the row shows.
            RemoveItemCommand = new SandboxedCommand(() => { return RemoveItem(this.product); });

            // ItemStatus here carries only the mustShowRemoveIcon flag passed in by the caller,
            // set after the data and the command.
            ItemStatus = mustShowRemoveIcon;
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

        
        /// <summary>
        /// Unlike the order row, this setter does not recompute ItemTotalPrice, so a later amount
        /// change leaves the total as it was.
        /// </summary>
        public float ItemAmount
        {
            get
            {
                return itemAmount;
            }
            set
            {
                if (itemAmount == value) return;
                itemAmount = value;
                RaisePropertyChanged(() => ItemAmount);
            }

        }

        
        public bool ItemStatus
        {
            get { return itemStatus; }
            set
            {
                if (itemStatus == value) return;
                itemStatus = value;
                RaisePropertyChanged(() => ItemStatus);
            }
        }
        #endregion

        #region Commands

        public SandboxedCommand RemoveItemCommand
        {
            get => removeItemCommand;
            private set
            {
                if (Equals(removeItemCommand, value)) return;
                removeItemCommand = value;
                RaisePropertyChanged(() => RemoveItemCommand);
            }
        }
        #endregion

        #region Private Methods

        private void SetItemData()
        {
            ItemCode = product.ProductId;
            ItemName = product.ProductName;
            ItemPrice = product.SellPrice;
            ItemStock = product.Stock;
            ItemAmount = product.Amount;
            // The total is computed here explicitly because the ItemAmount setter does not do it.
            // With Amount 4 and SellPrice 1.5, it is 6.
            ItemTotalPrice = ItemAmount * ItemPrice;
        }

        /// <summary>
        /// Cancelling the dialog returns without any effect. On confirm, the message is published
        /// and the method ends without waiting for any subscriber.
        /// </summary>
        private async Task RemoveItem(Product product)
        {
            var dialogs = Mvx.IoCProvider.Resolve<IUserDialogs>();
            var confirmConfig = new ConfirmConfig()
                                    .SetTitle(translatorHelper.GetString("ApplicationName"))
                                    .SetMessage(translatorHelper.GetString("DoYouReallyWantToRemoveThisItem"))
                                    .SetOkText(translatorHelper.GetString("Delete"))
                                    .SetCancelText(translatorHelper.GetString("Cancel"));

            // ConfirmAsync yields true for the OK button, which is labelled with the translated
            // Delete text.
            var result = await dialogs.ConfirmAsync(confirmConfig);
            if (result)
            {
                Mvx.IoCProvider.Resolve<IMvxMessenger>().Publish(new RemoveShoppingTrolleyItemMessage(this, product));
            }
        }
        #endregion
    }
}
