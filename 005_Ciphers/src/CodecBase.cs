/*
 * Holds the shared state of a byte codec: a read window over a caller's array, a bit-level output
 * buffer, a running byte total and a numeric Status. Callers set the input range, then a
 * subclass's Transform pulls bytes through ReadByte, while ReadInto drains coder and adds the
 * copied count to TotalBytes. The Is* checks pair a Status value with an empty coder, and Reset
 * returns Status and TotalBytes to 0 and resets coder.
 */
using System;

namespace Ciphers
{
	internal abstract class CodecBase
	{
		internal const int StateIdle = 0;
		internal const int StateActive = 1;
		internal const int StateEnding = 2;
		internal const int StateComplete = 3;
		internal const int MaxValue = 65535;
		internal const short NotSet = -1;
		internal const int HeaderMarker = 257;

		public const int DefaultBufferSize = 1000;

		internal byte[] Spare;
		internal int Ready;
		internal int Phase;
		internal byte[] inputData;
		internal int inputPos;
		internal int inputLimit;
		internal long TotalBytes;
		internal BitBuffer coder;
		internal int Status;
		internal OutputBuffer Output;
		internal PpmdModel Metadata;

		public abstract int Transform(byte[] buffer, int offset, int count);

		public virtual void Reset()
		{
			Status = 0;
			TotalBytes = 0L;
			coder.Reset();
			Ready = 1;
			Phase = 1;
		}

		public long GetTotalBytes()
		{
			return TotalBytes;
		}

		public bool IsInputExhausted()
		{
			// Input counts as exhausted only when the read window is used up and the bit buffer
			// also has nothing left to drain.
			return inputPos == inputLimit && coder.IsEmpty();
		}

		public bool IsFinishing()
		{
			return Status == 2 && coder.IsEmpty();
		}

		public bool IsReadyForInput()
		{
			return Status == 0 && coder.IsEmpty();
		}

		public int ReadInto(byte[] buffer, int offset, int count)
		{
			int copied = coder.CopyTo(buffer, offset, count);
			TotalBytes += copied;
			return copied;
		}

		public int InitializeCoder(byte[] buffer, int offset, int count)
		{
			// When partial bits remain, it writes a 3-bit zero, flushes to a byte boundary, then a
			// 16-bit zero followed by 65535 before copying the bytes out.
			if (coder.bitCount > 0)
			{
				coder.WriteBits(0, 3);
				coder.Flush();
				coder.WriteBits(0, 16);
				coder.WriteBits(MaxValue, 16);
			}
			int copied = coder.CopyTo(buffer, offset, count);
			return copied;
		}

		public void SetInputBuffer(byte[] buffer)
		{
			SetInputRange(buffer, 0, buffer.Length);
		}

		public void SetInputRange(byte[] buffer, int offset, int count)
		{
			inputData = buffer;
			inputPos = offset;
			// inputLimit is exclusive: offset 10 with count 5 lets ReadByte return indexes 10
			// through 14.
			inputLimit = offset + count;
		}

		public void MarkReady()
		{
			Status = 1;
		}

		public void MarkDone()
		{
			Status = 3;
		}

		internal int ReadByte()
		{
			int value;
			if (inputPos < inputLimit)
			{
				byte[] data = inputData;
				int n;
				inputPos = (n = inputPos) + 1;
				// Masking with 255 keeps bytes 128-255 non-negative, so -1 stays a distinct
				// end-of-input result.
				value = data[n] & 255;
			}
			else
			{
				value = -1;
			}
			return value;
		}

		protected CodecBase()
		{
		}

		internal static void EnterLock<T0>(T0 target, char check1, short check2)
		{
			// The monitor is entered only when check1 XOR check2 equals 15; otherwise the method
			// returns without locking.
			if ((check1 ^ check2) - 15 == 0)
			{
				System.Threading.Monitor.Enter(target);
			}
		}
	}
}
