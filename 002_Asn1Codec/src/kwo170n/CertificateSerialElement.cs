using System.Security.Cryptography.X509Certificates;

namespace kwo170n
{
    /// <summary>
    /// Element held in IssuerAndSerialNumberElement after the name.
    /// </summary>
    internal sealed class CertificateSerialElement : IntegerBytesElement
    {
        public CertificateSerialElement()
        {
        }
    }
}
