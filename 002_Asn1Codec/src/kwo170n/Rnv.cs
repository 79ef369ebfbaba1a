using System;
using System.Text;
using System.Security.Cryptography.X509Certificates;
using System.IO;
using System.Data.Common;
using System.Security.Cryptography;

namespace kwo170n
{
    /// <summary>
    /// This class implements a large number class. 
    /// </summary>
    internal sealed class Rnv
    {
        /// <summary>
        /// This is the fixed capacity of every number in 32-bit words. All size checks compare
        /// against it, and some paths need one spare word above N.
        /// </summary>
        public static short i = 768;
        public int N;
        public uint[] DigitWords;
        public static String S = "Number too large";
        public static String W = "Division by zero";
        public bool r;
        public bool gbd;
        /// <summary>
        /// Shared constant one, used by increment. Callers must not modify it.
        /// </summary>
        public static Rnv u = new Rnv();

        /// <summary>
        /// This constructor initializes this instance to contain the value one.
        /// </summary>
        public Rnv()
        {
            DigitWords = new uint[Rnv.i];
            DigitWords[0] = 1;
            N = 1;
            r = true;
            gbd = false;
        }

        /// <summary>
        /// This method initializes this instance to the value one.
        /// </summary>
        public void y()
        {
            Rnv.y(this);
        }

        /// <summary>
        /// This method initializes the given number object to the value one.
        /// </summary>
        /// <param name="b">The Rnv object to initialize.</param>
        public static void y(Rnv b)
        {
            b.N = 1;
            b.DigitWords[0] = 1;
            int c = 1;
            while (c < Rnv.i)
            {
                b.DigitWords[c++] = 0;
            }
            b.r = true;
            b.gbd = false;
        }

        /// <summary>
        /// This method initializes this Rnv object to a value given by the random number
        /// generator.
        /// </summary>
        /// <param name="b">The Rnv object to randomize.</param>
        /// <param name="c">The new length of the number (in 32 bit unsigned ints).</param>
        public static void y(Rnv b, int c)
        {
            if (c >= Rnv.i)
            {
                throw new CryptographicException(Rnv.S);
            }
            // Every word comes from the cryptographic RNG, so the top word may be zero and N is
            // not normalized. c must stay below capacity.
            RandomNumberGenerator asp = RandomNumberGenerator.Create();
            byte[] buffer = new byte[4];
            for (int j = 0; j < c; j++)
            {
                asp.GetBytes(buffer);
                b.DigitWords[j] = BitConverter.ToUInt32(buffer, 0);
            }
            b.N = c;
            b.r = true;

            for (int k = b.N; k < Rnv.i; k++)
            {
                b.DigitWords[k] = 0;
            }
        }

        /// <summary>
        /// This method sets the external Asn1Codec.BigNumber object to the same value as the
        /// internal Rnv.
        /// </summary>
        /// <param name="b">Receives the converted big integer.</param>
        /// <returns>A Asn1Codec.BigNumber class with the equivalent value</returns>
        public static Asn1Codec.BigNumber P(Rnv b)
        {
            throw new CryptographicException("LintToBigInteger is not implement!");
        }

        /// <summary>
        /// This method sets the external internal Rnv to the same value as
        /// the Asn1Codec.BigNumber.
        /// </summary>
        /// <param name="b">The integer to convert.</param>
        /// <param name="c">The output value in a Rnv object.</param>
        public static void P(Asn1Codec.BigNumber b, Rnv c)
        {
            throw new CryptographicException("BigIntegerToLInt is not implement!");
        }

        /// <summary>
        /// This method converts the given byte array to a Rnv object.
        /// </summary>
        /// <param name="b">The value to convert.</param>
        /// <param name="c">Receives the converted Rnv object.</param>
        public static void a(byte[] b, Rnv c)
        {
            Rnv.T(b, 0, b.Length, c);
        }

        /// <summary>
        /// This method converts the &apos;len&apos; digits of the value in &apos;b&apos; starting at index
        /// &apos;offset&apos; bytes. &apos;b&apos; is assumed to little endian.
        /// </summary>
        /// <param name="b">The value to convert.</param>
        /// <param name="c">The byte offset at which to start converting.</param>
        /// <param name="e">The length of bytes to convert.</param>
        /// <param name="f">Output parameter that will hold the converted number.</param>
        public static void T(byte[] b, int c, int e, Rnv f)
        {
            // The bytes are read as big-endian, despite the summary: the last four bytes become
            // digit 0. For example, bytes 01 02 03 04 05 give DigitWords[0] = 0x02030405 and DigitWords[1] =
            // 0x01.
            if (e >> 2 > Rnv.i)
            {
                throw new CryptographicException(Rnv.S);
            }
            f.N = e >> 2;
            int x = e;
            int j = 0;
            while (j < f.N)
            {
                f.DigitWords[j] = ((uint)b[c + x - 4] & 255) << 24 | ((uint)b[c + x - 3] & 255) << 16 | ((uint)b[c + x - 2] & 255) << 8 | ((uint)b[c + x - 1] & 255);
                x -= 4;
                j++;
            }
            // One to three leading bytes that are left over form a partial top digit.
            if (x > 0)
            {
                f.N++;
                f.DigitWords[f.N - 1] = 0;
                for (int k = 0; x > 0; k += 8)
                {
                    f.DigitWords[f.N - 1] = (uint)(f.DigitWords[f.N - 1] | (((uint)b[c + x - 1] & 255) << k));
                    x--;
                }
            }
            // Leading zero digits are trimmed, but N stays at least 1, so zero is stored as N = 1
            // and DigitWords[0] = 0.
            while (f.DigitWords[f.N - 1] == 0 && f.N > 1)
            {
                f.N--;
            }
        }

