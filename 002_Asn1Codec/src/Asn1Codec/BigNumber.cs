using System;
using System.Globalization;
using System.Numerics;

namespace Asn1Codec
{
    /// <summary>
    /// Immutable arbitrary-precision integer of the RSA, DSA, DH and EC code, on
    /// System.Numerics.BigInteger. Bytes are big-endian; ToByteArray and HE give the
    /// two's-complement form.
    /// </summary>
    internal sealed partial class BigNumber : IComparable
    {
        public static readonly BigNumber ZERO = new BigNumber(BigInteger.Zero);
        public static readonly BigNumber ONE = new BigNumber(BigInteger.One);
        public static readonly BigNumber geq = ONE;
        public static readonly BigNumber cnk = ONE;
        public static readonly BigNumber X = ZERO;

        private readonly BigInteger value;

        private BigNumber(BigInteger value)
        {
            this.value = value;
        }

        /// <summary>A decimal number.</summary>
        public BigNumber(string text)
        {
            this.value = BigInteger.Parse(text, CultureInfo.InvariantCulture);
        }

        /// <summary>The number with the sign (-1, 0 or 1) and the big-endian magnitude.</summary>
        public BigNumber(int sign, byte[] magnitude)
        {
            byte[] little = new byte[magnitude.Length + 1];
            for (int i = 0; i < magnitude.Length; i++)
            {
                little[i] = magnitude[magnitude.Length - 1 - i];
            }
            BigInteger result = new BigInteger(little);
            this.value = sign < 0 ? -result : (sign == 0 ? BigInteger.Zero : result);
        }

        /// <summary>A random probable prime of the bit length, with error below 2^-certainty.</summary>
        public BigNumber(int bitLength, int certainty, Random random)
        {
            BigInteger candidate;
            do
            {
                candidate = RandomBits(bitLength, random) | BigInteger.One | (BigInteger.One << (bitLength - 1));
            }
            while (!IsProbablePrime(candidate, certainty, random));
            this.value = candidate;
        }

        /// <summary>A random number in [0, 2^bitLength).</summary>
        public BigNumber(int bitLength, Random random)
        {
            this.value = RandomBits(bitLength, random);
        }

        private static BigInteger RandomBits(int bitLength, Random random)
        {
            byte[] bytes = new byte[(bitLength + 7) / 8 + 1];
            random.NextBytes(bytes);
            bytes[bytes.Length - 1] = 0;
            return new BigInteger(bytes) & ((BigInteger.One << bitLength) - 1);
        }

        private static bool IsProbablePrime(BigInteger n, int certainty, Random random)
        {
            if (n < 2) return false;
            int[] small = { 2, 3, 5, 7, 11, 13, 17, 19, 23, 29, 31, 37 };
            foreach (int p in small)
            {
                if (n == p) return true;
                if (n % p == 0) return false;
            }
            BigInteger d = n - 1;
            int s = 0;
            while (d.IsEven)
            {
                d >>= 1;
                s++;
            }
            int rounds = Math.Max((certainty + 1) / 2, 1);
            int bits = (int)Math.Ceiling(BigInteger.Log(n, 2));
            for (int r = 0; r < rounds; r++)
            {
                BigInteger a;
                do
                {
                    a = RandomBits(bits, random);
                }
                while (a < 2 || a >= n - 1);
                BigInteger x = BigInteger.ModPow(a, d, n);
                if (x == 1 || x == n - 1) continue;
                bool composite = true;
                for (int i = 1; i < s; i++)
                {
                    x = BigInteger.ModPow(x, 2, n);
                    if (x == n - 1)
                    {
                        composite = false;
                        break;
                    }
                }
                if (composite) return false;
            }
            return true;
        }

        public static BigNumber valueOf(long number) { return new BigNumber(new BigInteger(number)); }
        public static BigNumber l(long number) { return valueOf(number); }
        public static BigNumber v(long number) { return valueOf(number); }

