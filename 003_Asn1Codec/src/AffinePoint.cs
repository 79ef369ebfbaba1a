/*
 * Represents a curve point by two coordinates, with one shared Infinity instance whose coordinates
 * are both null. Infinity is recognised only by reference, while equality and hashing for other
 * points compare the coordinate values.
 */
using System;

namespace Asn1Codec
{
	internal sealed class AffinePoint
	{
		private AffinePoint()
		{
			affineY = null;
			affineX = null;
		}
		
		public AffinePoint(BigNumber2 x, BigNumber2 y)
		{
			// Only the private constructor leaves coordinates null, so Infinity is the one point
			// without them.
			bool flag = x == null || y == null;
			if (flag)
			{
				throw new NullReferenceException("Affine coordinate x or y is null");
			}
			affineX = x;
			affineY = y;
		}
		
		public BigNumber2 GetX()
		{
			return affineX as BigNumber2;
		}
		
		public BigNumber2 GetY()
		{
			return affineY as BigNumber2;
		}
		
		public override bool Equals(object obj)
		{
			bool result;
			if (obj == null)
			{
				result = false;
			}
			else if (obj == this)
			{
				result = true;
			}
			else if (this == AffinePoint.Infinity)
			{
				result = false;
			}
			else if (obj.GetType() != base.GetType())
			{
				result = false;
			}
			else if (!this.affineX.Equals(((AffinePoint)obj).affineX))
			{
				result = false;
			}
			else if (!this.affineY.Equals(((AffinePoint)obj).affineY))
			{
				result = false;
			}
			else
			{
				result = true;
			}
			return result;
		}
		
		public override int GetHashCode()
		{
			// Infinity hashes to 0, which keeps hashing away from its null coordinates.
			bool flag = this == AffinePoint.Infinity;
			int result;
			if (flag)
			{
				result = 0;
			}
			else
			{
				result = this.affineX.GetHashCode() << 5 + this.affineY.GetHashCode();
			}
			return result;
		}
		
		public static readonly AffinePoint Infinity = new AffinePoint();
		
		private BigNumber2 affineX = null;
		
		private BigNumber2 affineY = null;
	}
}
