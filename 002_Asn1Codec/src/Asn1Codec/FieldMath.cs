using System;
using BcInteger = Org.BouncyCastle.Math.BigInteger;

namespace Asn1Codec {
    /// <summary>
    /// Field, scalar and point arithmetic of DigitalSignature's Ed25519 (RFC 8032 5.1) and Ed448
    /// (RFC 8032 5.2). A field element of Ed25519 is kept in a BigNumberParts as ten limbs of 26 and
    /// 25 bits, one of Ed448 in a WordBlock as sixteen 28-bit limbs; points are kept projective
    /// (X, Y, Z, then T = XY/Z where there is room); scalars of Ed448 are fourteen 32-bit words.
    /// </summary>
    internal static partial class FieldMath {
        private static readonly BcInteger P25519 = BcInteger.One.ShiftLeft(255).Subtract(BcInteger.ValueOf(19));

        private static readonly BcInteger L25519 = BcInteger.One.ShiftLeft(252).Add(new BcInteger("27742317777372353535851937790883648493"));

        private static readonly BcInteger D25519 = BcInteger.ValueOf(-121665).Multiply(BcInteger.ValueOf(121666).ModInverse(P25519)).Mod(P25519);

        private static readonly BcInteger P448 = BcInteger.One.ShiftLeft(448).Subtract(BcInteger.One.ShiftLeft(224)).Subtract(BcInteger.One);

        private static readonly BcInteger L448 = BcInteger.One.ShiftLeft(446).Subtract(new BcInteger("13818066809895115352007386748515426880336692474882178609894547503885"));

        private static readonly BcInteger D448 = BcInteger.ValueOf(-39081).Mod(P448);

        private static readonly BcInteger[] Base25519 = Decode(Curve25519, BcInteger.ValueOf(4).Multiply(BcInteger.ValueOf(5).ModInverse(P25519)).Mod(P25519), 0);

        private static readonly BcInteger[] Base448 = Decode(Curve448, new BcInteger("693f46716eb6bc248876203756c9c7624bea73736ca3984087789c1e05a0c2d73ad3ff1ce67c39c4fdbd132c4ed7c8ad9808795bf230fa14", 16), 0);

        private const int Curve25519 = 0;

        private const int Curve448 = 1;

        // ---- Ed25519 ----

        /// <summary>Reduces the 64-byte little-endian value modulo L into its first 32 bytes.</summary>
        internal static void Y(byte[] s) {
            ToLittleEndian(FromLittleEndian(s, 0, 64).Mod(L25519), s, 0, 32);
        }

        /// <summary>h = a * B for the 32-byte scalar a.</summary>
        internal static void Om(ref QuadPartSet h, byte[] a) {
            SetPoint(h, Multiply(Curve25519, Base25519, FromLittleEndian(a, 0, 32)));
        }

        /// <summary>The 32-byte encoding of h.</summary>
        internal static void h(byte[] s, QuadPartSet h) {
            Encode(GetPoint(h), s, 32, 255);
        }

        /// <summary>s[offset..] = (a * b + c) mod L for 32-byte scalars.</summary>
        internal static void B(byte[] s, int offset, byte[] a, byte[] b, byte[] c) {
            BcInteger value = FromLittleEndian(a, 0, 32).Multiply(FromLittleEndian(b, 0, 32)).Add(FromLittleEndian(c, 0, 32)).Mod(L25519);
            ToLittleEndian(value, s, offset, 32);
        }

        /// <summary>Decodes the point and negates it; false when the bytes hold no point.</summary>
        internal static bool ON(ref QuadPartSet h, byte[] s) {
            BcInteger[] point = DecodeBytes(Curve25519, s, 32, 255);
            if (point == null) {
                return false;
            }
            point[0] = P25519.Subtract(point[0]).Mod(P25519);
            SetPoint(h, point);
            return true;
        }

        /// <summary>r = a * A + b * B.</summary>
        internal static void Y(ref ProcessState r, byte[] a, QuadPartSet A, byte[] b) {
            BcInteger[] left = Multiply(Curve25519, GetPoint(A), FromLittleEndian(a, 0, 32));
            BcInteger[] right = Multiply(Curve25519, Base25519, FromLittleEndian(b, 0, 32));
            BcInteger[] sum = Add(Curve25519, left, right);
            SetParts(r.PrimaryParts, sum[0]);
            SetParts(r.SecondaryParts, sum[1]);
            SetParts(r.TertiaryParts, BcInteger.One);
        }

