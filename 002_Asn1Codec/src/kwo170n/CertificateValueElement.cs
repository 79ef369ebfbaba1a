using System.Security.Cryptography;
using System.Text;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using StringBuilder = System.Text.StringBuilder;

namespace kwo170n
{
    /// <summary>
    /// Plain element type used as the content of the 1.2.840.113549.1.9.22.1 branch in CertBagElement.
    /// </summary>
    internal sealed class CertificateValueElement : OctetString
    {
        public CertificateValueElement()
        {
        }
    }
}
