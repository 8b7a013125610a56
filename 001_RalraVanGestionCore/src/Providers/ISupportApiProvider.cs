/*
 * Adds no members; a separate type over ISupportProvider for its Api implementation.
 */
namespace RalraVan.Gestion.Core.Providers
{
    public interface ISupportApiProvider : ISupportProvider
    {
    }
}
