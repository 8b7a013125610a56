/*
 * Creates a provider of type T, the local one when localProvider is true.
 */
namespace RalraVan.Gestion.Core.Providers
{
    public interface IProviderFactory
    {
        T Create<T>( bool localProvider = false );
    }
}
