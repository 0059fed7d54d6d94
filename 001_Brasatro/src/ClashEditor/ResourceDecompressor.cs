/*
 * Copies everything the inflater yields into a growing memory buffer, then returns a copy of that
 * buffer as a new array.
 */
using System.IO;
using System.IO.Compression;

namespace ClashEditor
{
    /// <summary>
    /// Inflates a deflate-compressed embedded resource into its bytes.
    /// </summary>
    internal static class ResourceDecompressor
    {
        internal static byte[] Decompress(Stream stream)
        {
            // Disposing the inflater also closes the caller's stream.
            using (var inflater = new DeflateStream(stream, CompressionMode.Decompress))
            using (var bytes = new MemoryStream())
            {
                inflater.CopyTo(bytes);
                return bytes.ToArray();
            }
        }
    }
}
