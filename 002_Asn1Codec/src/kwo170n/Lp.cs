namespace kwo170n
{
	internal sealed partial class Lp
	{
		/// <summary>
		/// Holder of a query's pending results (h) and the position in them (O).
		/// </summary>
		internal sealed class PendingQueryResults
		{
			internal int O;
			internal ng<ReleasableResult> h;
		}
	}
}
