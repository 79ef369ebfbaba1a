/*
 * Returns Zd.i of a new System.Random seeded from the argument, or from E.T() when no argument is
 * given.
 */
using System;

namespace kwo170n
{
	public class nMZ : nvi
	{
		public nMZ() : base("RAND", 8, 0, 1)
		{
		}

		public override object kF(params object[] args)
		{
			this.T(args);
			if (args.Length == 0)
			{
				return this.NextValue();
			}
			int seed = nvi.b.T(args[0], 0);
			return this.NextValue((long)seed);
		}

		private double NextValue()
		{
			return this.NextValue(E.T());
		}

		private double NextValue(long seed)
		{
			// The cast from long to int keeps only the low 32 bits of the seed, and each call
			// builds a fresh Random, so equal seeds give identically seeded generators.
			return Zd.i<Random>(new Random((int)seed), 499, 418);
		}
	}
}
