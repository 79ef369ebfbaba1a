using System.Security.Cryptography;
using System.Text;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using StringBuilder = System.Text.StringBuilder;

namespace kwo170n
{
    /// <summary>
    /// Object identifier element whose decoded value is read through its P flag in AttributeTypeAndValueElement.
    /// </summary>
    internal sealed class AttributeTypeIdentifier : ObjectIdentifierElement
    {
        public AttributeTypeIdentifier()
        {
        }
        //
        internal sealed class F
        {
            internal F() { }
            //
            internal uint[] m;
        }
    }
}
