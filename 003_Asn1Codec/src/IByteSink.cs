/*
 * Declares one method that takes a byte range as an array, an offset and a count.
 */
namespace Asn1Codec
{
    using System.Runtime.CompilerServices;

    internal interface IByteSink
    {
        void WriteSafely(byte[] data, int offset, int count);
    }
}
