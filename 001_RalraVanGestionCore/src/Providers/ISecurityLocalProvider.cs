/*
 * Adds no members; a separate type over ISecurityProvider for its Local implementation.
 */
namespace RalraVan.Gestion.Core.Providers
{
    public interface ISecurityLocalProvider : ISecurityProvider
    {
    }
}
