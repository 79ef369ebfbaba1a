using System;
using System.Security.Cryptography;

namespace kwo170n
{
    /// <summary>
    /// SET whose entries must all be RBj; decoded entries are created as RBj too.
    /// </summary>
    internal sealed class ROE : SetOfElement
    {
        public ROE()
        {
			x = 49;
        }
        //
        public override void GF(RdF b)
        {
            RdF c = new RdF();
            for (int e = 0; e < K.v(); e++)
            {
                if (!(K.r(e) is RBj))
                {
                    throw new RjR(222, "Type validation error in SetOfAttributeValues.");
                }
                ((RBj)K.r(e)).GF(c);
            }
            //
            c.Hc(x);
            b.HY(c.Jt());
        }
        //
        protected internal override BerElement jF()
        {
            BerElement n = new RBj();
            return n;
        }
    }
}
