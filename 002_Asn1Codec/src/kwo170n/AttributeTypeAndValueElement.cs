using System.Security.Cryptography.X509Certificates;

namespace kwo170n
{
    /// <summary>
    /// Attribute type and value pair inside a distinguished name component.
    /// </summary>
    internal sealed class AttributeTypeAndValueElement : BerElement
    {
        public AttributeTypeAndValueElement()
        {
			x = 48;
            // The value may be of any tag, so its expected tag is not fixed.
            V.B(false);
        }
        //
        public override void GF(BerEncodingBuffer b)
        {
            BerEncodingBuffer c = new BerEncodingBuffer();
            q.GF(c);
            V.GF(c);
            // ta appears to close this pair as a SEQUENCE, unlike the Hc(x) calls used by sibling
            // types.
            c.ta();
            b.HY(c.Jt());
        }
        //
        protected internal override int Yc(byte[] b, int c)
        {
            c = q.Ye(b, c);
            if (!q.P)
            {
                return c;
            }
            //
            c = V.Ye(b, c);
            if (!V.P)
            {
                return c;
            }
            // Called once the value decodes, as AlgorithmIdentifierElement does after reading its parameters.
            V.v();
            c = E(b, c);   // Just ignore it
            return c;
        }
        //
        internal AttributeTypeIdentifier q = new AttributeTypeIdentifier();
        internal BerElement V = new BerElement();
    }
}
