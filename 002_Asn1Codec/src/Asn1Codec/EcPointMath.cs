using System;
using Org.BouncyCastle.Math.EC;
using BcInteger = Org.BouncyCastle.Math.BigInteger;

namespace Asn1Codec {
    /// <summary>
    /// Point arithmetic of CryptoEngine's managed ECDSA/ECDH over a prime field (y^2 = x^3 + ax + b
    /// mod p) and a binary field (y^2 + xy = x^3 + ax^2 + b over the reduction polynomial), on
    /// BouncyCastle's curves. A point at infinity comes back as x and y of Length 0.
    /// </summary>
    internal static class EcPointMath {
        /// <summary>Prime field: (x, y) = k * (gx, gy).</summary>
        internal static void O(BigNumber2 gx, BigNumber2 gy, BigNumber2 prime, BigNumber2 a, BigNumber2 k, int fieldType, ref BigNumber2 x, ref BigNumber2 y) {
            ECCurve curve = PrimeCurve(prime, a, gx, gy);
            SetPoint(curve.CreatePoint(ToInteger(gx), ToInteger(gy)).Multiply(ToInteger(k)), ref x, ref y);
        }

        /// <summary>Binary field: (x, y) = k * (gx, gy).</summary>
        internal static void d(BigNumber2 gx, BigNumber2 gy, BigNumber2 a, BigNumber2 b, BigNumber2 poly, BigNumber2 k, int fieldType, ref BigNumber2 x, ref BigNumber2 y) {
            ECCurve curve = BinaryCurve(a, b, poly);
            SetPoint(curve.CreatePoint(ToInteger(gx), ToInteger(gy)).Multiply(ToInteger(k)), ref x, ref y);
        }

        /// <summary>Prime field: (x, y) = (x1, y1) + (x2, y2).</summary>
        internal static void c(BigNumber2 x1, BigNumber2 y1, BigNumber2 x2, BigNumber2 y2, BigNumber2 prime, BigNumber2 a, int fieldType, ref BigNumber2 x, ref BigNumber2 y) {
            ECCurve curve = PrimeCurve(prime, a, (x1.Length == 0) ? x2 : x1, (x1.Length == 0) ? y2 : y1);
            SetPoint(MakePoint(curve, x1, y1).Add(MakePoint(curve, x2, y2)), ref x, ref y);
        }

        /// <summary>Binary field: (x, y) = (x1, y1) + (x2, y2).</summary>
        internal static void R(BigNumber2 x1, BigNumber2 y1, BigNumber2 x2, BigNumber2 y2, BigNumber2 a, BigNumber2 poly, int fieldType, ref BigNumber2 x, ref BigNumber2 y) {
            ECCurve curve = BinaryCurve(a, null, poly);
            curve = new F2mCurve(((F2mCurve)curve).M, ((F2mCurve)curve).K1, ((F2mCurve)curve).K2, ((F2mCurve)curve).K3, curve.A.ToBigInteger(),
                CurveB(curve, (x1.Length == 0) ? x2 : x1, (x1.Length == 0) ? y2 : y1).ToBigInteger(), null, null);
            SetPoint(MakePoint(curve, x1, y1).Add(MakePoint(curve, x2, y2)), ref x, ref y);
        }

        /// <summary>Whether (x, y) lies on the prime-field curve.</summary>
        internal static bool O(BigNumber2 x, BigNumber2 y, BigNumber2 a, BigNumber2 b, BigNumber2 prime, int fieldType) {
            ECCurve curve = new FpCurve(ToInteger(prime), ToInteger(a), ToInteger(b), null, null);
            return OnCurve(curve, x, y);
        }

        /// <summary>Whether (x, y) lies on the binary-field curve.</summary>
        internal static bool I(BigNumber2 x, BigNumber2 y, BigNumber2 a, BigNumber2 b, BigNumber2 poly, int fieldType) {
            return OnCurve(BinaryCurve(a, b, poly), x, y);
        }

        /// <summary>Prime field elements compared as integers: -1, 0 or 1.</summary>
        internal static int i(BigNumber2 left, BigNumber2 right, BigNumber2 prime) {
            return ToInteger(left).CompareTo(ToInteger(right));
        }

