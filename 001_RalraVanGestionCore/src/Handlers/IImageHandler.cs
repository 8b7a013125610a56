/*
 * Takes an image stream and returns a stream with corrected orientation.
 */
using System.IO;

namespace RalraVan.Gestion.Core.Handlers
{
    public interface IImageHandler
    {
        Stream FixOrientation(Stream stream);
    }
}
