/*
 * Validates a two-byte zlib header before the first block is read, passes every block returned by
 * the base stream's read to the checksum state, and when the stream ends compares a four-byte
 * footer against the value that state produces. The isEnded field records that the header has been
 * consumed, and SetHeaderRead can set or clear it.
 */
using System;
using System.IO;

namespace Ciphers
{
	internal sealed partial class ZlibInputStream : CompressionInputStream
	{
		public ZlibInputStream(StreamWrapper b) : this(b, true)
		{
		}

		public void ReadHeader()
		{
			int num = baseStream.ReadByte();
			if (num == -1)
			{
				throw new IOException("The ZLIB header is invalid.");
			}
			int num2 = baseStream.ReadByte();
			if (num2 == -1)
			{
				throw new IOException("The ZLIB header is invalid.");
			}
			// Per the zlib format, the low nibble must be method 8 and the first byte at most 127,
			// with the preset-dictionary flag clear.
			if ((num & 15) != 8)
			{
				throw new IOException("Unsupported compression algorithm, or stream is not in zlib format.");
			}
			if (num > 127)
			{
				throw new IOException("Unsupported LZ77 window size.");
			}
			if ((num2 & 32) == 32)
			{
				throw new IOException("Dictionaries are not supported.");
			}
			// For example, 0x78 0x9C gives 120*256+156 = 30876 = 31*996, which passes.
			if (((num << 8) + num2) % 31 != 0)
			{
				throw new IOException("FCHECK value is incorrect.");
			}
			this.totalRead += 2L;
			this.isEnded = true;
		}

		public void SetHeaderRead(bool b)
		{
			this.isEnded = b;
		}

		public override int ReadBlock(byte[] b, int e, int g)
		{
			if (!this.isEnded)
			{
				this.ReadHeader();
			}
			int num = base.ReadBlock(b, e, g);
			if (num > 0)
			{
				// Only a positive count is passed on, so a zero-length read leaves the checksum
				// unchanged.
				this.checksumState.Buffer.i(b, e, num);
			}
			return num;
		}

		protected internal override void VerifyEnd()
		{
			object obj = this.ReadFooter(ZlibInputStream.FooterLength);
			byte[] array = obj as byte[];
			byte[] array2 = (byte[])this.checksumState.Buffer.h();
			int num = 0;
			// Bytes are compared in order, and the first mismatch throws with code 127.
			while (num < array.Length)
			{
				if (array[num] != array2[num])
				{
					throw new CodecException(127, "The Adler-32 checksum is incorrect.");
				}
				num++;
			}
		}

		private static int FooterLength = 4;

		private TreeEncoder.TreeCoderState checksumState;
	}
}
