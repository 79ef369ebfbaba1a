namespace kwo170n
{
	internal partial class RkO
	{
		/// <summary>
		/// Holder of the prototype node (i) a repeating node (ListTreeNode) copies for each repetition.
		/// </summary>
		internal sealed class a
		{
			internal ValueTreeNode i;
		}
	}
}
