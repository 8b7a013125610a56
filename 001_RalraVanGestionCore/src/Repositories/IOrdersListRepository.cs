/*
 * SQLite storage for order lists keyed by long id, with reads of all lists or of one customer's
 * lists, persist, two update variants, and deletion.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using RalraVan.Gestion.Core.Models;

namespace RalraVan.Gestion.Core.Repositories
{
    public interface IOrdersListRepository : ISQLiteRepository<OrdersList>
    {
        Task <List<OrdersList>> GetAllOrdersLists();
        /// <summary>
        /// Filters order lists by a customer code held as a long.
        /// </summary>
        Task<List<OrdersList>> GetAllOrdersListsByCustomerCode(long customerCode);
        Task<OrdersList> GetOrdersListById(long id);
        Task<OrdersList> PersistOrdersListAsync(OrdersList ordersList);
        Task<OrdersList> UpdateOrdersListAsync(OrdersList ordersList);
        Task<OrdersList> UpdateOrdersListWithChildrenAsync(OrdersList ordersList);
        Task DeleteOrderListAsync(OrdersList ordersList);
    }
}
