/*
 * Extends the products provider with calls that store products and work items locally, each
 * returning the stored list.
 */
using RalraVan.Gestion.Core.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace RalraVan.Gestion.Core.Providers
{
    public interface IProductsLocalProvider : IProductsProvider
    {
        Task<List<Product>> PersistProductsAsync(IEnumerable<Product> products);
 Task<List<WorkItem>> PersistWorkItemsAsync(IEnumerable<WorkItem> workItems);
    }
}