        /// <summary>The 32-byte encoding of h.</summary>
        internal static void T(byte[] s, ProcessState h) {
            BcInteger z = GetParts(h.TertiaryParts).ModInverse(P25519);
            BcInteger[] point = new BcInteger[] { GetParts(h.PrimaryParts).Multiply(z).Mod(P25519), GetParts(h.SecondaryParts).Multiply(z).Mod(P25519) };
            Encode(point, s, 32, 255);
        }

        private static void SetPoint(QuadPartSet h, BcInteger[] point) {
            SetParts(h.PartA, point[0]);
            SetParts(h.PartB, point[1]);
            SetParts(h.PartC, BcInteger.One);
            SetParts(h.PartD, point[0].Multiply(point[1]).Mod(P25519));
        }

        private static BcInteger[] GetPoint(QuadPartSet h) {
            BcInteger z = GetParts(h.PartC).ModInverse(P25519);
            return new BcInteger[] { GetParts(h.PartA).Multiply(z).Mod(P25519), GetParts(h.PartB).Multiply(z).Mod(P25519) };
        }

        private static readonly int[] LimbBits = new int[] { 26, 25, 26, 25, 26, 25, 26, 25, 26, 25 };

        private static void SetParts(BigNumberParts parts, BcInteger value) {
            int[] limbs = new int[10];
            for (int index = 0; index < 10; index++) {
                limbs[index] = value.IntValue & ((1 << LimbBits[index]) - 1);
                value = value.ShiftRight(LimbBits[index]);
            }
            parts.FirstPart = limbs[0];
            parts.SecondPart = limbs[1];
            parts.ThirdPart = limbs[2];
            parts.FourthPart = limbs[3];
            parts.FifthPart = limbs[4];
            parts.SixthPart = limbs[5];
            parts.SeventhPart = limbs[6];
            parts.EighthPart = limbs[7];
            parts.NinthPart = limbs[8];
            parts.TenthPart = limbs[9];
        }

        private static BcInteger GetParts(BigNumberParts parts) {
            int[] limbs = new int[] { parts.FirstPart, parts.SecondPart, parts.ThirdPart, parts.FourthPart, parts.FifthPart,
                parts.SixthPart, parts.SeventhPart, parts.EighthPart, parts.NinthPart, parts.TenthPart };
            BcInteger value = BcInteger.Zero;
            int shift = 0;
            for (int index = 0; index < 10; index++) {
                value = value.Add(BcInteger.ValueOf(limbs[index]).ShiftLeft(shift));
                shift += LimbBits[index];
            }
            return value.Mod(P25519);
        }


        // ---- Ed448 ----

        /// <summary>Reads the first 56 bytes as a scalar; returns 1 when it is below L, else 0.</summary>
        internal static uint iO(ref uint[] s, byte[] data) {
            BcInteger value = FromLittleEndian(data, 0, 56);
            SetWords(s, value);
            return (value.CompareTo(L448) < 0) ? 1u : 0u;
        }

        /// <summary>s = the little-endian hash of the given length, reduced modulo L.</summary>
        internal static void fS(ref uint[] s, byte[] hash, int length) {
            SetWords(s, FromLittleEndian(hash, 0, length).Mod(L448));
        }

        /// <summary>The first length bytes of the scalar, little-endian.</summary>
        internal static void fK(ref byte[] data, uint[] s, int length) {
            ToLittleEndian(GetWords(s, s.Length), data, 0, length);
        }

        /// <summary>z = (z + x * y) mod L over the given word counts.</summary>
        internal static void A(ref uint[] z, int zLength, uint[] x, int xLength, uint[] y, int yLength, int sign) {
            BcInteger product = GetWords(x, xLength).Multiply(GetWords(y, yLength));
            SetWords(z, GetWords(z, zLength).Add(product).Mod(L448));
        }

        /// <summary>p = k * B.</summary>
        internal static void im(WordSet p, uint[] k) {
            SetPoint(p, Multiply(Curve448, Base448, GetWords(k, k.Length)));
        }

