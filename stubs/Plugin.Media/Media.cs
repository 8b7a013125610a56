// Stands in for Plugin.Media (camera and gallery): taking or picking copies the file MediaStandIn names, as a camera
// writes a new file, and returns it; no file set means the user cancelled (null).
using System;
using System.IO;
using System.Threading.Tasks;
using Plugin.Media.Abstractions;

namespace Plugin.Media
{
    public static class MediaStandIn
    {
        public static string PhotoFile { get; set; } = Environment.GetEnvironmentVariable("RALRAVAN_PHOTO");

        public static string VideoFile { get; set; } = Environment.GetEnvironmentVariable("RALRAVAN_VIDEO");
    }

    public static class CrossMedia
    {
        public static IMedia Current { get; } = new StandInMedia();
    }

    class StandInMedia : IMedia
    {
        /// <summary>
        /// This is always true here, whatever the machine has, whereas Plugin.Media reports whether
        /// the device has a camera.
        /// </summary>
        public bool IsCameraAvailable => true;

        public bool IsTakePhotoSupported => true;

        public bool IsTakeVideoSupported => true;

        public Task<bool> Initialize() => Task.FromResult(true);

        /// <summary>
        /// Of the options only Name is used; size, rotation, compression and cropping are ignored.
        /// The result is therefore a byte-for-byte copy of the source, whereas Plugin.Media resizes
        /// and compresses per these options.
        /// </summary>
        public Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options) => Copy(MediaStandIn.PhotoFile, options?.Name);

        public Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null) => Copy(MediaStandIn.PhotoFile, null);

        public Task<MediaFile> TakeVideoAsync(StoreVideoOptions options) => Copy(MediaStandIn.VideoFile, options?.Name);

        static Task<MediaFile> Copy(string source, string name)
        {
            if (string.IsNullOrEmpty(source))
                return Task.FromResult<MediaFile>(null);
            var dir = Path.Combine(Path.GetTempPath(), "ralravan-media");
            Directory.CreateDirectory(dir);
            name ??= Path.GetFileName(source);
            var path = Path.Combine(dir, name);
            for (var i = 1; File.Exists(path); i++)
                path = Path.Combine(dir, $"{Path.GetFileNameWithoutExtension(name)}_{i}{Path.GetExtension(name)}");
            File.Copy(source, path);
            return Task.FromResult(new MediaFile(path));
        }
    }
}

namespace Plugin.Media.Abstractions
{
    public interface IMedia
    {
        bool IsCameraAvailable { get; }
        bool IsTakePhotoSupported { get; }
        bool IsTakeVideoSupported { get; }
        Task<bool> Initialize();
        Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options);
        Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null);
        Task<MediaFile> TakeVideoAsync(StoreVideoOptions options);
    }

    public enum PhotoSize
    {
        Full
    }

    public enum VideoQuality
    {
        Medium
    }

    public class StoreCameraMediaOptions
    {
        public string Name { get; set; }
        public PhotoSize PhotoSize { get; set; }
        public bool RotateImage { get; set; }
        public int CompressionQuality { get; set; } = 100;
        public bool AllowCropping { get; set; }
    }

    public class StoreVideoOptions : StoreCameraMediaOptions
    {
        public VideoQuality Quality { get; set; }
        public TimeSpan DesiredLength { get; set; }
    }

    public class PickMediaOptions
    {
        public PhotoSize PhotoSize { get; set; }
        public int CompressionQuality { get; set; } = 100;
    }

    public class MediaFile
    {
        public MediaFile(string path)
        {
            Path = path;
        }

        public string Path { get; }

        public Stream GetStream() => File.OpenRead(Path);
    }
}
