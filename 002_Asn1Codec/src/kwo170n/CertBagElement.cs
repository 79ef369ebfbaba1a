using System;
using System.Security.Cryptography;
using System.Text;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using StringBuilder = System.Text.StringBuilder;

namespace kwo170n
{
    /// <summary>
    /// Sequence that pairs a content type identifier with its content; the
    /// 1.2.840.113549.1.9.22.1 type has its content read as an CertificateValueElement.
    /// </summary>
    internal sealed partial class CertBagElement : BerElement
    {
        public CertBagElement()
        {
            // 48 is the universal SEQUENCE tag with the constructed bit set.
            x = 48;
        }
        //
        public override void GF(BerEncodingBuffer b)
        {
            // Encodes the type identifier, then the content, into a scratch buffer so the outer
            // tag and length can wrap the finished bytes.
            BerEncodingBuffer c = new BerEncodingBuffer();
            y.GF(c);
            W.GF(c);
            c.Hc(x);
            b.HY(c.Jt());
        }
        //
        protected internal override int Yc(byte[] b, int c)
        {
            c = y.Ye(b, c);
            if (!y.P)
            {
                return c;
            }
            //
            if (y.R == "1.2.840.113549.1.9.22.1")
            {
                c = W.a(b, c, new CertificateValueElement());
                if (!W.P)
                {
                    return c;
                }
            }
            else
            {
                // Any other certificate type is read as it stands, so decoding goes on after it.
                BerElement other = new OctetString();
                other.B(false);
                c = W.a(b, c, other);
                if (!W.P)
                {
                    return c;
                }
            }
            //
            c = E(b, c);
            return c;
        }
        //
        internal CertIdElement y = new CertIdElement();
        internal ExplicitTaggedElement W = new ExplicitTaggedElement(160);
        //
        internal sealed class ajd
        {
            internal ajd() { }
            //
            internal string T;
            internal string B;
            internal int x;
            internal int L;
            internal int d;
            internal long u;
            internal long v;
            internal bool J;
            internal bool A;
            internal bool Y;
            internal bool q;
            internal long N;
            internal int C;
            internal int I;
            internal byte[] e;
            internal byte[] W;
            internal string M;
            internal int p;
            internal byte[] O;
        }
        //
        //
    }
}
