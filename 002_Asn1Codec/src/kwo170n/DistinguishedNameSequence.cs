using System;
using System.Security.Cryptography.X509Certificates;

namespace kwo170n
{
    /// <summary>
    /// Full distinguished name: a SEQUENCE of RelativeDistinguishedNameElement components, in order.
    /// </summary>
    internal sealed class DistinguishedNameSequence : CollectionElement
    {
        public DistinguishedNameSequence()
        {
			x = 48;
        }
        //
        public override void GF(BerEncodingBuffer b)
        {
            BerEncodingBuffer c = new BerEncodingBuffer();
            for (int e = 0; e < K.v(); e++)
            {
                if (!(K.r(e) is RelativeDistinguishedNameElement))
                {
                    throw new CodedException(222, "Type validation error in RDNSequence.");
                }
                ((RelativeDistinguishedNameElement)K.r(e)).GF(c);
            }
            //
            c.Hc(x);
            b.HY(c.Jt());
        }
        //
        protected internal override BerElement jF()
        {
            return new RelativeDistinguishedNameElement();
        }
    }
}
