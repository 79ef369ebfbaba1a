using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using StringBuilder = System.Text.StringBuilder;

namespace kwo170n
{
    /// <summary>
    /// Generic element subtype with no behavior of its own.
    /// </summary>
    internal sealed class EncryptedKeyElement : OctetString
    {
        public EncryptedKeyElement()
        {
        }
    }
}
