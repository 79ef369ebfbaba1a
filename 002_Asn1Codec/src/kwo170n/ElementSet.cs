using System;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using StringBuilder = System.Text.StringBuilder;

namespace kwo170n
{
    /// <summary>
    /// SET of values that must all be BerElement; tag 49 is SET constructed.
    /// </summary>
    internal sealed class ElementSet : CollectionElement
    {
        public ElementSet()
        {
			x = 49;
        }
        //
        public override void GF(BerEncodingBuffer b)
        {
            BerEncodingBuffer c = new BerEncodingBuffer();
            for (int e = 0; e < K.v(); e++)
            {
                // Checks every entry before writing so a wrong type stops encoding with error 222.
                if (!(K.r(e) is BerElement))
                {
                    throw new CodedException(222, "Type validation error in SetOfAttributeValues.");
                }
                ((BerElement)K.r(e)).GF(c);
            }
            //
            c.Hc(x);
            b.HY(c.Jt());
        }
        //
        protected internal override BerElement jF()
        {
            return new BerElement();
        }
    }
}
