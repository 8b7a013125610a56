/*
 * Adds no members; a separate type over ITurnosProvider for its Local implementation.
 */
namespace RalraVan.Gestion.Core.Providers
{
    public interface ITurnosLocalProvider : ITurnosProvider
    {
    }
}
