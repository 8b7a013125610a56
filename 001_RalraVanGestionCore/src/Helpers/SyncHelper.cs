/*
 * Refreshes reference data from remote services in a fixed order: support novelty categories, then
 * novelty states, then products, then work items. Sync keeps none of the results itself, and the
 * repositories injected here are not used by it.
 */
using RalraVan.Gestion.Core.Models;
using RalraVan.Gestion.Core.Repositories;
using RalraVan.Gestion.Core.Services;
using System;
using System.Threading.Tasks;

namespace RalraVan.Gestion.Core.Helpers
{
    public class SyncHelper : ISyncHelper
    {
        private readonly IProductsService productsService;
        private readonly ISupportService supportService;
        private readonly ISupportNoveltyCategoryRepository supportNoveltyCategoryRepository;
        private readonly ISupportNoveltyStateRepository supportNoveltyStateRepository;
        private readonly IProductRepository productRepository;
        private readonly IWorkItemRepository workItemRepository;

        public SyncHelper(IProductsService productsService, ISupportService supportService, ISupportNoveltyCategoryRepository supportNoveltyCategoryRepository, ISupportNoveltyStateRepository supportNoveltyStateRepository, IProductRepository productRepository, IWorkItemRepository workItemRepository)
        {
            this.productsService = productsService;
            this.supportService = supportService;
            this.supportNoveltyCategoryRepository = supportNoveltyCategoryRepository;
            this.supportNoveltyStateRepository = supportNoveltyStateRepository;
            this.productRepository = productRepository;
            this.workItemRepository = workItemRepository;
        }

        /// <summary>
        /// Each call is awaited before the next starts, so an exception stops the remaining steps
        /// and leaves their data as it was.
        /// </summary>
        public async Task Sync()
        {
            await supportService.GetSupportNoveltyCategoriesAsync();
            await supportService.GetNoveltyStatesAsync();

            await productsService.GetProductsAsync();
            await productsService.GetWorkItemsAsync();
        }
    }
}
