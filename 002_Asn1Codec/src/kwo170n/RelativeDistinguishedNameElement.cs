using System;
using System.Security.Cryptography;
using System.Text;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using StringBuilder = System.Text.StringBuilder;

namespace kwo170n
{
    /// <summary>
    /// One distinguished name component: a SET of AttributeTypeAndValueElement type and value pairs.
    /// </summary>
    internal sealed class RelativeDistinguishedNameElement : CollectionElement
    {
        public RelativeDistinguishedNameElement()
        {
			x = 49;
        }
        //
        public override void GF(BerEncodingBuffer b)
        {
            BerEncodingBuffer c = new BerEncodingBuffer();
            for (int e = 0; e < K.v(); e++)
            {
                if (!(K.r(e) is AttributeTypeAndValueElement))
                {
                    throw new CodedException(222, "Type validation error in RDNSequence.");
                }
                ((AttributeTypeAndValueElement)K.r(e)).GF(c);
            }
            c.Hc(x);
            b.HY(c.Jt());
        }
        //
        protected internal override BerElement jF()
        {
            return new AttributeTypeAndValueElement();
        }
    }
}
