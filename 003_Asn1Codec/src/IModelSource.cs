/*
 * Combines KeyData2, IKeyProvider and IResolver and adds a getter that returns an EcPoint W.
 */
namespace Asn1Codec
{
    using System.Runtime.CompilerServices;

    internal interface IModelSource : KeyData2, IKeyProvider, IResolver
    {
        EcPoint GetW();
    }
}
