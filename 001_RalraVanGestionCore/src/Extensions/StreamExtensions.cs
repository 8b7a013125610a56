/*
 * Copies a stream from its current position to the end into a byte array and leaves the input
 * stream open.
 */
using System.IO;

namespace RalraVan.Gestion.Core.Extensions
{
    public static class StreamExtensions
    {
        public static byte[] ReadFully(this Stream input)
        {
            using (var ms = new MemoryStream())
            {
                input.CopyTo(ms);
                return ms.ToArray();
            }
        }
    }
}
