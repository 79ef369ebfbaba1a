/*
 * Describes a prime field by its modulus p, which must be positive, and reports the field's size
 * as the bit length of p. EcCurve reads p from it to bound the curve coefficients.
 */
using System;

namespace Asn1Codec
{
    internal sealed class PrimeField : ICountNode
    {
        private BigNumber p = null;

        public PrimeField(BigNumber p)
        {
            if (p == null)
            {
                throw new NullReferenceException("P is null");
            }
            if (p.Signum() != 1)
            {
                throw new ArgumentException("P is not positive");
            }
            this.p = p;
        }

        /// <summary>
        /// For p = 23, which is 10111 in binary, this returns 5.
        /// </summary>
        public int GetCount()
        {
            return p.BitLength();
        }

        public BigNumber GetP()
        {
            return p;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
            {
                return false;
            }
            if (ReferenceEquals(this, obj))
            {
                return true;
            }
            if (obj.GetType() != GetType())
            {
                return false;
            }
            // Fields are equal when their moduli are equal, and the hash below is p's own hash,
            // which keeps the two consistent.
            return p.Equals(((PrimeField)obj).p);
        }

        public override int GetHashCode()
        {
            return p.GetHashCode();
        }
    }

    internal interface ICountNode {
        int GetCount();
    }
}
