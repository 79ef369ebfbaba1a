/*
 * Declares a running value that Update feeds with byte ranges and that can be read as bytes or as
 * a long.
 */
namespace Asn1Codec
{
    using System.Runtime.CompilerServices;

    internal interface IBlockSource
    {
        void Update(byte[] data, int offset, int count);
        byte[] GetChecksumBytes();
        long GetChecksum();
    }
}
