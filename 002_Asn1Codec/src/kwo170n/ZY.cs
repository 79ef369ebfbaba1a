namespace kwo170n
{
	internal sealed partial class ZY
	{
		/// <summary>
		/// Holder of a written-anything flag and a text builder its owner keeps behind one field (a
		/// struct: its owners never create it).
		/// </summary>
		internal struct W
		{
			internal bool x;

			internal EF y;
		}
	}
}
