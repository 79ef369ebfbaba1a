namespace kwo170n
{
	internal class EdY
	{
		/// <summary>
		/// A text value that its holders share and update in place.
		/// </summary>
		internal sealed class SharedText
		{
			internal string F;
		}
	}
}
