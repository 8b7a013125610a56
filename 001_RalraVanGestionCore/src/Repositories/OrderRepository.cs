/*
 * Persists orders with their related data through the shared adapter, and each write runs in its
 * own transaction. Reading all orders loads their relationships recursively, but looking one up by
 * its unique Guid returns only the bare row. Insert and update methods return the same instances
 * they were given, which lets callers chain on the persisted objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using RalraVan.Gestion.Core.Models;
using SQLiteNetExtensions.Extensions;
using SQLiteNetExtensionsAsync.Extensions;

namespace RalraVan.Gestion.Core.Repositories
{
    public class OrderRepository : BaseSQLiteRepository<Order>, IOrderRepository
    {
        readonly ISQLiteAdapter adapter;

        public OrderRepository(ISQLiteAdapter adapter) : base(adapter)
        {
            this.adapter = adapter;
        }

        public async Task<List<Order>> GetAllOrders()
        {
            var orders = await adapter.Connection.Table<Order>().ToListAsync().ConfigureAwait(false);
            foreach (var order in orders)
                await adapter.Connection.GetChildrenAsync(order, true).ConfigureAwait(false);

            return orders;
        }

        /// <summary>
        /// Matches on OrdersUniqueId rather than the primary key, returns null when nothing
        /// matches, and loads no children.
        /// </summary>
        public async Task<Order> GetOrderById(Guid id)
            => (await adapter.Connection.Table<Order>().Where(o => o.OrdersUniqueId == id).ToListAsync().ConfigureAwait(false))
                .FirstOrDefault();

        public async Task<Order> PersistOrderAsync(Order order)
        {
            // A recursive insert, so related objects are inserted along with the order.
            await this.adapter.Connection.RunInTransactionAsync(conn => conn.InsertWithChildren(order, true)).ConfigureAwait(false);

            return order;
        }

        public async Task<Order> UpdateOrderAsync(Order order)
        {
            // Not recursive, so only the order and its direct relationship links are updated.
            await this.adapter.Connection.RunInTransactionAsync(conn => conn.UpdateWithChildren(order)).ConfigureAwait(false);

            return order;
        }

        public async Task<List<Order>> PersistOrdersAsync(IEnumerable<Order> orders)
        {
            // All orders go in one transaction, so an exception rolls back the whole batch.
            await this.adapter.Connection.RunInTransactionAsync(conn => conn.InsertAllWithChildren(orders, true)).ConfigureAwait(false);

            return orders.ToList();
        }

        public async Task DeleteOrderAsync(Order order)
        {
            await this.adapter.Connection.RunInTransactionAsync(conn =>
            {
                // Removes only the order row by primary key, so its children remain.
                conn.Delete(order);
            }).ConfigureAwait(false);
        }
    }
}
