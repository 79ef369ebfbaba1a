using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using nsoftware.Sys.Internal.Public;
namespace Asn1Codec
{
	/// <summary>
	/// A node of the decoding tree. The Symbol of a node is only meaningful when the node has no
	/// children.
	/// </summary>
	internal sealed class HuffmanNode
	{
		public HuffmanNode Left;

		public HuffmanNode Right;

		public HuffmanNode Parent;

		public char Symbol;

		internal HuffmanNode(HuffmanNode parent, HuffmanNode left, HuffmanNode right)
		{
			Left = left;
			Right = right;
			Parent = parent;
		}

		internal static string GetStringFromPointer(IntPtr pointer, char key1, short key2)
		{
            string result = Marshal.PtrToStringUni(pointer);
			return result;
		}

		internal static Process StartProcess<T>(T fileName, int key1, int key2) where T : class
		{
			Process result = Process.Start((string) ((object) fileName));
			return result;
		}
	}
}
