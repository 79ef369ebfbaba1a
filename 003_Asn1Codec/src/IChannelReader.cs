/*
 * Declares byte and range writes with auto-flush, finish and flush calls, along with named-entry
 * selection and lookup, rewind and a seek check.
 */
namespace Asn1Codec
{
    using System.Runtime.CompilerServices;

    internal interface IChannelReader
    {
        void SetAutoFlush(bool enabled);
        void Write(byte[] data, int offset, int count);
        void WriteByte(int value);
        void Finish();
        void Flush();
        void SetEntryName(string name);
        bool ContainsEntry(string name);
        void Rewind();
        bool CanSeek();
    }
}
