/*
 * Represents an elliptic curve by its field, its coefficients a and b, and an optional seed. The
 * coefficients are checked against the field when the curve is built. The seed is copied on the
 * way in and on the way out, so callers never hold the stored array.
 */
using System;
using System.Linq;

namespace Asn1Codec
{
    internal sealed partial class EcCurve
    {
        private ICountNode field;
        private BigNumber a;
        private BigNumber b;
        private byte[] seed;

        public EcCurve(ICountNode field, BigNumber a, BigNumber b, byte[] seed)
        {
            if (field == null)
            {
                throw new NullReferenceException("field is null");
            }
            if (a == null)
            {
                throw new NullReferenceException("first coefficient is null");
            }
            if (b == null)
            {
                throw new NullReferenceException("second coefficient is null");
            }
            // The null checks above run first so that CheckCoefficient can use both values; the
            // range check applies only to prime fields.
            CheckCoefficient(field, a, "first coefficient");
            CheckCoefficient(field, b, "second coefficient");
            this.field = field;
            this.a = a;
            this.b = b;
            // A null seed stays null, and GetSeed then returns null rather than an empty array.
            if (seed != null)
            {
                this.seed = BufferHelper.Clone(seed);
            }
        }

        public ICountNode GetField()
        {
            return field;
        }

        public BigNumber GetA()
        {
            return a;
        }

        public BigNumber GetB()
        {
            return b;
        }

        public byte[] GetSeed()
        {
            return seed == null ? null : BufferHelper.Clone(seed);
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
            EcCurve other = (EcCurve)obj;
            // Seeds are compared by content, and two null seeds count as equal. b is called
            // directly because the constructor rules out a null b.
            return object.Equals(field, other.field)
                && object.Equals(a, other.a)
                && b.Equals(other.b)
                && (seed == null ? other.seed == null : other.seed != null && seed.SequenceEqual(other.seed));
        }

        public override int GetHashCode()
        {
            // Only the seed's length enters the hash, which stays consistent with Equals because
            // equal seeds have equal lengths.
            return (field.GetHashCode() << 6) + (a.GetHashCode() << 4) + (b.GetHashCode() << 2) + (seed == null ? 0 : seed.Length);
        }

        private static void CheckCoefficient(ICountNode field, BigNumber value, string name)
        {
            if (field is PrimeField)
            {
                BigNumber p = ((PrimeField)field).GetP();
                // Only a CompareTo result of exactly 1 passes, so the value must be below p. With
                // p = 23, a = 23 gives 0 and is rejected, while a = 22 is accepted. Negative
                // values then fail the next check, leaving 0 to p - 1.
                if (p.CompareTo(value) != 1)
                {
                    throw new ArgumentException(name + " is too large");
                }
                if (value.Signum() < 0)
                {
                    throw new ArgumentException(name + " is negative");
                }
            }
        }
    }
}
