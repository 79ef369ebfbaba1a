/*
 * Computes a 256-bit SHA-256 digest and serves as the base of RET, which changes only the start
 * words and output size. Bytes enter one at a time through HashCore into a 64-byte buffer. Block
 * compresses each full buffer using a 64-word schedule and the _K constants, and the total length
 * in bits is kept in the 64-bit _count. HashFinal pads through ProcessFinalBlock, then writes
 * HashSizeValue/8 bytes of the state big-endian. CopyTo lets subclasses clone the private fields.
 */
using System;
using System.Security.Cryptography;

namespace kwo170n
{
	internal class REp : HashAlgorithm
	{
		private const int BlockSize = 64;

		/// <summary>
		/// Protected so RET.Initialize can replace the start words after calling base.Initialize.
		/// </summary>
		protected uint[] _stateSHA256;

		private int _bufferSize;

		private byte[] _buffer;

		/// <summary>
		/// One constant per round; Block reads _K[k] for k from 0 to 63.
		/// </summary>
		public static uint[] _K = new uint[]
		{
			1116352408u, 1899447441u, 3049323471u, 3921009573u, 961987163u, 1508970993u, 2453635748u, 2870763221u,
			3624381080u, 310598401u, 607225278u, 1426881987u, 1925078388u, 2162078206u, 2614888103u, 3248222580u,
			3835390401u, 4022224774u, 264347078u, 604807628u, 770255983u, 1249150122u, 1555081692u, 1996064986u,
			2554220882u, 2821834349u, 2952996808u, 3210313671u, 3336571891u, 3584528711u, 113926993u, 338241895u,
			666307205u, 773529912u, 1294757372u, 1396182291u, 1695183700u, 1986661051u, 2177026350u, 2456956037u,
			2730485921u, 2820302411u, 3259730800u, 3345764771u, 3516065817u, 3600352804u, 4094571909u, 275423344u,
			430227734u, 506948616u, 659060556u, 883997877u, 958139571u, 1322822218u, 1537002063u, 1747873779u,
			1955562222u, 2024104815u, 2227730452u, 2361852424u, 2428436474u, 2756734187u, 3204031479u, 3329325298u,
		};

		/// <summary>
		/// Message length in bits. It wraps to 0 after 2^61 bytes, which sets _countOverflow.
		/// </summary>
		private ulong _count;

		private bool _hashFinished;

		private bool _countOverflow;

		public REp()
		{
			_stateSHA256 = new uint[8];
			_bufferSize = 0;
			_buffer = new byte[BlockSize];
			_count = 0uL;
			_hashFinished = false;
			_countOverflow = false;
			HashSizeValue = 256;
			try {
				RSn.x<HashAlgorithm>(this, 942, 986);
			} catch (Exception) {
			}
		}

		/// <summary>
		/// Copies into h's existing arrays element by element, so h must already be constructed
		/// with arrays of the same sizes.
		/// </summary>
		protected void CopyTo(REp h)
		{
			for (int i = 0; i < _stateSHA256.Length; i++) {
				h._stateSHA256[i] = _stateSHA256[i];
			}
			h._bufferSize = _bufferSize;
			for (int j = 0; j < _buffer.Length; j++) {
				h._buffer[j] = _buffer[j];
			}
			h._count = _count;
			h._hashFinished = _hashFinished;
			h._countOverflow = _countOverflow;
		}

		public virtual object Clone()
		{
			REp rEP = new REp();
			CopyTo(rEP);
			return rEP;
		}

		public override void Initialize()
		{
			_count = 0uL;
			_bufferSize = 0;
			_stateSHA256[0] = 1779033703u;
			_stateSHA256[1] = 3144134277u;
			_stateSHA256[2] = 1013904242u;
			_stateSHA256[3] = 2773480762u;
			_stateSHA256[4] = 1359893119u;
			_stateSHA256[5] = 2600822924u;
			_stateSHA256[6] = 528734635u;
			_stateSHA256[7] = 1541459225u;
			_hashFinished = false;
			_countOverflow = false;
		}

		/// <summary>
		/// Callers pass n from 2 to 25, so both shift counts stay within 0–31.
		/// </summary>
		private uint RotateRight(uint x, int n)
		{
			return (x >> n) | (x << 32 - n);
		}

		/// <summary>
		/// After the first finalization the buffer and count are zeroed. _hashFinished makes later
		/// calls skip padding and reread the state.
		/// </summary>
		protected override byte[] HashFinal()
		{
			if (!_hashFinished) {
				ProcessFinalBlock();
				for (int i = 0; i < _buffer.Length; i++) {
					_buffer[i] = 0;
				}
				_count = 0uL;
				_hashFinished = true;
			}
			HashValue = new byte[HashSizeValue / 8];
			for (int j = 0; j < HashValue.Length; j++) {
				// j=6 reads word 1 shifted right by (3-2)*8=8, its third byte; RET's 28-byte
				// output stops at word 6.
				HashValue[j] = (byte)(_stateSHA256[j >> 2] >> ((3 - (j & 3)) << 3));
			}
			return HashValue;
		}

