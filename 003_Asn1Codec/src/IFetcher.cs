/*
 * Declares three getters, P, Q and G, each returning a BigNumber2.
 */
namespace Asn1Codec
{
    using System.Runtime.CompilerServices;

    internal interface IFetcher
    {
        BigNumber2 GetP();
        BigNumber2 GetQ();
        BigNumber2 GetG();
    }
}
