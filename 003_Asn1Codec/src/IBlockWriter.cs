/*
 * Declares callbacks for named data blocks, for errors with a code and a message, and for
 * completion.
 */
namespace Asn1Codec
{
    using System.Runtime.CompilerServices;

    internal interface IBlockWriter
    {
        void OnBlock(byte[] data, string name, int length);
        void OnError(int code, string message);
        void OnComplete();
    }
}
