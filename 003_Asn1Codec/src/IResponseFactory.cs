/*
 * Combines IProvider, KeyData2 and IKeyProvider and adds a getter that returns a BigNumber2 Y.
 */
namespace Asn1Codec
{
    using System.Runtime.CompilerServices;

    internal interface IResponseFactory : IProvider, KeyData2, IKeyProvider
    {
        BigNumber2 GetY();
    }
}