		protected override void HashCore(byte[] data, int start, int length)
		{
			if (data == null) {
				throw new ArgumentNullException("data");
			}
			while (length > 0 && !_countOverflow) {
				length--;
				byte[] buffer = _buffer;
				int bufferSize = _bufferSize;
				_bufferSize = bufferSize + 1;
				buffer[bufferSize] = data[start++];
				_count += 8uL;
				// A zero after adding means the 64-bit bit count wrapped; the loop condition then
				// stops taking bytes.
				if (_count == 0L) {
					_countOverflow = true;
				}
				if (_bufferSize == 64) {
					Block();
				}
			}
		}

		private void Block()
		{
			uint[] array = new uint[64];
			// Sixteen big-endian words from the 64-byte block, then 48 more built from the small
			// sigma functions over words j-15 and j-2, plus words j-16 and j-7.
			for (int i = 0; i < 16; i++) {
				array[i] = (uint)(_buffer[i * 4] << 24 & -16777216);
				array[i] |= (uint)(_buffer[i * 4 + 1] << 16 & 16711680);
				array[i] |= (uint)(_buffer[i * 4 + 2] << 8 & 65280);
				array[i] |= (uint)(_buffer[i * 4 + 3] & 255);
			}
			for (int j = 16; j < 64; j++) {
				uint num = RotateRight(array[j - 15], 7) ^ RotateRight(array[j - 15], 18) ^ (array[j - 15] >> 3);
				uint num2 = RotateRight(array[j - 2], 17) ^ RotateRight(array[j - 2], 19) ^ (array[j - 2] >> 10);
				array[j] = array[j - 16] + num + array[j - 7] + num2;
			}
			uint num3 = _stateSHA256[0];
			uint num4 = _stateSHA256[1];
			uint num5 = _stateSHA256[2];
			uint num6 = _stateSHA256[3];
			uint num7 = _stateSHA256[4];
			uint num8 = _stateSHA256[5];
			uint num9 = _stateSHA256[6];
			uint num10 = _stateSHA256[7];
			// In each of the 64 rounds, the new a is num16 + num13 and the new e is d + num16; the
			// other variables shift down one place.
			for (int k = 0; k < 64; k++) {
				uint num11 = RotateRight(num3, 2) ^ RotateRight(num3, 13) ^ RotateRight(num3, 22);
				uint num12 = (num3 & num4) ^ (num3 & num5) ^ (num4 & num5);
				uint num13 = num11 + num12;
				uint num14 = RotateRight(num7, 6) ^ RotateRight(num7, 11) ^ RotateRight(num7, 25);
				uint num15 = (num7 & num8) ^ (~num7 & num9);
				uint num16 = num10 + num14 + num15 + _K[k] + array[k];
				num10 = num9;
				num9 = num8;
				num8 = num7;
				num7 = num6 + num16;
				num6 = num5;
				num5 = num4;
				num4 = num3;
				num3 = num16 + num13;
			}
			_stateSHA256[0] += num3;
			_stateSHA256[1] += num4;
			_stateSHA256[2] += num5;
			_stateSHA256[3] += num6;
			_stateSHA256[4] += num7;
			_stateSHA256[5] += num8;
			_stateSHA256[6] += num9;
			_stateSHA256[7] += num10;
			_bufferSize = 0;
		}

		/// <summary>
		/// With more than 55 bytes buffered, the marker and the 8-byte length need a second block.
		/// With 58 bytes, 0x80 goes at 58 and zeros fill to 63, Block runs, and then 56 zeros
		/// follow. With 3 bytes, 0x80 goes at 3 and zeros fill through 55.
		/// </summary>
		private void ProcessFinalBlock()
		{
			if (_bufferSize > 55) {
				byte[] buffer = _buffer;
				int bufferSize = _bufferSize;
				_bufferSize = bufferSize + 1;
				buffer[bufferSize] = 128;
				while (_bufferSize < 64) {
					byte[] buffer2 = _buffer;
					int bufferSize2 = _bufferSize;
					_bufferSize = bufferSize2 + 1;
					buffer2[bufferSize2] = 0;
				}
				Block();
				while (_bufferSize < 56) {
					byte[] buffer3 = _buffer;
					int bufferSize3 = _bufferSize;
					_bufferSize = bufferSize3 + 1;
					buffer3[bufferSize3] = 0;
				}
			} else {
				byte[] buffer4 = _buffer;
				int bufferSize4 = _bufferSize;
				_bufferSize = bufferSize4 + 1;
				buffer4[bufferSize4] = 128;
				while (_bufferSize < 56) {
					byte[] buffer5 = _buffer;
					int bufferSize5 = _bufferSize;
					_bufferSize = bufferSize5 + 1;
					buffer5[bufferSize5] = 0;
				}
			}
			// The bit count goes big-endian into bytes 56–63; for a 3-byte message byte 63 holds
			// 24.
			_buffer[56] = (byte)(_count >> 56);
			_buffer[57] = (byte)(_count >> 48);
			_buffer[58] = (byte)(_count >> 40);
			_buffer[59] = (byte)(_count >> 32);
			_buffer[60] = (byte)(_count >> 24);
			_buffer[61] = (byte)(_count >> 16);
			_buffer[62] = (byte)(_count >> 8);
			_buffer[63] = (byte)_count;
			Block();
		}
	}
}
