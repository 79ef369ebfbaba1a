/*
 * Computes a 160-bit SHA-1 digest as a HashAlgorithm. HashCore copies input into a 64-byte buffer
 * and runs Block on each full block, counting the message length in bits across two 32-bit words.
 * HashFinal pads the tail through ProcessFinalBlock and writes the five state words big-endian.
 * The state lives in _stateSHA1 (only slots 0–4 are read or written by the hashing code),
 * _buffer/_count and the length pair, so Initialize must set the state words before data is
 * hashed. Clone copies every field into a fresh instance so a partial hash can be continued on two
 * objects.
 */
using System;
using System.Security.Cryptography;

namespace kwo170n
{
	internal sealed class REH : HashAlgorithm
	{
		/// <summary>
		/// Sets the length of _stateSHA1 and the bound of Clone's state copy loop; it is not the
		/// size of _expandedBuffer, which holds 80 words.
		/// </summary>
		private const int expandedBufferSize = 20;

		/// <summary>
		/// Round constants, one per group of twenty rounds in Block: _K[0] for rounds 0–19 through
		/// _K[3] for rounds 60–79.
		/// </summary>
		private static uint[] _K = new uint[]
		{
			1518500249u,
			1859775393u,
			2400959708u,
			3395469782u,
		};

		// state variables
		private uint[] _stateSHA1;
		/// <summary>
		/// Number of bytes currently held in _buffer, from 0 to 64; Block resets it to 0.
		/// </summary>
		private int _count;

		private byte[] _buffer;
		/// <summary>
		/// _lengthHigh and _lengthLow together form a 64-bit message length in bits, written
		/// big-endian into bytes 56–63 of the final block.
		/// </summary>
		private uint _lengthHigh;
		private uint _lengthLow;
		private bool _hashFinished;
		/// <summary>
		/// Message schedule of 80 words, rebuilt on each Block call; kept as a field so it is
		/// allocated once per instance.
		/// </summary>
		private uint[] _expandedBuffer;

		public REH()
		{
			_stateSHA1 = new uint[expandedBufferSize];
			_count = 0;

			_buffer = new byte[64];
			_lengthHigh = 0u;
			_lengthLow = 0u;
			_hashFinished = false;
			_expandedBuffer = new uint[80];

			HashSizeValue = 160;
			try {
				RSn.x<HashAlgorithm>(this, 149, 225);
			} catch (Exception) {
			}
		}

		/// <summary>
		/// Copies state, buffer, lengths, the finished flag and the schedule element by element
		/// into a new REH, so hashing can go on independently on either object.
		/// </summary>
		public object Clone()
		{
			HashAlgorithm hashAlgorithm = new REH();
			for (int i = 0; i < expandedBufferSize; i++) {
				(hashAlgorithm as REH)._stateSHA1[i] = _stateSHA1[i];
			}
			(hashAlgorithm as REH)._count = _count;
			for (int j = 0; j < _buffer.Length; j++) {
				(hashAlgorithm as REH)._buffer[j] = _buffer[j];
			}
			REH rEH = (REH)hashAlgorithm;
			rEH._lengthHigh = _lengthHigh;
			rEH._lengthLow = _lengthLow;
			rEH._hashFinished = _hashFinished;
			for (int k = 0; k < _expandedBuffer.Length; k++) {
				((REH)hashAlgorithm)._expandedBuffer[k] = _expandedBuffer[k];
			}
			return rEH;
		}

		/// <summary>
		/// Sets the standard initial state words; the constructor calls it through RSn.x before the
		/// first HashCore call.
		/// </summary>
		public override void Initialize()
		{
			_lengthLow = 0u;
			_lengthHigh = 0u;
			_count = 0;
			_stateSHA1[0] = 1732584193u;
			_stateSHA1[1] = 4023233417u;
			_stateSHA1[2] = 2562383102u;
			_stateSHA1[3] = 271733878u;
			_stateSHA1[4] = 3285377520u;
			_hashFinished = false;
		}

		/// <summary>
		/// Pads and compresses only on the first call. The buffer and length are then zeroed, and
		/// _hashFinished makes a later call skip padding and rebuild the digest from the unchanged
		/// state.
		/// </summary>
		protected override byte[] HashFinal()
		{
			if (!_hashFinished) {
				this.ProcessFinalBlock();
				for (int i = 0; i < 64; i++) {
					_buffer[i] = 0;
				}
				_lengthLow = 0u;
				_lengthHigh = 0u;
				_hashFinished = true;
			}
			HashValue = new byte[20];
			for (int j = 0; j < 20; j++) {
				// Big-endian output: j=5 reads word 5>>2=1 shifted right by 8*(3-1)=16, the second
				// most significant byte of _stateSHA1[1].
				HashValue[j] = (byte)(_stateSHA1[j >> 2] >> 8 * (3 - (j & 3)));
			}
			return HashValue;
		}

		protected override void HashCore(byte[] data, int start, int length)
		{
			if (data == null) {
				throw new ArgumentNullException("data");
			}
			// Fills the buffer in chunks, so a block is compressed as soon as 64 bytes are present
			// and longer input is split across several Block calls.
			while (length > 0) {
				// num is the number of bytes taken this pass; the copy and the counters below rely
				// on it not exceeding the free space 64 - _count.
				int num = MathMinProxy.j(length, 64 - _count, 85, 39);
				HashtableProxy.r(data, start, _buffer, _count, num);
				start += num;
				length -= num;
				_count += num;
				// Adds num bytes as bits. A wrapped sum is smaller than the old low word, e.g.
				// 0xFFFFFFF8 + 16 gives 8, so the carry goes into _lengthHigh.
				uint lengthLow = _lengthLow + (uint)(num * 8);
				if (lengthLow < _lengthLow) {
					_lengthHigh++;
					if (_lengthHigh == 0) {
						break;
					}
				}
				_lengthLow = lengthLow;
				if (_count == 64) {
					Block();
				}
			}
		}

