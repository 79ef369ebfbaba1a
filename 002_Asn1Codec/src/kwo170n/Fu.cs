namespace kwo170n
{
	internal sealed partial class Fu
	{
		/// <summary>
		/// Holder of a text and a number its owner keeps behind one field.
		/// </summary>
		internal sealed class C
		{
			internal string u;

			internal int y;
		}
	}
}
