namespace kwo170n
{
	public sealed partial class GroupingExpression
	{
		/// <summary>
		/// Holder of a node's name, child list and type its users keep behind one field.
		/// </summary>
		internal sealed class a
		{
			internal string i;
			internal p j;
			internal int l;
		}
	}
}
