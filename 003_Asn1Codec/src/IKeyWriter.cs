/*
 * Declares a single callback that reports an error code and a message.
 */
namespace Asn1Codec
{
    using System.Runtime.CompilerServices;

    internal interface IKeyWriter
    {
        void OnError(int code, string message);
    }
}
