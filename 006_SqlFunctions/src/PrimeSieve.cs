/*
 * PrimeSieve walks the arithmetic sequence current + k·step and returns only those terms that no
 * small prime has struck out. It works in windows of at most 32768 offsets. For each window,
 * RebuildSieve marks every offset k whose term is divisible by one of the stored small primes.
 * NextCandidate hands out unmarked terms in order, then moves current forward by a whole window
 * and rebuilds.
 */
using System;
using System.Security.Cryptography;
using BigNumber = Asn1Codec.BigNumber;

namespace SqlFunctions
{
	internal sealed class PrimeSieve
	{
		private BigNumber current, bound, step;
		private int index;

		private int[] smallPrimes;
		
		private bool[] marks;
		
		public PrimeSieve(BigNumber c, BigNumber e, BigNumber h)
		{
			smallPrimes = new int[3511];
			
			this.current = c;
			bound = e;
			step = h;
			
			index = 0;
			FillSmallPrimes();
			RebuildSieve();
		}
		
		private void FillSmallPrimes()
		{
			// c bounds the trial divisors to indices 1..c-1; it is capped at 54, so later odd
			// numbers are only tested against the first stored primes.
			int c = 1;
			int e = 0;

			int h = 0;
			
			smallPrimes[e++] = 1;	// smallPrimes[0] = 1
			
			for (int i = 3; i <= 32719; i += 2)
			{
				h = 1;
				while (h < c )
				{
					if (i % smallPrimes[h] == 0)
					{
						break;
					}
					h++;
				}
				
				if (h == c)
				{
					smallPrimes[e] = i;
					c =(54 < e)?54:e;
					e++;
				}
			}
		}
		
		public BigNumber NextCandidate()
		{
			int c = index;
			while (c < marks.Length)
			{
				if (!marks[c])
				{
					break;
				}
				c++;
			}
			index = c;
			
			if (index == marks.Length)
			{
				// Jump current past the whole window just consumed: step × window length.
				current = current.add(step.multiply(BigNumber.valueOf((long) marks.Length)));
				if (current.compareTo(bound) <= 0)
				{
					return null;
				}
				index = 0;
				RebuildSieve();

				return NextCandidate();
			}
			else
			{
				index++;
				// The index was bumped past the chosen slot, so index-1 is its offset; e.g.
				// current=101, step=2, slot 3 gives 107.
				return current.add(step.multiply(BigNumber.valueOf((long) (index - 1))));
			}
		}
		
		private void RebuildSieve()
		{
			if (step.Equals(0))
			{
				throw new CryptographicException("m_Step should not be ZERO.");
			}
			
			int c = bound.subtract(this.current).B(step).add(BigNumber.ONE).HH();
			// A window never exceeds 32768 offsets, however far bound lies.
			c = c < 32768 ?c:32768;
			marks = new bool[c];
			for (int h = 0; h < 3511; h++)
			{
				BigNumber e = step.modInverse(BigNumber.valueOf((long) smallPrimes[h]));
				MarkMultiples(marks, smallPrimes[h], this.current, step, e.HH());
			}
		}
		
		private void MarkMultiples(bool[] c, int e, BigNumber h, BigNumber i, int l)
		{
			// if i * l != 0 (mod e), then we can sieve out all elements congruent to (n * l) (mod e) -> (i * n) % e
			if (l > 0)
			{
				BigNumber m = h.mod(BigNumber.valueOf((long) e));
				// Solves current + n·step ≡ 0 (mod e) using l as step's inverse; e.g. current=11,
				// step=2, e=3, l=2 gives n=(3-2)·2%3=2, and 11+4=15.
				int n = ((e - m.HH()) * l) % e;
				// For a start value of at most one 32-bit word, the first struck offset may be
				// moved one period further, leaving that term unmarked.
				if ((h.bitLength() + 31) / 32 <= 1)
				{
					BigNumber p = h.add(i.multiply(BigNumber.valueOf((long) n)));
					if (p.HH() == e)
						n = n + e;
				}
				
				while (n < marks.Length)
				{
					c[n] = true;
					n += e;
				}
			}
		}
	}
}
