using System;
using System.Security.Cryptography.X509Certificates;

namespace kwo170n
{
    /// <summary>
    /// Full distinguished name: a SEQUENCE of ROR components, in order.
    /// </summary>
    internal sealed class ROF : SetOfElement
    {
        public ROF()
        {
			x = 48;
        }
        //
        public override void GF(RdF b)
        {
            RdF c = new RdF();
            for (int e = 0; e < K.v(); e++)
            {
                if (!(K.r(e) is ROR))
                {
                    throw new RjR(222, "Type validation error in RDNSequence.");
                }
                ((ROR)K.r(e)).GF(c);
            }
            //
            c.Hc(x);
            b.HY(c.Jt());
        }
        //
        protected internal override BerElement jF()
        {
            BerElement n = new ROR();
            return n;
        }
    }
}
