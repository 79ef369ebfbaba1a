/*
 * Node of the Huffman decoding tree: a 1 bit follows OneChild, any other bit follows ZeroChild,
 * and leaves carry Symbol.
 */
namespace Asn1Codec
{
    internal sealed class TreeNode
    {
        public TreeNode ZeroChild;
        public TreeNode OneChild;
        public TreeNode Parent;
        public char Symbol;

        internal TreeNode(TreeNode parent, TreeNode zeroChild, TreeNode oneChild)
        {
            this.ZeroChild = zeroChild;
            OneChild = oneChild;
            Parent = parent;
        }
    }
}
