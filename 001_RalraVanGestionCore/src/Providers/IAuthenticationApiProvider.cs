/*
 * Adds no members; a separate type over IAuthenticationProvider for its Api implementation.
 */
namespace RalraVan.Gestion.Core.Providers
{
    public interface IAuthenticationApiProvider : IAuthenticationProvider
    {
    }
}