        /// <summary>
        /// Binary field elements compared as polynomials: -1 when the left one has the lower
        /// degree, 0 when both are equal, 1 otherwise.
        /// </summary>
        internal static int U(BigNumber2 left, BigNumber2 right, BigNumber2 poly) {
            BcInteger l = ToInteger(left);
            BcInteger r = ToInteger(right);
            if (l.Equals(r)) {
                return 0;
            }
            return (l.BitLength < r.BitLength) ? -1 : 1;
        }

        /// <summary>The number as big-endian bytes of the given length (its low bytes when longer).</summary>
        internal static byte[] K(BigNumber2 number, int length) {
            byte[] bytes = ToInteger(number).ToByteArrayUnsigned();
            byte[] result = new byte[length];
            int count = Math.Min(length, bytes.Length);
            Array.Copy(bytes, bytes.Length - count, result, length - count, count);
            return result;
        }

        internal static BcInteger ToInteger(BigNumber2 number) {
            int count = Math.Max(number.Length, 0);
            byte[] bytes = new byte[count * 4];
            for (int index = 0; index < count; index++) {
                uint word = number.Words[index];
                int at = bytes.Length - 4 * (index + 1);
                bytes[at] = (byte)(word >> 24);
                bytes[at + 1] = (byte)(word >> 16);
                bytes[at + 2] = (byte)(word >> 8);
                bytes[at + 3] = (byte)word;
            }
            return new BcInteger(1, bytes);
        }

        internal static void FromInteger(BcInteger value, BigNumber2 target) {
            byte[] bytes = value.ToByteArrayUnsigned();
            if (bytes.Length == 0) {
                BigNumber2.SetZero(target);
                return;
            }
            BigNumber2.ReadBytes(bytes, 0, bytes.Length, target);
        }

        internal static ECCurve BinaryCurve(BigNumber2 a, BigNumber2 b, BigNumber2 poly) {
            int[] m = new int[1], k1 = new int[1], k2 = new int[1], k3 = new int[1];
            EcFieldHelper.g(poly, m, k1, k2, k3);
            return new F2mCurve(m[0], k1[0], k2[0], k3[0], (a == null) ? BcInteger.Zero : ToInteger(a), (b == null) ? BcInteger.One : ToInteger(b), null, null);
        }

        /// <summary>
        /// The prime-field curve through (x, y): the callers give no b, so b = y^2 - x^3 - ax; the
        /// library checks each result against its curve.
        /// </summary>
        private static ECCurve PrimeCurve(BigNumber2 prime, BigNumber2 a, BigNumber2 x, BigNumber2 y) {
            ECCurve curve = new FpCurve(ToInteger(prime), ToInteger(a), BcInteger.One, null, null);
            return new FpCurve(ToInteger(prime), ToInteger(a), CurveB(curve, x, y).ToBigInteger(), null, null);
        }

        /// <summary>The b of the curve (prime or binary form) with this a that goes through (x, y).</summary>
        private static ECFieldElement CurveB(ECCurve curve, BigNumber2 x, BigNumber2 y) {
            ECFieldElement fx = curve.FromBigInteger(ToInteger(x));
            ECFieldElement fy = curve.FromBigInteger(ToInteger(y));
            ECFieldElement ax = curve.A.Multiply(fx);
            if (curve is F2mCurve) {
                // y^2 + xy = x^3 + ax^2 + b
                return fy.Square().Add(fx.Multiply(fy)).Add(fx.Square().Multiply(fx)).Add(ax.Multiply(fx));
            }
            // y^2 = x^3 + ax + b
            return fy.Square().Subtract(fx.Square().Multiply(fx)).Subtract(ax);
        }

        private static ECPoint MakePoint(ECCurve curve, BigNumber2 x, BigNumber2 y) {
            return (x.Length == 0) ? curve.Infinity : curve.CreatePoint(ToInteger(x), ToInteger(y));
        }

        private static bool OnCurve(ECCurve curve, BigNumber2 x, BigNumber2 y) {
            try {
                return curve.CreatePoint(ToInteger(x), ToInteger(y)).IsValid();
            } catch (ArgumentException) {
                return false;
            }
        }

        private static void SetPoint(ECPoint point, ref BigNumber2 x, ref BigNumber2 y) {
            point = point.Normalize();
            if (point.IsInfinity) {
                BigNumber2.SetZero(x);
                BigNumber2.SetZero(y);
                x.Length = 0;
                y.Length = 0;
                return;
            }
            FromInteger(point.AffineXCoord.ToBigInteger(), x);
            FromInteger(point.AffineYCoord.ToBigInteger(), y);
        }
    }
}
