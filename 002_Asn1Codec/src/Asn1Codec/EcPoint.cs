/*
 * Holds an affine point with two non-null coordinates. A single shared Infinity instance has null
 * coordinates and is told apart by reference.
 */
using System;

namespace Asn1Codec
{
    internal sealed class EcPoint
    {
        /// <summary>
        /// This is the only point with null coordinates, because the public constructor refuses
        /// nulls; code detects infinity by comparing against this instance.
        /// </summary>
        public static readonly EcPoint Infinity = new EcPoint();

        private BigNumber x;
        private BigNumber y;

        private EcPoint()
        {
            x = null;
            y = null;
        }

        public EcPoint(BigNumber x, BigNumber y)
        {
            if (x == null || y == null)
            {
                throw new NullReferenceException("Affine coordinate x or y is null");
            }
            this.x = x;
            this.y = y;
        }

        public BigNumber GetX()
        {
            return x;
        }

        public BigNumber GetY()
        {
            return y;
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
            // Infinity equals only itself, and that case already returned true above. Any other
            // comparison made on Infinity is therefore false before its null coordinates are read.
            if (ReferenceEquals(this, Infinity))
            {
                return false;
            }
            if (obj.GetType() != GetType())
            {
                return false;
            }
            EcPoint other = (EcPoint)obj;
            return x.Equals(other.x) && y.Equals(other.y);
        }

        public override int GetHashCode()
        {
            if (object.Equals(this, Infinity))
            {
                return 0;
            }
            return x.GetHashCode() << 5 + y.GetHashCode();
        }
    }
}
