/*
 * Treats the ProductShopingItemsList table as holding one shopping list together with its child
 * items. Reading loads every row with its relationships but hands back only the first one. Insert
 * and update write the children as well, while deleting removes rows with raw SQL on this table
 * alone.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using RalraVan.Gestion.Core.Models;
using SQLiteNetExtensions.Extensions;
using SQLiteNetExtensionsAsync.Extensions;

namespace RalraVan.Gestion.Core.Repositories
{
    public class ProductShopingItemsListRepository : BaseSQLiteRepository<ProductShopingItemsList>, IProductShopingItemsListRepository
    {
        readonly ISQLiteAdapter adapter;

        public ProductShopingItemsListRepository(ISQLiteAdapter adapter) : base(adapter)
        {
            this.adapter = adapter;
        }

        public async Task<ProductShopingItemsList> GetItemAsync()
        {
            var productLists = await adapter.Connection.Table<ProductShopingItemsList>().ToListAsync().ConfigureAwait(false);

            // Every row gets its children loaded, even though only the first row is returned.
            foreach (var productList in productLists)
                await this.adapter.Connection.GetChildrenAsync(productList, recursive: true).ConfigureAwait(false);

            // Returns null when the table is empty.
            return productLists.FirstOrDefault();
        }

        public async Task PersistItemAsync(ProductShopingItemsList productList)
        {
            await this.adapter.Connection.RunInTransactionAsync(conn =>
                conn.InsertWithChildren(productList, true)
            ).ConfigureAwait(false);
        }

        public async Task UpdateItemAsync(ProductShopingItemsList productList)
        {
            await this.adapter.Connection.RunInTransactionAsync(con =>
                con.UpdateWithChildren(productList)
            ).ConfigureAwait(false);
        }

        public async Task DeleteItemAsync()
        {
            await this.adapter.Connection.RunInTransactionAsync(conn =>
            {
                // Clears all rows of this table only, so child rows in other tables are left in
                // place.
                conn.Query<ProductShopingItemsList>("DELETE FROM ProductShopingItemsList");
            }).ConfigureAwait(false);
        }
    }
}
