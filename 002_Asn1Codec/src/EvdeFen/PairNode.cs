using kwo170n;
using System.Runtime.CompilerServices;

namespace EvdeFen {
	/// <summary>
	/// Query element holding two values, returned as given by GetFirst and GetSecond.
	/// </summary>
	public sealed class PairNode : EEp
	{
		private readonly ERj first;
		private ERj second;

		public PairNode(ERj first, ERj second)
			: base(ERn.E, new ERv<ERw>(), false, false, false)
		{
			this.first = first;
			this.second = second;
		}


		public ERj GetFirst()
		{
			return first;
		}

		public ERj GetSecond()
		{
			return second;
		}
	}
}
