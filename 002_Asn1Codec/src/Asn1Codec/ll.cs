using Org.BouncyCastle.Math;
using Org.BouncyCastle.Math.EC;

namespace Asn1Codec
{
	/// <summary>
	/// Field and point arithmetic of the elliptic curves, over BigNumber3 values: prime-field curves
	/// y^2 = x^3 + ax + b (field type 24577) and binary-field curves y^2 + xy = x^3 + ax^2 + b (24578,
	/// the "prime" then being the reduction polynomial). The point at infinity is a value of Length 0.
	/// The curve arithmetic is BouncyCastle's; the reduction id is not needed by it.
	/// </summary>
	internal sealed class ll
	{
		// compares two prime-field elements: -1, 0 or 1
		public static int w(BigNumber3 left, BigNumber3 right, BigNumber3 modulus)
		{
			return ToInteger(left).CompareTo(ToInteger(right));
		}

		// compares two binary-field elements: -1, 0 or 1
		public static int R(BigNumber3 left, BigNumber3 right, BigNumber3 modulus)
		{
			return ToInteger(left).CompareTo(ToInteger(right));
		}

		// whether (x, y) lies on the prime-field curve
		public static bool y(BigNumber3 x, BigNumber3 y, BigNumber3 curveA, BigNumber3 curveB, BigNumber3 modulus, int reductionId)
		{
			ECCurve curve = PrimeCurve(ToInteger(modulus), ToInteger(curveA), ToInteger(curveB));
			return curve.CreatePoint(ToInteger(x), ToInteger(y)).IsValid();
		}

		// whether (x, y) lies on the binary-field curve
		public static bool m(BigNumber3 x, BigNumber3 y, BigNumber3 curveA, BigNumber3 curveB, BigNumber3 modulus, int reductionId)
		{
			ECCurve curve = BinaryCurve(ToInteger(modulus), ToInteger(curveA), ToInteger(curveB));
			return curve.CreatePoint(ToInteger(x), ToInteger(y)).IsValid();
		}

		// scalar * (x, y) on the prime-field curve
		public static void H(BigNumber3 x, BigNumber3 y, BigNumber3 modulus, BigNumber3 curveA, BigNumber3 scalar, int reductionId, ref BigNumber3 resultX, ref BigNumber3 resultY)
		{
			ECPoint point = PrimePoint(x, y, modulus, curveA);
			SetResult(point == null ? null : point.Multiply(ToInteger(scalar)), resultX, resultY);
		}

		// scalar * (x, y) on the binary-field curve
		public static void o(BigNumber3 x, BigNumber3 y, BigNumber3 curveA, BigNumber3 curveB, BigNumber3 modulus, BigNumber3 scalar, int reductionId, ref BigNumber3 resultX, ref BigNumber3 resultY)
		{
			ECPoint point = null;
			if (x.Length != 0)
			{
				point = BinaryCurve(ToInteger(modulus), ToInteger(curveA), ToInteger(curveB)).CreatePoint(ToInteger(x), ToInteger(y));
			}
			SetResult(point == null ? null : point.Multiply(ToInteger(scalar)), resultX, resultY);
		}

		// (x1, y1) + (x2, y2) on the prime-field curve
		public static void V(BigNumber3 x1, BigNumber3 y1, BigNumber3 x2, BigNumber3 y2, BigNumber3 modulus, BigNumber3 curveA, int reductionId, ref BigNumber3 resultX, ref BigNumber3 resultY)
		{
			ECPoint first = PrimePoint(x1, y1, modulus, curveA);
			ECPoint second = PrimePoint(x2, y2, modulus, curveA);
			SetResult(Add(first, second), resultX, resultY);
		}

		// (x1, y1) + (x2, y2) on the binary-field curve
		public static void p(BigNumber3 x1, BigNumber3 y1, BigNumber3 x2, BigNumber3 y2, BigNumber3 curveA, BigNumber3 modulus, int reductionId, ref BigNumber3 resultX, ref BigNumber3 resultY)
		{
			BigInteger polynomial = ToInteger(modulus);
			BigInteger a = ToInteger(curveA);
			ECPoint first = null;
			ECPoint second = null;
			if (x1.Length != 0)
			{
				first = BinaryCurve(polynomial, a, BinaryB(ToInteger(x1), ToInteger(y1), a, polynomial)).CreatePoint(ToInteger(x1), ToInteger(y1));
			}
			if (x2.Length != 0)
			{
				ECCurve curve = first != null ? first.Curve : BinaryCurve(polynomial, a, BinaryB(ToInteger(x2), ToInteger(y2), a, polynomial));
				second = curve.CreatePoint(ToInteger(x2), ToInteger(y2));
			}
			SetResult(Add(first, second), resultX, resultY);
		}

