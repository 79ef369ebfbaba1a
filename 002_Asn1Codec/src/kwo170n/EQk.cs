namespace kwo170n
{
	internal sealed partial class EQk
	{
		/// <summary>
		/// Holder (a struct: its user never creates it) of a counter stack's entries: the names (Q), their counters (T), the stack's one
		/// value (V) and the entry count (c).
		/// </summary>
		internal struct D
		{
			internal string[] Q;
			internal int[] T;
			internal int V;
			internal int c;
		}
	}
}
