/*
 * Downloads the product catalogue and the work items and stores each set locally before returning
 * it. For each one, an app setting chooses between a plain JSON endpoint and a compressed one. The
 * compressed reply arrives as a quoted Base64 string, which is unquoted, decoded, decompressed
 * with the Decompress extension and then deserialized with the MvvmCross JSON converter. Both
 * paths end in the same call to the local products provider, so the caller always gets the
 * persisted result.
 */
using MvvmCross.Base;
using RalraVan.Gestion.Core.ApiClients;
using RalraVan.Gestion.Core.Extensions;
using RalraVan.Gestion.Core.Models;
using RalraVan.Gestion.Core.Settings;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace RalraVan.Gestion.Core.Providers
{
    public class ProductsApiProvider: RalraVanGestionBaseApiProvider, IProductsApiProvider
    {
        private readonly IProductsLocalProvider productsLocalProvider;
        private readonly IMvxJsonConverter mvxJsonConverter;
        private readonly IAppSettings appSettings;

        public ProductsApiProvider(
            AppHttpClient httpClientSingleton,
            IApiExceptionManager apiExceptionManager,
            IProductsLocalProvider productsLocalProvider,
            IMvxJsonConverter mvxJsonConverter,
            IAppSettings appSettings
         ) : base(httpClientSingleton, apiExceptionManager)
        {
            this.productsLocalProvider = productsLocalProvider;
            this.mvxJsonConverter = mvxJsonConverter;
            this.appSettings = appSettings;
        }

        public async Task<List<Product>> GetProductsAsync()
        {
            var products = new List<Product>();

            // When GetProductsZipped is true the zipped endpoint is used; the empty list created
            // above is replaced in either branch.
            if (appSettings.GetProductsZipped)
            {
                  var response = await ExecuteRequest(() => GetRestServiceFor<IProductsApi>().GetProductsZippedAsync()).ConfigureAwait(false);
                  // TrimStart and TrimEnd remove every leading and trailing double quote, so a
                  // reply of "AbC=" with its quotes becomes AbC=, which Convert.FromBase64String
                  // can read; text that is not valid Base64 makes that call throw a
                  // FormatException.
                  var base64 = response.TrimStart('"').TrimEnd('"');
                  var rawjson = Convert.FromBase64String(base64).Decompress();

                  products = mvxJsonConverter.DeserializeObject<List<Product>>(rawjson);
            }
            else
            {
                  products = await ExecuteRequest(() => GetRestServiceFor<IProductsApi>().GetProductsAsync()).ConfigureAwait(false);
            }

            return await productsLocalProvider.PersistProductsAsync(products).ConfigureAwait(false);
        }

        public async Task<List<WorkItem>> GetWorkItemsAsync()
        {
            var workItems = new List<WorkItem>();
            // Same flow as products, keyed on GetWorkItemsZipped and persisted through
            // PersistWorkItemsAsync.
            if (appSettings.GetWorkItemsZipped)
            {
                  var response = await ExecuteRequest(() => GetRestServiceFor<IProductsApi>().GetWorkItemsZippedAsync()).ConfigureAwait(false);
                  var base64 = response.TrimStart('"').TrimEnd('"');
                  var rawjson = Convert.FromBase64String(base64).Decompress();
                  workItems = mvxJsonConverter.DeserializeObject<List<WorkItem>>(rawjson);
            }
            else
            {
                  workItems = await ExecuteRequest(() => GetRestServiceFor<IProductsApi>().GetWorkItemsAsync()).ConfigureAwait(false);
            }

            return await productsLocalProvider.PersistWorkItemsAsync(workItems).ConfigureAwait(false);
        }
    }
}