        public BigNumber add(BigNumber other) { return new BigNumber(this.value + other.value); }
        public BigNumber i(BigNumber other) { return this.add(other); }
        public BigNumber J(BigNumber other) { return this.add(other); }
        public BigNumber subtract(BigNumber other) { return new BigNumber(this.value - other.value); }
        public BigNumber d(BigNumber other) { return this.subtract(other); }
        public BigNumber S(BigNumber other) { return this.subtract(other); }
        public BigNumber multiply(BigNumber other) { return new BigNumber(this.value * other.value); }
        public BigNumber g(BigNumber other) { return this.multiply(other); }
        public BigNumber h(BigNumber other) { return this.multiply(other); }
        /// <summary>The non-negative remainder modulo m.</summary>
        public BigNumber mod(BigNumber modulus)
        {
            BigInteger r = BigInteger.Remainder(this.value, modulus.value);
            return new BigNumber(r.Sign < 0 ? r + modulus.value : r);
        }
        public BigNumber F(BigNumber modulus) { return this.mod(modulus); }
        public BigNumber e(BigNumber modulus) { return this.mod(modulus); }
        public BigNumber modPow(BigNumber exponent, BigNumber modulus)
        {
            if (exponent.value.Sign < 0)
            {
                return this.modInverse(modulus).modPow(new BigNumber(-exponent.value), modulus);
            }
            return new BigNumber(BigInteger.ModPow(this.mod(modulus).value, exponent.value, modulus.value));
        }
        public BigNumber c(BigNumber exponent, BigNumber modulus) { return this.modPow(exponent, modulus); }
        public BigNumber v(BigNumber exponent, BigNumber modulus) { return this.modPow(exponent, modulus); }
        /// <summary>The inverse modulo m, by the extended Euclidean algorithm.</summary>
        public BigNumber modInverse(BigNumber modulus)
        {
            BigInteger a = this.mod(modulus).value, m = modulus.value;
            BigInteger oldR = a, r = m, oldS = 1, s = 0;
            while (r != 0)
            {
                BigInteger q = BigInteger.Divide(oldR, r);
                BigInteger t = oldR - q * r; oldR = r; r = t;
                t = oldS - q * s; oldS = s; s = t;
            }
            if (oldR != 1)
            {
                throw new ArithmeticException("BigInteger not invertible.");
            }
            return new BigNumber(oldS).mod(modulus);
        }
        public BigNumber Y(BigNumber modulus) { return this.modInverse(modulus); }
        public BigNumber pow(int exponent) { return new BigNumber(BigInteger.Pow(this.value, exponent)); }
        public BigNumber T(int exponent) { return this.pow(exponent); }
        public BigNumber i(int exponent) { return this.pow(exponent); }
        public BigNumber P(int bits) { return new BigNumber(this.value << bits); }
        public BigNumber gv(int bits) { return this.P(bits); }

        public int bitLength()
        {
            BigInteger v = this.value.Sign < 0 ? -this.value - 1 : this.value;
            int bits = 0;
            while (v > 0)
            {
                v >>= 1;
                bits++;
            }
            return bits;
        }
        public int BitLength() { return this.bitLength(); }
        public int d() { return this.bitLength(); }
        public int U() { return this.bitLength(); }
        public bool hi(int bit) { return !((this.value >> bit) & BigInteger.One).IsZero; }
        public bool gm(int bit) { return this.hi(bit); }
        public bool hr(int certainty) { return IsProbablePrime(BigInteger.Abs(this.value), certainty, new Random()); }
        public bool gp(int certainty) { return this.hr(certainty); }
        public int Signum() { return this.value.Sign; }
        public int HH() { return (int)(uint)(this.value & uint.MaxValue); }
        public int J() { return this.HH(); }

        public int compareTo(BigNumber other) { return this.value.CompareTo(other.value); }
        public int CompareTo(BigNumber other) { return this.compareTo(other); }
        public int hV(BigNumber other) { return this.compareTo(other); }
        public int gy(BigNumber other) { return this.compareTo(other); }
        int IComparable.CompareTo(object other) { return this.compareTo((BigNumber)other); }
        public override bool Equals(object other)
        {
            BigNumber number = other as BigNumber;
            return number != null && number.value == this.value;
        }
        public override int GetHashCode() { return this.value.GetHashCode(); }

        /// <summary>Big-endian two's complement, with no more bytes than needed.</summary>
        public byte[] ToByteArray()
        {
            byte[] little = this.value.ToByteArray();
            Array.Reverse(little);
            return little;
        }
        public byte[] HE() { return this.ToByteArray(); }
        public byte[] v() { return this.ToByteArray(); }

        public override string ToString() { return this.value.ToString(CultureInfo.InvariantCulture); }
        public string ToString(string format) { return this.value.ToString(format, CultureInfo.InvariantCulture); }

        /// <summary>The digits in base 2 to 36, lower case, with a leading minus when negative.</summary>
        public string ToRadixString(int radix)
        {
            if (this.value.IsZero) return "0";
            BigInteger v = BigInteger.Abs(this.value);
            System.Text.StringBuilder digits = new System.Text.StringBuilder();
            while (v > 0)
            {
                int digit = (int)(v % radix);
                digits.Insert(0, (char)(digit < 10 ? '0' + digit : 'a' + digit - 10));
                v /= radix;
            }
            if (this.value.Sign < 0) digits.Insert(0, '-');
            return digits.ToString();
        }
    }
}
