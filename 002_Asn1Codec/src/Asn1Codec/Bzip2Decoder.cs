using System.IO;
using Org.BouncyCastle.Utilities.Bzip2;

namespace Asn1Codec
{
    /// <summary>
    /// The bzip2 decoder (zip method 12, OpenPGP compression algorithm 3).
    /// </summary>
    internal sealed partial class Bzip2Decoder
    {
        /// <summary>
        /// The decompressed data of input, which starts at the "BZh" signature.
        /// </summary>
        internal Stream Open(Stream input)
        {
            return new CBZip2InputStream(input);
        }
    }
}
