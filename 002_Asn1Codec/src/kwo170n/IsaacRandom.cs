/*
 * A pseudo-random generator with 256 words of memory that it remixes through indirect lookups to
 * fill a 256-word results batch. Initialize mixes eight words, spreads them and an optional seed
 * through memory, then makes the first batch. Next hands results out from the top index down and
 * calls Generate once the batch is spent. Reseed XORs words into memory and makes a new batch.
 * Because accumulator, lastResult and counter carry over, successive batches chain.
 */
namespace kwo170n
{
    using System;

    internal partial class IsaacRandom
    {
        /// <summary>
        /// Generate reads and updates its A member on every step.
        /// </summary>
        private JsonWriterState.q accumulator = new JsonWriterState.q();
        protected const int SizeLog = 8;
        protected const int Size = 0x100;
        /// <summary>
        /// Next decrements this first, then returns results[remaining].
        /// </summary>
        private int remaining;
        private int[] results;
        private int[] memory;
        /// <summary>
        /// lastResult is both the latest result and an input to the next step. counter rises once
        /// per Generate call and is added into lastResult.
        /// </summary>
        private int lastResult;
        private int counter;

        public IsaacRandom()
        {
            this.memory = new int[Size];
            this.results = new int[Size];
            this.Initialize(false);
        }

        public IsaacRandom(int[] seed)
        {
            this.memory = new int[Size];
            this.results = new int[Size];
            // The count passed is the smaller of 256 and the seed length, so a 300-word seed gives
            // 256. Initialize(true) then reads results as the seed.
            nFj.x<Array, Array>(seed, 0, this.results, 0, (this.results.Length < seed.Length) ? this.results.Length : seed.Length, 758, 678);
            this.Initialize(true);
        }

        public int Next()
        {
            int result;
            int previous;
            // previous is the old count. When it was 0, Generate refills results, remaining
            // becomes 255, and results[255] is returned. Starting from 256 after Initialize, the
            // first call returns results[255] and the 256th returns results[0].
            this.remaining = (previous = this.remaining) - 1;
            if (previous == 0)
            {
                this.Generate();
                this.remaining = 0xff;
            }
            result = this.results[this.remaining];
            return result;
        }

        public void Reseed(int[] seed)
        {
            // Seed words wrap with index % 256, so word 256 lands on memory[0] again.
            for (int index = 0; index < seed.Length; index++)
            {
                this.memory[index % Size] ^= seed[index];
            }
            this.Generate();
            // Because remaining is 255 rather than 256, the first Next after a reseed returns
            // results[254].
            this.remaining = 0xff;
        }

