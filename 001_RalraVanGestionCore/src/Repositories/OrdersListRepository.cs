/*
 * Manages order lists, which are containers whose OrderList children are orders carrying a
 * CustomerCode. List reads load every list with its children recursively, one list at a time.
 * Filtering by customer is done in memory, because it depends on child rows that exist only after
 * loading. Updates come in two forms, one that writes only the list's own columns and one that
 * also writes its relationships. Each write runs in its own transaction.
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
    public class OrdersListRepository : BaseSQLiteRepository<OrdersList>, IOrdersListRepository
    {
        readonly ISQLiteAdapter adapter;

        public OrdersListRepository(ISQLiteAdapter adapter) : base(adapter)
        {
            this.adapter = adapter;
        }

        public async Task<List<OrdersList>> GetAllOrdersLists()
        {
            var ordersLists = await this.adapter.Connection.Table<OrdersList>().ToListAsync().ConfigureAwait(false);

            foreach (var orderList in ordersLists)
                await this.adapter.Connection.GetChildrenAsync(orderList, true);

            return ordersLists;
        }

        public async Task<List<OrdersList>> GetAllOrdersListsByCustomerCode(long customerCode)
        {
            var ordersLists = await this.adapter.Connection.Table<OrdersList>().ToListAsync().ConfigureAwait(false);

            // Children must be loaded before filtering, because the OrderList collection is empty
            // until GetChildrenAsync fills it.
            foreach (var orderList in ordersLists)
                await this.adapter.Connection.GetChildrenAsync(orderList, true);

            // Keeps a list if any of its orders matches. For example, list A with customers 5 and
            // 7 and list B with customer 9 give only A for code 7. Lists with a null OrderList are
            // dropped.
            ordersLists = ordersLists.Where(x => x.OrderList != null && x.OrderList.Any( o => o.CustomerCode == customerCode)).ToList();

            return ordersLists;
        }

        /// <summary>
        /// Returns the bare row, without its orders, or null when the Id is unknown.
        /// </summary>
        public async Task<OrdersList> GetOrdersListById(long id)
            => (await this.adapter.Connection.Table<OrdersList>().Where(ol => ol.Id == id).ToListAsync().ConfigureAwait(false))
                .FirstOrDefault();

        public async Task<OrdersList> PersistOrdersListAsync(OrdersList ordersList)
        {
            await this.adapter.Connection.RunInTransactionAsync(conn =>
            {
                // A recursive insert, so the contained orders are written too.
                conn.InsertWithChildren(ordersList, true);
            }).ConfigureAwait(false);

            return ordersList;
        }

        public async Task<OrdersList> UpdateOrdersListAsync(OrdersList ordersList)
        {
            await this.adapter.Connection.RunInTransactionAsync(conn =>
            {
                // Writes only the list's own columns and leaves its children untouched.
                conn.Update(ordersList);
            }).ConfigureAwait(false);

            return ordersList;
        }

        public async Task<OrdersList> UpdateOrdersListWithChildrenAsync(OrdersList ordersList)
        {
            await this.adapter.Connection.RunInTransactionAsync(conn =>
            {
                // Also updates the relationship links to the list's children.
                conn.UpdateWithChildren(ordersList);
            }).ConfigureAwait(false);

            return ordersList;
        }

        public async Task DeleteOrderListAsync(OrdersList ordersList)
        {
            await this.adapter.Connection.RunInTransactionAsync(conn =>
            {
                // Recursive delete, which removes related rows marked for cascade deletion.
                conn.Delete(ordersList, true);
            })
                .ConfigureAwait(false);
        }
    }
}
