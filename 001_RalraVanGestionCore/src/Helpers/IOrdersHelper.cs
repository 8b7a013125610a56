/*
 * Saves, edits and deletes orders built from shopping trolley view models, together with a total
 * amount and remarks.
 */
using RalraVan.Gestion.Core.ViewModels;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace RalraVan.Gestion.Core.Helpers
{
    public interface IOrdersHelper
    {
        Task SaveOrders(List<OrdersShoppingTrolleyItemViewModel> ordersShoppingList, float totalAmount, string remarks);
        Task EditOrder(List<OrdersShoppingTrolleyItemViewModel> ordersShoppingList, OrdersListItemViewModel ordersListItemViewModel, float totalAmount, string remarks);
        /// <summary>
        /// Single orders are keyed by Guid, while order lists use a long id.
        /// </summary>
        Task DeleteOrder(System.Guid orderId);
        Task DeleteOrderList(long orderListId);
    }
}