        private void Initialize(bool useSeed)
        {
            // All eight mixing words start from one constant and get four warm-up passes of the
            // shift-and-add network before memory is written.
            int golden = -1640531527;
            int x0 = golden;
            int x1 = golden;
            int x2 = golden;
            int x3 = golden;
            int x4 = golden;
            int x5 = golden;
            int x6 = golden;
            int x7 = golden;
            int index;
            for (index = 0; index < 4; index++)
            {
                x0 ^= x1 << 11;
                x3 += x0;
                x1 += x2;
                x1 ^= x2 >> 2;
                x4 += x1;
                x2 += x3;
                x2 ^= x3 << 8;
                x5 += x2;
                x3 += x4;
                x3 ^= x4 >> 16;
                x6 += x3;
                x4 += x5;
                x4 ^= x5 << 10;
                x7 += x4;
                x5 += x6;
                x5 ^= x6 >> 4;
                x0 += x5;
                x6 += x7;
                x6 ^= x7 << 8;
                x1 += x6;
                x7 += x0;
                x7 ^= x0 >> 9;
                x2 += x7;
                x0 += x1;
            }
            if (useSeed)
            {
                // The first pass adds the seed held in results into the mix eight words at a time
                // and stores the mix in memory. The second pass mixes memory again from a state
                // that has absorbed every seed word, so each final memory word depends on the
                // whole seed.
                for (index = 0; index < Size; index += 8)
                {
                    x0 += this.results[index];
                    x1 += this.results[index + 1];
                    x2 += this.results[index + 2];
                    x3 += this.results[index + 3];
                    x4 += this.results[index + 4];
                    x5 += this.results[index + 5];
                    x6 += this.results[index + 6];
                    x7 += this.results[index + 7];
                    x0 ^= x1 << 11;
                    x3 += x0;
                    x1 += x2;
                    x1 ^= x2 >> 2;
                    x4 += x1;
                    x2 += x3;
                    x2 ^= x3 << 8;
                    x5 += x2;
                    x3 += x4;
                    x3 ^= x4 >> 16;
                    x6 += x3;
                    x4 += x5;
                    x4 ^= x5 << 10;
                    x7 += x4;
                    x5 += x6;
                    x5 ^= x6 >> 4;
                    x0 += x5;
                    x6 += x7;
                    x6 ^= x7 << 8;
                    x1 += x6;
                    x7 += x0;
                    x7 ^= x0 >> 9;
                    x2 += x7;
                    x0 += x1;
                    this.memory[index] = x0;
                    this.memory[index + 1] = x1;
                    this.memory[index + 2] = x2;
                    this.memory[index + 3] = x3;
                    this.memory[index + 4] = x4;
                    this.memory[index + 5] = x5;
                    this.memory[index + 6] = x6;
                    this.memory[index + 7] = x7;
                }
                for (index = 0; index < Size; index += 8)
                {
                    x0 += this.memory[index];
                    x1 += this.memory[index + 1];
                    x2 += this.memory[index + 2];
                    x3 += this.memory[index + 3];
                    x4 += this.memory[index + 4];
                    x5 += this.memory[index + 5];
                    x6 += this.memory[index + 6];
                    x7 += this.memory[index + 7];
                    x0 ^= x1 << 11;
                    x3 += x0;
                    x1 += x2;
                    x1 ^= x2 >> 2;
                    x4 += x1;
                    x2 += x3;
                    x2 ^= x3 << 8;
                    x5 += x2;
                    x3 += x4;
                    x3 ^= x4 >> 16;
                    x6 += x3;
                    x4 += x5;
                    x4 ^= x5 << 10;
                    x7 += x4;
                    x5 += x6;
                    x5 ^= x6 >> 4;
                    x0 += x5;
                    x6 += x7;
                    x6 ^= x7 << 8;
                    x1 += x6;
                    x7 += x0;
                    x7 ^= x0 >> 9;
                    x2 += x7;
                    x0 += x1;
                    this.memory[index] = x0;
                    this.memory[index + 1] = x1;
                    this.memory[index + 2] = x2;
                    this.memory[index + 3] = x3;
                    this.memory[index + 4] = x4;
                    this.memory[index + 5] = x5;
                    this.memory[index + 6] = x6;
                    this.memory[index + 7] = x7;
                }
            }
            else
            {
                // Without a seed, memory is filled from the mix alone, with nothing added between
                // chunks.
                for (index = 0; index < Size; index += 8)
                {
                    x0 ^= x1 << 11;
                    x3 += x0;
                    x1 += x2;
                    x1 ^= x2 >> 2;
                    x4 += x1;
                    x2 += x3;
                    x2 ^= x3 << 8;
                    x5 += x2;
                    x3 += x4;
                    x3 ^= x4 >> 16;
                    x6 += x3;
                    x4 += x5;
                    x4 ^= x5 << 10;
                    x7 += x4;
                    x5 += x6;
                    x5 ^= x6 >> 4;
                    x0 += x5;
                    x6 += x7;
                    x6 ^= x7 << 8;
                    x1 += x6;
                    x7 += x0;
                    x7 ^= x0 >> 9;
                    x2 += x7;
                    x0 += x1;
                    this.memory[index] = x0;
                    this.memory[index + 1] = x1;
                    this.memory[index + 2] = x2;
                    this.memory[index + 3] = x3;
                    this.memory[index + 4] = x4;
                    this.memory[index + 5] = x5;
                    this.memory[index + 6] = x6;
                    this.memory[index + 7] = x7;
                }
            }
            // Setting remaining to 256 lets Next serve the whole first batch.
            this.Generate();
            this.remaining = Size;
        }

