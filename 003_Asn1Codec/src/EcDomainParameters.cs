/*
 * Holds elliptic curve domain parameters: curve, generator G, order n and cofactor h. The
 * constructor checks all of them before storing anything, keeping the curve and cofactor in a
 * holder object and the rest in plain fields.
 */
using System;

namespace Asn1Codec
{
	internal sealed class EcDomainParameters
	{
		public EcDomainParameters(EllipticCurve curve, AffinePoint G, BigNumber2 n, int h)
		{
			bool flag = curve == null;
			if (flag)
			{
				throw new NullReferenceException("Curve is null");
			}
			flag = G == null;
			if (flag)
			{
				throw new NullReferenceException("G is null");
			}
			flag = n == null;
			if (flag)
			{
				throw new NullReferenceException("N is null");
			}
			// n passes only when n.N() returns exactly 1. h must be at least 1, so a cofactor of 0
			// or -1 throws ArgumentException.
			flag = n.N() != 1;
			if (flag)
			{
				throw new ArgumentException("N is not positive");
			}
			flag = h <= 0;
			if (flag)
			{
				throw new ArgumentException("H is not positive");
			}
			holder.config = curve;
			generator = G;
			order = n;
			holder.length = h;
		}
		
		public EllipticCurve GetCurve()
		{
			return holder.config as EllipticCurve;
		}
		
		public AffinePoint GetG()
		{
			return generator as AffinePoint;
		}
		
		public BigNumber2 GetN()
		{
			return order as BigNumber2;
		}
		
		public int GetH()
		{
			return holder.length;
		}
		
		private AffinePoint generator = null;
		
		private BigNumber2 order = null;
		
		private AesCipher2.CipherState holder = new AesCipher2.CipherState();
	}
}
