/*
 * Pairs a HeapMemory with an offset and lets the same position be read through other view types.
 * The converters wrap the store and offset without copying heap data. Only ToCursor returns null
 * for a null handle.
 */
namespace Ciphers
{
	internal class HeapHandle
	{
		public HeapMemory Store;

		public int Offset;

		internal NodeInfo Info;

		public HeapHandle(HeapMemory heap, int position)
		{
			Store = heap;
			Offset = position;
		}

		// GetOffset under the name the heap copy calls it by
		public int Y()
		{
			return GetOffset();
		}

		public int GetOffset()
		{
			return Offset;
		}

		public void SetOffset(int position)
		{
			Offset = position;
		}

		public void Advance(int delta)
		{
			Offset += delta;
		}

		public char ReadChar()
		{
			return Store.ReadChar(Offset);
		}

		public void WriteChar(char value)
		{
			Store.WriteChar(Offset, value);
		}

		/// <summary>
		/// Carries the store and offset but not Info.
		/// </summary>
		public HeapHandle Copy()
		{
			return new HeapHandle(Store, Offset);
		}

		public static HeapRef ToRecordView(HeapHandle handle)
		{
			return new HeapRef(handle.Store, handle.Offset);
		}

		public static HeapNodeView ToBlockHeader(HeapHandle handle)
		{
			return new HeapNodeView(handle.Store, handle.Offset);
		}

		public static FeedbackSizeWriter ToCursor(HeapHandle handle)
		{
			if (handle == null)
			{
				return null;
			}
			return new FeedbackSizeWriter(handle.Store, handle.Offset);
		}

		public static HeapNode ToFreeList(HeapHandle handle)
		{
			return new HeapNode(handle.Store, handle.Offset);
		}
	}
}
