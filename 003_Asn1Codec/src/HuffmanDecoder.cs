using System;
using System.Runtime.InteropServices;
using nsoftware.Sys.Internal.Public;
namespace Asn1Codec
{
    internal sealed class HuffmanDecoder
    {
		private HuffmanNode root;

		/// <summary>
		/// The tree is built once per decoder, from every code that BitTextCodec reports.
		/// </summary>
		internal HuffmanDecoder()
		{
			root = new HuffmanNode(null, null, null);
			BuildTree();
		}

		private void BuildTree()
		{
			for (int i = 0; i < BitTextCodec.GetCodeCount(); i++)
			{
				AddCode(BitTextCodec.GetCode(i), BitTextCodec.GetSymbol(i));
			}
		}

		/// <summary>
		/// Each bit moves the path down the tree, where 1 goes right and any other byte value goes
		/// left. Missing nodes are created along the way, and the node reached at the end receives
		/// the symbol. If two codes share a path, the later one overwrites the symbol.
		/// </summary>
		private void AddCode(byte[] bits, char symbol)
		{
			object node = root;
			for (int i = 0; i < bits.Length; i++)
			{
				bool flag = bits[i] != 1;
				if (flag)
				{
					flag = (node as HuffmanNode).Left == null;
					if (flag)
					{
						(node as HuffmanNode).Left = new HuffmanNode(node as HuffmanNode, null, null);
					}
					node = (node as HuffmanNode).Left;
				}
				else
				{
					flag = (node as HuffmanNode).Right == null;
					if (flag)
					{
                        (node as HuffmanNode).Right = new HuffmanNode(node as HuffmanNode, null, null);
					}
					node = (node as HuffmanNode).Right;
				}
			}
			(node as HuffmanNode).Symbol = symbol;
		}

		/// <summary>
		/// The whole bit array is treated as one code and at most one symbol is appended. The
		/// result is false when the path ends on an inner node.
		/// </summary>
		public bool Decode(byte[] bits, TextBuilder2 output)
		{
			object node = root;
			for (int i = 0; i < bits.Length; i++)
			{
				// A bit path that is not in the tree reaches a null node, and the following check
				// then throws NullReferenceException instead of returning false.
				node = ((bits[i] == 1) ? (node as HuffmanNode).Right : (node as HuffmanNode).Left);
			}
			bool result;
			bool flag = (node as HuffmanNode).Left == null && (node as HuffmanNode).Right == null;
			if (flag)
			{
				output.Append((node as HuffmanNode).Symbol);
				result = true;
			}
			else
			{
				result = false;
			}
			return result;
		}

		internal static IntPtr AllocateBuffer(int size, char key1, char key2)
		{
            IntPtr result = default(IntPtr);
			result = Marshal.AllocHGlobal(size);
			return result;
		}
    }
}
