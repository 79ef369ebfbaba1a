/*
 * Declares two callbacks that each take a ByteBuffer2, one for reads and one for writes.
 */
namespace Asn1Codec
{
    using System.Runtime.CompilerServices;

    internal interface ISubscriber
    {
        void ReportRead(ByteBuffer2 buffer);
        void ReportWrite(ByteBuffer2 buffer);
    }
}
