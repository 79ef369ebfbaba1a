using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using StringBuilder = System.Text.StringBuilder;

namespace kwo170n
{
    /// <summary>
    /// Object identifier element; its dotted text is read from R after a successful decode.
    /// </summary>
    internal sealed partial class CertIdElement : ObjectIdentifierElement
    {
        public CertIdElement()
        {
        }
        //
    }
}