		// big-endian bytes without leading zeros; zero gives an empty array
		public static byte[] i(BigNumber3 value)
		{
			return ToInteger(value).ToByteArrayUnsigned();
		}

		// the point on the curve of coefficient a through (x, y); b, which the formulas don't use,
		// is the one that curve has
		private static ECPoint PrimePoint(BigNumber3 x, BigNumber3 y, BigNumber3 modulus, BigNumber3 curveA)
		{
			if (x.Length == 0)
			{
				return null;
			}
			BigInteger p = ToInteger(modulus);
			BigInteger a = ToInteger(curveA);
			BigInteger px = ToInteger(x);
			BigInteger py = ToInteger(y);
			BigInteger b = py.Multiply(py).Subtract(px.Multiply(px).Multiply(px)).Subtract(a.Multiply(px)).Mod(p);
			return PrimeCurve(p, a, b).CreatePoint(px, py);
		}

		private static ECPoint Add(ECPoint first, ECPoint second)
		{
			if (first == null)
			{
				return second;
			}
			if (second == null)
			{
				return first;
			}
			return first.Add(second.Curve == first.Curve ? second : first.Curve.CreatePoint(second.AffineXCoord.ToBigInteger(), second.AffineYCoord.ToBigInteger()));
		}

		private static ECCurve PrimeCurve(BigInteger p, BigInteger a, BigInteger b)
		{
			return new FpCurve(p, a.Mod(p), b.Mod(p), null, null);
		}

		// b = y^2 + xy + x^3 + ax^2 over GF(2^m)
		private static BigInteger BinaryB(BigInteger x, BigInteger y, BigInteger a, BigInteger polynomial)
		{
			ECCurve curve = BinaryCurve(polynomial, a, BigInteger.One);
			ECFieldElement fx = curve.FromBigInteger(x);
			ECFieldElement fy = curve.FromBigInteger(y);
			ECFieldElement fa = curve.FromBigInteger(a);
			ECFieldElement x2 = fx.Square();
			return fy.Square().Add(fx.Multiply(fy)).Add(x2.Multiply(fx)).Add(fa.Multiply(x2)).ToBigInteger();
		}

		// the curve over GF(2^m) whose reduction polynomial is x^m + x^k3 + x^k2 + x^k1 + 1 (or x^m + x^k1 + 1)
		private static ECCurve BinaryCurve(BigInteger polynomial, BigInteger a, BigInteger b)
		{
			int degree = polynomial.BitLength - 1;
			int[] terms = new int[3];
			int count = 0;
			for (int bit = degree - 1; bit > 0; bit--)
			{
				if (polynomial.TestBit(bit))
				{
					if (count == 3)
					{
						throw new System.Security.Cryptography.CryptographicException("Unsupported field");
					}
					terms[count++] = bit;
				}
			}
			if (count == 1)
			{
				return new F2mCurve(degree, terms[0], a, b, null, null);
			}
			if (count == 3)
			{
				return new F2mCurve(degree, terms[2], terms[1], terms[0], a, b, null, null);
			}
			throw new System.Security.Cryptography.CryptographicException("Unsupported field");
		}

		private static void SetResult(ECPoint point, BigNumber3 resultX, BigNumber3 resultY)
		{
			if (point != null)
			{
				point = point.Normalize();
			}
			if (point == null || point.IsInfinity)
			{
				BigNumber3.SetZero(resultX);
				BigNumber3.SetZero(resultY);
				resultX.Length = 0;
				resultY.Length = 0;
				return;
			}
			FromInteger(point.AffineXCoord.ToBigInteger(), resultX);
			FromInteger(point.AffineYCoord.ToBigInteger(), resultY);
		}

		private static BigInteger ToInteger(BigNumber3 value)
		{
			byte[] bytes = new byte[value.Length * 4];
			for (int index = 0; index < value.Length; index++)
			{
				uint word = value.Words[value.Length - 1 - index];
				bytes[index * 4] = (byte)(word >> 24);
				bytes[index * 4 + 1] = (byte)(word >> 16);
				bytes[index * 4 + 2] = (byte)(word >> 8);
				bytes[index * 4 + 3] = (byte)word;
			}
			return new BigInteger(value.IsPositive ? 1 : -1, bytes);
		}

		private static void FromInteger(BigInteger number, BigNumber3 result)
		{
			byte[] bytes = number.ToByteArrayUnsigned();
			BigNumber3.SetZero(result);
			if (bytes.Length > 0)
			{
				BigNumber3.ReadBigEndian(bytes, 0, bytes.Length, result);
			}
			result.IsPositive = true;
		}
	}
}
