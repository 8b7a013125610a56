/*
 * Adds no members; a separate type over IProductsProvider for its Api implementation.
 */
namespace RalraVan.Gestion.Core.Providers
{
    public interface IProductsApiProvider : IProductsProvider
    {
    }
}
