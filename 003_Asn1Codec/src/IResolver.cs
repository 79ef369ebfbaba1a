/*
 * Declares one getter that returns EcDomainParameters.
 */
namespace Asn1Codec
{
    using System.Runtime.CompilerServices;

    internal interface IResolver
    {
        EcDomainParameters GetDomainParameters();
    }
}
