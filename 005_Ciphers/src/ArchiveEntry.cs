namespace Ciphers
{
	/// <summary>
	/// Holder of a tree node's links: its first child, previous sibling, child count and index.
	/// </summary>
	internal sealed class ArchiveEntry
	{
		internal struct NodeLinks
		{
			internal TreeNode FirstChild;
			internal TreeNode Previous;
			internal int ChildCount;
			internal int Index;
		}
	}
}
