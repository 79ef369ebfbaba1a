/*
 * Combines IProvider, KeyInfo and IKeyProvider and adds a getter that returns one BigNumber2.
 */
namespace Asn1Codec
{
    using System.Runtime.CompilerServices;

    internal interface IFactory : IProvider, KeyInfo, IKeyProvider
    {
        BigNumber2 GetX();
    }
}
