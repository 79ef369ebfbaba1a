namespace kwo170n
{
	internal sealed partial class EHZ
	{
		/// <summary>
		/// Holder (a struct: its user never creates it) of three texts and a flag an event record
		/// keeps behind one field.
		/// </summary>
		internal struct L
		{
			internal string Q;
			internal string i;
			internal string p;
			internal bool u;
		}
	}
}
