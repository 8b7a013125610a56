/*
 * Connection status, with Disconnected as the default value 0.
 */
namespace RalraVan.Gestion.Core.Providers
{
    public enum ConnectionType
    {
        Disconnected = 0,
        Connected = 1
    }
}
