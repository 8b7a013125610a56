/*
 * Adds no members; a separate type over IAccountProvider for its Api implementation.
 */
namespace RalraVan.Gestion.Core.Providers
{
    public interface IAccountApiProvider : IAccountProvider
    {
    }
}
