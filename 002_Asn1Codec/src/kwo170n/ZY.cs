namespace kwo170n
{
	internal sealed partial class ZY
	{
		/// <summary>
		/// Holder of a written-anything flag and a text builder its owner keeps behind one field.
		/// </summary>
		internal sealed class W
		{
			internal bool x;

			internal EF y;
		}
	}
}
