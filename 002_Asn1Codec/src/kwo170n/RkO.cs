namespace kwo170n
{
	internal partial class RkO
	{
		/// <summary>
		/// Holder of the prototype node (i) a repeating node (nTu) copies for each repetition.
		/// </summary>
		internal sealed class a
		{
			internal nTC i;
		}
	}
}
