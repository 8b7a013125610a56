/*
 * Presents one OrdersList as a bindable row in the orders list and forwards its delete and send
 * actions to the parent OrdersListViewModel. The constructor copies the list's values into
 * change-notifying properties once, so later changes to the OrdersList object are not shown by the
 * row. Both commands pass this row to a command on the parent, which does the actual work. The
 * send command does nothing for rows whose ItemStatus is true.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using RalraVan.Gestion.Core.Commands;
using RalraVan.Gestion.Core.Models;


namespace RalraVan.Gestion.Core.ViewModels
{
    public class OrdersListItemViewModel : BaseNotifyPropertyChanged
    {
        #region Variables

        bool itemStatus;
        string itemOrderRemarks;
        float itemTotalAmount;
        int itemAmountOfOrders;
        long itemId;
        DateTime itemOrerDate;
        List<Order> itemOrdersList;
        List<Product> itemShoppingTrolleyOrders;
        SandboxedCommand deleteItemCommand;
        SandboxedCommand sendItemCommand;
        /// <summary>
        /// Read only by SetItemData during construction. The row keeps no other tie to its source
        /// object.
        /// </summary>
        private OrdersList ordersList;

        #endregion

        #region Constructor

        /// <summary>
        /// The parent context is not stored in a field. Each command lambda captures it, so the row
        /// reaches its parent only through these two commands.
        /// </summary>
        public OrdersListItemViewModel(OrdersList ordersList, OrdersListViewModel context)
        {
            this.ordersList = ordersList;
            SetItemData();

            DeleteItemCommand = new SandboxedCommand(() => { return Delete(context); });
            SendItemCommand = new SandboxedCommand(() => { return SendItem(context); });
        }

        #endregion

        #region Public Parameters
        
        public bool ItemStatus
        {
            get { return itemStatus; }
            set
            {
                if (itemStatus == value)
                    return;
                itemStatus = value;
                RaisePropertyChanged(() => ItemStatus);
            }
        }

        /// <summary>
        /// Gets or sets the order remarks.
        /// </summary>
        /// <value>Order Remarks Marks.</value>
        
        public string ItemOrderRemarks
        {
            get { return itemOrderRemarks; }
            set
            {
                if (string.Equals(itemOrderRemarks, value, StringComparison.Ordinal)) return;
                itemOrderRemarks = value;
                RaisePropertyChanged(() => ItemOrderRemarks);
            }
        }

        
        public float ItemTotalAmount
        {
            get { return itemTotalAmount; }
            set
            {
                if (itemTotalAmount == value) return;
                itemTotalAmount = value;
                RaisePropertyChanged(() => ItemTotalAmount);
            }
        }

        
        public int ItemAmountOfOrders
        {
            get { return itemAmountOfOrders; }
            set
            {
                if (itemAmountOfOrders == value) return;
                itemAmountOfOrders = value;
                RaisePropertyChanged(() => ItemAmountOfOrders);
            }
        }

        
        /// <summary>
        /// Private setter: the id comes only from the OrdersList given to the constructor.
        /// </summary>
        public long ItemId
        {
            get { return itemId; }
            private set
            {
                if (itemId == value) return;
                itemId = value;
                RaisePropertyChanged(() => ItemId);
            }
        }

        
        public DateTime ItemOrderDate
        {
            get { return itemOrerDate; }
            set
            {
                if (DateTime.Equals(itemOrerDate, value)) return;
                itemOrerDate = value;
                RaisePropertyChanged(() => ItemOrderDate);
            }
        }

        
        /// <summary>
        /// The list is held by reference, and Equals on a List compares references. A different
        /// list instance therefore raises the change event, while adding or removing items inside
        /// the same list raises none.
        /// </summary>
        public List<Order> ItemOrdersList
        {
            get { return itemOrdersList; }
            set
            {
                if (Equals(ItemOrdersList, value)) return;
                itemOrdersList = value;
                RaisePropertyChanged(() => ItemOrdersList);
            }
        }

        
        public List<Product> ItemShoppingTrolleyOrders
        {
            get { return itemShoppingTrolleyOrders; }
            set
            {
                if (Equals(ItemShoppingTrolleyOrders, value)) return;
                itemShoppingTrolleyOrders = value;
                RaisePropertyChanged(() => ItemShoppingTrolleyOrders);
            }
        }
        #endregion

        #region Commands

        public SandboxedCommand DeleteItemCommand
        {
            get => deleteItemCommand;
            private set
            {
                if (Equals(deleteItemCommand, value)) return;
                deleteItemCommand = value;
                RaisePropertyChanged(() => DeleteItemCommand);
            }
        }

        public SandboxedCommand SendItemCommand
        {
            get => sendItemCommand;
            private set
            {
                if (Equals(sendItemCommand, value)) return;
                sendItemCommand = value;
                RaisePropertyChanged(() => SendItemCommand);
            }
        }
        #endregion

        #region Private Methods

        private void SetItemData()
        {
            ItemStatus = ordersList.Status;
            ItemId = ordersList.Id;
            ItemOrderRemarks = ordersList.OrdersRemarks;
            ItemTotalAmount = ordersList.TotalAmount;
            ItemAmountOfOrders = ordersList.AmountOfOrders;
            ItemOrderDate = ordersList.OrderDate;
            ItemOrdersList = ordersList.OrderList;
            ItemShoppingTrolleyOrders = ordersList.CurrentShoppingTrolley;
        }

        /// <summary>
        /// Hands this row to the parent's DeleteOrderCommand and returns a completed task, so this
        /// command finishes without waiting on the parent's work.
        /// </summary>
        private Task Delete(OrdersListViewModel context)
        {
            context.DeleteOrderCommand.Execute(this);
            return Task.CompletedTask;
        }

        private Task SendItem(OrdersListViewModel context)
        {
            // A true ItemStatus makes send a no-op, so the parent's SendOrderCommand only receives
            // rows whose status is false.
            if (ItemStatus)
            {
                return Task.CompletedTask;
            }
            context.SendOrderCommand.Execute(this);
            return Task.CompletedTask;
        }
        #endregion
    }
}
