/*
 * A bit sieve over odd numbers used to find primes. Bit i of the static smallPrimes stands for
 * 2i+1, and its 9600 bits mark odd composites below 19200, leaving the odd primes from 3 clear. A
 * sieve built from a start and a size uses those primes to mark each position i whose value
 * start+2i+1 they divide. B then tests the clear positions in order.
 */
namespace kwo170n
{
	using System;

	internal sealed class RRC
	{

		private static readonly RRC smallPrimes = new RRC();

		private iO.B sieve = new iO.B();

		private RRC()
		{
			this.sieve.v = 9600;
			this.sieve.R = new long[RRC.WordIndex(this.sieve.v - 1) + 1];
			this.Set(0);
			int index = 1, prime = 3;
			do
			{
				// Stepping by prime in index space steps by 2·prime in value space. For prime 3,
				// starting at index 4, this marks 9, 15, 21 and so on.
				this.MarkMultiples(this.sieve.v, index + prime, prime);
				index = this.NextClear(this.sieve.v, index + 1);
				prime = 2 * index + 1;
			}
			while (index > 0 && prime < this.sieve.v);
		}

		internal RRC(Asn1Codec.BigNumber start, int size)
		{
			this.sieve.R = new long[RRC.WordIndex(size - 1) + 1];
			this.sieve.v = size;
			int index = smallPrimes.NextClear(smallPrimes.sieve.v, 0);
			int prime = index * 2 + 1;

			RgF work = new RgF(), scratch = new RgF();
			// For position k to be marked, start+2k+1 must be divisible by prime. offset is prime
			// minus the value read back from work, made odd by adding prime when it is even. For
			// example, start 100, prime 3 and value 1 give offset 2, which becomes 5, so index 2
			// is marked, and 105 = 3·35. The loop ends when NextClear returns -1.
			do { work.S(start.n); work.y(prime, scratch); int offset = work.gdt[work.F]; offset = prime - offset; int parity = offset % 2; if (parity == 0) { offset = offset + prime; } this.MarkMultiples(size, (offset - 1) / 2, prime); index = smallPrimes.NextClear(smallPrimes.sieve.v, index + 1); prime = index * 2 + 1; } while (index > 0);
		}

		private static int WordIndex(int bit)
		{
			return EZd.y(bit, 6);
		}

		private static long BitMask(int bit)
		{
			return 1L << (bit & 0x3f);
		}

		private bool IsSet(int bit)
		{
			int word = RRC.WordIndex(bit);
			return (this.sieve.R[word] & RRC.BitMask(bit)) != 0L;
		}

		private void Set(int bit)
		{
			int word = RRC.WordIndex(bit);
			this.sieve.R[word] |= RRC.BitMask(bit);
		}

		private int NextClear(int limit, int from)
		{
			if (from >= limit)
			{
				return -1;
			}

			int index = from;
			do
			{
				if (!this.IsSet(index))
				{
					return index;
				}
				index++;
			}
			while (index < limit - 1);

			return -1;
		}

		private void MarkMultiples(int limit, int start, int step)
		{
			while (start < limit)
			{
				this.Set(start);
				start += step;
			}
		}

		internal Asn1Codec.BigNumber B(Asn1Codec.BigNumber start, int certainty, System.Random random)
		{
			int offset = 1;
			// Position k, counted across words, pairs with offset 2k+1, matching the constructor's
			// mapping. The first candidate for which X(certainty, random) holds is returned, and
			// null means no candidate passed.
			for (int word = 0; word < this.sieve.R.Length; word++)
			{
				long bits = ~this.sieve.R[word];
				for (int bit = 0; bit < 64; bit++)
				{
					if ((bits & 1L) == 1L)
					{
						Asn1Codec.BigNumber candidate = start.T(Asn1Codec.BigNumber.v((long)offset));
						if (candidate.X(certainty, random))
						{
							return candidate;
						}
					}
					bits = EZd.P(bits, 1);
					offset += 2;
				}
			}

			return null;
		}

	}

}
