/*
 * Serves products and work items from local repositories. Reads return everything each repository
 * holds. Persist calls pass the given sequences straight to the matching repository and return its
 * resulting list. No member here makes a network call.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using RalraVan.Gestion.Core.Models;
using RalraVan.Gestion.Core.Repositories;

namespace RalraVan.Gestion.Core.Providers
{
    public class ProductsLocalProvider : IProductsLocalProvider
    {
        readonly IProductRepository productRepository;

        readonly IWorkItemRepository workItemRepository;

        public ProductsLocalProvider(IProductRepository productRepository, IWorkItemRepository workItemRepository)
        {
            this.productRepository = productRepository;
            this.workItemRepository = workItemRepository;
        }

        /// <summary>
        /// No caching here, so each call asks the repository again and reflects any earlier
        /// persist.
        /// </summary>
        public Task<List<Product>> GetProductsAsync() => GetProductsFromDb();

        public Task<List<WorkItem>> GetWorkItemsAsync() => GetWorkItemsFromDb();

        public Task<List<Product>> PersistProductsAsync(IEnumerable<Product> products)
        {
            return productRepository.PersistProductsAsync(products);
        }

        /// <summary>
        /// Work items use their own repository, so persisting products never touches work items and
        /// vice versa.
        /// </summary>
        public Task<List<WorkItem>> PersistWorkItemsAsync(IEnumerable<WorkItem> workItems)
        {
            return workItemRepository.PersistWorkItemsAsync(workItems);
        }

        Task<List<Product>> GetProductsFromDb() => productRepository.GetAllProducts();

        Task<List<WorkItem>> GetWorkItemsFromDb() => workItemRepository.GetAllWorkItems();
    }
}
