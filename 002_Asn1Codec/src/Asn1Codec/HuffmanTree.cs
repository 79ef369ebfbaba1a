/*
 * Builds a binary decoding tree from HuffmanCodec's code table and decodes one complete code at a
 * time. The constructor adds every code in the table, and Decode walks from the root along the
 * given bits.
 */
namespace Asn1Codec
{
    internal sealed class HuffmanTree
    {
        private TreeNode root;

        internal HuffmanTree()
        {
            root = new TreeNode(null, null, null);
            Build();
        }

        private void Build()
        {
            for (int i = 0; i < HuffmanCodec.GetTableCount(); i++)
            {
                AddCode(HuffmanCodec.GetCodeBits(i), HuffmanCodec.GetCharFor(i));
            }
        }

        /// <summary>
        /// A bit value of 1 goes to OneChild and any other value goes to ZeroChild. Missing nodes
        /// are created on the way, so codes sharing a prefix share nodes.
        /// </summary>
        private void AddCode(byte[] bits, char symbol)
        {
            TreeNode node = root;
            for (int i = 0; i < bits.Length; i++)
            {
                if (bits[i] == 1)
                {
                    if (node.OneChild == null)
                    {
                        node.OneChild = new TreeNode(node, null, null);
                    }

                    node = node.OneChild;
                }
                else
                {
                    if (node.ZeroChild == null)
                    {
                        node.ZeroChild = new TreeNode(node, null, null);
                    }

                    node = node.ZeroChild;
                }
            }

            node.Symbol = symbol;
        }

        public bool Decode(byte[] bits, TextBuilder2 output)
        {
            TreeNode node = root;
            for (int i = 0; i < bits.Length; i++)
            {
                node = bits[i] == 1 ? node.OneChild : node.ZeroChild;
            }

            // Landing on a node that has children means the bits are only a prefix of a code; for
            // example, an empty array stops at the root. Nothing is appended in that case.
            if (node.ZeroChild != null || node.OneChild != null)
            {
                return false;
            }

            output.Append(node.Symbol);
            return true;
        }
    }
}
