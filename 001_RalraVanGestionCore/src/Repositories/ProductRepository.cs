/*
 * Keeps the Product table as a full replacement of the latest product set, using raw SQL inside
 * transactions. Persisting clears the table and inserts the given products within one transaction,
 * so an exception restores the previous contents. Reads return plain rows with no relationships
 * loaded.
 */
using RalraVan.Gestion.Core.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace RalraVan.Gestion.Core.Repositories
{
    public class ProductRepository : BaseSQLiteRepository<Product>, IProductRepository
    {
        readonly ISQLiteAdapter adapter;

        public ProductRepository(ISQLiteAdapter adapter) : base(adapter)
        {
            this.adapter = adapter;
        }

        public async Task<List<Product>> GetAllProducts()
        {
            var products = new List<Product>();
            // The SELECT runs on the synchronous connection inside the transaction, and the
            // captured list is replaced with its result.
            await this.adapter.Connection.RunInTransactionAsync(conn =>
            {
                products = conn.Query<Product>("SELECT * FROM Product");
            }).ConfigureAwait(false);

            return products;
        }

        public async Task<List<Product>> PersistProductsAsync(IEnumerable<Product> products)
        {
            await this.adapter.Connection.RunInTransactionAsync((conn) =>
            {
                // Query is used only to execute the DELETE, and its empty result is discarded.
                conn.Query<Product>("DELETE FROM Product");
                var productsAlreadySaved = conn.Query<Product>("SELECT * FROM Product");

                var productsInsert = products.Where(p => !productsAlreadySaved.Any(ps => ps.Id == p.Id ));

                if (productsInsert is not null)
                    conn.InsertAll(productsInsert, true);
            }).ConfigureAwait(false);

            // Returns the input products, not the rows read back from the table.
            return products.ToList();
        }

        public async Task DeleteAllProductsAsync()
        {
            await this.adapter.Connection.RunInTransactionAsync((conn) =>
            {
                // Removes every row of the Product table only.
                conn.Query<Product>("DELETE FROM Product");
            }).ConfigureAwait(false);
        }
    }
}
