/*
 * Computes an MD4 digest as a .NET HashAlgorithm. HashCore copies input into a 64-byte buffer and
 * calls ProcessChunk each time the buffer fills. ProcessChunk mixes the buffer's 16 little-endian
 * words into four 32-bit state registers over three rounds. HashFinal pads the tail, appends the
 * bit length and returns the registers as 16 bytes. The registers, the buffer fill count and the
 * running byte count persist between calls, so Initialize must load the starting registers before
 * data is hashed, and again after HashFinal, which zeroes them.
 */
using System;
using System.Security.Cryptography;
namespace Ciphers
{
	/// <summary>
	/// Abstract base whose subclasses implement Transform, taking input bytes and a starting offset
	/// and returning a byte array; Label carries no behavior here.
	/// </summary>
	internal abstract class ByteTransform
	{
		internal string Label;
		public abstract byte[] Transform(byte[] data, int offset);
	}
}
namespace Ciphers
{
	internal sealed partial class BlockDigest : HashAlgorithm
	{
		/// <summary>
		/// Rotation amounts for the three rounds. Each Back value is 32 minus its Shift, so each
		/// pair forms one 32-bit left rotate, which ProcessChunk writes out with literal numbers.
		/// </summary>
		private const int Round1Shift1 = 3;
		private const int Round1Shift2 = 7;
		private const int Round1Shift3 = 11;
		private const int Round1Shift4 = 19;
		private const int Round1Back1 = 29;
		private const int Round1Back2 = 25;
		private const int Round1Back3 = 21;
		private const int Round1Back4 = 13;
		private const int Round2Shift1 = 3;
		private const int Round2Shift2 = 5;
		private const int Round2Shift3 = 9;
		private const int Round2Shift4 = 13;
		private const int Round2Back1 = 29;
		private const int Round2Back2 = 27;
		private const int Round2Back3 = 23;
		private const int Round2Back4 = 19;
		private const int Round3Shift1 = 3;
		private const int Round3Shift2 = 9;
		private const int Round3Shift3 = 11;
		private const int Round3Shift4 = 15;
		private const int Round3Back1 = 29;
		private const int Round3Back2 = 23;
		private const int Round3Back3 = 21;
		private const int Round3Back4 = 17;
		/// <summary>
		/// The four chaining registers, which are added to after every 64-byte block.
		/// </summary>
		private uint[] state;
		/// <summary>
		/// Number of bytes waiting in chunk.Bytes. Between calls it stays at 0 to 63, because
		/// reaching 64 runs ProcessChunk, which resets it to 0.
		/// </summary>
		private int bufferLength;
		/// <summary>
		/// Total message bytes fed in; HashFinal turns this into a bit count.
		/// </summary>
		private long byteCount;
		private ScriptFeedParser.ChunkBuffer chunk;
		public BlockDigest()
		{
			uint[] registers = new uint[4];
			this.state = registers;
			byte[] bytes = new byte[64];
			this.chunk.Bytes = bytes;
			object words = (uint[]) Array.CreateInstance(typeof(uint), 16);
			this.chunk.Words = (uint[])words;
			this.bufferLength = 0;
			this.byteCount = 0L;
			// 128 bits, matching the 16 bytes that HashFinal returns.
			base.HashSizeValue = 128;
			MelmeTro.BeldeVio.GetInfo.InitializeHash<HashAlgorithm>(this, 435, 'ƚ');
		}
		public override void Initialize()
		{
			// Clears both counters so a new message starts with an empty buffer; the four values
			// are the standard MD4 starting registers.
			this.byteCount = (long)(this.bufferLength = 0);
			this.state[0] = 1732584193u;
			this.state[1] = 4023233417u;
			this.state[2] = 2562383102u;
			this.state[3] = 271733878u;
		}
		protected override void HashCore(byte[] array, int offset, int count)
		{
			while (count > 0)
			{
				// The copy relies on chunkSize being no more than the room left in the buffer, so
				// that bufferLength lands exactly on 64. For example, with 10 bytes buffered and
				// 100 given, 54 are copied and the block runs, then the other 46 start a new
				// buffer.
				int chunkSize = SpecialFolderEntry.Minimum(count, 64 - this.bufferLength, 357, 370);
				ArrayUtil.m(array, offset, this.chunk.Bytes, this.bufferLength, chunkSize);
				count -= chunkSize;
				offset += chunkSize;
				this.byteCount += (long)chunkSize;
				this.bufferLength += chunkSize;
				if (this.bufferLength == 64)
				{
					this.ProcessChunk();
				}
			}
		}
		protected override byte[] HashFinal()
		{
			byte[] bytes = this.chunk.Bytes;
			// Appends the 0x80 marker byte; bufferLength is at most 63 here, so the marker always
			// fits.
			bytes[this.bufferLength++] = (byte)128;
			// The last 8 bytes must hold the length. If the marker leaves more than 56 bytes (60
			// data bytes give 61), the block is zero-filled and processed first, and padding
			// restarts at 0.
			if (this.bufferLength > 56)
			{
				while (this.bufferLength < 64)
				{
					this.chunk.Bytes[this.bufferLength] = 0;
					this.bufferLength++;
				}
				this.ProcessChunk();
			}
			while (this.bufferLength < 56)
			{
				this.chunk.Bytes[this.bufferLength] = 0;
				this.bufferLength++;
			}
			// Converts the count to bits: a 3-byte message gives 24, stored in bytes 56 to 63 as
			// 24,0,0,0,0,0,0,0. The loop runs twice, writing the low 32 bits and then the high 32
			// bits, least significant byte first.
			this.byteCount *= 8L;
			while (this.bufferLength < 64)
			{
				this.chunk.Bytes[this.bufferLength++] = (byte)(this.byteCount & 255L);
				this.chunk.Bytes[this.bufferLength++] = (byte)(this.byteCount >> 8);
				this.chunk.Bytes[this.bufferLength++] = (byte)(this.byteCount >> 16);
				this.chunk.Bytes[this.bufferLength++] = (byte)(this.byteCount >> 24);
				this.byteCount >>= 32;
			}
			this.ProcessChunk();
			base.HashValue = new byte[16];
			int i = 0;
			int index = 0;
			// Writes each register least significant byte first, then clears it.
			while (i < 4)
			{
				base.HashValue[index++] = (byte)(this.state[i] & 255u);
				base.HashValue[index++] = (byte)(this.state[i] >> 8);
				base.HashValue[index++] = (byte)(this.state[i] >> 16);
				base.HashValue[index++] = (byte)(this.state[i] >> 24);
				this.state[i] = 0u;
				i++;
			}
			return base.HashValue;
		}
		private void ProcessChunk()
		{
			// Works on copies of the registers and adds the results back at the end, so each block
			// builds on the previous chaining value.
			uint a = this.state[0];
			uint b = this.state[1];
			uint c = this.state[2];
			uint d = this.state[3];
			int i = 0;
			int index = 0;
			// Packs the 64 buffer bytes into 16 words, least significant byte first.
			while (i < 16)
			{
				this.chunk.Words[i] = ((uint)this.chunk.Bytes[index++] & 255u | ((uint)this.chunk.Bytes[index++] << 8 & 65280u) | ((uint)this.chunk.Bytes[index++] << 16 & 16711680u) | ((uint)this.chunk.Bytes[index++] << 24 & 4278190080u));
				i++;
			}
			uint[] w = this.chunk.Words;
			// Round 1 uses a select function, where each bit of b chooses between c and d. It
			// takes words 0 to 15 in order, with rotations 3, 7, 11 and 19.
			a += ((b & c) | (~b & d)) + w[0];
			a = (a << 3 | a >> 29);
			d += ((a & b) | (~a & c)) + w[1];
			d = (d << 7 | d >> 25);
			c += ((d & a) | (~d & b)) + w[2];
			c = (c << 11 | c >> 21);
			b += ((c & d) | (~c & a)) + w[3];
			b = (b << 19 | b >> 13);
			a += ((b & c) | (~b & d)) + w[4];
			a = (a << 3 | a >> 29);
			d += ((a & b) | (~a & c)) + w[5];
			d = (d << 7 | d >> 25);
			c += ((d & a) | (~d & b)) + w[6];
			c = (c << 11 | c >> 21);
			b += ((c & d) | (~c & a)) + w[7];
			b = (b << 19 | b >> 13);
			a += ((b & c) | (~b & d)) + w[8];
			a = (a << 3 | a >> 29);
			d += ((a & b) | (~a & c)) + w[9];
			d = (d << 7 | d >> 25);
			c += ((d & a) | (~d & b)) + w[10];
			c = (c << 11 | c >> 21);
			b += ((c & d) | (~c & a)) + w[11];
			b = (b << 19 | b >> 13);
			a += ((b & c) | (~b & d)) + w[12];
			a = (a << 3 | a >> 29);
			d += ((a & b) | (~a & c)) + w[13];
			d = (d << 7 | d >> 25);
			c += ((d & a) | (~d & b)) + w[14];
			c = (c << 11 | c >> 21);
			b += ((c & d) | (~c & a)) + w[15];
			b = (b << 19 | b >> 13);
			// Round 2 uses the majority function plus its round constant. It takes words
			// column-wise (0, 4, 8, 12, then 1, 5, and so on), with rotations 3, 5, 9 and 13.
			a += ((b & c) | (b & d) | (c & d)) + w[0] + 1518500249u;
			a = (a << 3 | a >> 29);
			d += ((a & b) | (a & c) | (b & c)) + w[4] + 1518500249u;
			d = (d << 5 | d >> 27);
			c += ((d & a) | (d & b) | (a & b)) + w[8] + 1518500249u;
			c = (c << 9 | c >> 23);
			b += ((c & d) | (c & a) | (d & a)) + w[12] + 1518500249u;
			b = (b << 13 | b >> 19);
			a += ((b & c) | (b & d) | (c & d)) + w[1] + 1518500249u;
			a = (a << 3 | a >> 29);
			d += ((a & b) | (a & c) | (b & c)) + w[5] + 1518500249u;
			d = (d << 5 | d >> 27);
			c += ((d & a) | (d & b) | (a & b)) + w[9] + 1518500249u;
			c = (c << 9 | c >> 23);
			b += ((c & d) | (c & a) | (d & a)) + w[13] + 1518500249u;
			b = (b << 13 | b >> 19);
			a += ((b & c) | (b & d) | (c & d)) + w[2] + 1518500249u;
			a = (a << 3 | a >> 29);
			d += ((a & b) | (a & c) | (b & c)) + w[6] + 1518500249u;
			d = (d << 5 | d >> 27);
			c += ((d & a) | (d & b) | (a & b)) + w[10] + 1518500249u;
			c = (c << 9 | c >> 23);
			b += ((c & d) | (c & a) | (d & a)) + w[14] + 1518500249u;
			b = (b << 13 | b >> 19);
			a += ((b & c) | (b & d) | (c & d)) + w[3] + 1518500249u;
			a = (a << 3 | a >> 29);
			d += ((a & b) | (a & c) | (b & c)) + w[7] + 1518500249u;
			d = (d << 5 | d >> 27);
			c += ((d & a) | (d & b) | (a & b)) + w[11] + 1518500249u;
			c = (c << 9 | c >> 23);
			b += ((c & d) | (c & a) | (d & a)) + w[15] + 1518500249u;
			b = (b << 13 | b >> 19);
			// Round 3 XORs the other three registers and adds its round constant. It takes words
			// in the order 0, 8, 4, 12, 2, 10, 6, 14 and then the odd words the same way, with
			// rotations 3, 9, 11 and 15.
			a += (b ^ c ^ d) + w[0] + 1859775393u;
			a = (a << 3 | a >> 29);
			d += (a ^ b ^ c) + w[8] + 1859775393u;
			d = (d << 9 | d >> 23);
			c += (d ^ a ^ b) + w[4] + 1859775393u;
			c = (c << 11 | c >> 21);
			b += (c ^ d ^ a) + w[12] + 1859775393u;
			b = (b << 15 | b >> 17);
			a += (b ^ c ^ d) + w[2] + 1859775393u;
			a = (a << 3 | a >> 29);
			d += (a ^ b ^ c) + w[10] + 1859775393u;
			d = (d << 9 | d >> 23);
			c += (d ^ a ^ b) + w[6] + 1859775393u;
			c = (c << 11 | c >> 21);
			b += (c ^ d ^ a) + w[14] + 1859775393u;
			b = (b << 15 | b >> 17);
			a += (b ^ c ^ d) + w[1] + 1859775393u;
			a = (a << 3 | a >> 29);
			d += (a ^ b ^ c) + w[9] + 1859775393u;
			d = (d << 9 | d >> 23);
			c += (d ^ a ^ b) + w[5] + 1859775393u;
			c = (c << 11 | c >> 21);
			b += (c ^ d ^ a) + w[13] + 1859775393u;
			b = (b << 15 | b >> 17);
			a += (b ^ c ^ d) + w[3] + 1859775393u;
			a = (a << 3 | a >> 29);
			d += (a ^ b ^ c) + w[11] + 1859775393u;
			d = (d << 9 | d >> 23);
			c += (d ^ a ^ b) + w[7] + 1859775393u;
			c = (c << 11 | c >> 21);
			b += (c ^ d ^ a) + w[15] + 1859775393u;
			b = (b << 15 | b >> 17);
			this.state[0] += a;
			this.state[1] += b;
			this.state[2] += c;
			this.state[3] += d;
			// HashCore and HashFinal rely on this reset to start filling the next block from
			// position 0.
			this.bufferLength = 0;
		}
	}
}
