/*
 * Holds a pair of affine coordinates that cannot change after construction. M is a shared instance
 * whose coordinates are both null and that acts as a sentinel: M equals only itself and hashes to
 * 0. Other instances compare both coordinates with an object of the same runtime type. Note that
 * y() returns the constructor's x argument and P() its y argument.
 */
namespace kwo170n
{
	using System;

	internal sealed class RFM
	{
		public static readonly RFM M = new RFM();

		private RiR.BigNumberPair coordinates;

		private RFM()
		{
			this.coordinates = new RiR.BigNumberPair();
			object n = null;
			this.coordinates.i = n as Asn1Codec.BigNumber;
			object h = null;
			this.coordinates.w = h as Asn1Codec.BigNumber;
			this.coordinates.w = null;
			this.coordinates.i = null;
		}

		/// <summary>
		/// Both coordinates must be non-null. Only M, built through the private constructor,
		/// carries nulls.
		/// </summary>
		public RFM(Asn1Codec.BigNumber x, Asn1Codec.BigNumber y)
		{
			this.coordinates = new RiR.BigNumberPair();
			object n = null;
			this.coordinates.i = n as Asn1Codec.BigNumber;
			object h = null;
			this.coordinates.w = h as Asn1Codec.BigNumber;
			bool j = x != null && y != null;
			if (!j)
			{
				throw new System.NullReferenceException("Affine coordinate x or y is null");
			}
			object l = x;
			this.coordinates.i = l as Asn1Codec.BigNumber;
			object b = y;
			this.coordinates.w = b as Asn1Codec.BigNumber;
		}

		public Asn1Codec.BigNumber y()
		{
			object n = this.coordinates.i;
			return n as Asn1Codec.BigNumber;
		}

		public Asn1Codec.BigNumber P()
		{
			object n = this.coordinates.w;
			return n as Asn1Codec.BigNumber;
		}

		public override bool Equals(object obj)
		{
			bool n = obj == null;
			if (n)
			{
				return false;
			}
			// The reference check runs before the M test so that M.Equals(M) stays true.
			n = this == obj;
			if (n)
			{
				return true;
			}
			// From here on M equals no other instance.
			n = this == RFM.M;
			if (n)
			{
				return false;
			}
			n = obj.GetType() != this.GetType();
			if (n)
			{
				return false;
			}
			return EwT.t<object, object>(this.coordinates.i, ((RFM)obj).coordinates.i, 228, 217) && this.coordinates.w.Equals(((RFM)obj).coordinates.w);
		}

		public override int GetHashCode()
		{
			// Returning early keeps M's null coordinates away from HashCodeProxy.
			bool n = this == RFM.M;
			if (n)
			{
				return 0;
			}
			return HashCodeProxy.K<object>(this.coordinates.i, '\u026F', 564) << 5 + HashCodeProxy.K<object>(this.coordinates.w, '\u0309', 850);
		}

	}

}
