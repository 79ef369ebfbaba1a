using System;
using System.Security.Cryptography;

namespace kwo170n
{
    /// <summary>
    /// SET whose entries must all be AttributeElement; decoded entries are created as AttributeElement too.
    /// </summary>
    internal sealed class AttributeSetElement : CollectionElement
    {
        public AttributeSetElement()
        {
			x = 49;
        }
        //
        public override void GF(BerEncodingBuffer b)
        {
            BerEncodingBuffer c = new BerEncodingBuffer();
            for (int e = 0; e < K.v(); e++)
            {
                if (!(K.r(e) is AttributeElement))
                {
                    throw new CodedException(222, "Type validation error in SetOfAttributeValues.");
                }
                ((AttributeElement)K.r(e)).GF(c);
            }
            //
            c.Hc(x);
            b.HY(c.Jt());
        }
        //
        protected internal override BerElement jF()
        {
            return new AttributeElement();
        }
    }
}