        private void Generate()
        {
            // Masking with 0x3fc and shifting right by 2 picks bits 2 to 9 as an index from 0 to
            // 255. For x = 0x1234, 0x1234 & 0x3fc is 0x234, and 0x234 >> 2 is 141.
            int mask = 0x3fc;
            int x;
            int y;
            int i = 0;
            int j = 0x80;
            this.counter++;
            this.lastResult += this.counter;
            // In this half i walks 0 to 127 while j reads 128 to 255. Each step sets memory[i]
            // from a lookup plus the accumulator and lastResult, then writes results[i] from a
            // second lookup on the new value.
            while (i < 0x80)
            {
                x = this.memory[i];
                // The four steps shift by 13 left, 6 right, 2 left and 16 right. The right shifts
                // go through uint so that zeros, not sign bits, fill from the top.
                this.accumulator.A ^= this.accumulator.A << 13;
                this.accumulator.A += this.memory[j];
                j++;
                y = this.memory[(x & mask) >> 2] + this.accumulator.A + this.lastResult;
                this.memory[i] = y;
                // y >> 8 is an arithmetic shift, but the mask keeps the index within 0 to 255.
                this.lastResult = this.memory[((y >> SizeLog) & mask) >> 2] + x;
                this.results[i] = this.lastResult;
                i++;
                x = this.memory[i];
                this.accumulator.A ^= (int) ((uint) this.accumulator.A >> 6);
                this.accumulator.A += this.memory[j];
                j++;
                y = this.memory[(x & mask) >> 2] + this.accumulator.A + this.lastResult;
                this.memory[i] = y;
                this.lastResult = this.memory[((y >> SizeLog) & mask) >> 2] + x;
                this.results[i] = this.lastResult;
                i++;
                x = this.memory[i];
                this.accumulator.A ^= this.accumulator.A << 2;
                this.accumulator.A += this.memory[j];
                j++;
                y = this.memory[(x & mask) >> 2] + this.accumulator.A + this.lastResult;
                this.memory[i] = y;
                this.lastResult = this.memory[((y >> SizeLog) & mask) >> 2] + x;
                this.results[i] = this.lastResult;
                i++;
                x = this.memory[i];
                this.accumulator.A ^= (int) ((uint) this.accumulator.A >> 16);
                this.accumulator.A += this.memory[j];
                j++;
                y = this.memory[(x & mask) >> 2] + this.accumulator.A + this.lastResult;
                this.memory[i] = y;
                this.lastResult = this.memory[((y >> SizeLog) & mask) >> 2] + x;
                this.results[i] = this.lastResult;
                i++;
            }
            // j restarts at 0 while i continues from 128, so each half of memory is mixed with the
            // other.
            j = 0;
            while (j < 0x80)
            {
                x = this.memory[i];
                this.accumulator.A ^= this.accumulator.A << 13;
                this.accumulator.A += this.memory[j];
                j++;
                y = this.memory[(x & mask) >> 2] + this.accumulator.A + this.lastResult;
                this.memory[i] = y;
                this.lastResult = this.memory[((y >> SizeLog) & mask) >> 2] + x;
                this.results[i] = this.lastResult;
                i++;
                x = this.memory[i];
                this.accumulator.A ^= (int) ((uint) this.accumulator.A >> 6);
                this.accumulator.A += this.memory[j];
                j++;
                y = this.memory[(x & mask) >> 2] + this.accumulator.A + this.lastResult;
                this.memory[i] = y;
                this.lastResult = this.memory[((y >> SizeLog) & mask) >> 2] + x;
                this.results[i] = this.lastResult;
                i++;
                x = this.memory[i];
                this.accumulator.A ^= this.accumulator.A << 2;
                this.accumulator.A += this.memory[j];
                j++;
                y = this.memory[(x & mask) >> 2] + this.accumulator.A + this.lastResult;
                this.memory[i] = y;
                this.lastResult = this.memory[((y >> SizeLog) & mask) >> 2] + x;
                this.results[i] = this.lastResult;
                i++;
                x = this.memory[i];
                this.accumulator.A ^= (int) ((uint) this.accumulator.A >> 16);
                this.accumulator.A += this.memory[j];
                j++;
                y = this.memory[(x & mask) >> 2] + this.accumulator.A + this.lastResult;
                this.memory[i] = y;
                this.lastResult = this.memory[((y >> SizeLog) & mask) >> 2] + x;
                this.results[i] = this.lastResult;
                i++;
            }
        }

        internal sealed class TimedValue
        {
            internal long Value;
            internal DateTime Time;

            internal TimedValue()
            {
            }
        }
    }
}
