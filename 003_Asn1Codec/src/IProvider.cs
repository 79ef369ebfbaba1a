/*
 * Declares one getter that returns the IFetcher exposing the P, Q and G values.
 */
namespace Asn1Codec
{
    using System.Runtime.CompilerServices;

    internal interface IProvider
    {
        IFetcher GetParams();
    }
}
