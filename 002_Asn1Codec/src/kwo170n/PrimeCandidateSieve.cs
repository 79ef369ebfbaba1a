/*
 * Produces, one per call to P, values built from a start and a step that survive a sieve of small
 * odd primes, and returns null once the window base passes limit. The constructor fills the prime
 * table and then builds the first sieve window. P walks that window's flags; when they run out, it
 * moves the base, rebuilds the window and continues. All working state sits in the shared state
 * struct: Q holds the primes, w the window base, F the step, R the scan position and C the flags.
 */
namespace kwo170n;

internal sealed class PrimeCandidateSieve
	{
		private const int PrimeCount = 3511;

		private const int MaxPrime = 32719;

		private const int MaxSieveLength = 32768;

		private Asn1Codec.BigNumber limit;

		private MelmeTro.BeldeVio.ListFeeds.t state;

public PrimeCandidateSieve(Asn1Codec.BigNumber start, Asn1Codec.BigNumber limit, Asn1Codec.BigNumber step)
		{
			state.Q = new int[PrimeCount];
			state.w = start;
			this.limit = limit;
			state.F = step;
			state.R = 0;
			FillPrimes();
			this.BuildSieve();
		}

		private void FillPrimes()
		{
			int divisorCount = 1;
			int count = 0;
			int divisor = 0;
			state.Q[count++] = 1;
			for (int candidate = 3; candidate <= MaxPrime; candidate += 2)
			{
				// Trial division stops at the first divisor that divides the candidate, so
				// reaching divisorCount means no listed prime divides it.
				for (divisor = 1; divisor < divisorCount && candidate % state.Q[divisor] != 0; divisor++)
				{
				}
				if (divisor == divisorCount)
				{
					state.Q[count] = candidate;
					// The divisor set is capped at 54 entries, so later candidates are tested only
					// against Q[1] through Q[53].
					divisorCount = ((54 >= count) ? count : 54);
					count++;
				}
			}
		}

public Asn1Codec.BigNumber P()
		{
			// Entries set to true were marked by MarkMultiples; the scan resumes at R and stops on
			// the first unmarked entry.
			int index = state.R;
			while (index < state.C.Length && state.C[index])
			{
				index++;
			}
			state.R = index;
			if (state.R == state.C.Length)
			{
				// When the window is used up, w is recomputed from the window length and the step,
				// and the sequence ends with null once w compares above limit through vh.
				state.w = state.w.T(state.F.P(Asn1Codec.BigNumber.v(state.C.Length)));
				if (state.w.vh(limit) > 0)
				{
					return null;
				}
				state.R = 0;
				this.BuildSieve();
				return P();
			}
			// R is moved past the returned entry so the next call resumes after it, and the value
			// is built from w, the step and offset R-1.
			state.R++;
			return state.w.T(state.F.P(Asn1Codec.BigNumber.v(state.R - 1)));
		}

		private void BuildSieve()
		{
			if (EwT.t<object, object>(state.F, 0, 366, 339))
			{
				throw new System.Security.Cryptography.CryptographicException("m_Step should not be ZERO.");
			}
			int length = limit.L(state.w).D(state.F).T(Asn1Codec.BigNumber.gdi).yP();
			// Each window holds at most 32768 flags; any range beyond that is covered by later
			// windows that P builds.
			length = ((length < MaxSieveLength) ? length : MaxSieveLength);
			state.C = new bool[length];
			for (int i = 0; i < PrimeCount; i++)
			{
				Asn1Codec.BigNumber inverse = state.F.Q(Asn1Codec.BigNumber.v(state.Q[i]));
				MarkMultiples(state.C, state.Q[i], state.w, state.F, inverse.yP());
			}
		}

		private void MarkMultiples(bool[] sieve, int prime, Asn1Codec.BigNumber start, Asn1Codec.BigNumber step, int inverse)
		{
			if (inverse <= 0)
			{
				return;
			}
			// index is the first window offset to mark for this prime; when inverse is not
			// positive, the prime marks nothing.
			int index = (prime - start.u(Asn1Codec.BigNumber.v(prime)).yP()) * inverse % prime;
			// When the value built from start, step and index equals prime itself, index moves one
			// prime further so that entry stays unmarked.
			if ((start.yk() + 31) / 32 <= 1 && start.T(step.P(Asn1Codec.BigNumber.v(index))).yP() == prime)
			{
				index += prime;
			}
			while (index < state.C.Length)
			{
				sieve[index] = true;
				index += prime;
			}
		}
	}
