/*
 * Stores a shopping item list. None of the calls take an id, so the list is handled as one current
 * item.
 */
using RalraVan.Gestion.Core.Models;
using System.Threading.Tasks;

namespace RalraVan.Gestion.Core.Repositories
{
    public interface IProductShopingItemsListRepository : ISQLiteRepository<ProductShopingItemsList>
    {
       Task<ProductShopingItemsList> GetItemAsync();
       Task PersistItemAsync(ProductShopingItemsList productList);
       Task UpdateItemAsync(ProductShopingItemsList productList);
       Task DeleteItemAsync();
    }
}
