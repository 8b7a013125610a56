/*
 * Adds no members; a separate type over ITurnosProvider for its Api implementation.
 */
namespace RalraVan.Gestion.Core.Providers
{
    public interface ITurnosApiProvider : ITurnosProvider
    {
    }
}
