using System.IO;

namespace SSTArchitectureBase.ExtensionMethods
{
    public static class StreamExtensions
    {
        /// <summary>The whole content of the stream, read from its start when it can seek.</summary>
        public static byte[] ToArray(this Stream stream)
        {
            if (stream is MemoryStream memoryStream)
                return memoryStream.ToArray();
            if (stream.CanSeek)
                stream.Position = 0;
            using (var copy = new MemoryStream())
            {
                stream.CopyTo(copy);
                return copy.ToArray();
            }
        }
    }
}
