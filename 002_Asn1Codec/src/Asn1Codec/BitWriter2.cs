using System;
using System.IO;

namespace Asn1Codec {
	/// <summary>
	/// A helper class that packs bits into a growable byte buffer.
	/// </summary>
	///
	internal  sealed partial class BitWriter2
	{
		protected internal byte[] buffer;
		internal int readPosition = 0;
		internal int writePosition = 0;
		internal int pendingBits = 0;
		internal int bitCount = 0;
		internal int growLimit;
		public const int InitialSize = 33068;
		public BitWriter2()
		{
			this.buffer = new byte[InitialSize];
			growLimit = BitWriter2.InitialSize - 20;
		}

		   /// <summary>
		   /// This will reset the class values.
		   /// </summary>
		   ///
		   public void ResetBits()
		{
			this.readPosition = 0;
			writePosition = 0;
			pendingBits = 0;
			bitCount = 0;
		}

		   /// <summary>
		   /// Doubles the capacity of the buffer.
		   /// </summary>
		   ///
		   public void GrowBuffer()
		{
			// Doubling keeps growth amortized. From 33068 the sizes run 66136, 132272 and so on,
			// and growLimit is always the new length minus 20.
			var grown = new byte[this.buffer.Length * 2];
			ArrayCopier2.CopyArray(this.buffer, 0, grown, 0, this.buffer.Length);
			this.buffer = grown;
			growLimit = this.buffer.Length - 20;
		}

		   /// <summary>
		   /// Writes any pending bits to the buffer.
		   /// </summary>
		   ///
		   public void FlushBits()
		{
			// FlushBits can store up to two bytes but only grows when writePosition equals the
			// length, so it relies on the growLimit margin kept by WriteBits.
			if (writePosition == this.buffer.Length)
			{
				this.GrowBuffer();
			}
			if (bitCount > 0) {
				this.buffer[writePosition++] = (byte)(pendingBits);
			}
			// A second byte is written only when more than 8 bits are pending, so a partial group
			// of 9 to 15 bits keeps its high part.
			if (bitCount > 8) {
				this.buffer[writePosition++] = (byte)(pendingBits >> 8);
			}
			pendingBits = 0;
			bitCount = 0;
		}

		   /// <summary>
		   /// Adds a value with the given number of bits.
		   /// </summary>
		   ///
		   /// <param name="value">The value to add.</param>
		   ///
		   /// <param name="width">The number of bits to add.</param>
		   ///
		public void WriteBits(int value, int width) {
			// Bits are packed low-first. With 3 pending bits, writing 5 in 4 bits ORs 5 << 3 into
			// pendingBits and raises bitCount to 7.
			pendingBits |= value << bitCount;
			bitCount += width;
			if (bitCount >= 16) {
				// Each 16-bit group writes two bytes, and growLimit is kept 20 bytes below the
				// length, so the grow check happens before the buffer can overflow.
				if (writePosition > growLimit)
				{
					this.GrowBuffer();
				}
				this.buffer[writePosition++] = (byte)(pendingBits);
				this.buffer[writePosition++] = (byte)(pendingBits >> 8);
				// Only the 16 bits just stored are dropped. Any bits above them stay pending for
				// the next write.
				pendingBits >>= 16;
				bitCount -= 16;
			}
		}

		   /// <summary>
		   /// Returns whether the buffer holds no written bytes.
		   /// </summary>
		   ///
		   /// <returns>True if no bytes are pending.</returns>
		   ///
		public bool IsEmpty()
		{
			return writePosition == 0;
		}

		   /// <summary>
		   /// Copies pending bytes into another array.
		   /// </summary>
		   ///
		   /// <param name="target">The array that receives the bytes.</param>
		   ///
		   /// <param name="offset">Where to start in the target.</param>
		   ///
		   /// <param name="count">The maximum number of bytes to copy.</param>
		   ///
		   /// <returns>The number of bytes copied.</returns>
		   ///
		public int ReadBytes(byte[] target, int offset, int count)
		{
			int copied;
			if (bitCount >= 8)
			{
				this.buffer[writePosition++] = (byte)pendingBits;
				pendingBits >>= 8;
				bitCount -= 8;
			}
			// ReadBytes first moves one whole pending byte into the buffer, so a write such as 8
			// bits then ReadBytes returns that byte without waiting for a full 16-bit group.
			count = MelmeTro.help.odata.pg_apiformathtml_rst.MinimumOf(count, writePosition - this.readPosition, 132, '\u00b8');
			ArrayCopier2.CopyArray(this.buffer, this.readPosition, target, offset, count);
			this.readPosition += count;
			if (this.readPosition == writePosition)
			{
				// When every written byte has been read, both positions go back to zero, so the
				// buffer is reused from the start and IsEmpty reports true again.
				this.readPosition = writePosition = 0;
			}
			copied = count;
			return copied;
		}

		internal sealed class ContextHolder {
			internal FormatParser Parser;
			internal SelectElement2 Element;
			internal ContextHolder() {
			}
		}
	}
}
