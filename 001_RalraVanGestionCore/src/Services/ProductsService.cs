/*
 * Passes product and work item requests to a provider newly created from the factory on every
 * call, returning its task unchanged.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using RalraVan.Gestion.Core.Models;
using RalraVan.Gestion.Core.Providers;

namespace RalraVan.Gestion.Core.Services
{
    public class ProductsService : IProductsService
    {
        private readonly IProviderFactory providerFactory;

        public ProductsService(IProviderFactory providerFactory)
        {
            this.providerFactory = providerFactory;
        }

        /// <summary>
        /// Any exception from the provider reaches the caller directly; nothing is caught here.
        /// </summary>
        public Task<List<Product>> GetProductsAsync()
        {
            return this.providerFactory.Create<IProductsProvider>().GetProductsAsync();
        }

        public Task<List<WorkItem>> GetWorkItemsAsync()
        {
            return this.providerFactory.Create<IProductsProvider>().GetWorkItemsAsync();
        }
    }
}
