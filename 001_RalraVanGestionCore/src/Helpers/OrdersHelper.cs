/*
 * Turns the shopping trolley view models into stored order records. SaveOrders and EditOrder share
 * two steps. First, they build a product snapshot of the trolley, filling catalogue fields from
 * the stored product with the same code. Second, they build order lines with zero bonus, discount
 * and change and a PriceListId of -1. SaveOrders wraps the lines in a new order inside a new
 * orders list. EditOrder instead overwrites one existing order and the stored list matched by
 * order date. DeleteOrder asks for confirmation and shows a loading indicator around the delete,
 * while DeleteOrderList loads the list together with its orders before deleting it.
 */
using Acr.UserDialogs;
using RalraVan.Gestion.Core.Models;
using RalraVan.Gestion.Core.Repositories;
using RalraVan.Gestion.Core.SecureRepository;
using RalraVan.Gestion.Core.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace RalraVan.Gestion.Core.Helpers
{
    public class OrdersHelper : IOrdersHelper
    {
        private readonly IOrderRepository orderRepository;
        private readonly IOrdersListRepository ordersListRepository;
        private readonly IProductRepository productRepository;
        private readonly ISecureStorageRepository secureStorageRepository;
        private readonly ITranslatorHelper translatorHelper;
        private readonly IUserDialogs userDialogs;

        public OrdersHelper(IOrderRepository orderRepository, IOrdersListRepository ordersListRepository, IProductRepository productRepository, ISecureStorageRepository secureStorageRepository, ITranslatorHelper translatorHelper, IUserDialogs userDialogs)
        {
            this.orderRepository = orderRepository;
            this.ordersListRepository = ordersListRepository;
            this.productRepository = productRepository;
            this.secureStorageRepository = secureStorageRepository;
            this.translatorHelper = translatorHelper;
            this.userDialogs = userDialogs;
        }

        /// <summary>
        /// Every trolley item becomes an order line, including items with zero amount; EditOrder,
        /// by contrast, drops those. totalAmount is stored as given and is not recomputed from the
        /// lines.
        /// </summary>
        public async Task SaveOrders(List<OrdersShoppingTrolleyItemViewModel> ordersShoppingList, float totalAmount, string remarks)
        {
            var orderProducts = new List<OrderProduct>();

            var products = new List<Product>();
            var dbProducts = await GetProductsFromDb();
            foreach (var trolleyItem in ordersShoppingList)
            {
                // Catalogue fields are copied from the stored product with the same code; an item
                // whose code is no longer in the stored catalogue keeps their defaults.
                var currentDBProduct = dbProducts.FirstOrDefault(p => p.ProductId == trolleyItem.ItemCode) ?? new Product();

                products.Add(new Product
                {
                    Amount = trolleyItem.ItemAmount,
                    ProductId = trolleyItem.ItemCode,
                    ProductName = trolleyItem.ItemName,
                    SellPrice = trolleyItem.ItemPrice,
                    Stock = trolleyItem.ItemStock,
                    Changeable = currentDBProduct.Changeable,
                    IsBonifiable = currentDBProduct.IsBonifiable,
                    CompanyId = currentDBProduct.CompanyId,
                    Packaging = currentDBProduct.Packaging,
                    ShortName = currentDBProduct.ShortName,
                    WorkItemId = currentDBProduct.WorkItemId,
                    Id = currentDBProduct.Id,
                });
            }
            // Each line's Order is the item's index in the trolley as found by IndexOf, so the
            // third item gets 2. Amount and price are cast from float to decimal; for example,
            // amount 3 at price 12.5 becomes 3m and 12.5m.
            foreach (var trolleyItem in ordersShoppingList)
            {
                orderProducts.Add(new OrderProduct
                {
                    Amount = (decimal)trolleyItem.ItemAmount,
                    BonusAmount = 0,
                    BonusNote = string.Empty,
                    ChangeAmount = 0,
                    Discount = 0,
                    ExchangeNote = string.Empty,
                    Order = ordersShoppingList.IndexOf(trolleyItem),
                    Price = (decimal)trolleyItem.ItemPrice,
                    PriceListId = -1,
                    ProductId = trolleyItem.ItemCode
                });
            }

            // The user code held in secure storage is used as the customer code for the order.
            var customerId = await secureStorageRepository.GetUserCode();

            var orders = new List<Order>
                {
                    new Order
                    {
                        // long.Parse throws if the stored code is missing or not numeric, and in
                        // that case nothing is persisted.
                        CustomerCode = long.Parse(customerId),
                        OrderDate = $"{DateTime.Now:yyyy-MM-dd HH:mm:ss}",
                        OrdersUniqueId = Guid.NewGuid(),
                        Remark = remarks,
                        RemoteVersionNumber = $"{DeviceInfo.Platform} Gestion {AppInfo.VersionString}",
                        WebSubmissionDate = $"{DateTime.Now}",
                        OrderProducts = orderProducts
                    }
                };

            // Status false marks the list as not yet sent. AmountOfOrders counts order lines, not
            // orders, so a four-item trolley gives 4.
            var ordersList = new OrdersList
            {
                OrderList = orders,
                CurrentShoppingTrolley = products,
                Status = false,
                AmountOfOrders = orders.FirstOrDefault().OrderProducts.Count(),
                OrderDate = DateTime.Parse(orders.FirstOrDefault().OrderDate),
                OrdersRemarks = remarks,
                TotalAmount = totalAmount,
            };

            await ordersListRepository.PersistOrdersListAsync(ordersList);
        }

        /// <summary>
        /// The stored list is found by an exact match between its OrderDate and ItemOrderDate, and
        /// the edited order is the first order in the view model's list. If no stored list has that
        /// date, orderList is null and the assignments further down throw, so the caller must pass
        /// an item that came from storage.
        /// </summary>
        public async Task EditOrder(List<OrdersShoppingTrolleyItemViewModel> ordersShoppingList, OrdersListItemViewModel ordersListItemViewModel, float totalAmount, string remarks)
        {
            var orderProducts = new List<OrderProduct>();

            var dbOrdersLists = await GetOrdersListsFromDb();
            var orderList = dbOrdersLists.FirstOrDefault(o => o.OrderDate == ordersListItemViewModel.ItemOrderDate);
            var editedOrder = ordersListItemViewModel.ItemOrdersList.FirstOrDefault();

            var products = new List<Product>();
            var dbProducts = await GetProductsFromDb();
            foreach (var trolleyItem in ordersShoppingList)
            {
                // Same lookup as in SaveOrders: an item whose code is not in the catalogue gets
                // default catalogue fields.
                var currentDBProduct = dbProducts.FirstOrDefault(p => p.ProductId == trolleyItem.ItemCode) ?? new Product();

                products.Add(new Product
                {
                    Amount = trolleyItem.ItemAmount,
                    ProductId = trolleyItem.ItemCode,
                    ProductName = trolleyItem.ItemName,
                    SellPrice = trolleyItem.ItemPrice,
                    Stock = trolleyItem.ItemStock,
                    Changeable = currentDBProduct.Changeable,
                    IsBonifiable = currentDBProduct.IsBonifiable,
                    CompanyId = currentDBProduct.CompanyId,
                    Packaging = currentDBProduct.Packaging,
                    ShortName = currentDBProduct.ShortName,
                    WorkItemId = currentDBProduct.WorkItemId,
                    Id = currentDBProduct.Id,
                });
            }
            // Only products with Amount above zero become lines, but each keeps its trolley index
            // as Order. For example, amounts [2, 0, 5] give two lines with Order 0 and 2.
            foreach (var product in products.Where(p => p.Amount > 0))
            {
                orderProducts.Add(new OrderProduct
                {
                    Amount = (decimal)product.Amount,
                    BonusAmount = 0,
                    BonusNote = string.Empty,
                    ChangeAmount = 0,
                    Discount = 0,
                    ExchangeNote = string.Empty,
                    Order = products.IndexOf(product),
                    Price = (decimal)product.SellPrice,
                    PriceListId = -1,
                    ProductId = product.ProductId
                });
            }

            // The order date is reset to now, and the list's OrderDate is parsed from it below.
            // After an edit, the list therefore has a new date, and later lookups by the old date
            // will not find it.
            editedOrder.OrderDate = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            editedOrder.Remark = remarks;
            editedOrder.WebSubmissionDate = $"{DateTime.Now}";
            editedOrder.OrderProducts = orderProducts;

            var orders = new List<Order>
            {
                editedOrder
            };

            // The list ends up holding only the edited order, and its trolley snapshot is replaced
            // with the rebuilt products, including zero-amount items.
            orderList.OrderList = orders;
            orderList.CurrentShoppingTrolley = products;
            orderList.Status = false;
            orderList.AmountOfOrders = editedOrder.OrderProducts.Count();
            orderList.OrderDate = DateTime.Parse(editedOrder.OrderDate);
            orderList.OrdersRemarks = remarks;
            orderList.TotalAmount = totalAmount;

            // Updating the list with children writes only its orders' links, so the edited order
            // is written itself.
            await orderRepository.UpdateOrderAsync(editedOrder);
            await ordersListRepository.UpdateOrdersListWithChildrenAsync(orderList);
        }

        /// <summary>
        /// Returns without touching storage if the user declines the confirmation. The loading
        /// indicator is shown only after confirmation and is hidden once the delete completes.
        /// </summary>
        public async Task DeleteOrder(Guid orderId)
        {
            var confirmDialog = new ConfirmConfig()
                .SetTitle(translatorHelper.GetString("ApplicationName"))
                .SetMessage(translatorHelper.GetString("AreYouSureYouWantToDeleteThisOrder"));

            if (!await userDialogs.ConfirmAsync(confirmDialog))
            {
                return;
            }
            userDialogs.ShowLoading(translatorHelper.GetString("PleaseWait"));

            // The order is read by id first and then deleted as an entity, so the delete receives
            // whatever the repository returns for that id.
            var dbOrder = await orderRepository.GetOrderById(orderId).ConfigureAwait(false);
            await orderRepository.DeleteOrderAsync(dbOrder);

            userDialogs.HideLoading();
        }

        public async Task DeleteOrderList(long orderListId)
        {
            // Read with its orders (GetOrdersListById leaves them out), so the recursive delete takes them too.
            var dbOrdersList = (await ordersListRepository.GetAllOrdersLists().ConfigureAwait(false)).FirstOrDefault(o => o.Id == orderListId);
            await ordersListRepository.DeleteOrderListAsync(dbOrdersList);
        }

        /// <summary>
        /// Thin wrapper; EditOrder uses it to search every stored list in memory.
        /// </summary>
        private Task<List<OrdersList>> GetOrdersListsFromDb()
        {
            return ordersListRepository.GetAllOrdersLists();
        }

        /// <summary>
        /// Returns the whole stored catalogue, which the trolley loops search linearly once per
        /// item.
        /// </summary>
        private Task<List<Product>> GetProductsFromDb()
        {
            return productRepository.GetAllProducts();
        }
    }
}
