/*
 * Declares Refit endpoints that fetch products and work items, each both as a deserialized list
 * and as a raw string.
 */
using RalraVan.Gestion.Core.Models;
using System.Collections.Generic;
using System.Threading.Tasks;
using Refit;

namespace RalraVan.Gestion.Core.ApiClients
{
    /// <summary>
    /// https://github.com/reactiveui/refit
    /// </summary>
    public interface IProductsApi
    {
        [Get("/producto")]
        Task<List<Product>> GetProductsAsync ();

        /// <summary>
        /// Refit returns this body as an unparsed string for the caller.
        /// </summary>
        [Get("/productobinary")]
        Task<string> GetProductsZippedAsync ();

        [Get("/rubro")]
        Task<List<WorkItem>> GetWorkItemsAsync ();

        [Get("/rubrobinary")]
        Task<string> GetWorkItemsZippedAsync ();
    }
}