        /// <summary>p = k * B, for a scalar of the given bit count.</summary>
        internal static void fr(ref NetworkBuffer p, uint[] k, int bits) {
            SetPoint(p, Multiply(Curve448, Base448, GetWords(k, k.Length).Mod(BcInteger.One.ShiftLeft(bits))));
        }

        /// <summary>The 57-byte encoding of p.</summary>
        internal static void wO(byte[] data, WordSet p) {
            Encode(GetPoint(p.WordSetA, p.WordSetB, p.WordSetC), data, 57, 455);
        }

        /// <summary>Decodes a 57-byte point; false when the bytes hold no point.</summary>
        internal static bool ww(ref WordSet p, byte[] data) {
            BcInteger[] point = DecodeBytes(Curve448, data, 57, 455);
            if (point == null) {
                return false;
            }
            SetPoint(p, point);
            return true;
        }

        /// <summary>Copies the point into the working form.</summary>
        internal static void wp(ref NetworkBuffer r, WordSet p) {
            SetPoint(r, GetPoint(p.WordSetA, p.WordSetB, p.WordSetC));
        }

        /// <summary>p = k * p.</summary>
        internal static void iS(ref NetworkBuffer p, uint[] k) {
            SetPoint(p, Multiply(Curve448, GetPoint(p.BufferA, p.BufferB, p.BufferC), GetWords(k, k.Length)));
        }

        /// <summary>The point with its denominator apart: (X, Y, T) and Z.</summary>
        internal static void wV(ref PointPair r, NetworkBuffer p) {
            CopyBlock(r.PointSet.PointA, p.BufferA);
            CopyBlock(r.PointSet.PointB, p.BufferB);
            CopyBlock(r.PointSet.PointC, p.BufferD);
            CopyBlock(r.PointWords, p.BufferC);
        }

        /// <summary>p = p + q.</summary>
        internal static void wm(ref NetworkBuffer p, PointPair q) {
            BcInteger[] other = GetPoint(q.PointSet.PointA, q.PointSet.PointB, q.PointWords);
            SetPoint(p, Add(Curve448, GetPoint(p.BufferA, p.BufferB, p.BufferC), other));
        }

        /// <summary>Brings the point to Z = 1.</summary>
        internal static void Ju(NetworkBuffer p) {
            SetPoint(p, GetPoint(p.BufferA, p.BufferB, p.BufferC));
        }

        /// <summary>Whether both are the same point.</summary>
        internal static bool wq(NetworkBuffer p, NetworkBuffer q) {
            BcInteger[] first = GetPoint(p.BufferA, p.BufferB, p.BufferC);
            BcInteger[] second = GetPoint(q.BufferA, q.BufferB, q.BufferC);
            return first[0].Equals(second[0]) && first[1].Equals(second[1]);
        }

        private static void SetWords(uint[] s, BcInteger value) {
            for (int index = 0; index < s.Length; index++) {
                s[index] = (uint)value.IntValue;
                value = value.ShiftRight(32);
            }
        }

        private static BcInteger GetWords(uint[] s, int count) {
            BcInteger value = BcInteger.Zero;
            for (int index = count - 1; index >= 0; index--) {
                value = value.ShiftLeft(32).Add(BcInteger.ValueOf(s[index]));
            }
            return value;
        }

        private static void SetPoint(WordSet p, BcInteger[] point) {
            SetBlock(p.WordSetA, point[0]);
            SetBlock(p.WordSetB, point[1]);
            SetBlock(p.WordSetC, BcInteger.One);
            SetBlock(p.WordSetD, point[0].Multiply(point[1]).Mod(P448));
            SetBlock(p.WordSetE, BcInteger.One);
        }

        private static void SetPoint(NetworkBuffer p, BcInteger[] point) {
            SetBlock(p.BufferA, point[0]);
            SetBlock(p.BufferB, point[1]);
            SetBlock(p.BufferC, BcInteger.One);
            SetBlock(p.BufferD, point[0].Multiply(point[1]).Mod(P448));
            SetBlock(p.BufferE, BcInteger.One);
        }

        private static BcInteger[] GetPoint(WordBlock x, WordBlock y, WordBlock z) {
            BcInteger inverse = GetBlock(z).ModInverse(P448);
            return new BcInteger[] { GetBlock(x).Multiply(inverse).Mod(P448), GetBlock(y).Multiply(inverse).Mod(P448) };
        }

