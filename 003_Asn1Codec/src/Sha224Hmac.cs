/*
 * HMAC over SHA-224, built by HashProvider with a 64-byte block.
 */
namespace Asn1Codec
{
internal sealed class Sha224Hmac : HashProvider
{
    public Sha224Hmac() : this(default(byte[]))
    {
    }

    public Sha224Hmac(byte[] key) : base("SHA224", key)
    {
    }
}
}
