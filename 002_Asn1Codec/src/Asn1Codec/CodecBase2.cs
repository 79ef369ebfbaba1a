using System;
using System.IO;

namespace Asn1Codec {
	   /// <summary>
	   /// Base class for block coders that read input bytes and write their output through a bit writer.
	   /// </summary>
	   ///
	internal abstract  class CodecBase2
	{
		internal const int StateIdle = 0;
		internal const int StateFinishing = 1;
		internal const int StateDone = 2;
		internal const int StateActive = 3;
		internal const int MaxUShort = 65535;
		internal const int SymbolLimit = 257;
		public const int MaxBlockSize = 1000;
		internal static short EndOfInput = -1;
		internal byte[] history;
		internal int readFlag = 0;
		internal int writeFlag;
		internal byte[] input = null;
		internal int inputPosition = 0;
		internal int inputEnd = 0;
		internal long totalBytes = 0;
		internal BitWriter2 bits;
		internal int state;
		internal int blockSize;
		internal IArchive sink;
		public abstract int ProcessBlock(byte[] buffer, int offset, int count);

		public virtual void ResetState()
		{
			state = 0;
			totalBytes = 0;
			this.bits.ResetBits();
			readFlag = 1;
			writeFlag = 1;
		}

		   /// <summary>
		   /// Returns a count of the amount of data processed
		   /// by the class to date.
		   /// </summary>
		   ///
		   /// <returns>A long indicating the count of processed data.</returns>
		   ///
		public long GetPosition()
		{
			return totalBytes;
		}

		   /// <summary>
		   /// Returns true if all input has been read and no output is pending.
		   /// </summary>
		   ///
		public bool IsAtBlockEnd()
		{
			// Input counts as consumed only when the read position reaches the end and the bit
			// writer holds no written bytes. ReadByte therefore returns -1 while output is still
			// pending, even if input remains.
			return (inputPosition == this.inputEnd) && (this.bits.IsEmpty());
		}

		   /// <summary>
		   /// Returns true if the coder is done and no output is pending.
		   /// </summary>
		   ///
		public bool IsAtFinalState()
		{
			return ((state == 2) && (this.bits.IsEmpty()));
		}

		   /// <summary>
		   /// Returns true if the coder has not started and no output is pending.
		   /// </summary>
		   ///
		public bool IsAtStart()
		{
			return ((state == 0) && (this.bits.IsEmpty()));
		}

		   /// <summary>
		   /// Copies pending output into the given array and counts it.
		   /// </summary>
		   ///
		public int ReadRange(byte[] target, int offset, int count)
		{
			int copied = bits.ReadBytes(target, offset, count);
			totalBytes += copied;
			return copied;
		}

		   /// <summary>
		   /// Closes any partial bit group and copies pending output into the given array.
		   /// </summary>
		   ///
		public int ReadRaw(byte[] target, int offset, int count)
		{
			int copied;
			// When a partial bit group is pending, ReadRaw writes three zero bits, pads to a byte,
			// then writes 0 and 65535 as two 16-bit values. Unlike ReadRange, it does not add to
			// totalBytes.
			if (this.bits.bitCount > 0)
			{
				this.bits.WriteBits(0, 3);
				this.bits.FlushBits();
				this.bits.WriteBits(0, 16);
				this.bits.WriteBits(CodecBase2.MaxUShort, 16);
			}
			copied = bits.ReadBytes(target, offset, count);
			return copied;
		}

		   /// <summary>
		   /// Sets the input data.
		   /// </summary>
		   ///
		   /// <param name="data">The input data.</param>
		   ///
		public void SetInput(byte[] data)
		{
			// A null array throws here when its Length is read.
			this.SetInputRange(data, 0, data.Length);
		}

		   /// <summary>
		   /// Sets the input data.
		   /// </summary>
		   ///
		   /// <param name="data">The input data.</param>
		   ///
		   /// <param name="offset">Where the input starts.</param>
		   ///
		   /// <param name="count">The length of the input.</param>
		   ///
		public void SetInputRange(byte[] data, int offset, int count)
		{
			this.input = data;
			inputPosition = offset;
			// No bounds are checked here. offset + count must stay within data, or ReadByte will
			// index past the array.
			this.inputEnd = offset + count;
		}

		   /// <summary>
		   /// Requests that the stream be finished on the next call.
		   /// </summary>
		   ///
		   public void MarkDecoding()
		{
			state = 1;
		}

		   /// <summary>
		   /// Puts the coder into its active state.
		   /// </summary>
		   ///
		   public void MarkFinished()
		{
			state = CodecBase2.StateActive;
		}

		internal int ReadByte()
		{
			if (inputPosition < inputEnd)
			{
				int value;
				// Masking with 0xff keeps byte values in 0..255, so they never equal EndOfInput
				// (-1).
				value = this.input[inputPosition++] & 0xff;
				return value;
			}
			return -1;
		}
	}
}