        private static uint[] Limbs(WordBlock block) {
            return new uint[] { block.WordOne, block.WordTwo, block.WordThree, block.WordFour, block.WordFive, block.WordSix, block.WordSeven, block.WordEight,
                block.WordNine, block.WordTen, block.WordEleven, block.WordTwelve, block.WordThirteen, block.WordFourteen, block.WordFifteen, block.WordSixteen };
        }

        private static void SetLimbs(WordBlock block, uint[] limbs) {
            block.WordOne = limbs[0]; block.WordTwo = limbs[1]; block.WordThree = limbs[2]; block.WordFour = limbs[3];
            block.WordFive = limbs[4]; block.WordSix = limbs[5]; block.WordSeven = limbs[6]; block.WordEight = limbs[7];
            block.WordNine = limbs[8]; block.WordTen = limbs[9]; block.WordEleven = limbs[10]; block.WordTwelve = limbs[11];
            block.WordThirteen = limbs[12]; block.WordFourteen = limbs[13]; block.WordFifteen = limbs[14]; block.WordSixteen = limbs[15];
        }

        private static void SetBlock(WordBlock block, BcInteger value) {
            uint[] limbs = new uint[16];
            for (int index = 0; index < 16; index++) {
                limbs[index] = (uint)value.IntValue & 0x0FFFFFFF;
                value = value.ShiftRight(28);
            }
            SetLimbs(block, limbs);
        }

        private static BcInteger GetBlock(WordBlock block) {
            uint[] limbs = Limbs(block);
            BcInteger value = BcInteger.Zero;
            for (int index = 15; index >= 0; index--) {
                value = value.ShiftLeft(28).Add(BcInteger.ValueOf(limbs[index]));
            }
            return value.Mod(P448);
        }

        private static void CopyBlock(WordBlock target, WordBlock source) {
            SetLimbs(target, Limbs(source));
        }


        // ---- the 56-byte Schnorr signature over Ed448 (DigitalSignature.HashSecretKey / CheckSecretKey) ----

        /// <summary>s = -s mod L.</summary>
        internal static void iy(ref uint[] s, int length) {
            SetWords(s, L448.Subtract(GetWords(s, length).Mod(L448)).Mod(L448));
        }

        /// <summary>z = x + (y &amp; mask) over the word counts; returns the carry out of the top word.</summary>
        internal static int c(ref uint[] z, uint[] x, int xLength, uint[] y, int yOffset, int yLength, int mask) {
            ulong carry = 0;
            for (int index = 0; index < xLength; index++) {
                ulong other = (index < yLength) ? (y[yOffset + index] & (uint)mask) : 0u;
                carry += (ulong)x[index] + other;
                z[index] = (uint)carry;
                carry >>= 32;
            }
            return (int)carry;
        }

        /// <summary>s = (s + carry * 2^(32 * length)) mod L.</summary>
        internal static void fD(ref uint[] s, int length, uint carry) {
            SetWords(s, BcInteger.ValueOf(carry).ShiftLeft(32 * length).Add(GetWords(s, length)).Mod(L448));
        }

        /// <summary>
        /// A point of the prime-order group as one field element: y when x is even, else p - y (the
        /// y of the point plus the 2-torsion point (0, -1)); wg undoes it.
        /// </summary>
        internal static void wF(ref WordBlock block, NetworkBuffer p) {
            BcInteger[] point = GetPoint(p.BufferA, p.BufferB, p.BufferC);
            SetBlock(block, point[0].TestBit(0) ? P448.Subtract(point[1]).Mod(P448) : point[1]);
        }

        /// <summary>The 56-byte little-endian field element.</summary>
        internal static void OT(byte[] data, WordBlock block) {
            ToLittleEndian(GetBlock(block), data, 0, 56);
        }

        /// <summary>Reads a 56-byte field element; false when it is not below p.</summary>
        internal static bool OB(ref WordBlock block, byte[] data) {
            BcInteger value = FromLittleEndian(data, 0, 56);
            if (value.CompareTo(P448) >= 0) {
                return false;
            }
            SetBlock(block, value);
            return true;
        }

