/*
 * Holds a key, length and child handle apart from the heap; the cursor constructor takes a
 * snapshot, and Clone also copies the child handle.
 */
namespace Ciphers
{
	internal sealed class NodeInfo
	{
		public HeapHandle Child;

		public short Key;

		public short Length;

		public NodeInfo()
		{
		}

		public NodeInfo(BlockCursor cursor)
		{
			Child = cursor.GetChild();
			Key = cursor.GetKey();
			Length = cursor.GetLength();
		}

		public NodeInfo Clone()
		{
			NodeInfo copy = new NodeInfo();
			copy.Key = Key;
			copy.Length = Length;
			copy.Child = Child.Copy();
			return copy;
		}
	}
}
