namespace kwo170n
{
	internal sealed partial class FSZ
	{
		/// <summary>
		/// Holder (a struct: its user never creates it) of a type its user keeps behind one field.
		/// </summary>
		internal struct U
		{
			internal System.Type k;
		}
	}
}