        /// <summary>The prime-order point wF gave this element; -1 when found, 0 when there is none.</summary>
        internal static int wg(ref NetworkBuffer p, WordBlock block) {
            BcInteger v = GetBlock(block);
            BcInteger[] point = Decode(Curve448, v, 0);
            if (point == null) {
                return 0;
            }
            if (!IsIdentity(Multiply(Curve448, point, L448))) {
                point = new BcInteger[] { P448.Subtract(point[0]).Mod(P448), P448.Subtract(v).Mod(P448) };
                if (!IsIdentity(Multiply(Curve448, point, L448))) {
                    return 0;
                }
            }
            SetPoint(p, point);
            return -1;
        }

        /// <summary>
        /// p = k * p + s * (B / 2): the signer's scalar is doubled (c, fD) before it is stored, so the
        /// fixed part is taken against half the base point.
        /// </summary>
        internal static void c(NetworkBuffer p, uint[] k, int kBits, uint[] s, int sBits) {
            BcInteger[] variable = Multiply(Curve448, GetPoint(p.BufferA, p.BufferB, p.BufferC), GetWords(k, k.Length).Mod(BcInteger.One.ShiftLeft(kBits)));
            BcInteger half = GetWords(s, s.Length).Mod(BcInteger.One.ShiftLeft(sBits)).Multiply(BcInteger.Two.ModInverse(L448)).Mod(L448);
            SetPoint(p, Add(Curve448, variable, Multiply(Curve448, Base448, half)));
        }

        /// <summary>Nonzero when both field elements are equal.</summary>
        internal static int Ol(WordBlock first, WordBlock second) {
            return GetBlock(first).Equals(GetBlock(second)) ? -1 : 0;
        }

        private static bool IsIdentity(BcInteger[] point) {
            return point[0].SignValue == 0 && point[1].Equals(BcInteger.One);
        }

        // ---- Ed448 base point tables (PrecomputedTables, PointTableCache) ----

        /// <summary>The base point B, affine.</summary>
        internal static void InitializeParams(WordBlockPair pair) {
            SetBlock(pair.FirstWords, Base448[0]);
            SetBlock(pair.SecondWords, Base448[1]);
        }

        /// <summary>The base point B, affine.</summary>
        internal static void InitializeBaseParams(WordBlockPair pair) {
            InitializeParams(pair);
        }

        /// <summary>The affine point in extended form.</summary>
        internal static void CopyParams(ref WordSet set, WordBlockPair pair) {
            SetPoint(set, new BcInteger[] { GetBlock(pair.FirstWords), GetBlock(pair.SecondWords) });
        }

        internal static void SetParams(ref NetworkBuffer p, WordSet set) {
            SetPoint(p, GetPoint(set.WordSetA, set.WordSetB, set.WordSetC));
        }

        internal static void ResetWordSet(ref WordSet target, WordSet source) {
            CopyBlock(target.WordSetA, source.WordSetA);
            CopyBlock(target.WordSetB, source.WordSetB);
            CopyBlock(target.WordSetC, source.WordSetC);
            CopyBlock(target.WordSetD, source.WordSetD);
            CopyBlock(target.WordSetE, source.WordSetE);
        }

        /// <summary>Doubles the point in place.</summary>
        internal static void ClearWordSet(WordSet set) {
            BcInteger[] point = GetPoint(set.WordSetA, set.WordSetB, set.WordSetC);
            SetPoint(set, Add(Curve448, point, point));
        }

        internal static void CopyState(ref NetworkBuffer target, NetworkBuffer source) {
            CopyBlock(target.BufferA, source.BufferA);
            CopyBlock(target.BufferB, source.BufferB);
            CopyBlock(target.BufferC, source.BufferC);
            CopyBlock(target.BufferD, source.BufferD);
            CopyBlock(target.BufferE, source.BufferE);
        }

        /// <summary>Doubles the point in place.</summary>
        internal static void ShiftState(NetworkBuffer p) {
            BcInteger[] point = GetPoint(p.BufferA, p.BufferB, p.BufferC);
            SetPoint(p, Add(Curve448, point, point));
        }

        /// <summary>The point with its denominator apart: (X, Y, T) and Z.</summary>
        internal static void LoadState(ref PointPair pair, NetworkBuffer p) {
            wV(ref pair, p);
        }

        /// <summary>p = p + q.</summary>
        internal static void StoreState(ref NetworkBuffer p, PointPair q) {
            wm(ref p, q);
        }

