/*
 * Captures or picks media through the Media plugin and returns the plugin's MediaFile, or null
 * when capture cannot start. Each public entry point hands off to a private method that follows
 * the same steps: initialize the plugin, check and if needed request permissions, check device
 * capability, then open the camera, gallery or video recorder. If a check fails, the user sees a
 * translated alert and the method returns null instead of throwing. FixImageOrientationIfNeeded is
 * separate: on iOS it rewrites a captured photo in place with the stream the image handler
 * returns.
 */
using System;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Plugin.Media;
using Plugin.Media.Abstractions;
using RalraVan.Gestion.Core.Enums;
using RalraVan.Gestion.Core.Handlers;
using RalraVan.Gestion.Core.Helpers.Logger;
using RalraVan.Gestion.Core.Models;
using Xamarin.Essentials;
using static Plugin.Media.CrossMedia;

namespace RalraVan.Gestion.Core.Helpers
{
    public class MediaHelper : IMediaHelper
    {
        private readonly IImageHandler imageHandler;
        private readonly ITranslatorHelper translatorHelper;
        private readonly IUserDialogs userDialogs;

        public MediaHelper(IUserDialogs userDialogs, IImageHandler imageHandler, ITranslatorHelper translatorHelper)
        {
            this.imageHandler = imageHandler;
            this.translatorHelper = translatorHelper;
            this.userDialogs = userDialogs;
        }

        /// <summary>
        /// The camera path names the file "{fileName}.jpg" and allows cropping. The gallery path
        /// ignores fileName and passes on only the size and quality. Callers must handle a null
        /// result when permissions or device support are missing.
        /// </summary>
        public Task<MediaFile> LoadImageFromSourceAsync(ImageSource source, string fileName, PhotoSize photoSize = PhotoSize.Full, int compressionQuality = 100)
        {
            switch (source)
            {
                case ImageSource.Camera:
                    // RotateImage is requested only when running on iOS; other platforms get the
                    // image as the camera stores it.
                    return TakePictureAsync(fileName, new StoreCameraMediaOptions { Name = $"{fileName}.jpg", PhotoSize = photoSize, RotateImage = DeviceInfo.Platform == DevicePlatform.iOS, CompressionQuality = compressionQuality, AllowCropping = true });

                case ImageSource.Gallery:
                    return LoadImageFromGalleryAsync(new PickMediaOptions { PhotoSize = photoSize, CompressionQuality = compressionQuality });

                default:
                    // Any enum value other than Camera or Gallery throws, with the value's name
                    // put into the translated message.
                    throw new NotImplementedException(string.Format(translatorHelper.GetString("ThereIsNoImplementationForThisSourceX"), source.ToString()));
            }
        }

        /// <summary>
        /// Returns null, after showing an alert, when camera or storage permission is refused or
        /// the device cannot record video.
        /// </summary>
        public Task<MediaFile> RecordVideoAsync(string fileName, TimeSpan desiredLength, VideoQuality quality = VideoQuality.Medium, int compressionQuality = 100)
        {
            return RecordNewVideoAsync(fileName, desiredLength, quality, compressionQuality);
        }

        /// <summary>
        /// Does nothing outside iOS. The original stream is fully read and disposed before the same
        /// path is reopened with FileMode.Create. That order matters because Create truncates the
        /// file, so writing first would destroy the source.
        /// </summary>
        public void FixImageOrientationIfNeeded(MediaFile file)
        {
            if (DeviceInfo.Platform == DevicePlatform.iOS)
            {
                // Starts as Stream.Null so the finally block can always call Dispose, even if
                // GetStream or FixOrientation throws before a real stream is assigned.
                System.IO.Stream fixedImage = System.IO.Stream.Null;
                try
                {
                    using (var originalImage = file.GetStream())
                    {
                        fixedImage = imageHandler.FixOrientation(originalImage);
                    }
                    using (var fileStream = new System.IO.FileStream(file.Path, System.IO.FileMode.Create))
                    {
                        // Rewinds the handler's stream so CopyTo starts at the first byte,
                        // whatever position the handler left it at.
                        fixedImage.Position = 0;
                        fixedImage.CopyTo(fileStream);
                    }
                }
                finally
                {
                    fixedImage.Dispose();
                }
            }
        }

