/*
 * Declares id-tagged begin, data and end callbacks, where data carries a position, a percent and
 * bytes, plus an error callback.
 */
namespace Asn1Codec
{
    using System.Runtime.CompilerServices;

    internal interface IEntryReader
    {
        void OnError(int code, string message);
        void OnBegin(int id);
        void OnData(int id, long position, int percent, byte[] data);
        void OnEnd(int id);
    }
}
