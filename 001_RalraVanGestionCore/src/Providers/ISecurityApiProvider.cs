/*
 * Adds no members; a separate type over ISecurityProvider for its Api implementation.
 */
namespace RalraVan.Gestion.Core.Providers
{
    public interface ISecurityApiProvider : ISecurityProvider
    {
    }
}
