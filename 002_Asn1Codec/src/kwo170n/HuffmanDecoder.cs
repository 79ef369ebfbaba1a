/*
 * Decodes Huffman codes by walking a binary trie that the constructor builds once from every code
 * and symbol pair RHT yields. Each code is an array with one bit per byte: 1 takes the One branch
 * and any other value takes the Zero branch.
 */
namespace kwo170n
{
	internal sealed class HuffmanDecoder
	{
		private HuffmanNode root;

		internal HuffmanDecoder()
		{
			this.root = new HuffmanNode(null, null, null);
			this.BuildTree();
		}

		private void BuildTree()
		{
			for (int i = 0; i < RHT.r(); i++)
			{
				this.AddCode(RHT.v(i), RHT.P(i));
			}
		}

		private void AddCode(byte[] code, char symbol)
		{
			object node = this.root;
			for (int i = 0; i < code.Length; i++)
			{
				if (code[i] == 1)
				{
					if (((HuffmanNode)node).One == null)
					{
						((HuffmanNode)node).One = new HuffmanNode((HuffmanNode)node, null, null);
					}
					node = ((HuffmanNode)node).One;
				}
				else
				{
					if (((HuffmanNode)node).Zero == null)
					{
						((HuffmanNode)node).Zero = new HuffmanNode((HuffmanNode)node, null, null);
					}
					node = ((HuffmanNode)node).Zero;
				}
			}
			((HuffmanNode)node).Symbol = symbol;
		}

		public bool TryDecode(byte[] code, Riw output)
		{
			object node = this.root;
			for (int i = 0; i < code.Length; i++)
			{
				if (code[i] == 1)
				{
					node = ((HuffmanNode)node).One;
				}
				else
				{
					node = ((HuffmanNode)node).Zero;
				}
			}
			bool result;
			// Only a leaf accepts. For example, if {1,0,1} is stored, the input {1,0} ends on an
			// inner node, so the method returns false and writes nothing to output.
			if (((HuffmanNode)node).Zero == null && ((HuffmanNode)node).One == null)
			{
				output.Fz(((HuffmanNode)node).Symbol);
				result = true;
			}
			else
			{
				result = false;
			}
			return result;
		}
	}
}
