/*
 * Declares callbacks for indexed, typed byte chunks with a length and a name, for errors, and for
 * completion.
 */
namespace Asn1Codec
{
    using System.Runtime.CompilerServices;

    internal interface IChunkWriter
    {
        void OnChunk(int index, int type, byte[] data, int length, string name);
        void OnError(int code, string message);
        void OnComplete();
    }
}
