namespace kwo170n
{
    /// <summary>
    /// The private-key algorithm identifier of the PKCS#8 key info PrivateKeyInfoElement (its users set x.R and the
    /// parameters iha); written from its callers, nothing of its own beside AlgorithmIdentifierElement.
    /// </summary>
    internal sealed partial class PrivateKeyAlgorithmIdentifier : AlgorithmIdentifierElement
    {
    }
}
