using RalraVan.Gestion.Core.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace RalraVan.Gestion.Core.Providers
{
    /// <summary>
    /// Source of the product and work item catalogues.
    /// </summary>
    public interface IProductsProvider
    {
        /// <summary>
        /// Gets all products in the repository as an asynchronous operation.
        /// </summary>
        Task<List<Product>> GetProductsAsync();

     /// <summary>
        /// Gets all workItems in the repository as an asynchronous operation.
        /// </summary>
        Task<List<WorkItem>> GetWorkItemsAsync();
    }
}
