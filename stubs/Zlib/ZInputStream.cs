// Stand-in for the zlib.NET library (ComponentAce.Compression.Libs.zlib), which NuGet does not
// serve: only the members ProtocolBase uses, handing on to System.IO.Compression.ZLibStream.
using System.IO;
using System.IO.Compression;

namespace ComponentAce.Compression.Libs.zlib
{
    /// <summary>
    /// Reads a zlib stream inflated, one byte at a time; Close (inherited) closes the input too.
    /// </summary>
    public class ZInputStream : BinaryReader
    {
        public ZInputStream(Stream input)
            : base(new ZLibStream(input, CompressionMode.Decompress))
        {
        }

        /// <summary>
        /// The next inflated byte, or -1 at the end.
        /// </summary>
        public override int Read()
        {
            return BaseStream.ReadByte();
        }
    }
}
