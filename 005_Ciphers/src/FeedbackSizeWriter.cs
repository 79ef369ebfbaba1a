/*
 * Gives one set of accessors over a record held either in a NodeInfo object or in heap slots 6
 * positions apart. The NodeInfo constructor sets UseInfo and leaves Store null at offset -1, so
 * reads and writes go to Info. The heap constructor routes them through a BlockCursor at Offset
 * instead. NextSlot, PreviousSlot and SkipSlots move Offset and the cursor together, so later key,
 * length and child calls see the new slot.
 */
namespace Ciphers
{
	internal sealed partial class FeedbackSizeWriter : HeapHandle
	{
		private BlockCursor cursor = null;

		private ListAccess.fs.HeaderState state = new ListAccess.fs.HeaderState();

		public FeedbackSizeWriter(NodeInfo info)
			: base(null, -1)
		{
			Info = info;
			state.UseInfo = true;
			Store = null;
		}

		public FeedbackSizeWriter(HeapMemory heap, int position)
			: base(heap, position)
		{
			cursor = new BlockCursor(heap, position);
		}

		/// <summary>
		/// Uses Store directly, whichever mode is set.
		/// </summary>
		public BlockCursor CursorAt(int index)
		{
			return new BlockCursor(Store, Offset + index * 6);
		}

		/// <summary>
		/// Copies length, key and child from source into heap slot index, ignoring UseInfo.
		/// </summary>
		public void CopySlot(int index, BlockCursor source)
		{
			BlockCursor target = new BlockCursor(Store, Offset + index * 6);
			target.SetLength(source.GetLength());
			target.SetKey(source.GetKey());
			target.SetChild(source.GetChild());
		}

		public short ReadKey()
		{
			return state.UseInfo ? Info.Key : cursor.GetKey();
		}

		public void WriteKey(short value)
		{
			if (state.UseInfo)
			{
				Info.Key = value;
			}
			else
			{
				cursor.SetKey(value);
			}
		}

		public short ReadLength()
		{
			return state.UseInfo ? Info.Length : cursor.GetLength();
		}

		public short WriteLength(short value)
		{
			if (state.UseInfo)
			{
				Info.Length = value;
			}
			else
			{
				cursor.SetLength(value);
			}
			return value;
		}

		public void AddToLength(short value)
		{
			WriteLength((short)(ReadLength() + value));
		}

		public NodeInfo ReadInfo()
		{
			return state.UseInfo ? Info.Clone() : new NodeInfo(cursor);
		}

		public void WriteInfo(NodeInfo info)
		{
			if (state.UseInfo)
			{
				Info.Length = info.Length;
				Info.Key = info.Key;
				Info.Child = info.Child;
			}
			else
			{
				cursor.SetLength(info.Length);
				cursor.SetKey(info.Key);
				cursor.SetChild(info.Child);
			}
		}

		/// <summary>
		/// Hides the base ReadChar and returns the child handle, not a character.
		/// </summary>
		public new HeapHandle ReadChar()
		{
			return state.UseInfo ? Info.Child : cursor.GetChild();
		}

		public HeapHandle WriteChild(HeapHandle child)
		{
			if (state.UseInfo)
			{
				Info.Child = child;
			}
			else
			{
				cursor.SetChild(child);
			}
			return child;
		}

		public FeedbackSizeWriter NextSlot()
		{
			Offset += 6;
			if (cursor == null)
			{
				cursor = new BlockCursor(Store, Offset);
			}
			else
			{
				cursor.offset = Offset;
			}
			return this;
		}

		public FeedbackSizeWriter PreviousSlot()
		{
			Offset -= 6;
			cursor = new BlockCursor(Store, Offset);
			if (cursor == null)
			{
				cursor = new BlockCursor(Store, Offset);
			}
			else
			{
				cursor.offset = Offset;
			}
			return this;
		}

		/// <summary>
		/// Keeps the cursor behind ReadKey and the other accessors in step with Offset.
		/// </summary>
		public void SkipSlots(int count)
		{
			Offset += count * 6;
			if (cursor == null)
			{
				cursor = new BlockCursor(Store, Offset);
			}
			else
			{
				cursor.offset = Offset;
			}
		}

		public BlockCursor GetCursor()
		{
			return cursor;
		}

		/// <summary>
		/// The copy gets its own cursor but shares the same Info object, so in info mode writes
		/// through either copy show in both.
		/// </summary>
		public FeedbackSizeWriter Clone()
		{
			FeedbackSizeWriter copy = new FeedbackSizeWriter(Store, Offset);
			copy.Info = Info;
			copy.state.UseInfo = state.UseInfo;
			return copy;
		}

		public FeedbackSizeWriter CloneAt(int index)
		{
			FeedbackSizeWriter copy = new FeedbackSizeWriter(Store, Offset + index * 6);
			copy.Info = Info;
			copy.state.UseInfo = state.UseInfo;
			return copy;
		}

		/// <summary>
		/// Keeps only the store and offset, dropping Info and the mode.
		/// </summary>
		public static HeapHandle ToPointer(FeedbackSizeWriter writer)
		{
			return new HeapHandle(writer.Store, writer.Offset);
		}
	}
}
