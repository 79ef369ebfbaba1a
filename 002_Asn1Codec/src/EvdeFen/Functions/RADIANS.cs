/*
 * Multiplies the argument, read as a double, by a fixed factor and returns the boxed product.
 */
using System;

namespace EvdeFen.Functions
{
	public class RADIANS : DbFunction
	{
		public RADIANS() : base("RADIANS", 8, 1, 1) { }

		public override object Evaluate(object[] parameters)
		{
			CheckParameters(parameters);

			double degrees = DbFunction.Converter.GetValueAsDouble(parameters[0], 0);

			object result = degrees * 0.017453292519943295;

			return result;
		}

		/// <summary>
		/// Holds a byte buffer together with position, length, offset and total counters.
		/// </summary>
		internal sealed class ScratchState
		{
			internal int Position;
			internal int Length;
			internal byte[] Buffer;
			internal int Offset;
			internal int Total;
		}
	}
}