		private void Block()
		{
			// Loads the 64-byte block as sixteen big-endian 32-bit words.
			for (int i = 0; i < 16; i++) {
				_expandedBuffer[i] = (uint)(_buffer[i * 4] << 24 & -16777216);
				_expandedBuffer[i] |= (uint)(_buffer[i * 4 + 1] << 16 & 16711680);
				_expandedBuffer[i] |= (uint)(_buffer[i * 4 + 2] << 8 & 65280);
				_expandedBuffer[i] |= (uint)(_buffer[i * 4 + 3] & 255);
			}
			// Expands to 80 words: each is the XOR of words j-3, j-8, j-14 and j-16, rotated left
			// by one bit.
			for (int j = 16; j < 80; j++) {
				uint num = _expandedBuffer[j - 3] ^ _expandedBuffer[j - 8] ^ _expandedBuffer[j - 14] ^ _expandedBuffer[j - 16];
				_expandedBuffer[j] = (num << 1 | (num >> 31));
			}
			uint num2 = _stateSHA1[0];
			uint num3 = _stateSHA1[1];
			uint num4 = _stateSHA1[2];
			uint num5 = _stateSHA1[3];
			uint num6 = _stateSHA1[4];
			// The four groups of twenty rounds differ only in the mixing function and constant:
			// choose for 0–19, parity for 20–39 and 60–79, majority for 40–59. Each round shifts
			// the working variables down one slot.
			for (int k = 0; k < 20; k++) {
				uint num7 = (num2 << 5 | (num2 >> 27)) + ((num3 & num4) | (~num3 & num5)) + num6 + _expandedBuffer[k] + _K[0];
				num6 = num5;
				num5 = num4;
				num4 = (num3 << 30 | (num3 >> 2));
				num3 = num2;
				num2 = num7;
			}
			for (int l = 20; l < 40; l++) {
				uint num8 = (num2 << 5 | (num2 >> 27)) + (num3 ^ num4 ^ num5) + num6 + _expandedBuffer[l] + _K[1];
				num6 = num5;
				num5 = num4;
				num4 = (num3 << 30 | (num3 >> 2));
				num3 = num2;
				num2 = num8;
			}
			for (int m = 40; m < 60; m++) {
				uint num9 = (num2 << 5 | (num2 >> 27)) + ((num3 & num4) | (num3 & num5) | (num4 & num5)) + num6 + _expandedBuffer[m] + _K[2];
				num6 = num5;
				num5 = num4;
				num4 = (num3 << 30 | (num3 >> 2));
				num3 = num2;
				num2 = num9;
			}
			for (int n = 60; n < 80; n++) {
				uint num10 = (num2 << 5 | (num2 >> 27)) + (num3 ^ num4 ^ num5) + num6 + _expandedBuffer[n] + _K[3];
				num6 = num5;
				num5 = num4;
				num4 = (num3 << 30 | (num3 >> 2));
				num3 = num2;
				num2 = num10;
			}
			// Adds the working variables back into the chained state with wrapping uint addition,
			// then marks the buffer empty.
			_stateSHA1[0] += num2;
			_stateSHA1[1] += num3;
			_stateSHA1[2] += num4;
			_stateSHA1[3] += num5;
			_stateSHA1[4] += num6;
			_count = 0;
		}

		/// <summary>
		/// Appends the 0x80 marker, zero fill and the 8-byte length. With more than 55 bytes
		/// buffered they do not fit in one block: with 60 bytes the marker goes at 60, zeros fill
		/// to 64, that block is compressed, and a second block of zeros plus length follows. With
		/// 20 bytes the marker goes at 20 and zeros fill 21–55.
		/// </summary>
		private void ProcessFinalBlock()
		{
			int count = _count;
			if (count > 55) {
				byte[] buffer = _buffer;
				int count2 = _count;
				_count = count2 + 1;
				buffer[count2] = 128;
				while (_count < 64) {
					byte[] buffer2 = _buffer;
					int count3 = _count;
					_count = count3 + 1;
					buffer2[count3] = 0;
				}
				Block();
				while (_count < 56) {
					byte[] buffer3 = _buffer;
					int count4 = _count;
					_count = count4 + 1;
					buffer3[count4] = 0;
				}
			} else {
				byte[] buffer4 = _buffer;
				int count5 = _count;
				_count = count5 + 1;
				buffer4[count5] = 128;
				while (_count < 56) {
					byte[] buffer5 = _buffer;
					int count6 = _count;
					_count = count6 + 1;
					buffer5[count6] = 0;
				}
			}
			_buffer[56] = (byte)(_lengthHigh >> 24);
			_buffer[57] = (byte)(_lengthHigh >> 16);
			_buffer[58] = (byte)(_lengthHigh >> 8);
			_buffer[59] = (byte)_lengthHigh;
			_buffer[60] = (byte)(_lengthLow >> 24);
			_buffer[61] = (byte)(_lengthLow >> 16);
			_buffer[62] = (byte)(_lengthLow >> 8);
			_buffer[63] = (byte)_lengthLow;
			Block();
		}
	}
}
