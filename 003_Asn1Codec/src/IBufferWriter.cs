/*
 * Declares a byte writer with single-byte and counted array writes, a flush call and a finishing
 * call.
 */
namespace Asn1Codec
{
    using System.Runtime.CompilerServices;

    internal interface IBufferWriter
    {
        void FinishWrite(bool flush);
        void Flush();
        void WriteByte(int value);
        void Write(byte[] data, int count);
    }
}
