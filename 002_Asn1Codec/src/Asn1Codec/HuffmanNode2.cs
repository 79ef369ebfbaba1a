/*
 * A Huffman tree node: a leaf holds a symbol and its weight, and an inner node joins two subtrees
 * with their summed weight and Symbol -1.
 */
namespace Asn1Codec
{
    internal sealed partial class HuffmanNode2
    {
        public int Weight;
        public int Symbol;
        public HuffmanNode2 Left;
        public HuffmanNode2 Right;

        public HuffmanNode2(int weight, int symbol)
        {
            Weight = weight;
            Symbol = symbol;
            Left = null;
            Right = null;
        }

        public HuffmanNode2(HuffmanNode2 left, HuffmanNode2 right)
        {
            Left = left;
            Right = right;
            Weight = left.Weight + right.Weight;
            Symbol = -1;
        }

        /// <summary>
        /// Writes each leaf's depth into lengths at its symbol as that symbol's code length; a leaf
        /// is a node without Left. A root with two leaves gives each a length of 1, and a lone root
        /// leaf gets 0.
        /// </summary>
        public void WriteCodeLengths(byte[] lengths, int depth)
        {
            if (Left == null)
            {
                lengths[Symbol] = (byte)depth;
                return;
            }
            Left.WriteCodeLengths(lengths, depth + 1);
            Right.WriteCodeLengths(lengths, depth + 1);
        }
    }
}
