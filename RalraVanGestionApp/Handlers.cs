using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using PhoneStandIn;
using RalraVan.Gestion.Core.Enums;
using RalraVan.Gestion.Core.Handlers;
using RalraVan.Gestion.UI.Handlers;
using Xamarin.Essentials;

namespace RalraVan.Gestion.App
{
    /// <summary>
    /// The device's id, made once and kept on the device so it stays the same across restarts.
    /// </summary>
    public class DeviceInfoHandler : IDeviceInfoHandler
    {
        public string DeviceId
        {
            get
            {
                var path = Path.Combine(DeviceStandIn.Folder, "device-id");
                if (!File.Exists(path))
                {
                    Directory.CreateDirectory(DeviceStandIn.Folder);
                    File.WriteAllText(path, Guid.NewGuid().ToString("N").Substring(0, 16));
                }
                return File.ReadAllText(path);
            }
        }
    }

    /// <summary>
    /// Saves a URL's content as folder/fileName in the device's storage and tells whether it was saved.
    /// </summary>
    public class DownloadHandler : IDownloadHandler
    {
        static readonly HttpClient httpClient = new HttpClient();

        public event EventHandler<DownloadEventArgs> OnFileDownloaded;

        public async Task DownloadFile(string url, string folder, string fileName)
        {
            bool saved = false;
            try
            {
                var directory = Path.Combine(DeviceStandIn.Folder, folder);
                Directory.CreateDirectory(directory);
                await File.WriteAllBytesAsync(Path.Combine(directory, fileName), await httpClient.GetByteArrayAsync(url));
                saved = true;
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine($"Download of {url} failed: {ex.Message}");
            }
            OnFileDownloaded?.Invoke(this, new DownloadEventArgs(saved));
        }
    }

    /// <summary>
    /// Local notifications on the phone's notification shade; Show replaces the one with the same id.
    /// </summary>
    public class NotificationHandler : INotificationHandler
    {
        public void Show(string title, string body, int id = 0)
        {
            lock (Phone.Notifications)
                Phone.Notifications[id] = (title, body);
        }

        public void Show(string title, string body, NotificationType notificationType) => Show(title, body);

        public void Cancel(int id)
        {
            lock (Phone.Notifications)
                Phone.Notifications.Remove(id);
        }
    }

    /// <summary>
    /// This phone's camera writes no EXIF rotation, so the picture is kept as it is.
    /// </summary>
    public class ImageHandler : IImageHandler
    {
        public Stream FixOrientation(Stream stream) => stream;
    }

    /// <summary>
    /// The phone has no on-screen keyboard to hide.
    /// </summary>
    public class ForceKeyboardDismissalHandler : IForceKeyboardDismissalHandler
    {
        public void DismissKeyboard()
        {
        }
    }
}
