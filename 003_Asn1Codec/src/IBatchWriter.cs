/*
 * Declares batch callbacks for byte chunks, name lists, entries, counts and an index. Handlers can
 * write into the bool[] arrays the caller passes, and the caller sees those writes.
 */
namespace Asn1Codec
{
    using System.Runtime.CompilerServices;

    internal interface IBatchWriter
    {
        void OnChunk(byte[] data, string name, long position, int length);
        void OnNames(string[] names, bool[] cancel);
        void OnEntry(string name, int index, int count, string value, bool[] cancel);
        void OnCount(int count, bool[] cancel);
        void OnIndex(int index);
    }
}
