/*
 * Declares stream operations: reads into a buffer range that return an int, sequenced sends,
 * packet resends, OpmlException error notices, reset, send abort and a host wake call.
 */
namespace Asn1Codec
{
    using System.Runtime.CompilerServices;

    internal interface IByteStream
    {
        int ReceiveDirect(byte[] buffer, int offset, int count);
        void SendWithSequence(byte[] buffer, int offset, int count, int sequence, int flags);
        void ResendPacket(byte[] packet);
        void NotifyError(OpmlException error);
        void Reset();
        void AbortSend(bool immediate);
        void WakeHost();
    }
}
