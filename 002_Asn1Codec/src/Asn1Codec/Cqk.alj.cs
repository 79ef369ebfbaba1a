namespace Asn1Codec {
internal sealed partial class Cqk
{
    /// <summary>
    /// DefaultCryptoProvider2's keyed hash names; M is the list GetKeyedHashNames returns.
    /// </summary>
    internal sealed class alj
    {
        internal ObjectStack2 M;
    }
}
}
