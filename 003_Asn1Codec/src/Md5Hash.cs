/*
 * HMAC over MD5, built by HashProvider with a 64-byte block.
 */
namespace Asn1Codec
{
internal sealed class Md5Hash : HashProvider
{
    public Md5Hash() : this(default(byte[]))
    {
    }

    public Md5Hash(byte[] key) : base("MD5", key)
    {
    }
}
}
