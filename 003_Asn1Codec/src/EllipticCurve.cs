/*
 * Describes a curve by its field, its coefficients a and b, and an optional seed. The constructor
 * rejects a null field or coefficient and, for a prime field, range-checks both coefficients
 * before storing anything. The field and seed sit in a holder object. The seed passes through
 * TextCodec3.CopyBytesOrEmpty both when stored and when returned, and a null seed stays null.
 */
using System;

namespace Asn1Codec
{
	internal sealed class EllipticCurve
	{
		public EllipticCurve(ICounter field, BigNumber2 a, BigNumber2 b, byte[] seed)
		{
			coefficientA = null;
			coefficientB = null;
			fieldHolder.B = null;
			bool flag = field == null;
			if (flag)
			{
				throw new NullReferenceException("field is null");
			}
			flag = a == null;
			if (flag)
			{
				throw new NullReferenceException("first coefficient is null");
			}
			flag = b == null;
			if (flag)
			{
				throw new NullReferenceException("second coefficient is null");
			}
			EllipticCurve.ValidateCoefficient(field, a, "first coefficient");
			EllipticCurve.ValidateCoefficient(field, b, "second coefficient");
			fieldHolder.T = field;
			coefficientA = a;
			coefficientB = b;
			fieldHolder.B = ((seed == null) ? null : (byte[])TextCodec3.CopyBytesOrEmpty(seed));
		}
		
		public ICounter GetField()
		{
			return fieldHolder.T as ICounter;
		}
		
		public BigNumber2 GetA()
		{
			return coefficientA as BigNumber2;
		}
		
		public BigNumber2 GetB()
		{
			return coefficientB as BigNumber2;
		}
		
		public byte[] GetSeed()
		{
			return (fieldHolder.B == null) ? null : (TextCodec3.CopyBytesOrEmpty(fieldHolder.B) as byte[]);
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
			else if (obj.GetType() != base.GetType())
			{
				result = false;
			}
			else
			{
				EllipticCurve other = (EllipticCurve)obj;
				// object.Equals on the two seed arrays falls back to the array's own Equals, which
				// is reference identity; two null seeds match each other.
				result = (object.Equals(fieldHolder.T, other.fieldHolder.T) && object.Equals(coefficientA, other.coefficientA) && coefficientB.Equals(other.coefficientB) && object.Equals(fieldHolder.B, other.fieldHolder.B));
			}
			return result;
		}
		
		public override int GetHashCode()
		{
			// Each part is shifted by a different amount before adding, and the seed adds only its
			// length: a 20-byte seed adds 20, and no seed adds 0.
			int hash = (fieldHolder.T.GetHashCode() << 6) + (coefficientA.GetHashCode() << 4) + (coefficientB.GetHashCode() << 2) + ((fieldHolder.B == null) ? 0 : fieldHolder.B.Length);
			return hash;
		}
		
		private static void ValidateCoefficient(ICounter fieldQ, BigNumber2 x, string name)
		{
			// Only prime fields are checked; for any other ICounter, both coefficients are
			// accepted as they are.
			bool flag = fieldQ is PrimeField;
			if (flag)
			{
				BigNumber2 P = ((PrimeField)fieldQ).GetPrime();
				// The "too large" check runs first and throws unless P.qF(x) returns 1. The
				// "negative" check then throws if x.N() is below 0.
				bool flag2 = (P.qF(x) != 1);
				if (flag2)
				{
					throw new ArgumentException(name + " is too large");
				}
				flag2 = (x.N() < 0);
				if (flag2)
				{
					throw new ArgumentException(name + " is negative");
				}
			}
		}
		
		private BigNumber2 coefficientA;
		
		private BigNumber2 coefficientB;
		
		private StringArrayList.FieldHolder fieldHolder = new StringArrayList.FieldHolder();
		
		internal sealed class CurveEntry
		{
			internal CurveEntry()
			{
			}

			internal BufferedStreamBase stream;

			internal string name;

			internal bool flag;

			internal int size;
		}
	}
}
