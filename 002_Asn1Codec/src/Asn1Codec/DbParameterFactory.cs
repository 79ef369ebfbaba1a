/*
 * Object identifier type with only a default constructor; EncryptedContentInfo2 uses it for its
 * bag-type OID.
 */
using System.Data.Common;

namespace Asn1Codec
{
    internal sealed partial class DbParameterFactory : AsnObjectIdentifier
    {
        public DbParameterFactory()
        {
        }

    }
}
