/*
 * Reads and writes an AlgorithmIdentifier-style SEQUENCE: an object identifier followed by an
 * optional parameters element. Writing encodes the identifier and any present parameters into a
 * scratch buffer, then wraps them with tag 48, the BER SEQUENCE tag. Reading parses the identifier
 * first, then uses its value to choose a concrete element type for the parameters before parsing
 * them.
 */
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using StringBuilder = System.Text.StringBuilder;

namespace kwo170n
{
    internal class AlgorithmIdentifierElement : BerElement
    {
        public AlgorithmIdentifierElement()
        {
            A = new CH.w();
            x = new ObjectIdentifierElement();
            iha = new BerElement();
			A.o = false;
            base.x = 48;
            iha.B(false);
            iha.L(true);
        }
        //
        public override void GF(BerEncodingBuffer b)
        {
            // The children are encoded into their own buffer first so that the outer tag can be
            // added around their finished bytes before they are appended to b.
            BerEncodingBuffer c = new BerEncodingBuffer();
            x.GF(c);
            //
            if (iha.K())
            {
                iha.GF(c);
            }

            c.Hc(base.x);
            b.HY(c.Jt());
        }
        //
        protected internal override int Yc(byte[] b, int c)
        {
            c = x.Ye(b, c);
            // Parsing stops after the identifier if it failed, or if M is set and no room remains
            // past c.
            if (!(x.P && (!this.M || c + 1 < b.Length)))
            {
                return c;
            }
            //
            if (!A.o)
            {
                f(x.q + x.m, b, c);
            }
            //
            if (iha.K())
            {
                // The generic parameter element is replaced by one matching the identifier: PSS
                // and OAEP get their parameter structures, the EC public key identifier expects a
                // curve OID, and 1.2.840.113549.1.1.9 expects an octet string; any other
                // identifier keeps the generic element.
                if (x.R == "1.2.840.113549.1.1.10")
                {   // pss
                    iha = new PssParametersElement();
                }
                else
                if (x.R == "1.2.840.10045.2.1")
                {   // id-ecPublicKey - to read EC key
                    iha = new ObjectIdentifierElement();
                }
                else
                if (x.R == "1.2.840.113549.1.1.7")
                {
                    iha = new OaepParametersElement();
                }
                else
                if (x.R == "1.2.840.113549.1.1.9")
                {
                    iha = new OctetString();
                }
                c = iha.Ye(b, c);
                if (!iha.P)
                {
                    return c;
                }
                iha.v();
            }
            //
            c = E(b, c);
            return c;
        }
        //
        protected internal void f(int b, byte[] c, int e)
        {
            // When M is set, two zero bytes at e (an end-of-contents marker) mean no parameters
            // follow; otherwise the parameters are marked absent when b, the position after the
            // identifier, is at or beyond m.
            if (this.M)
            {
                if (B(c, e) == 0 && B(c, e + 1) == 0)
                {
                    iha.L(false);
                }
            }
            else
            if (b >= m)
            {
                iha.L(false);
            }
			AlgorithmIdentifierElement n = this;
			n.A.o = true;
        }
        //
        internal ObjectIdentifierElement x;
        public BerElement iha;
        private CH.w A;
    }
}
