/*
 * Sieves odd numbers with one bit per value, where a set bit means the value is composite. A
 * shared table, built once over the first 9600 odd numbers, supplies the small odd primes. The
 * public constructor uses those primes to strike multiples out of a window of odd values counted
 * from a start value. SearchCandidate then runs the probabilistic test only on the values left
 * unstruck, and returns the first one that passes.
 */
using System;

namespace Asn1Codec
{
    internal sealed class PrimeSieve
    {
        /// <summary>
        /// In the small table, bit i stands for the odd value 2i + 1; in a window it stands for
        /// start + 2i + 1. Each long holds 64 bits.
        /// </summary>
        private long[] bits;
        /// <summary>
        /// size.k holds the number of bits in use, which can be less than bits.Length * 64.
        /// </summary>
        private Support.ParseState size = new Support.ParseState();
        private readonly static PrimeSieve SmallPrimes = new PrimeSieve();

        private PrimeSieve()
        {
            PrimeSieve sieve = this;
            int initialSize = 9600;
            sieve.size.k = initialSize;
            // Example: 9600 bits need WordIndex(9599) + 1 = 149 + 1 = 150 longs.
            int length = PrimeSieve.WordIndex(sieve.size.k - 1) + 1;
            sieve.bits = new long[length];
            // Bit 0 is the value 1, which is not prime, so it is struck out before the loop
            // starts.
            sieve.SetBit(0);
            int index = 1;
            int prime = 3;
            do
            {
                // Bit index + prime holds the square of prime. For prime 3 at bit 1, that is bit
                // 4, the value 9. Each further step of 3 bits adds 6, giving 15, 21 and so on.
                sieve.MarkMultiples(sieve.size.k, index + prime, prime);
                index = sieve.NextClear(sieve.size.k, index + 1);
                prime = 2 * index + 1;
            }
            while (index > 0 && prime < sieve.size.k);
        }
        /// <summary>
        /// Marks every value in a window of count odd offsets from start that a small odd prime
        /// divides, so only unmarked offsets need the full primality test.
        /// </summary>
        internal PrimeSieve(BigNumber2 start, int count)
        {
            this.bits = new long[PrimeSieve.WordIndex(count - 1) + 1];
            PrimeSieve sieve = this;
            sieve.size.k = count;
            int offset = 0;
            // Bit 0 of the small table is always set, so the search starts at bit 1, the prime 3.
            // The prime 2 is never used because every offset is odd.
            int index = PrimeSieve.SmallPrimes.NextClear(PrimeSieve.SmallPrimes.size.k, offset);
            int prime = 2 * index + 1;
            CaptureLength remainder = new CaptureLength();
            CaptureLength scratch = new CaptureLength();
            do
            {
                remainder.C(start.amk);
                remainder.r(prime, scratch);
                offset = remainder.anf[remainder.ang];
                // The value v read back after r is treated as start's residue modulo prime. That
                // makes prime - v the smallest positive step k for which start + k is divisible by
                // prime; k equals prime when v is 0.
                offset = prime - offset;
                // Offsets are odd, so an even k is moved up by one more prime. Example: start 100
                // and prime 3 give v 1 and k 2; k becomes 5, which is bit (5 - 1) / 2 = 2, the
                // value 105 = 3 * 35.
                if ((offset % 2) == 0)
                {
                    offset = offset + prime;
                }
                sieve.MarkMultiples(count, (offset - 1) / 2, prime);
                // The loop runs through every prime in the small table until NextClear returns -1.
                index = PrimeSieve.SmallPrimes.NextClear(PrimeSieve.SmallPrimes.size.k, index + 1);
                prime = 2 * index + 1;
            }
            while (index > 0);
        }
        private static int WordIndex(int bit)
        {
            return CryptoHelper.UnsignedShiftInt(bit, 6);
        }

        /// <summary>
        /// bit &amp; 63 picks the position inside the long that WordIndex selects.
        /// </summary>
        private static long BitMask(int bit)
        {
            return (long)1 << (bit & 63);
        }


        private bool IsSet(int bit)
        {
            return (this.bits[PrimeSieve.WordIndex(bit)] & PrimeSieve.BitMask(bit)) != 0L;
        }
        private void SetBit(int bit)
        {
            this.bits[PrimeSieve.WordIndex(bit)] = this.bits[PrimeSieve.WordIndex(bit)] | PrimeSieve.BitMask(bit);
        }
        /// <summary>
        /// Scans upward from from and returns the first clear bit. It returns -1 when from is not
        /// below limit, or when the scan reaches limit - 1 without finding one.
        /// </summary>
        private int NextClear(int limit, int from)
        {
            if (from < limit)
            {
                int position = from;
                while (true)
                {
                    if (!this.IsSet(position))
                    {
                        int found = position;
                        return found;
                    }
                    position++;
                    if (position >= limit - 1)
                    {
                        return -1;
                    }
                }
            }
            return -1;
        }
        /// <summary>
        /// Sets every step-th bit from from up to but not including limit; if from is already at or
        /// past limit, nothing changes.
        /// </summary>
        private void MarkMultiples(int limit, int from, int step)
        {
            while (from < limit)
            {
                this.SetBit(from);
                from += step;
            }
        }
        /// <summary>
        /// Walks the words in order, with offset starting at 1 and growing by 2 per bit, so bit j
        /// pairs with offset 2j + 1. For each clear bit it forms a candidate from baseValue and
        /// that offset through P and i. It returns the first candidate for which f(certainty,
        /// random) is true, or null when none pass.
        /// </summary>
        internal BigNumber2 SearchCandidate(BigNumber2 baseValue, int certainty, Random random)
        {
            long offset = 1L;
            for (int i = 0; i < this.bits.Length; i++)
            {
                // Complementing the word turns the unmarked values into 1 bits. The bits are read
                // from the lowest upward as the word shifts right one place per step.
                long clear = ~this.bits[i];
                for (int j = 0; j < 64; j++)
                {
                    if ((clear & (long)1) == (long)1)
                    {
                        BigNumber2 candidate = baseValue.P(BigNumber2.i(offset));
                        if (candidate.f(certainty, random))
                        {
                            return candidate;
                        }
                    }
                    clear = CryptoHelper.UnsignedShiftLong(clear, 1);
                    offset += (long)2;
                }
            }
            return null;
        }
    }
}