        /// <summary>p = p - q.</summary>
        internal static void SelectState(ref NetworkBuffer p, PointPair q) {
            BcInteger[] other = GetPoint(q.PointSet.PointA, q.PointSet.PointB, q.PointWords);
            other[0] = P448.Subtract(other[0]).Mod(P448);
            SetPoint(p, Add(Curve448, GetPoint(p.BufferA, p.BufferB, p.BufferC), other));
        }

        internal static void CopyPointState(ref PointBlock target, PointBlock source) {
            CopyBlock(target.PointA, source.PointA);
            CopyBlock(target.PointB, source.PointB);
            CopyBlock(target.PointC, source.PointC);
        }

        internal static void CopyPointWords(ref WordBlock target, WordBlock source) {
            CopyBlock(target, source);
        }

        /// <summary>inverses[i] = 1 / values[i] for the first count entries, in one inversion (zero stays zero).</summary>
        internal static void InvertWords(ref WordBlock[] inverses, WordBlock[] values, int count) {
            BcInteger[] prefix = new BcInteger[count];
            BcInteger running = BcInteger.One;
            for (int index = 0; index < count; index++) {
                prefix[index] = running;
                BcInteger value = GetBlock(values[index]);
                running = running.Multiply(value.SignValue == 0 ? BcInteger.One : value).Mod(P448);
            }
            BcInteger inverse = running.ModInverse(P448);
            for (int index = count - 1; index >= 0; index--) {
                BcInteger value = GetBlock(values[index]);
                if (value.SignValue == 0) {
                    SetBlock(inverses[index], BcInteger.Zero);
                    continue;
                }
                SetBlock(inverses[index], inverse.Multiply(prefix[index]).Mod(P448));
                inverse = inverse.Multiply(value).Mod(P448);
            }
        }

        /// <summary>result = x * y in the field.</summary>
        internal static void AddPoints(ref WordBlock result, WordBlock x, WordBlock y) {
            SetBlock(result, GetBlock(x).Multiply(GetBlock(y)).Mod(P448));
        }

        /// <summary>Brings the limbs to the canonical value below p.</summary>
        internal static void NormalizePoint(ref WordBlock block) {
            SetBlock(block, GetBlock(block));
        }

        /// <summary>-1 when the element is zero, else 0.</summary>
        internal static int CheckWords(WordBlock block) {
            return (GetBlock(block).SignValue == 0) ? -1 : 0;
        }

        /// <summary>
        /// words = (words + carry * 2^(32 * count)) mod n, n = 2^(32 * (ParamBits - 1) + ParamModulusBits)
        /// - modulus (for Ed448 2^446 - c = L).
        /// </summary>
        internal static void ReduceWords(ref uint[] words, int count, uint carry, MontgomeryParams parameters) {
            BcInteger n = BcInteger.One.ShiftLeft(32 * (parameters.ParamBits - 1) + (int)parameters.ParamModulusBits)
                .Subtract(GetWords(parameters.ParamModulus, parameters.ParamWordCount));
            BcInteger value = BcInteger.ValueOf(carry).ShiftLeft(32 * count).Add(GetWords(words, count)).Mod(n);
            uint[] result = new uint[count];
            SetWords(result, value);
            Array.Copy(result, words, count);
        }

        /// <summary>words[offset..offset+count) += x * (y &amp; mask), kept to count words.</summary>
        internal static void MultiplyWords(ref uint[] words, int offset, uint[] x, int count, uint[] y, int yCount, int mask) {
            uint[] masked = new uint[yCount];
            for (int index = 0; index < yCount; index++) {
                masked[index] = y[index] & (uint)mask;
            }
            uint[] part = new uint[count];
            Array.Copy(words, offset, part, 0, count);
            BcInteger value = GetWords(part, count).Add(GetWords(x, count).Multiply(GetWords(masked, yCount)));
            SetWords(part, value);
            Array.Copy(part, 0, words, offset, count);
        }

        // ---- shared Edwards arithmetic, affine (x, y) ----

        private static BcInteger Prime(int curve) {
            return (curve == Curve25519) ? P25519 : P448;
        }

