/*
 * SQLite storage for orders keyed by Guid, with single and batch persist, a separate update call,
 * and single-order deletion.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using RalraVan.Gestion.Core.Models;

namespace RalraVan.Gestion.Core.Repositories
{
    public interface IOrderRepository : ISQLiteRepository<Order>
    {
        Task <List<Order>> GetAllOrders();
        Task <Order>GetOrderById(System.Guid id);
        Task <Order> PersistOrderAsync(Order order);
        Task<Order> UpdateOrderAsync(Order order);
        Task<List<Order>> PersistOrdersAsync(IEnumerable<Order> orders);
        Task DeleteOrderAsync(Order order);
    }
}
