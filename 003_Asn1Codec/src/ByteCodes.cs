/*
 * HMAC over SHA-1, built by HashProvider with a 64-byte block and an optional key.
 */
namespace Asn1Codec
{
internal sealed class ByteCodes : HashProvider
{
    internal static byte[] SharedBytes;
    public ByteCodes() : this(default(byte[]))
    {
    }

    public ByteCodes(byte[] key) : base("SHA1", key)
    {
    }
}
}
