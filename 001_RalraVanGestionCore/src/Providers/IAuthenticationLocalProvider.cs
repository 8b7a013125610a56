/*
 * Adds no members; a separate type over IAuthenticationProvider for its Local implementation.
 */
namespace RalraVan.Gestion.Core.Providers
{
    public interface IAuthenticationLocalProvider : IAuthenticationProvider
    {
    }
}
