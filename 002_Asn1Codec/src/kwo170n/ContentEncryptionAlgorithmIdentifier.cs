using System.Security.Cryptography.X509Certificates;

namespace kwo170n
{
    /// <summary>
    /// Algorithm identifier subtype with no behavior of its own.
    /// </summary>
    internal sealed class ContentEncryptionAlgorithmIdentifier : AlgorithmIdentifierElement
    {
        public ContentEncryptionAlgorithmIdentifier()
        {
        }
    }
}
