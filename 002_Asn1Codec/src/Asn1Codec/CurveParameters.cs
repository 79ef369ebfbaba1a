using System;

namespace Asn1Codec
{
	/// <summary>
	/// The domain parameters of an elliptic curve, as big-endian byte arrays: prime ayc, coefficients
	/// i (a) and ayd (b), base point aye/ayf, order ayg, cofactor nV, field type cR (24577 a prime
	/// field, 24578 a binary field) and the fast-reduction id cP the field arithmetic (ll) uses.
	/// g(index) loads one of the named NIST curves P-256 (0), P-384 (1) and P-521 (2).
	/// </summary>
	internal sealed class CurveParameters
	{
		public const int PrimeField = 24577;

		public static readonly CurveParameters axz = Named(EcUtilities.CurveP256, 24835, 1,
			"FFFFFFFF00000001000000000000000000000000FFFFFFFFFFFFFFFFFFFFFFFF",
			"FFFFFFFF00000001000000000000000000000000FFFFFFFFFFFFFFFFFFFFFFFC",
			"5AC635D8AA3A93E7B3EBBD55769886BC651D06B0CC53B0F63BCE3C3E27D2604B",
			"6B17D1F2E12C4247F8BCE6E563A440F277037D812DEB33A0F4A13945D898C296",
			"4FE342E2FE1A7F9B8EE7EB4A7C0F9E162BCE33576B315ECECBB6406837BF51F5",
			"FFFFFFFF00000000FFFFFFFFFFFFFFFFBCE6FAADA7179E84F3B9CAC2FC632551");

		public static readonly CurveParameters aya = Named(EcUtilities.CurveP384, 24836, 1,
			"FFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFEFFFFFFFF0000000000000000FFFFFFFF",
			"FFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFEFFFFFFFF0000000000000000FFFFFFFC",
			"B3312FA7E23EE7E4988E056BE3F82D19181D9C6EFE8141120314088F5013875AC656398D8A2ED19D2A85C8EDD3EC2AEF",
			"AA87CA22BE8B05378EB1C71EF320AD746E1D3B628BA79B9859F741E082542A385502F25DBF55296C3A545E3872760AB7",
			"3617DE4A96262C6F5D9E98BF9292DC29F8F41DBD289A147CE9DA3113B5F0B8C00A60B1CE1D7E819D7A431D7C90EA0E5F",
			"FFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFC7634D81F4372DDF581A0DB248B0A77AECEC196ACCC52973");

		public static readonly CurveParameters ayb = Named(EcUtilities.CurveP521, 24837, 1,
			"01FFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFF",
			"01FFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFC",
			"0051953EB9618E1C9A1F929A21A0B68540EEA2DA725B99B315F3B8B489918EF109E156193951EC7E937B1652C0BD3BB1BF073573DF883D2C34F1EF451FD46B503F00",
			"00C6858E06B70404E9CD9E3ECB662395B4429C648139053FB521F828AF606B4D3DBAA14B5E77EFE75928FE1DC127A2FFA8DE3348B3C1856A429BF97E7E31C2E5BD66",
			"011839296A789A3BC0045C8A5FB42C7D1BD998F54449579B446817AFBD17273E662C97EE72995EF42640C550B9013FAD0761353C7086A272C24088BE94769FD16650",
			"01FFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFA51868783BF2F966B7FCC0148F709A5D03BB5C9B8899C47AEBB6FB71E91386409");

		public byte[] ayc;
		public byte[] i;
		public byte[] ayd;
		public byte[] aye;
		public byte[] ayf;
		public byte[] ayg;
		public int nV;
		public int cR;
		public int cP;
		// the seed the curve was generated from (null when none)
		public byte[] ayh;

		private string name;

		private int curveIndex = EcUtilities.CurveUnknown;

		public CurveParameters()
		{
		}

		// explicit prime-field parameters (prime, a, b, base point, order), the seed and a name
		public CurveParameters(byte[] prime, byte[] a, byte[] b, byte[] gx, byte[] gy, byte[] order, byte[] seed, string name)
		{
			ayc = prime;
			i = a;
			ayd = b;
			aye = gx;
			ayf = gy;
			ayg = order;
			ayh = seed;
			cR = PrimeField;
			this.name = name;
		}

		public int J()
		{
			return curveIndex;
		}

		// loads the named curve of that index; other indexes are ignored
		public void g(int index)
		{
			CurveParameters named = EcUtilities.GetCurveParameters(index);
			if (named == null)
			{
				return;
			}
			ayc = named.ayc;
			i = named.i;
			ayd = named.ayd;
			aye = named.aye;
			ayf = named.ayf;
			ayg = named.ayg;
			nV = named.nV;
			cR = named.cR;
			cP = named.cP;
			curveIndex = index;
		}

		public bool t()
		{
			return ayc != null && i != null && ayd != null && aye != null && ayf != null && ayg != null && nV > 0;
		}

		// the bit length of the prime
		public int g()
		{
			return P(ayc);
		}

		// the bit length of a big-endian unsigned value
		public static int P(byte[] value)
		{
			for (int index = 0; index < value.Length; index++)
			{
				if (value[index] != 0)
				{
					int bits = 8;
					while ((value[index] & (1 << (bits - 1))) == 0)
					{
						bits--;
					}
					return (value.Length - index - 1) * 8 + bits;
				}
			}
			return 0;
		}

		// loads value as a field element, padded with zero words to the prime's length
		public static void R(byte[] value, BigNumber3 prime, ref BigNumber3 result)
		{
			BigNumber3.FromBytes(value, result);
			for (int index = result.Length; index < prime.Length; index++)
			{
				result.Words[index] = 0U;
			}
			if (result.Length < prime.Length)
			{
				result.Length = prime.Length;
			}
		}

		// the uncompressed point 04 || X || Y, each coordinate padded to the field size
		public static byte[] q(byte[] x, byte[] y, CurveParameters curve, bool compressed, bool hybrid)
		{
			if (compressed || hybrid)
			{
				throw new MimeCodecException("Unsupported compressed point.");
			}
			int size = curve.g() + 7 >> 3;
			byte[] point = new byte[1 + 2 * size];
			point[0] = 4;
			Array.Copy(x, 0, point, 1 + size - x.Length, x.Length);
			Array.Copy(y, 0, point, 1 + 2 * size - y.Length, y.Length);
			return point;
		}

		private static CurveParameters Named(int index, int reduction, int cofactor, string p, string a, string b, string gx, string gy, string n)
		{
			CurveParameters curve = new CurveParameters();
			curve.ayc = FromHex(p);
			curve.i = FromHex(a);
			curve.ayd = FromHex(b);
			curve.aye = FromHex(gx);
			curve.ayf = FromHex(gy);
			curve.ayg = FromHex(n);
			curve.nV = cofactor;
			curve.cR = PrimeField;
			curve.cP = reduction;
			curve.curveIndex = index;
			return curve;
		}

		private static byte[] FromHex(string hex)
		{
			byte[] bytes = new byte[hex.Length / 2];
			for (int index = 0; index < bytes.Length; index++)
			{
				bytes[index] = Convert.ToByte(hex.Substring(2 * index, 2), 16);
			}
			return bytes;
		}
	}
}
