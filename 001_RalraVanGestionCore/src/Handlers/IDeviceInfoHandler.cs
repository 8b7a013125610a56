/*
 * Exposes a read-only identifier for the device the app runs on.
 */
namespace RalraVan.Gestion.Core.Handlers
{
    public interface IDeviceInfoHandler
    {
        string DeviceId { get; }
    }
}
