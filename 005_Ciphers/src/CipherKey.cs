namespace Ciphers {
    using System;
    using System.Globalization;
    using Num = System.Numerics.BigInteger;

    /// <summary>
    /// Immutable signed big integer used by the RSA, DSA, Diffie-Hellman and elliptic-curve code.
    /// Byte forms are big-endian; Yd() gives the two's-complement form with a sign byte.
    /// </summary>
    internal sealed class CipherKey {

        // The value 1.
        public static readonly CipherKey P = new CipherKey(Num.One);

        // The value 0.
        public static readonly CipherKey t = new CipherKey(Num.Zero);

        private readonly Num value;

        private CipherKey(Num value) {
            this.value = value;
        }

        /// <summary>
        /// From a sign (-1, 0 or 1) and an unsigned big-endian magnitude.
        /// </summary>
        public CipherKey(int sign, byte[] magnitude) {
            if (sign < -1 || sign > 1) {
                throw new FormatException("Invalid sign value");
            }
            Num m = FromUnsigned(magnitude);
            if (sign == 0 && !m.IsZero) {
                throw new FormatException("Invalid sign value with non-zero magnitude");
            }
            value = sign < 0 ? -m : m;
        }

        /// <summary>
        /// From a big-endian two's-complement form.
        /// </summary>
        public CipherKey(byte[] data) {
            if (data == null || data.Length == 0) {
                throw new FormatException("Zero length BigInteger");
            }
            byte[] little = new byte[data.Length];
            for (int i = 0; i < data.Length; i++) {
                little[i] = data[data.Length - 1 - i];
            }
            value = new Num(little);
        }

        /// <summary>
        /// From a decimal string.
        /// </summary>
        public CipherKey(string text) {
            value = Num.Parse(text, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// A random value in [0, 2^bits - 1].
        /// </summary>
        public CipherKey(int bits, Random random) {
            value = RandomBits(bits, random);
        }

        /// <summary>
        /// A random probable prime of exactly the given bit length.
        /// </summary>
        public CipherKey(int bitLength, int certainty, Random random) {
            if (bitLength < 2) {
                throw new ArithmeticException("bitLength < 2");
            }
            while (true) {
                Num candidate = RandomBits(bitLength, random) | (Num.One << (bitLength - 1)) | Num.One;
                if (bitLength == 2) {
                    candidate = random.Next(2) == 0 ? new Num(2) : new Num(3);
                }
                if (IsProbablePrime(candidate, certainty, random)) {
                    value = candidate;
                    return;
                }
            }
        }

        public static CipherKey R(long v) {
            return new CipherKey(new Num(v));
        }

        /// <summary>
        /// The magnitude as big-endian 32-bit words, without leading zero words.
        /// </summary>
        public int[] J {
            get {
                byte[] mag = ToUnsigned(Num.Abs(value));
                int words = (mag.Length + 3) / 4;
                int[] result = new int[mag.Length == 0 ? 0 : words];
                for (int i = 0; i < mag.Length; i++) {
                    int fromEnd = mag.Length - 1 - i;
                    result[words - 1 - fromEnd / 4] |= mag[i] << (8 * (fromEnd % 4));
                }
                return result;
            }
        }

        // bit length, sign excluded
        public int U() {
            Num v = value.Sign < 0 ? -value - Num.One : value;
            int bits = 0;
            while (!v.IsZero) {
                v >>= 1;
                bits++;
            }
            return bits;
        }

        // this mod m, never negative
        public CipherKey U(CipherKey m) {
            if (m.value.Sign <= 0) {
                throw new ArithmeticException("BigInteger: modulus not positive");
            }
            Num r = Num.Remainder(value, m.value);
            return new CipherKey(r.Sign < 0 ? r + m.value : r);
        }

        public CipherKey E(CipherKey other) {
            return new CipherKey(value + other.value);
        }

        public CipherKey a(CipherKey other) {
            return new CipherKey(value - other.value);
        }

        public CipherKey D(CipherKey other) {
            return new CipherKey(value * other.value);
        }

        public CipherKey g(CipherKey other) {
            return new CipherKey(Num.Divide(value, other.value));
        }

        public CipherKey Q(int exponent) {
            if (exponent < 0) {
                throw new ArithmeticException("Negative exponent");
            }
            return new CipherKey(Num.Pow(value, exponent));
        }

        public CipherKey Y(int shift) {
            return new CipherKey(shift >= 0 ? value << shift : value >> -shift);
        }

        // this^exponent mod m
        public CipherKey j(CipherKey exponent, CipherKey m) {
            if (m.value.Sign <= 0) {
                throw new ArithmeticException("BigInteger: modulus not positive");
            }
            if (exponent.value.Sign < 0) {
                return M(m).j(new CipherKey(-exponent.value), m);
            }
            Num b = Num.Remainder(value, m.value);
            if (b.Sign < 0) {
                b += m.value;
            }
            return new CipherKey(Num.ModPow(b, exponent.value, m.value));
        }

        // this^-1 mod m
        public CipherKey M(CipherKey m) {
            if (m.value.Sign <= 0) {
                throw new ArithmeticException("BigInteger: modulus not positive");
            }
            Num a = Num.Remainder(value, m.value);
            if (a.Sign < 0) {
                a += m.value;
            }
            Num r0 = m.value, r1 = a, s0 = Num.Zero, s1 = Num.One;
            while (!r1.IsZero) {
                Num q = Num.Divide(r0, r1);
                Num r2 = r0 - q * r1;
                r0 = r1;
                r1 = r2;
                Num s2 = s0 - q * s1;
                s0 = s1;
                s1 = s2;
            }
            if (!r0.IsOne) {
                throw new ArithmeticException("BigInteger not invertible.");
            }
            return new CipherKey(s0.Sign < 0 ? s0 + m.value : s0);
        }

        public CipherKey x(CipherKey other) {
            return new CipherKey(Num.GreatestCommonDivisor(value, other.value));
        }

        public int iM(CipherKey other) {
            return value.CompareTo(other.value);
        }

        public int H() {
            return value.Sign;
        }

        // H and Yd under the names the ECC and RSA key writers call them by
        public int GetSign() {
            return H();
        }

        public byte[] ToByteArray() {
            return Yd();
        }

        // the low 32 bits as an int
        public int YY() {
            return (int) (uint) (value & uint.MaxValue);
        }

        public bool iD(int bit) {
            if (bit < 0) {
                throw new ArithmeticException("Negative bit address");
            }
            return !((value >> bit) & Num.One).IsZero;
        }

        public bool il(int certainty) {
            return IsProbablePrime(Num.Abs(value), certainty, new Random());
        }

        public bool Y(int certainty, Random random) {
            return IsProbablePrime(Num.Abs(value), certainty, random);
        }

        /// <summary>
        /// Two's-complement big-endian bytes, with a sign byte where the top bit needs one.
        /// </summary>
        public byte[] Yd() {
            byte[] little = value.ToByteArray();
            byte[] result = new byte[little.Length];
            for (int i = 0; i < little.Length; i++) {
                result[i] = little[little.Length - 1 - i];
            }
            return result;
        }

        public override bool Equals(object o) {
            CipherKey other = o as CipherKey;
            return other != null && value.Equals(other.value);
        }

        public override int GetHashCode() {
            return value.GetHashCode();
        }

        public override string ToString() {
            return value.ToString(CultureInfo.InvariantCulture);
        }

        private static Num FromUnsigned(byte[] magnitude) {
            byte[] little = new byte[magnitude.Length + 1];
            for (int i = 0; i < magnitude.Length; i++) {
                little[i] = magnitude[magnitude.Length - 1 - i];
            }
            return new Num(little);
        }

        private static byte[] ToUnsigned(Num v) {
            byte[] little = v.ToByteArray();
            int length = little.Length;
            while (length > 0 && little[length - 1] == 0) {
                length--;
            }
            byte[] result = new byte[length];
            for (int i = 0; i < length; i++) {
                result[i] = little[length - 1 - i];
            }
            return result;
        }

        private static Num RandomBits(int bits, Random random) {
            if (bits < 0) {
                throw new ArgumentException("numBits must be non-negative");
            }
            if (bits == 0) {
                return Num.Zero;
            }
            byte[] bytes = new byte[(bits + 7) / 8];
            random.NextBytes(bytes);
            int excess = 8 * bytes.Length - bits;
            bytes[0] &= (byte) ((1 << (8 - excess)) - 1);
            return FromUnsigned(bytes);
        }

        // Miller-Rabin with enough rounds for an error below 2^-certainty
        private static bool IsProbablePrime(Num n, int certainty, Random random) {
            if (certainty <= 0) {
                return true;
            }
            if (n < 2) {
                return false;
            }
            if (n < 4) {
                return true;
            }
            if (n.IsEven) {
                return false;
            }
            Num d = n - 1;
            int s = 0;
            while (d.IsEven) {
                d >>= 1;
                s++;
            }
            int rounds = (certainty + 1) / 2;
            byte[] bytes = new byte[n.ToByteArray().Length];
            for (int round = 0; round < rounds; round++) {
                Num b;
                do {
                    random.NextBytes(bytes);
                    bytes[bytes.Length - 1] = 0;
                    b = new Num(bytes) % n;
                } while (b < 2 || b > n - 2);
                Num y = Num.ModPow(b, d, n);
                if (y.IsOne || y == n - 1) {
                    continue;
                }
                bool composite = true;
                for (int i = 1; i < s && composite; i++) {
                    y = Num.ModPow(y, 2, n);
                    if (y.IsOne) {
                        return false;
                    }
                    if (y == n - 1) {
                        composite = false;
                    }
                }
                if (composite) {
                    return false;
                }
            }
            return true;
        }
    }
}
