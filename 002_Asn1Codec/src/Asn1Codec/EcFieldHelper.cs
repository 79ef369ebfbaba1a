using System;
using Org.BouncyCastle.Math.EC;
using BcInteger = Org.BouncyCastle.Math.BigInteger;

namespace Asn1Codec {
    /// <summary>
    /// EcCurve3's field helpers: the binary field's reduction polynomial x^m + x^k3 + x^k2 + x^k1 + 1
    /// (k1 &lt; k2 &lt; k3; k2 = k3 = 0 for a trinomial) to and from its terms, and the y of a
    /// compressed point (prime and binary field) on BouncyCastle's curves.
    /// </summary>
    internal static class EcFieldHelper {
        /// <summary>Splits the polynomial into its degree and middle terms.</summary>
        internal static void g(BigNumber2 poly, int[] m, int[] k1, int[] k2, int[] k3) {
            BcInteger value = EcPointMath.ToInteger(poly);
            m[0] = value.BitLength - 1;
            int[] terms = new int[3];
            int count = 0;
            for (int bit = 1; bit < m[0] && count < 3; bit++) {
                if (value.TestBit(bit)) {
                    terms[count++] = bit;
                }
            }
            k1[0] = terms[0];
            k2[0] = (count == 3) ? terms[1] : 0;
            k3[0] = (count == 3) ? terms[2] : 0;
        }

        /// <summary>Builds the polynomial from its degree and middle terms.</summary>
        internal static void v(BigNumber2 poly, int m, int k1, int k2, int k3) {
            BcInteger value = BcInteger.One.SetBit(m).SetBit(k1);
            if (k2 > 0) {
                value = value.SetBit(k2);
            }
            if (k3 > 0) {
                value = value.SetBit(k3);
            }
            EcPointMath.FromInteger(value, poly);
        }

        /// <summary>The number as big-endian bytes of the given length.</summary>
        internal static byte[] K(BigNumber2 number, int length) {
            return EcPointMath.K(number, length);
        }

        /// <summary>Binary field: the bit a compressed point keeps of y (the low bit of y/x; 0 when x is 0).</summary>
        internal static int qt(BigNumber2 x, BigNumber2 y, BigNumber2 poly, int fieldType) {
            ECCurve curve = EcPointMath.BinaryCurve(null, null, poly);
            ECFieldElement fx = curve.FromBigInteger(EcPointMath.ToInteger(x));
            if (fx.IsZero) {
                return 0;
            }
            return fx.Invert().Multiply(curve.FromBigInteger(EcPointMath.ToInteger(y))).TestBitZero() ? 1 : 0;
        }

        /// <summary>Prime field: the y of a compressed point with the given low bit; false when x is on no point.</summary>
        internal static bool q(int yBit, BigNumber2 x, BigNumber2 a, BigNumber2 b, BigNumber2 prime, int fieldType, ref BigNumber2 y) {
            ECCurve curve = new FpCurve(EcPointMath.ToInteger(prime), EcPointMath.ToInteger(a), EcPointMath.ToInteger(b), null, null);
            return Decompress(curve, yBit, x, ref y);
        }

        /// <summary>Binary field: the y of a compressed point with the given bit; false when x is on no point.</summary>
        internal static bool b(int yBit, BigNumber2 x, BigNumber2 a, BigNumber2 b, BigNumber2 poly, int fieldType, ref BigNumber2 y) {
            return Decompress(EcPointMath.BinaryCurve(a, b, poly), yBit, x, ref y);
        }

        private static bool Decompress(ECCurve curve, int yBit, BigNumber2 x, ref BigNumber2 y) {
            int size = curve.FieldElementEncodingLength;
            byte[] encoded = new byte[1 + size];
            encoded[0] = (byte)(2 + (yBit & 1));
            byte[] xBytes = EcPointMath.K(x, size);
            Array.Copy(xBytes, 0, encoded, 1, size);
            try {
                ECPoint point = curve.DecodePoint(encoded).Normalize();
                EcPointMath.FromInteger(point.AffineYCoord.ToBigInteger(), y);
                return true;
            } catch (ArgumentException) {
                return false;
            }
        }
    }
}
