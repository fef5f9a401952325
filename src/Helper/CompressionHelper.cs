using System.IO;
using System.IO.Compression;

namespace ZalteTec.Helper
{
    /// <summary>
    /// Inflates the body of a WX reply, which the music service sends as raw deflate data.
    /// </summary>
    public static class CompressionHelper
    {
        public static byte[] DeCompress(byte[] data)
        {
            using (DeflateStream inflater = new DeflateStream(new MemoryStream(data), CompressionMode.Decompress))
            using (MemoryStream output = new MemoryStream())
            {
                inflater.CopyTo(output);
                return output.ToArray();
            }
        }
    }
}
