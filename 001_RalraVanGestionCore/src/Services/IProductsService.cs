using RalraVan.Gestion.Core.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace RalraVan.Gestion.Core.Services
{
    /// <summary>
    /// App-level access to the product catalogue and work items.
    /// </summary>
    public interface IProductsService
    {
        /// <summary>
        /// Gets all products in the repository as an asynchronous operation.
        /// </summary>
        Task<List<Product>> GetProductsAsync();

        Task<List<WorkItem>> GetWorkItemsAsync();
    }
}
