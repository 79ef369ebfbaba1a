/*
 * Trie node for HuffmanDecoder: Zero and One are children, Parent the node above, Symbol set at
 * leaves.
 */
namespace kwo170n
{
	internal sealed class HuffmanNode
	{
		public HuffmanNode Zero;

		public HuffmanNode One;

		public HuffmanNode Parent;

		public char Symbol;

		internal HuffmanNode(HuffmanNode parent, HuffmanNode zero, HuffmanNode one)
		{
			this.Zero = zero;
			this.One = one;
			this.Parent = parent;
		}
	}
}
