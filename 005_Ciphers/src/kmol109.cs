/*
 * Sieves odd numbers to choose probable-prime candidates, and provides a minimal IAsyncResult
 * holder. A shared small sieve, built once by the private constructor, marks odd composites among
 * the first 9600 odd numbers. The public constructor walks that sieve's clear bits as odd primes
 * and marks, in a fresh bit array, the offsets from a base value that each prime strikes out.
 * FindPrimeCandidate reads the unmarked offsets in ascending order and runs a certainty test on
 * each. AsyncResult only stores a state object and two flags fixed at construction.
 */
using System;
using System.Threading;
using CryptoBridge = Asn1Codec.CryptoHelper3;
namespace Ciphers
{
        internal sealed class BitSieve
        {
                /// <summary>
                /// Count is the number of sieve bits and Samples holds them in 64-bit words; a set
                /// bit means the position is excluded.
                /// </summary>
                private Http2Frame.FrameCounters counters = new Http2Frame.FrameCounters();
                private BitSieve()
                {
                        int index, step;
                        bool more;
                        {
                                // Bit i stands for the odd number 2i+1, so 9600 bits cover the odd
                                // numbers below 19200; bit 0, the number 1, is set up front.
                                int length = 9600;
                                this.counters.Count = length;
                                this.counters.Samples = new long[WordIndex(this.counters.Count - 1) + 1];
                                this.SetBit(0);
                                // Index 1 is the number 3. Marking from index+step lands on 3
                                // times the prime, because each step bits adds 2*step to the
                                // number: for 3 this gives bits 4, 7, 10, which are the numbers 9,
                                // 15 and 21.
                                index = 1;
                                step = 3;
                                do
                                {
                                        MarkMultiples(this.counters.Count, index + step, step);
                                        // The next clear bit is the next unmarked odd number, and
                                        // step becomes its value 2*index+1. The loop stops when no
                                        // clear bit remains or that value reaches Count.
                                        index = NextClearBit(this.counters.Count, index + 1);
                                        step = 2 * index + 1;
                                        more = index > 0 && step < this.counters.Count;
                                }
                                while (more);
                        }
                }
                /// <summary>
                /// Builds a sieve of searchLength bits in which bit j stands for offset 2j+1 from
                /// baseValue, matching how FindPrimeCandidate reads it back.
                /// </summary>
                internal BitSieve(CipherKey baseValue, int searchLength)
                {
                        int start, step, convertedStep;
                        NumberBuffer quotient, remainder;
                        bool more;
                        {
                                this.counters.Samples = new long[WordIndex(searchLength - 1) + 1];
                                this.counters.Count = searchLength;
                                start = 0;
                                // Bit 0 of SmallSieve is set, so the first clear index is 1 and
                                // the first prime used is 3.
                                step = SmallSieve.NextClearBit(SmallSieve.counters.Count, start);
                                convertedStep = step * 2 + 1;
                                quotient = new NumberBuffer();
                                remainder = new NumberBuffer();
                                do
                                {
                                        // quotient is loaded from baseValue.J and x is called with
                                        // the prime and remainder. The word at
                                        // quotient.ckm[quotient.A] is then used as the value
                                        // subtracted from the prime.
                                        quotient.b(baseValue.J);
                                        quotient.x(convertedStep, remainder);
                                        start = quotient.ckm[quotient.A];
                                        // Making start odd by adding the prime once keeps
                                        // (start-1)/2 a whole bit index. For example, prime 5 and
                                        // a read value of 3 give 2, which is raised to 7, so
                                        // marking begins at bit 3 and repeats every 5 bits.
                                        start = convertedStep - start;
                                        more = start % 2 != 0;
                                        if (!more)
                                        {
                                                start += convertedStep;
                                        }

                                        MarkMultiples(searchLength, (start - 1) / 2, convertedStep);
                                        // The loop ends when SmallSieve has no further clear bit
                                        // and NextClearBit returns -1.
                                        step = SmallSieve.NextClearBit(SmallSieve.counters.Count, step + 1);
                                        convertedStep = step * 2 + 1;
                                        more = step > 0;
                                }
                                while (more);
                        }
                }
                private static int WordIndex(int bitIndex)
                {
                        // Takes the word position from the bits above the low six. Paired with
                        // BitMask, bit 70 becomes bit 6 of word 1.
                        int index = CryptoBridge.ShiftRightUnsigned(bitIndex, 6);
                        return index;
                }
                private static long BitMask(int bitIndex)
                {
                        // Only the low six bits choose the position inside the word, so bit 70
                        // gives 1L << 6.
                        long mask = 1L << (bitIndex & 63);
                        return mask;
                }
                private bool IsSet(int bitIndex)
                {
                        int index = WordIndex(bitIndex);
                        bool isSet = (this.counters.Samples[index] & BitMask(bitIndex)) != 0L;
                        return isSet;
                }
                private void SetBit(int bitIndex)
                {
                        int index = WordIndex(bitIndex);
                        this.counters.Samples[index] |= BitMask(bitIndex);
                }
                /// <summary>
                /// Scans upward from start and returns the first clear bit. Returns -1 when start
                /// is at or past limit, or when no clear bit is found before limit - 1.
                /// </summary>
                private int NextClearBit(int limit, int start)
                {
                        if (start >= limit)
                        {
                                return -1;
                        }

                        int index = start;
                        do
                        {
                                if (!this.IsSet(index))
                                {
                                        return index;
                                }

                                ++index;
                        }
                        while (index < limit - 1);
                        return -1;
                }
                /// <summary>
                /// Sets every step-th bit from start while it stays below limit; a start at or past
                /// limit sets nothing.
                /// </summary>
                private void MarkMultiples(int limit, int start, int step)
                {
                        while (start < limit)
                        {
                                this.SetBit(start);
                                start += step;
                        }
                }
                /// <summary>
                /// Returns the first unmarked offset whose candidate passes Y, or null when every
                /// unmarked offset fails.
                /// </summary>
                internal CipherKey FindPrimeCandidate(CipherKey initValue, int certainty, System.Random random)
                {
                        int offset = 1;
                        for (int i = 0; i < this.counters.Samples.Length; i++)
                        {
                                // Inverting the word turns unmarked bits into 1s, so the low bit
                                // can be tested and then shifted out, 64 times per word.
                                long nextWord = ~this.counters.Samples[i];
                                for (int j = 0; j < 64; j++)
                                {
                                        if ((nextWord & 1L) == 1L)
                                        {
                                                CipherKey candidate = initValue.E(CipherKey.R((long) offset));
                                                if (candidate.Y(certainty, random))
                                                {
                                                        return candidate;
                                                }
                                        }

                                        nextWord = CryptoBridge.ShiftRightUnsigned(nextWord, 1);
                                        // offset advances by 2 for every bit, marked or not, which
                                        // keeps bit k of word i at offset 2*(64*i+k)+1.
                                        offset += 2;
                                }
                        }

                        return null;
                }
                /// <summary>
                /// The field is static, so this sieve is built once and shared by every instance
                /// constructor as its source of sieving primes.
                /// </summary>
                private static BitSieve SmallSieve = new BitSieve();
        }
        internal sealed partial class AsyncResult : IAsyncResult
        {
                /// <summary>
                /// These fields are set only by the constructors shown, and the properties below
                /// return them unchanged.
                /// </summary>
                internal object asyncState;
                internal bool completedSynchronously;
                internal bool isCompleted;
                internal AsyncResult(object state)
                {
                        {
                                asyncState = state;
                        }
                }
                internal AsyncResult(object state, bool completedSync)
                : this(state)
                {
                        completedSynchronously = completedSync;
                }
                internal AsyncResult(object state, bool completedSync, bool completed)
                : this(state, completedSync)
                {
                        isCompleted = completed;
                }
                public object AsyncState
                {
                        get
                        {
                                object state = asyncState;
                                return state;
                        }
                }
                public bool CompletedSynchronously
                {
                        get
                        {
                                bool value = completedSynchronously;
                                return value;
                        }
                }
                public bool IsCompleted
                {
                        get
                        {
                                bool value = isCompleted;
                                return value;
                        }
                }
                public System.Threading.WaitHandle AsyncWaitHandle
                {
                        get
                        {
                                // No wait handle is provided, so callers get null and cannot block
                                // on it.
                                return null;
                        }
                }
        }
}
