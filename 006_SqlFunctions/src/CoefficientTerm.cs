/*
 * Extends TermBase with an integer Factor that starts at 1. Each method compares Factor with
 * another term's Factor, or with 1, and then either calls S or multiplies Factor by the result of
 * a.
 */
using SqlFunctions;
using System.Runtime.CompilerServices;

namespace SqlFunctions
{
	internal sealed class CoefficientTerm : TermBase
	{
		internal int Factor = 1;

		internal CoefficientTerm()
		{
		}
		internal CoefficientTerm(int size) : base(size)
		{
		}
		internal void MultiplyMatching(CoefficientTerm other)
		{
			if (Factor == other.Factor)
			{
				S(other);
				return;
			}
			Factor *= a((TermBase)other);
		}
		internal void MultiplyUnlessOne(TermBase term)
		{
			if (Factor == 1)
			{
				S(term);
				return;
			}
			Factor *= a(term);
		}
		internal void MultiplyOrReplace(CoefficientTerm other)
		{
			if (Factor == other.Factor)
			{
				Factor *= a((TermBase)other);
				return;
			}
			S(other);
		}
		public override string ToString()
		{
			// Builds a BigNumber from this term and its Factor and returns that number's text.
			BigNumber number = new BigNumber(this, Factor);
			return number.ToString();
		}
	}
}
