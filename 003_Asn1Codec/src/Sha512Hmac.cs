namespace Asn1Codec
{
/// <summary>
/// HMAC over SHA-512, built by HashProvider with a 128-byte block.
/// </summary>
internal sealed class Sha512Hmac : HashProvider
{
    public Sha512Hmac() : this(default(byte[]))
    {
    }

    public Sha512Hmac(byte[] key) : base("SHA512", key)
    {
    }
}
}
