/*
 * A node of the Huffman tree built from symbol frequencies. Leaves hold a symbol, and inner nodes
 * join two subtrees and carry their summed frequency; AssignDepths turns the finished tree into
 * code lengths.
 */
namespace Ciphers
{
    internal sealed class HuffmanNode
    {
        public int Frequency;
        public int Symbol;
        public HuffmanNode Left;
        public HuffmanNode Right;

        public HuffmanNode(int freq, int symbol)
        {
            this.Frequency = freq;
            this.Symbol = symbol;
            this.Left = null;
            this.Right = null;
        }

        public HuffmanNode(HuffmanNode left, HuffmanNode right)
        {
            this.Left = left;
            this.Right = right;
            this.Frequency = left.Frequency + right.Frequency;
            // -1 marks an inner node. Only leaves reach the depth array, since AssignDepths tests
            // Left.
            this.Symbol = -1;
        }

        /// <summary>
        /// Writes each leaf's depth as its symbol's code length. For frequencies A=5, B=2, C=1, B
        /// and C merge first, so A gets length 1 and B and C get 2. Depths can exceed the maximum
        /// code length; HuffmanTree limits them afterward.
        /// </summary>
        public void AssignDepths(byte[] depths, int depth)
        {
            if (this.Left == null)
            {
                depths[this.Symbol] = (byte) depth;
            }
            else
            {
                this.Left.AssignDepths(depths, depth + 1);
                this.Right.AssignDepths(depths, depth + 1);
            }
        }
    }
}
