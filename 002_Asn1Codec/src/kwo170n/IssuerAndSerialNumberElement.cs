using System.Security.Cryptography;
using System.Text;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using StringBuilder = System.Text.StringBuilder;

namespace kwo170n
{
    /// <summary>
    /// Issuer name followed by serial number, written in that order.
    /// </summary>
    internal sealed partial class IssuerAndSerialNumberElement : BerElement
    {
        public IssuerAndSerialNumberElement()
        {
			x = 48;
        }
        //
        public override void GF(BerEncodingBuffer b)
        {
            BerEncodingBuffer c = new BerEncodingBuffer();
            h.GF(c);
            A.GF(c);
            c.Hc(x);
            b.HY(c.Jt());
        }
        //
        protected internal override int Yc(byte[] b, int c)
        {
            c = h.Ye(b, c);
            if (!h.P)
            {
                return c;
            }
            //
            c = A.Ye(b, c);
            if (!A.P)
            {
                return c;
            }
            // Trailing elements after the serial are skipped.
            c = E(b, c);   // Just ignore it
            return c;
        }
        //
        internal DistinguishedNameElement h = new DistinguishedNameElement();
        internal CertificateSerialElement A = new CertificateSerialElement();
        //
    }
}
