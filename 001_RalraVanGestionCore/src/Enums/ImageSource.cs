/*
 * Where an image comes from: camera capture or gallery.
 */
namespace RalraVan.Gestion.Core.Enums
{
    public enum ImageSource
    {
        Camera,
        Gallery
    }
}
