using System.Security.Cryptography;
using System.Text;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using StringBuilder = System.Text.StringBuilder;

namespace kwo170n
{
    /// <summary>
    /// Object identifier element whose decoded value is read through its P flag in ROk.
    /// </summary>
    internal sealed class RBZ : ObjectIdentifierElement
    {
        public RBZ()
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