        /// <summary>-x^2 + y^2 = 1 + d x^2 y^2 (Ed25519) or x^2 + y^2 = 1 + d x^2 y^2 (Ed448).</summary>
        private static BcInteger[] Add(int curve, BcInteger[] first, BcInteger[] second) {
            BcInteger p = Prime(curve);
            BcInteger d = (curve == Curve25519) ? D25519 : D448;
            BcInteger xx = first[0].Multiply(second[0]).Mod(p);
            BcInteger yy = first[1].Multiply(second[1]).Mod(p);
            BcInteger t = d.Multiply(xx).Multiply(yy).Mod(p);
            BcInteger x = first[0].Multiply(second[1]).Add(first[1].Multiply(second[0])).Multiply(BcInteger.One.Add(t).ModInverse(p)).Mod(p);
            BcInteger yNumerator = (curve == Curve25519) ? yy.Add(xx) : yy.Subtract(xx);
            BcInteger y = yNumerator.Multiply(BcInteger.One.Subtract(t).Mod(p).ModInverse(p)).Mod(p);
            return new BcInteger[] { x, y };
        }

        private static BcInteger[] Multiply(int curve, BcInteger[] point, BcInteger k) {
            BcInteger[] result = new BcInteger[] { BcInteger.Zero, BcInteger.One };
            for (int bit = k.BitLength - 1; bit >= 0; bit--) {
                result = Add(curve, result, result);
                if (k.TestBit(bit)) {
                    result = Add(curve, result, point);
                }
            }
            return result;
        }

        /// <summary>The point with this y and the low bit of x; null when there is none.</summary>
        private static BcInteger[] Decode(int curve, BcInteger y, int sign) {
            BcInteger p = Prime(curve);
            if (y.CompareTo(p) >= 0) {
                return null;
            }
            BcInteger yy = y.Multiply(y).Mod(p);
            BcInteger u, v;
            if (curve == Curve25519) {
                u = yy.Subtract(BcInteger.One).Mod(p);
                v = D25519.Multiply(yy).Add(BcInteger.One).Mod(p);
            } else {
                u = yy.Subtract(BcInteger.One).Mod(p);
                v = D448.Multiply(yy).Subtract(BcInteger.One).Mod(p);
            }
            BcInteger xx = u.Multiply(v.ModInverse(p)).Mod(p);
            BcInteger x;
            if (curve == Curve25519) {
                x = xx.ModPow(p.Add(BcInteger.ValueOf(3)).ShiftRight(3), p);
                if (!x.Multiply(x).Mod(p).Equals(xx)) {
                    x = x.Multiply(BcInteger.Two.ModPow(p.Subtract(BcInteger.One).ShiftRight(2), p)).Mod(p);
                }
            } else {
                x = xx.ModPow(p.Add(BcInteger.One).ShiftRight(2), p);
            }
            if (!x.Multiply(x).Mod(p).Equals(xx)) {
                return null;
            }
            if (x.SignValue == 0 && sign == 1) {
                return null;
            }
            if ((x.TestBit(0) ? 1 : 0) != sign) {
                x = p.Subtract(x);
            }
            return new BcInteger[] { x, y };
        }

        private static BcInteger[] DecodeBytes(int curve, byte[] s, int length, int yBits) {
            BcInteger value = FromLittleEndian(s, 0, length);
            if (value.BitLength > yBits + 1) {
                return null;
            }
            return Decode(curve, value.Mod(BcInteger.One.ShiftLeft(yBits)), value.TestBit(yBits) ? 1 : 0);
        }

        private static void Encode(BcInteger[] point, byte[] s, int length, int yBits) {
            BcInteger value = point[1];
            if (point[0].TestBit(0)) {
                value = value.SetBit(yBits);
            }
            ToLittleEndian(value, s, 0, length);
        }

        private static BcInteger FromLittleEndian(byte[] data, int offset, int count) {
            byte[] bytes = new byte[count];
            for (int index = 0; index < count; index++) {
                bytes[index] = data[offset + count - 1 - index];
            }
            return new BcInteger(1, bytes);
        }

        private static void ToLittleEndian(BcInteger value, byte[] data, int offset, int count) {
            byte[] bytes = value.ToByteArrayUnsigned();
            for (int index = 0; index < count; index++) {
                data[offset + index] = (index < bytes.Length) ? bytes[bytes.Length - 1 - index] : (byte)0;
            }
        }
    }
}
