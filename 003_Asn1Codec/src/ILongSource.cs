/*
 * Declares one getter that returns an input total as a long.
 */
namespace Asn1Codec
{
    using System.Runtime.CompilerServices;

    internal interface ILongSource
    {
        long GetTotalIn();
    }
}
