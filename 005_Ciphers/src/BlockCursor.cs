/*
 * Reads and writes one record at a fixed HeapMemory offset: a key at the offset, a length one
 * position on, and a child address two positions on. A child address of 0 stands for no child, and
 * SetChild writes 0 for null.
 */
namespace Ciphers
{
	internal sealed class BlockCursor
	{
		private HeapMemory memory;

		internal int offset;

		public BlockCursor(HeapMemory heap, int position)
		{
			memory = heap;
			offset = position;
		}

		public BlockCursor Clone()
		{
			return new BlockCursor(memory, offset);
		}

		public short GetKey()
		{
			return (short)memory.ReadChar(offset);
		}

		public void SetKey(short value)
		{
			memory.WriteChar(offset, (char)value);
		}

		public short GetLength()
		{
			return (short)memory.ReadChar(offset + 1);
		}

		public void SetLength(short value)
		{
			memory.WriteChar(offset + 1, (char)value);
		}

		public void AddLength(short value)
		{
			SetLength((short)(GetLength() + value));
		}

		public HeapHandle GetChild()
		{
			int address = (int)memory.ReadLong(offset + 2);
			if (address == 0)
			{
				return null;
			}
			return new HeapHandle(memory, address);
		}

		public void SetChild(HeapHandle child)
		{
			memory.WriteLong(offset + 2, child == null ? 0L : (long)child.GetOffset());
		}

		public FeedbackSizeWriter AsCursor()
		{
			return new FeedbackSizeWriter(memory, offset);
		}
	}
}
