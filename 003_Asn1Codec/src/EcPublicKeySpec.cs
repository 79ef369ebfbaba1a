/*
 * Pairs a public point W with EC domain parameters, both kept in a holder object, after rejecting
 * null for either.
 */
using System;

namespace Asn1Codec
{
	internal sealed class EcPublicKeySpec : KeySpecBase
	{
		public EcPublicKeySpec(AffinePoint W, EcDomainParameters parameters)
		{
			bool flag = W == null;
			if (flag)
			{
				throw new NullReferenceException("W is null");
			}
			flag = parameters == null;
			if (flag)
			{
				throw new NullReferenceException("Params is null");
			}
			// The check is by reference, so only the shared AffinePoint.Infinity instance is
			// refused; any other point is accepted, whatever its coordinates.
			flag = W == AffinePoint.Infinity;
			if (flag)
			{
				throw new ArgumentException("W is ECPoint.POINT_INFINITY");
			}
			holder.Reader = W;
			holder.Writer = parameters;
		}
		
		public AffinePoint GetW()
		{
			return holder.Reader as AffinePoint;
		}
		
		public EcDomainParameters GetParams()
		{
			return holder.Writer as EcDomainParameters;
		}
		
		private SecondaryChannel.SessionContext holder = new SecondaryChannel.SessionContext();
	}
}