        /// <summary>
        /// This method gets the bit at the specified index.
        /// </summary>
        /// <param name="b">The number to get the bit value from.</param>
        /// <param name="c">The bit number to read.</param>
        /// <returns>The bit at the specified index.</returns>
        public static int L(Rnv b, int c)
        {
            // Bit numbers here are 1-based: c = 1 is the lowest bit. By contrast, yx(b, c) and
            // y(b, c, e) use 0-based indexes.
            int result = (int)(b.DigitWords[(c - 1) >> 5] >> ((c - 1) & 31)) & 1;
            return result;
        }

        /// <summary>
        /// This method sets the value of the bit at the specified index.
        /// </summary>
        /// <param name="b">The number to set the bit in.</param>
        /// <param name="c">The bit number to set.</param>
        /// <param name="e">The value to set the bit to.</param>
        public static void y(Rnv b, int c, bool e)
        {
            // Setting a bit above the current length extends N to cover it. Clearing such a bit
            // can leave a zero top digit.
            if (b.N > Rnv.i || c >> 5 >= Rnv.i)
            {
                throw new CryptographicException(Rnv.S);
            }
            if (e)
            {
                b.DigitWords[c >> 5] = (b.DigitWords[c >> 5] | (1u << (c & 31)));
            }
            else
            {
                b.DigitWords[c >> 5] = (b.DigitWords[c >> 5] & ~(1u << (c & 31)));
            }
            if (c >> 5 >= b.N)
            {
                b.N = (c >> 5) + 1;
            }
        }

        /// <summary>
        /// This method adds one to the number.
        /// </summary>
        /// <param name="b">The number to increment.</param>
        public static void a(Rnv b)
        {
            Rnv.L(b, Rnv.u, b);
        }

        /// <summary>
        /// This method shifts left by one bit. Since that should add a bit to
        /// the length of the number, the number is lengthewned by one and the
        /// bit added.
        /// </summary>
        /// <param name="b">The number to shift.</param>
        public static void L(Rnv b)
        {
            if (b.N >= Rnv.i)
            {
                throw new CryptographicException(Rnv.S);
            }
            // The word just above the top digit is cleared so it can receive the carried-out bit.
            // This is why N must stay below capacity.
            b.DigitWords[b.N] = 0;
            for (int i = b.N; i >= 1; i--)
            {
                b.DigitWords[i] = ((b.DigitWords[i] << 1) | (b.DigitWords[i - 1] >> 31));
            }
            b.DigitWords[0] = b.DigitWords[0] << 1;
            if (b.DigitWords[b.N] != 0)
            {
                b.N += 1;
            }
        }


        /// <summary>
        /// This method shifts left (and thus multiplies by 2).
        /// </summary>
        /// <param name="b">The number to shift.</param>
        /// <param name="c">The number of places to shift.</param>
        public static void C(Rnv b, int c)
        {
            if (c == 0)
            {
                return;
            }
            int num = c >> 5;
            int num2 = c & 31;
            if (b.N + num >= Rnv.i)
            {
                throw new CryptographicException(Rnv.S);
            }
            if (num2 == 0)
            {
                for (int i = b.N - 1; i >= 0; i--)
                {
                    b.DigitWords[i + num] = b.DigitWords[i];
                }
                for (int i = num - 1; i >= 0; i--)
                {
                    b.DigitWords[i] = 0;
                }
                b.N += num;
            }
            else
            {
                // The bits shifted out of the top word go into a new top digit, which is kept only
                // if it is non-zero.
                b.DigitWords[b.N + num] = b.DigitWords[b.N - 1] >> 32 - num2;
                for (int i = b.N - 1; i >= 1; i--)
                {
                    b.DigitWords[i + num] = ((b.DigitWords[i] << num2) | (b.DigitWords[i - 1] >> 32 - num2));
                }
                b.DigitWords[num] = b.DigitWords[0] << num2;
                for (int i = num - 1; i >= 0; i--)
                {
                    b.DigitWords[i] = 0;
                }
                if (b.DigitWords[b.N + num] != 0)
                {
                    b.N = b.N + num + 1;
                    return;
                }
                b.N += num;
            }
        }

        /// <summary>
        /// This method computes a Rnv = Rnv * 2 ^ b .
        /// </summary>
        /// <param name="b">The number to shift.</param>
        /// <param name="c">The number of places to shift left.</param>
        /// <param name="e">Receives the product.</param>
        public static void P(Rnv b, int c, Rnv e)
        {
            int num = c >> 5;
            int num2 = c % 32;
            // The output needs num + N + 1 words: the whole-word shift plus one word for the bits
            // spilled by the partial shift.
            if ((long)num + (long)b.N + 1L > (long)Rnv.i)
            {
                throw new CryptographicException(Rnv.S);
            }
            Rnv gnf = new Rnv();
            Rnv.yF(ref gnf, b);
            uint num3 = 0u;
            while ((long)num3 < (long)num + (long)b.N + 1L)
            {
                e.DigitWords[(int)num3] = 0u;
                num3 += 1u;
            }
            uint num4 = 0u;
            // This shifts a copy of b right one bit at a time and places each bit at its shifted
            // position in e. It is slow but needs no word alignment.
            while (Rnv.B(gnf) == false)
            {
                int num5 = (int)(gnf.DigitWords[0] & 1u);
                // The + 1 here and the - 1 at the store cancel each other. num6 - 1 is the target
                // word index.
                uint num6 = (uint)(num4 >> 5) + (uint)num + 1u;
                int num7 = (int)(num4 % 32u) + num2;
                if (num7 >= 32)
                {
                    num7 -= 32;
                    num6 += 1u;
                }
                e.DigitWords[(int)(num6 - 1u)] = (e.DigitWords[(int)(num6 - 1u)] | (uint)(num5 << num7));
                Rnv.C(gnf);
                num4 += 1u;
            }
            e.N = b.N + num + 1;
            Rnv.m(e);
        }

