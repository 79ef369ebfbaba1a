/*
 * Extends IByteSink with a setter that takes another IByteSink.
 */
namespace Asn1Codec
{
    using System.Runtime.CompilerServices;

    internal interface IBufferedOutput : IByteSink
    {
        void SetSink(IByteSink sink);
    }
}
