/*
 * Returns a pseudo-random double in [0, 1) from a new Random built on each call. The seed comes
 * from the argument when one is given, and from Clock.F() otherwise.
 */
using MelmeTro;
using System;
using Asn1Codec;

namespace EvdeFen.Functions
{
	public class RAND : DbFunction
	{
		public RAND() : base("RAND", 8, 0, 1) { }

		public override object Evaluate(object[] parameters)
		{
			CheckParameters(parameters);

			if (parameters.Length == 0) {
				return EvaluateWithoutSeed();
			} else {
				int seed = DbFunction.Converter.GetValueAsInt(parameters[0], 0);
				return EvaluateWithSeed(seed);
			}
		}

		private double EvaluateWithoutSeed()
		{
			long now = Clock.F();
			double rand = EvaluateWithSeed(now);
			return rand;
		}

		private double EvaluateWithSeed(long seed)
		{
			// Because a fresh generator is seeded on each call, the same seed always gives the
			// same value.
			object rng = new Random((int)seed);
			double rand = ((Random)rng).NextDouble();

			return rand;
		}
	}
}