        /// <summary>
        /// This method shifts the number right one bit.
        /// </summary>
        /// <param name="b">The number to shift.</param>
        public static void C(Rnv b)
        {
            if (b.N > Rnv.i)
            {
                throw new CryptographicException(Rnv.S);
            }
            // The word above the top digit is zeroed so that the top word takes a 0 bit as it
            // shifts in.
            b.DigitWords[b.N] = 0u;
            for (int i = 0; i < b.N; i++)
            {
                b.DigitWords[i] = ((b.DigitWords[i] >> 1) | (b.DigitWords[i + 1] << 31));
            }
            if (b.DigitWords[b.N - 1] == 0u && b.N > 1)
            {
                b.N--;
            }
        }

        /// <summary>
        /// This method computes b = b / 2 ^ c.
        /// </summary>
        /// <param name="b">The number to shift.</param>
        /// <param name="c">The number of bits to shift.</param>
        public static void m(Rnv b, int c)
        {
            if (c == 0)
            {
                return;
            }
            if (b.N > Rnv.i)
            {
                throw new CryptographicException(Rnv.S);
            }
            int num = c >> 5;
            int num2 = c & 31;
            // A shift by as many whole words as the number has, or more, gives zero.
            if (num >= b.N)
            {
                b.N = 1;
                b.DigitWords[0] = 0;
                return;
            }
            if (num2 == 0)
            {
                for (int i = 0; i < b.N - num; i++)
                {
                    b.DigitWords[i] = b.DigitWords[i + num];
                }
                b.N -= num;
                return;
            }
            for (int i = 0; i < b.N - num - 1; i++)
            {
                b.DigitWords[i] = ((b.DigitWords[i + num + 1] << 32 - num2) | (b.DigitWords[i + num] >> num2));
            }
            // The top word, shifted alone, can become zero, and then N drops by one, but never
            // below one word. This assumes the value had no leading zero digit.
            b.DigitWords[b.N - num - 1] = b.DigitWords[b.N - 1] >> num2;
            if (b.DigitWords[b.N - num - 1] == 0)
            {
                b.N = Math.Max(b.N - num - 1, 1);
                return;
            }
            b.N -= num;
        }

        /// <summary>
        /// This method computes e = b + c .
        /// </summary>
        /// <param name="b">The second operand to add.</param>
        /// <param name="c">The value to add.</param>
        /// <param name="e">The receives the sum.</param>
        public static void a(Rnv b, uint c, Rnv e)
        {
            if (b.N > Rnv.i)
            {
                throw new CryptographicException(Rnv.S);
            }
            e.N = b.N;
            if (b.N == 0)
            {
                return;
            }
            // This test asks whether the low word overflows when c is added. If it does, the carry
            // ripples through words of 0xFFFFFFFF, which become zero.
            if ((b.DigitWords[0] & 4294967295L) > (4294967295L - (c & 4294967295L)))
            {
                e.DigitWords[0] = b.DigitWords[0] + c;
                int i;
                for (i = 1; i < b.N && b.DigitWords[i] == 4294967295u; i++)
                {
                    e.DigitWords[i] = 0u;
                }
                if (i < b.N)
                {
                    e.DigitWords[i] = b.DigitWords[i] + 1u;
                    i++;
                    for (; i < b.N; i++)
                    {
                        e.DigitWords[i] = b.DigitWords[i];
                    }
                }
                else
                {
                    // A carry out of the top word adds a new digit, so the capacity must be
                    // checked first.
                    if (e.N >= Rnv.i)
                    {
                        throw new CryptographicException(Rnv.S);
                    }
                    e.DigitWords[i] = 1u;
                    e.N++;
                }
                return;
            }
            e.DigitWords[0] = b.DigitWords[0] + c;
            for (int i = 1; i < b.N; i++)
            {
                e.DigitWords[i] = b.DigitWords[i];
            }
        }