        /// <summary>
        /// Current.Initialize is awaited before IsCameraAvailable and IsTakePhotoSupported are
        /// read. Because the || chain short-circuits, permissions are requested before device
        /// capability is checked.
        /// </summary>
        private async Task<MediaFile> TakePictureAsync(string fileName, StoreCameraMediaOptions customStoreCameraMediaOptions = null)
        {
            await Current.Initialize();

            if (!await CheckCameraPermission() || !Current.IsCameraAvailable || !Current.IsTakePhotoSupported)
            {
                userDialogs.Alert(translatorHelper.GetString("TheCameraCouldNotBeOpened"), translatorHelper.GetString("ApplicationName"), translatorHelper.GetString("Ok"));
                return null;
            }

            // The public path always supplies options; this fallback only sets the file name.
            var storeOptions = customStoreCameraMediaOptions ??
                    new StoreCameraMediaOptions { Name = $"{fileName}.jpg" };

            Logger.Logger.Track($"Showing Camera");

            return await Current.TakePhotoAsync(storeOptions);
        }

        private async Task<MediaFile> LoadImageFromGalleryAsync(PickMediaOptions customPickMediaOptions = null)
        {
            await Current.Initialize();

            // Only permissions are checked here; there is no capability check as on the camera
            // path.
            if (!await CheckGalleryPermission())
            {
                userDialogs.Alert(translatorHelper.GetString("TheGalleryCouldNotBeOpened"), translatorHelper.GetString("ApplicationName"), translatorHelper.GetString("Ok"));
                return null;
            }

            Logger.Logger.Track($"Showing Image Gallery");

            // The options object is passed through as given, so a null argument reaches the plugin
            // unchanged.
            return await Current.PickPhotoAsync(customPickMediaOptions);
        }

        private async Task<MediaFile> RecordNewVideoAsync(string fileName, TimeSpan desiredLength, VideoQuality quality, int compressionQuality)
        {
            await Current.Initialize();

            // Video uses the camera and storage-write check; the microphone is not requested on
            // this path.
            if (!await CheckCameraPermission() || !Current.IsCameraAvailable || !Current.IsTakeVideoSupported)
            {
                userDialogs.Alert(translatorHelper.GetString("VideoCouldNotBeRecorded"), translatorHelper.GetString("ApplicationName"), translatorHelper.GetString("Ok"));
                return null;
            }

            Logger.Logger.Track($"Recording video");

            // The file gets an .mp4 extension, and desiredLength is handed to the plugin as the
            // requested recording length.
            var storeVideoOptions = new StoreVideoOptions
            {
                Name = $"{fileName}.mp4",
                CompressionQuality = compressionQuality,
                Quality = quality,
                DesiredLength = desiredLength
            };

            return await Current.TakeVideoAsync(storeVideoOptions);
        }

        /// <summary>
        /// If either permission is missing, both are requested again, in a fixed order: camera
        /// first, then storage write. The result is true only if both end up Granted, so a single
        /// denial makes the caller show its alert.
        /// </summary>
        private async Task<bool> CheckCameraPermission()
        {
            var cameraStatus = await Permissions.CheckStatusAsync<Permissions.Camera>();
            var storageStatus = await Permissions.CheckStatusAsync<Permissions.StorageWrite>();

            if (cameraStatus != PermissionStatus.Granted || storageStatus != PermissionStatus.Granted)
            {
                cameraStatus = await Permissions.RequestAsync<Permissions.Camera>();
                storageStatus = await Permissions.RequestAsync<Permissions.StorageWrite>();
            }

            return cameraStatus == PermissionStatus.Granted && storageStatus == PermissionStatus.Granted;
        }

        /// <summary>
        /// Same pattern as the camera check, using Photos and StorageRead; true only when both are
        /// granted after the optional request.
        /// </summary>
        private async Task<bool> CheckGalleryPermission()
        {
            var photoStatus = await Permissions.CheckStatusAsync<Permissions.Photos>();
            var storageStatus = await Permissions.CheckStatusAsync<Permissions.StorageRead>();

            if (photoStatus != PermissionStatus.Granted || storageStatus != PermissionStatus.Granted)
            {
                photoStatus = await Permissions.RequestAsync<Permissions.Photos>();
                storageStatus = await Permissions.RequestAsync<Permissions.StorageRead>();
            }

            return photoStatus == PermissionStatus.Granted && storageStatus == PermissionStatus.Granted;
        }

        /// <summary>
        /// Same pattern using Microphone and StorageWrite: both are requested if either is missing,
        /// and true only when both are granted.
        /// </summary>
        private async Task<bool> CheckMicPermission()
        {
            var micStatus = await Permissions.CheckStatusAsync<Permissions.Microphone>();
            var storageStatus = await Permissions.CheckStatusAsync<Permissions.StorageWrite>();

            if (micStatus != PermissionStatus.Granted || storageStatus != PermissionStatus.Granted)
            {
                micStatus = await Permissions.RequestAsync<Permissions.Microphone>();
                storageStatus = await Permissions.RequestAsync<Permissions.StorageWrite>();
            }

            return micStatus == PermissionStatus.Granted && storageStatus == PermissionStatus.Granted;
        }
    }
}
