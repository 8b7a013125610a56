/*
 * Holds two unrelated helpers: one appends a sequence to any IList one item at a time, and one
 * turns a gzip-compressed byte array into a UTF-8 string.
 */
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace RalraVan.Gestion.Core.Extensions
{
    public static class CollectionExtensions
    {
        /// <summary>
        /// A receiver typed as List&lt;T&gt; uses List's own AddRange instead, because instance
        /// methods win over extensions.
        /// </summary>
        public static void AddRange<TObject>(this IList<TObject> source, IEnumerable<TObject> newItems)
        {
            foreach (TObject item in newItems)
                source.Add(item);
        }

        public static string Decompress(this byte[] values)
        {
            using (var zipStream = new GZipStream(new MemoryStream(values), CompressionMode.Decompress))
            {
                byte[] buffer = new byte[4096];
                using (var memoryStream = new MemoryStream())
                {
                    int numberOfBytesRead;
                    // Reads up to 4096 bytes per pass until Read returns 0, which marks the end of
                    // the decompressed data.
                    do
                    {
                        numberOfBytesRead = zipStream.Read(buffer, 0, 4096);
                        if (numberOfBytesRead > 0)
                            memoryStream.Write(buffer, 0, numberOfBytesRead);

                    } while (numberOfBytesRead > 0);

                    return Encoding.UTF8.GetString(memoryStream.ToArray());
                }
            }
        }
    }
}
