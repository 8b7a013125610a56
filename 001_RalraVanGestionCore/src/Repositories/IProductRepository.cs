using RalraVan.Gestion.Core.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace RalraVan.Gestion.Core.Repositories
{
    /// <summary>
    /// Local store of the product catalogue.
    /// </summary>
    public interface IProductRepository : ISQLiteRepository<Product>
    {
        /// <summary>
        /// Gets all products in the repository as an asynchronous operation.
        /// </summary>
        Task<List<Product>> GetAllProducts();

        /// <summary>
        /// Persists all products in the repository as an asynchronous operation.
        /// </summary>
        Task<List<Product>> PersistProductsAsync(IEnumerable<Product> products);

        /// <summary>
        /// Clears the whole table, typically before a fresh download.
        /// </summary>
        Task DeleteAllProductsAsync();
    }
}
