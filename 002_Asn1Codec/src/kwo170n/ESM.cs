namespace kwo170n
{
	internal static class ESM
	{
		/// <summary>
		/// The join kind, ON condition and flag of a join EFL.
		/// </summary>
		internal sealed class F
		{
			internal JoinKind R;

			internal ERQ joinOnCondition;

			internal bool h;
		}
	}
}
