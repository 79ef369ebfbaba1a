namespace kwo170n
{
	internal class gp
	{
		/// <summary>
		/// A pair of counters kept inline in their owner: A is the count in use, l the limit.
		/// </summary>
		internal struct f
		{
			internal int A;

			internal int l;
		}
	}
}
