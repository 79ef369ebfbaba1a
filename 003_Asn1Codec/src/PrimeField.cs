/*
 * Wraps a prime modulus for a curve field and accepts only a non-null P for which P.N() returns 1.
 * Equality and hashing both use the prime alone, so two instances with equal primes are equal and
 * hash alike.
 */
using System;

namespace Asn1Codec
{
	internal sealed class PrimeField : ICounter
	{
		public PrimeField(BigNumber2 P)
		{
			bool flag = P == null;
			if (flag)
			{
				throw new NullReferenceException("P is null");
			}
			flag = P.N() != 1;
			if (flag)
			{
				throw new ArgumentException("P is not positive");
			}
			prime = P;
		}
		
		public int GetFieldSize()
		{
			return prime.O();
		}
		
		public BigNumber2 GetPrime()
		{
			return prime as BigNumber2;
		}
		
		/// <summary>
		/// The same runtime type is required, so only another PrimeField can match.
		/// </summary>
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
			else if (obj.GetType() != base.GetType())
			{
				result = false;
			}
			else
			{
				result = prime.Equals(((PrimeField)obj).prime);
			}
			return result;
		}
		
		public override int GetHashCode()
		{
			int hash = prime.GetHashCode();
			return hash;
		}
		
		private BigNumber2 prime = null;
	}
}