        /// <summary>
        /// This method adds e = b + c .
        /// </summary>
        /// <param name="b">The first argument to add.</param>
        /// <param name="c">The second argument to add.</param>
        /// <param name="e">Receives the sum.</param>
        public static void L(Rnv b, Rnv c, Rnv e)
        {
            if (b.N > Rnv.i || c.N > Rnv.i)
            {
                throw new CryptographicException(Rnv.S);
            }
            // Mixed signs turn into a subtraction. The sign flag of the temporarily flipped
            // operand is put back unless that operand is also the output.
            if (b.r && !c.r)
            {
                c.r = true;
                Rnv.C(b, c, e);
                if (c != e)
                {
                    c.r = false;
                    return;
                }
            }
            else
            {
                if (!b.r && c.r)
                {
                    b.r = true;
                    Rnv.C(c, b, e);
                    if (b != e)
                    {
                        b.r = false;
                        return;
                    }
                }
                else
                {
                    Rnv gnf = e;
                    // The longer operand is always placed first, so the second loop only carries
                    // through b's extra words.
                    if (b.N < c.N)
                    {
                        Rnv.L(c, b, gnf);
                        return;
                    }
                    int num = 0;
                    long num2 = 0L;
                    gnf.r = true;
                    int i = 0;
                    while (i < c.N)
                    {
                        // Sums are done in long so that word + word + carry, at most 2^33 - 1,
                        // cannot overflow. Anything above 0xFFFFFFFF becomes a carry of 1.
                        num2 = ((long)b.DigitWords[i] & 4294967295L) + ((long)c.DigitWords[i] & 4294967295L) + ((long)num & 4294967295L);
                        if (num2 > 4294967295L)
                        {
                            num2 -= 4294967296L;
                            num = 1;
                        }
                        else
                        {
                            num = 0;
                        }
                        gnf.DigitWords[i] = (uint)num2;
                        i++;
                    }
                    for (i = c.N; i < b.N; i++)
                    {
                        num2 = ((long)b.DigitWords[i] & 4294967295L) + ((long)num & 4294967295L);
                        if (num2 > 4294967295L)
                        {
                            num2 -= 4294967296L;
                            num = 1;
                        }
                        else
                        {
                            num = 0;
                        }
                        gnf.DigitWords[i] = (uint)num2;
                    }
                    if (num > 0)
                    {
                        if (b.N >= Rnv.i)
                        {
                            throw new CryptographicException(Rnv.S);
                        }
                        gnf.DigitWords[b.N] = 1u;
                        gnf.N = b.N + 1;
                    }
                    else
                    {
                        gnf.N = b.N;
                    }
                    if (!b.r || !c.r)
                    {
                        gnf.r = false;
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// This method subtracts  e = b - c.
        /// </summary>
        /// <param name="b">The value to subtract from.</param>
        /// <param name="c">The value to subtract.</param>
        /// <param name="e">Receives the difference.</param>
        public static void C(Rnv b, Rnv c, Rnv e)
        {
            if (b.N > Rnv.i || c.N > Rnv.i)
            {
                throw new CryptographicException(Rnv.S);
            }
            if ((!b.r && c.r))
            {
                b.r = true;
                Rnv.L(b, c, e);
                b.r = false;
                e.r = false;
            }
            else
            {
                if (b.r && !c.r)
                {
                    c.r = true;
                    Rnv.L(b, c, e);
                    c.r = false;
                    e.r = true;
                }
                else
                {
                    if (!b.r && !c.r)
                    {
                        b.r = true;
                        c.r = true;
                        Rnv.C(c, b, e);
                        if (c != e)
                        {
                            c.r = false;
                        }
                        if (b != e)
                        {
                            b.r = false;
                        }
                    }
                    else
                    {
                        Rnv gnf = e;
                        // When c > b in magnitude, the computation becomes -(c - b), so the word
                        // loop below never borrows out of the top digit.
                        if (Rnv.yy(c, b) && Rnv.yk(c, b) == false)
                        {
                            Rnv.C(c, b, gnf);
                            gnf.r = false;
                        }
                        else
                        {
                            int num = 0;
                            for (int i = 0; i < b.N; i++)
                            {
                                uint num2;
                                if (i + 1 > c.N)
                                {
                                    num2 = 0u;
                                }
                                else
                                {
                                    num2 = c.DigitWords[i];
                                }
                                long num3 = ((long)b.DigitWords[i] & 4294967295L) - ((long)num2 & 4294967295L) - ((long)num & 4294967295L);
                                // A borrow is needed when the minuend word is smaller than the
                                // subtrahend word plus the incoming borrow. The long arithmetic
                                // keeps that comparison exact.
                                if ((long)b.DigitWords[i] < ((long)num2 & 4294967295L) + ((long)num & 4294967295L))
                                {
                                    gnf.DigitWords[i] = (uint)(num3 + 4294967296L);
                                    num = 1;
                                }
                                else
                                {
                                    gnf.DigitWords[i] = (uint)num3;
                                    num = 0;
                                }
                            }
                            gnf.N = b.N;
                            while (gnf.DigitWords[gnf.N - 1] == 0u && gnf.N > 1)
                            {
                                gnf.N--;
                            }
                            gnf.r = true;
                        }
                    }
                }
            }
        }


        /// <summary>
        /// This method computes e = b * c. The object referenced by e may change.
        /// </summary>
        /// <param name="b">The first factor.</param>
        /// <param name="c">The second factor.</param>
        /// <param name="e">Receives the product.</param>
        public static void m(Rnv b, Rnv c, ref Rnv e)
        {
            // The magnitudes are multiplied by summing b times each word of c, shifted by whole
            // words. The sign is set by xor afterwards. e may be replaced by another object, which
            // is why it is passed by ref.
            if (b.N > Rnv.i || c.N > Rnv.i)
            {
                throw new CryptographicException(Rnv.S);
            }
            if (Rnv.B(b) || Rnv.B(c))
            {
                Rnv.yy(e);
                return;
            }
            Rnv[] ege = new Rnv[]
            {
                e
            };
            // The operands are swapped so that the shorter one drives the outer loop.
            if (Rnv.yy(c, b) && Rnv.yk(b, c) == false)
            {
                Rnv.m(c, b, ref ege[0]);
                e = ege[0];
                return;
            }
            Rnv gnf = new Rnv();
            Rnv[] eee = new Rnv[]
            {
                new Rnv()
            };
            ege[0] = e;
            Rnv obj = eee[0];
            Rnv.yy(ege[0]);
            Rnv.yy(gnf);
            Rnv.yy(eee[0]);
            for (int i = 0; i < c.N; i++)
            {
                Rnv.yx(b, c.DigitWords[i], gnf);
                Rnv.ys(gnf, i);
                Rnv.L(ege[0], gnf, eee[0]);
                // Ping-ponging the sum between two slots avoids a copy per word. The check below
                // makes e refer to the object that holds the final sum.
                Rnv.B(ege, eee);
            }
            e = ege[0];
            if ((object)obj != eee[0])
            {
                Rnv.yF(ref eee[0], ege[0]);
                Rnv.B(eee, ege);
                e = ege[0];
            }
            if (b.r ^ c.r)
            {
                e.r = false;
            }
            else
            {
                e.r = true;
            }
            Rnv.m(e);
        }

        /// <summary>
        /// This method normalizes the Rnv, e.g., it sets the number of bytes used
        /// in the &apos;DigitWords&apos; array to the correct value.
        /// </summary>
        /// <param name="b">The number to normalize.</param>
        public static void m(Rnv b)
        {
            if (b.N > Rnv.i)
            {
                throw new CryptographicException(Rnv.S);
            }
            int num = b.N - 1;
            while (num > 0 && b.DigitWords[num] == 0u)
            {
                num--;
            }
            b.N = num + 1;
        }

        /// <summary>
        /// This method swaps the objects pointed to by the two parameters.
        /// </summary>
        /// <param name="b">One object to swap.</param>
        /// <param name="c">Another object to swap.</param>
        public static void B(Rnv[] b, Rnv[] c)
        {
            Rnv obj = b[0];
            b[0] = c[0];
            c[0] = obj;
        }

        /// <summary>
        /// This method checks if the number is zero.
        /// </summary>
        /// <param name="b">The number in question.</param>
        /// <returns>True if the number is zero, false otherwise.</returns>
        public static bool B(Rnv b)
        {
            // N < 1, or a single zero digit, counts as zero. Longer values are scanned because
            // unnormalized leading zeros can occur.
            if (b.N < 1 || (b.N == 1 && b.DigitWords[0] == 0u))
            {
                return true;
            }
            if (b.N > Rnv.i)
            {
                throw new CryptographicException(Rnv.S);
            }
            for (int i = 0; i < b.N; i++)
            {
                if (b.DigitWords[i] != 0u)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// This method gets the n&apos;th bit.
        /// </summary>
        /// <param name="b">The number that contains the bit.</param>
        /// <param name="c">The index of the bit to retrieve.</param>
        /// <returns></returns>
        public static bool yx(Rnv b, int c)
        {
            bool result;
            if (c < 0)
            {
                result = false;
            }
            else
            {
                result = (((long)b.DigitWords[c >> 5] & (1L << (int)(c & 31))) != 0L);
            }
            return result;
        }

        /// <summary>
        /// This method checks if the left number is greater than the right number.
        /// </summary>
        /// <param name="b">The number to check if it is greater.</param>
        /// <param name="c">The number to check if it greater than.</param>
        /// <returns>True if the left number was greater, false otherwise.</returns>
        public static bool yy(Rnv b, Rnv c)
        {
            if (b.N > Rnv.i || c.N > Rnv.i)
            {
                throw new CryptographicException(Rnv.S);
            }
            int n = b.N;
            int jr = c.N;
            // Comparing lengths assumes both values are normalized. A leading zero digit would
            // make a smaller value look larger. Signs are ignored.
            if (n != jr)
            {
                return n > jr;
            }
            int k = n - 1;
            while (k > 0 && b.DigitWords[k] == c.DigitWords[k])
            {
                k--;
            }
            return b.DigitWords[k] > c.DigitWords[k];
        }

        /// <summary>
        /// This method checks if two numbers are equal. The sign of them
        /// is also taken into account.
        /// </summary>
        /// <param name="b">The first number to check.</param>
        /// <param name="c">The second number to check.</param>
        /// <returns></returns>
        public static bool yk(Rnv b, Rnv c)
        {
            if (b.N > Rnv.i || c.N > Rnv.i)
            {
                throw new CryptographicException(Rnv.S);
            }
            if (b.N != c.N)
            {
                return false;
            }
            // Magnitudes that match with different signs are unequal, except for zero, where the
            // sign flag is ignored.
            if (b.r ^ c.r && !(Rnv.B(b) && Rnv.B(c)))
            {
                return false;
            }
            for (int i = 0; i < b.N; i++)
            {
                if (b.DigitWords[i] != c.DigitWords[i])
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// This method checks if the number is even.
        /// </summary>
        /// <param name="b">The number to check if even.</param>
        /// <returns>True if it is even, false otherwise.</returns>
        public static bool yx(Rnv b)
        {
            bool result;
            if ((b.DigitWords[0] & 1u) == 0u)
            {
                result = true;
            }
            else
            {
                result = false;
            }
            return result;
        }

        /// <summary>
        /// This method sets the Rnv to zero.
        /// </summary>
        /// <param name="b">The number to set to zero.</param>
        public static void yy(Rnv b)
        {
            // The sign flag is left as it was, so a negative value set to zero keeps r false until
            // it is next written.
            b.DigitWords[0] = 0u;
            b.N = 1;
            int j = 1;
            while (j < Rnv.i)
            {
                b.DigitWords[j] = 0u;
                j++;
            }
        }

        /// <summary>
        /// This method copies the contents of the src parameter to the dest parameter.
        /// </summary>
        /// <param name="b">The destination of the copy.</param>
        /// <param name="c">The source of the copy.</param>
        public static void yF(ref Rnv b, Rnv c)
        {
            if (c.N > Rnv.i)
            {
                throw new CryptographicException(Rnv.S);
            }
            // Only N digits are copied, and the rest is cleared, so the destination holds no stale
            // words above the length.
            Array.Copy(c.DigitWords, 0, b.DigitWords, 0, c.N);
            b.N = c.N;
            b.r = c.r;
            for (int j = b.N; j < Rnv.i; j++)
            {
                b.DigitWords[j] = 0u;
            }
        }

        /// <summary>
        /// This method calculates the bit length of the datatype.
        /// </summary>
        /// <param name="b">The number to check the length of.</param>
        /// <returns>The bit length of the number.</returns>
        public static int yk(Rnv b)
        {
            if (b.N > Rnv.i)
            {
                throw new CryptographicException(Rnv.S);
            }
            int num = b.N - 1;
            while (num > 0 && b.DigitWords[num] == 0u)
            {
                num--;
            }
            uint num2 = b.DigitWords[num];
            num <<= 5;
            while (num2 != 0u)
            {
                num2 >>= 1;
                num++;
            }
            int result = num;
            return result;
        }

        /// <summary>
        /// This method shifts the number left by array position. That is, it
        /// shifts all of the bytes in the array right by the specified amount.
        /// </summary>
        /// <param name="b">The number to shift.</param>
        /// <param name="c">The number of places to shift by.</param>
        public static void ys(Rnv b, int c)
        {
            // Shifting by whole words multiplies by 2^(32*c). The digits are moved top-down so
            // they are not overwritten before being read.
            if (b.N + c > Rnv.i)
            {
                throw new CryptographicException(Rnv.S);
            }
            if (c == 0)
            {
                return;
            }
            for (int i = b.N - 1; i >= 0; i--)
            {
                b.DigitWords[c + i] = b.DigitWords[i];
            }
            for (int i = 0; i < c; i++)
            {
                b.DigitWords[i] = 0u;
            }
            b.N += c;
        }

        /// <summary>
        /// This method computes b = b % c. It uses repeated subtraction and shifting.
        /// </summary>
        /// <param name="b">The dividend.</param>
        /// <param name="c">The divisor.</param>
        /// <param name="e">Receives the remainder.</param>
        public static void B(Rnv b, Rnv c, ref Rnv e)
        {
            // Remainder by binary long division: the bits of b are shifted into e from the top,
            // one at a time. e stays below c after each step.
            if (b.N > Rnv.i || c.N > Rnv.i || c.N > Rnv.i)
            {
                throw new CryptographicException(Rnv.S);
            }
            if (Rnv.B(c))
            {
                throw new CryptographicException(Rnv.W);
            }
            Rnv gnf = new Rnv();
            Rnv.yy(e);
            int num = yk(b);
            int i;
            for (i = num; i >= 1; i--)
            {
                Rnv.L(e);
                // L takes a 1-based bit number, so i runs from the bit length down to 1.
                e.DigitWords[0] = e.DigitWords[0] | (uint)Rnv.L(b, i);
                if (Rnv.yy(e, c))
                {
                    Rnv.C(e, c, gnf);
                    Rnv.yF(ref e, gnf);
                }
                else
                {
                    // A remainder that equals c exactly wraps to zero. Together with the
                    // greater-than test, this keeps e < c.
                    if (Rnv.yk(e, c))
                    {
                        Rnv.yy(e);
                    }
                }
            }
        }

        /// <summary>
        /// This method the product of b and c given by  e = b * c.
        /// </summary>
        /// <param name="b">The first value to multiply.</param>
        /// <param name="c">The second value to multiply.</param>
        /// <param name="e">Receives the product.</param>
        public static void yx(Rnv b, uint c, Rnv e)
        {
            if (b.N > Rnv.i)
            {
                throw new CryptographicException(Rnv.S);
            }
            uint num = 0u;
            int i = 0;
            while (i < b.N)
            {
                // A word times a word plus a carry is below 2^64, but it can go past long's
                // positive range. The num2 < 0 test catches that case, and >> 32 still yields the
                // right high word, since the arithmetic shift of the negative long keeps the same
                // low 32 bits.
                long num2 = ((long)b.DigitWords[i] & 4294967295L) * ((long)c & 4294967295L) + ((long)num & 4294967295L);
                if (num2 > 4294967295L || num2 < 0L)
                {
                    num = (uint)(num2 >> 32);
                    num2 &= 4294967295L;
                }
                else
                {
                    num = 0u;
                }
                e.DigitWords[i] = (uint)num2;
                i++;
            }
            if (num != 0u)
            {
                if (b.N >= Rnv.i)
                {
                    throw new CryptographicException(Rnv.S);
                }
                e.DigitWords[b.N] = num;
                e.N = b.N + 1;
            }
            else
            {
                e.N = b.N;
            }
            // Leading zero digits are trimmed, but N is kept at least 1.
            int num3 = e.N - 1;
            while (num3 > 0 && e.DigitWords[num3] == 0u)
            {
                num3--;
            }
            e.N = num3 + 1;
        }

        /// <summary>
        /// This method computes f = b^c % e.
        /// </summary>
        /// <param name="b">The base to raise.</param>
        /// <param name="c">The exponent to raise the base to.</param>
        /// <param name="e">The modulus value.</param>
        /// <param name="f">Receives the modular exponentiation result.</param>
        public static void B(Rnv b, Rnv c, Rnv e, ref Rnv f)
        {
            if (b.N > Rnv.i || c.N > Rnv.i || e.N > Rnv.i)
            {
                throw new CryptographicException(Rnv.S);
            }
            if (Rnv.B(e))
            {
                throw new CryptographicException(Rnv.W);
            }
            // An even modulus returns with f unchanged. Montgomery reduction needs e to be odd, so
            // that e has an inverse mod 2^32.
            if (Rnv.yx(e))
            {
                return;
            }
            Rnv[] egei = new Rnv[]
            {
                new Rnv()
            };
            Rnv[] egej = new Rnv[]
            {
                new Rnv()
            };
            Rnv gnf = new Rnv();
            Rnv egem = new Rnv();
            // gnf is set to 2^32 (digits 0 and 1), the word base used to derive the Montgomery
            // constant.
            gnf.N = 2;
            gnf.DigitWords[0] = 0u;
            gnf.DigitWords[1] = 1u;
            // Only the low word of e is needed to find e^-1 mod 2^32. egej receives the inverse
            // coefficient from the extended GCD.
            egei[0].DigitWords[0] = e.DigitWords[0];
            Rnv.L(egei[0], gnf, ref egem, ref egej[0]);
            // Negating the inverse mod 2^32 gives num = -e^-1 mod 2^32, the f argument that j
            // expects. For example, if e = 3, the inverse is 0xAAAAAAAB, and num becomes
            // 0x55555555.
            uint num = 4294967295u - egej[0].DigitWords[0] + 1u;
            int num2 = e.N;
            // gnf becomes R = 2^(32*num2): a 1 placed one word above the top digit of e.
            gnf.N = num2 + 1;
            gnf.DigitWords[gnf.N - 1] = 1u;
            for (int i = 0; i < num2; i++)
            {
                gnf.DigitWords[i] = 0u;
            }
            // Words of b above its length are cleared because j reads num2 words of each operand
            // whatever their N is.
            for (int i = b.N; i < num2; i++)
            {
                b.DigitWords[i] = 0u;
            }
            // R mod e, times b, mod e gives the base in Montgomery form (b * R mod e). It is kept
            // in egem as the fixed multiplier.
            Rnv.B(gnf, e, ref egei[0]);
            Rnv.m(egei[0], b, ref egej[0]);
            Rnv.B(egej[0], e, ref egem);
            for (int i = egem.N; i < num2; i++)
            {
                egem.DigitWords[i] = 0u;
            }
            // N is padded to num2 so the Montgomery form has the fixed width that j assumes.
            egem.N = num2;
            Rnv.yF(ref egei[0], egem);
            // This is left-to-right square-and-multiply. The loop starts below the top bit of c,
            // because the accumulator already holds the base for that bit. It stops at bit index 1
            // because L uses 1-based bit numbers.
            for (int i = Rnv.yk(c) - 1; i >= 1; i--)
            {
                Rnv.j(egei[0], egei[0], e, num, num2, ref egej[0]);
                if (Rnv.L(c, i) == 1)
                {
                    Rnv.j(egej[0], egem, e, num, num2, ref egei[0]);
                }
                else
                {
                    // When the bit is zero, the squared value sits in egej. Swapping the array
                    // slots makes it the accumulator without copying.
                    Rnv.B(egei, egej);
                }
            }
            // A Montgomery multiply by plain 1 takes the result out of Montgomery form: x*R * 1 *
            // R^-1 = x mod e.
            egej[0].N = 1;
            egej[0].DigitWords[0] = 1u;
            for (int j = 1; j < num2; j++)
            {
                egej[0].DigitWords[j] = 0u;
            }
            Rnv.j(egei[0], egej[0], e, num, num2, ref f);
            Rnv.m(f);
        }

        /// <summary>
        /// This method computes the extended euclidian GCD of betwen integers a and b.
        /// It solves the equation: (ax + by == g) for x, y, and g, where g = GCD(a, b).
        /// </summary>
        /// <param name="b">The first operand.</param>
        /// <param name="c">The second operand.</param>
        /// <param name="e">Receives the GCD value.</param>
        /// <param name="f">Receives the coefficient.</param>
        public static void L(Rnv b, Rnv c, ref Rnv e, ref Rnv f)
        {
            // Binary extended GCD on c and b. e receives g = gcd, and f receives a coefficient
            // kept non-negative by adding c. It is used above with b = the low word of the modulus
            // and c = 2^32 to get an inverse mod 2^32.
            if (c.N > Rnv.i || b.N > Rnv.i)
            {
                throw new CryptographicException(Rnv.S);
            }
            // A zero operand counts as division by zero, because the halving loops would never
            // end.
            if (Rnv.B(c) || Rnv.B(b))
            {
                throw new CryptographicException(Rnv.W);
            }
            Rnv gnf = new Rnv();
            Rnv obj = new Rnv();
            Rnv egek = new Rnv();
            Rnv egel = new Rnv();
            Rnv egem = new Rnv();
            Rnv egen = new Rnv();
            Rnv[] eeee = new Rnv[]
            {
                new Rnv()
            };
            Rnv[] eeej = new Rnv[]
            {
                new Rnv()
            };
            Rnv[] eeek = new Rnv[]
            {
                new Rnv()
            };
            Rnv[] eeel = new Rnv[]
            {
                new Rnv()
            };
            Rnv[] eeem = new Rnv[]
            {
                egen
            };
            Rnv.yF(ref gnf, c);
            Rnv.yF(ref obj, b);
            Rnv[] eeeo = new Rnv[]
            {
                egem
            };
            eeeo[0].N = 1;
            eeeo[0].DigitWords[0] = 1u;
            // Common factors of two are stripped and counted in eeeo. The GCD is scaled back by
            // them at the end.
            while (Rnv.yx(gnf) && Rnv.yx(obj))
            {
                Rnv.C(gnf);
                Rnv.C(obj);
                Rnv.L(eeeo[0]);
            }
            Rnv.yF(ref egek, gnf);
            Rnv.yF(ref egel, obj);
            Rnv.yy(eeek[0]);
            Rnv.yy(eeel[0]);
            eeem[0].N = 1;
            eeem[0].DigitWords[0] = 1u;
            while (true)
            {
                while (Rnv.yx(egek))
                {
                    Rnv.C(egek);
                    // The coefficient pair is halved directly only when both are even. Otherwise
                    // obj is added and gnf subtracted first, so both become even and the pair
                    // still satisfies the relation.
                    if (Rnv.yx(eeee[0]) && Rnv.yx(eeek[0]))
                    {
                        Rnv.C(eeee[0]);
                        Rnv.C(eeek[0]);
                    }
                    else
                    {
                        Rnv.L(eeee[0], obj, eeej[0]);
                        Rnv.B(eeee, eeej);
                        Rnv.C(eeee[0]);
                        Rnv.C(eeek[0], gnf, eeej[0]);
                        Rnv.B(eeek, eeej);
                        Rnv.C(eeek[0]);
                    }
                }
                while (Rnv.yx(egel))
                {
                    Rnv.C(egel);
                    if (Rnv.yx(eeel[0]) && Rnv.yx(eeem[0]))
                    {
                        Rnv.C(eeel[0]);
                        Rnv.C(eeem[0]);
                    }
                    else
                    {
                        Rnv.L(eeel[0], obj, eeej[0]);
                        Rnv.B(eeel, eeej);
                        Rnv.C(eeel[0]);
                        Rnv.C(eeem[0], gnf, eeej[0]);
                        Rnv.B(eeem, eeej);
                        Rnv.C(eeem[0]);
                    }
                }
                // The larger value is reduced by the smaller, along with its coefficient pair.
                // Equal values go to the first branch, so egek reaches zero and the loop ends.
                if (Rnv.yy(egek, egel) ||
                    Rnv.yk(egek, egel))
                {
                    Rnv.C(egek, egel, egek);
                    Rnv.C(eeee[0], eeel[0], eeej[0]);
                    Rnv.B(eeee, eeej);
                    Rnv.C(eeek[0], eeem[0], eeej[0]);
                    Rnv.B(eeek, eeej);
                }
                else
                {
                    Rnv.C(egel, egek, egel);
                    Rnv.C(eeel[0], eeee[0], eeej[0]);
                    Rnv.B(eeel, eeej);
                    Rnv.C(eeem[0], eeek[0], eeej[0]);
                    Rnv.B(eeem, eeej);
                }
                if (Rnv.B(egek))
                {
                    break;
                }
            }
            // The odd GCD left in egel is multiplied by the removed power of two.
            Rnv.m(eeeo[0], egel, ref eeej[0]);
            Rnv.B(eeeo, eeej);
            if (eeeo[0] != egem)
            {
                egem = eeeo[0];
            }
            // A negative coefficient is moved into range by adding c until its sign flag is set.
            while (!eeem[0].r)
            {
                Rnv.L(eeem[0], c, eeej[0]);
                Rnv.B(eeej, eeem);
            }
            if (egen != eeem[0])
            {
                egen = eeem[0];
            }
            Rnv.yF(ref e, egem);
            Rnv.yF(ref f, egen);
        }

        /// <summary>
        /// This method performs modular multiplication using the Montgomery reduction algorithm.
        /// </summary>
        /// <param name="b">The first operand.</param>
        /// <param name="c">The second operand.</param>
        /// <param name="e">The modulus.</param>
        /// <param name="f">n * n&apos; = -1 mod b</param>
        /// <param name="h">The number of bytes to muliply.</param>
        /// <param name="l">Receives the product value.</param>
        public static void j(Rnv b, Rnv c, Rnv e, uint f, int h, ref Rnv l)
        {
            // Montgomery product l = b * c * R^-1 mod e, where R = 2^(32*h). h is the digit count
            // of e, and f must satisfy e * f = -1 mod 2^32. l needs h + 1 words of room.
            if (b.N > Rnv.i || c.N > Rnv.i || e.N > Rnv.i || h >= Rnv.i)
            {
                throw new CryptographicException(Rnv.S);
            }
            if (Rnv.B(e))
            {
                throw new CryptographicException(Rnv.W);
            }
            for (int i = 0; i < h + 1; i++)
            {
                l.DigitWords[i] = 0u;
            }
            uint num = c.DigitWords[0];

            // loop through each byte b_i in b (assuming digit - m - 1 contain leading 0's)
            for (int i = 0; i < h; i++)
            {
                uint num2 = b.DigitWords[i];
                // This is the quotient digit that makes the low word of l + b_i*c + q*e zero, so
                // dividing by 2^32 at each step loses nothing. The uint arithmetic wraps mod 2^32
                // on purpose.
                uint num3 = (l.DigitWords[0] + num2 * num) * f;
                uint num4 = 0u;
                uint num5 = 0u;
                ulong num7;
                // Each product of two 32-bit words fits in a ulong. The low halves and the high
                // halves are summed separately so that no partial sum can overflow 64 bits.
                ulong num6 = (ulong)((ulong)(num2 & 4294967295u) * (ulong)((ulong)c.DigitWords[0] & 4294967295u));
                ulong num8 = (ulong)((ulong)(num3 & 4294967295u) * (ulong)((ulong)e.DigitWords[0] & 4294967295u));
                // The low word of this sum is zero by the choice of num3, so it is dropped. Only
                // its carry (num7 >> 32) moves forward, which is the divide by 2^32.
                num7 = (ulong)(num6 & 4294967295u) + (ulong)(num8 & 4294967295u) + (ulong)((ulong)l.DigitWords[0] & 4294967295u) + (ulong)(num5 & 4294967295u);
                num7 = (ulong)((ulong)(num7 >> 32) + (ulong)(num6 >> 32) + (ulong)(num8 >> 32) + (ulong)(num4 & 4294967295u));
                num5 = (uint)num7;
                num4 = (uint)(num7 >> 32);
                for (int j = 1; j < h; j++)
                {
                    num6 = (ulong)((ulong)(num2 & 4294967295u) * (ulong)((ulong)c.DigitWords[j] & 4294967295u));
                    num8 = (ulong)((ulong)(num3 & 4294967295u) * (ulong)((ulong)e.DigitWords[j] & 4294967295u));
                    num7 = (ulong)(num6 & 4294967295u) + (ulong)(num8 & 4294967295u) + (ulong)((ulong)l.DigitWords[j] & 4294967295u) + (ulong)(num5 & 4294967295u);
                    // Storing at j - 1 shifts the accumulator down one word on each outer pass.
                    l.DigitWords[j - 1] = (uint)num7;
                    num7 = (ulong)((ulong)(num7 >> 32) + (ulong)(num6 >> 32) + (ulong)(num8 >> 32) + (ulong)(num4 & 4294967295u));
                    num5 = (uint)num7;
                    num4 = (uint)(num7 >> 32);
                }
                // The top word of l takes the remaining carries. It can be at most one bit beyond
                // h words before the final reduction.
                num7 = (ulong)((ulong)(l.DigitWords[h] & 4294967295u) + (ulong)(num5 & 4294967295u));
                l.DigitWords[h - 1] = (uint)num7;
                num7 = (ulong)((ulong)(num7 >> 32) + (ulong)(num4 & 4294967295u));
                l.DigitWords[h] = (uint)num7;
            }
            l.N = h + 1;
            Rnv.m(l);
            // The Montgomery result is below 2 * e, so one conditional subtraction brings it into
            // range [0, e).
            if (Rnv.yy(l, e))
            {
                Rnv.C(l, e, l);
            }
            // N is forced to h so the result keeps a fixed width when it is fed back in as a
            // Montgomery operand. Callers that need a normalized value call m afterwards.
            l.N = h;
        }

    }
}
