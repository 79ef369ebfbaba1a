using System;
using System.Text;

namespace Asn1Codec
{
	internal class ChunkBuffer
	{
		private int position;

		private ChunkTypes.ChunkState state;

		public ChunkBuffer()
		{
			object obj = new ByteBuffer2();
			state.Buffer = (ByteBuffer2)obj;
			Reset();
		}

		public bool IsAtStart()
		{
			return position == 0;
		}

		public void Reset()
		{
			state.Buffer.Clear();
			position = 0;
			state.Offset = 0;
		}

		public int GetPosition()
		{
			return position;
		}

		public void SetPosition(int value)
		{
			position = value;
		}

		/// <summary>
		/// Appends the data, then passes blocks of exactly "position" bytes to OnBlockReady while
		/// enough buffered bytes remain. Returns the number of input bytes counted as consumed.
		/// </summary>
		public int TransferBlocks(byte[] data, int offset, int count)
		{
			int num = offset;
			state.Buffer.Append(data, count);
			while (position > 0 && count > 0)
			{
				int available = state.Buffer.GetLength() - state.Offset;
				// When less than a full block is buffered, all of the input counts as consumed,
				// and the bytes wait for later calls.
				if (position > available)
				{
					num += count;
					count = 0;
					break;
				}
				int num4 = count + position + state.Offset - state.Buffer.GetLength();
				num += num4;
				count -= num4;
				int num5 = position;
				OnBlockReady(state.Buffer.GetBytes(), state.Offset, num5);
				state.Offset += num5;
			}
			return num - offset;
		}

		/// <summary>
		/// Override to receive each full block; the base version does nothing.
		/// </summary>
		public virtual void OnBlockReady(byte[] data, int offset, int count)
		{
		}
	}
}
