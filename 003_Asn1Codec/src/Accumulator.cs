/*
 * Extends CaptureLength with an integer Factor that starts at 1. Each combine method compares
 * Factor with 1 or with the other accumulator's Factor, then either passes the operand to base.t
 * or multiplies Factor by what base.S returns. ToString renders the base value and Factor together
 * through a BigNumber2.
 */
using System.Text;

namespace Asn1Codec
{
	internal sealed class Accumulator : CaptureLength
	{
		internal int Factor = 1;

		internal Accumulator()
		{
		}

		internal Accumulator(int value)
			: base(value)
		{
		}

		internal Accumulator(CaptureLength other)
			: base(other)
		{
		}

		internal void CombineWithFactor(Accumulator other)
		{
			if (Factor == other.Factor)
			{
				base.t(other);
			}
			else
			{
				Factor *= base.S(other);
			}
		}

		internal void CombineWithTerm(CaptureLength other)
		{
			if (Factor == 1)
			{
				base.t(other);
			}
			else
			{
				Factor *= base.S(other);
			}
		}

		internal void MultiplyWhenEqual(Accumulator other)
		{
			if (Factor == other.Factor)
			{
				Factor *= base.S(other);
			}
			else
			{
				base.t(other);
			}
		}

		internal void CombineAndReset(CaptureLength other)
		{
			if (Factor == 1)
			{
				Factor *= base.S(other);
			}
			else
			{
				base.t(other);
			}
			// After either branch, a zero base s puts Factor back to 1, so the next call to this
			// method takes the multiply branch again.
			if (base.s == 0)
			{
				Factor = 1;
			}
		}

		public override string ToString()
		{
			return PrimaryChannel.ConvertToString<object>(new BigNumber2(this, Factor) as BigNumber2, 304, '\u017B') as string;
		}

		internal sealed class TextBuilder
		{
			internal StringBuilder Text;

			internal TextBuilder()
			{
			}
		}
	}
}
