namespace kwo170n
{
    /// <summary>
    /// The private-key OCTET STRING of the PKCS#8 key info PrivateKeyInfoElement (its users set and read t, the
    /// encoded key); written from its callers, nothing of its own beside OctetString.
    /// </summary>
    internal sealed partial class PrivateKeyOctetString : OctetString
    {
    }
}
