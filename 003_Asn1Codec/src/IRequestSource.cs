/*
 * Combines KeyInfo, IKeyProvider and IResolver and adds a getter that returns a BigNumber2 S.
 */
namespace Asn1Codec
{
    using System.Runtime.CompilerServices;

    internal interface IRequestSource : KeyInfo, IKeyProvider, IResolver
    {
        BigNumber2 GetS();
    }
}
