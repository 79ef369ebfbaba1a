namespace Asn1Codec
{
    /// <summary>
    /// The XTEA cipher the default crypto provider creates for "xtea" and "blocktea": XteaCipher,
    /// whose cycles and variant the cipher component sets.
    /// </summary>
    internal sealed partial class SspiNativeMethods : XteaCipher
    {
    }
}
