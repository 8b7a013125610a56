/*
 * Captures media through the Plugin.Media abstractions: a photo from the camera or gallery, or a
 * video of a requested length, each returned as a MediaFile.
 */
using Plugin.Media.Abstractions;
using RalraVan.Gestion.Core.Enums;
using System;
using System.Threading.Tasks;

namespace RalraVan.Gestion.Core.Helpers
{
    public interface IMediaHelper
    {
        Task<MediaFile> LoadImageFromSourceAsync(ImageSource source, string fileName, PhotoSize photoSize = PhotoSize.Full, int compressionQuality = 100);
        Task<MediaFile> RecordVideoAsync(string fileName, TimeSpan desiredLength, VideoQuality quality = VideoQuality.Medium, int compressionQuality = 100);
        /// <summary>
        /// Orientation correction is separate from loading, so callers can apply it to a file
        /// already obtained.
        /// </summary>
        void FixImageOrientationIfNeeded(MediaFile file);
    }
}
