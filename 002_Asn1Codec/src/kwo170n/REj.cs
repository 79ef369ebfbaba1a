/*
 * Computes a 512-bit SHA-512 digest and serves as the base of REw, which changes only the start
 * state and output size. HashCore feeds bytes one at a time into a 128-byte buffer and compresses
 * each full block in Block with an 80-word schedule of 64-bit words. The message length in bits is
 * kept as a 128-bit value split across _length (high) and _count (low). HashFinal pads through
 * ProcessFinalBlock and writes HashSizeValue/8 bytes of the state big-endian. CopyTo is shared by
 * the Clone overrides so that subclasses copy the private base fields.
 */
using System;
using System.Security.Cryptography;

namespace kwo170n
{
	internal class REj : HashAlgorithm
	{
		private const int BlockSize = 128;

		/// <summary>
		/// Eight chaining words, protected so REw.Initialize can set its own start values.
		/// </summary>
		protected ulong[] _stateSHA512;

		/// <summary>
		/// Bytes currently buffered, from 0 to 128.
		/// </summary>
		private int _bufferSize;

		private byte[] _buffer;

		/// <summary>
		/// Low 64 bits of the bit length; _length holds the high 64 bits.
		/// </summary>
		private ulong _count;

		private ulong _length;

		private bool _hashFinished;

		/// <summary>
		/// Set when the 128-bit bit count wraps; HashCore then takes no more bytes.
		/// </summary>
		private bool _countOverflow;

		/// <summary>
		/// Round constants, read as _K[k] for round k in Block.
		/// </summary>
		public static ulong[] _K = new ulong[]
		{
			4794697086780616226uL, 8158064640168781261uL, 13096744586834688815uL, 16840607885511220156uL,
			4131703408338449720uL, 6480981068601479193uL, 10538285296894168987uL, 12329834152419229976uL,
			15566598209576043074uL, 1334009975649890238uL, 2608012711638119052uL, 6128411473006802146uL,
			8268148722764581231uL, 9286055187155687089uL, 11230858885718282805uL, 13951009754708518548uL,
			16472876342353939154uL, 17275323862435702243uL, 1135362057144423861uL, 2597628984639134821uL,
			3308224258029322869uL, 5365058923640841347uL, 6679025012923562964uL, 8573033837759648693uL,
			10970295158949994411uL, 12119686244451234320uL, 12683024718118986047uL, 13788192230050041572uL,
			14330467153632333762uL, 15395433587784984357uL, 489312712824947311uL, 1452737877330783856uL,
			2861767655752347644uL, 3322285676063803686uL, 5560940570517711597uL, 5996557281743188959uL,
			7280758554555802590uL, 8532644243296465576uL, 9350256976987008742uL, 10552545826968843579uL,
			11727347734174303076uL, 12113106623233404929uL, 14000437183269869457uL, 14369950271660146224uL,
			15101387698204529176uL, 15463397548674623760uL, 17586052441742319658uL, 1182934255886127544uL,
			1847814050463011016uL, 2177327727835720531uL, 2830643537854262169uL, 3796741975233480872uL,
			4115178125766777443uL, 5681478168544905931uL, 6601373596472566643uL, 7507060721942968483uL,
			8399075790359081724uL, 8693463985226723168uL, 9568029438360202098uL, 10144078919501101548uL,
			10430055236837252648uL, 11840083180663258601uL, 13761210420658862357uL, 14299343276471374635uL,
			14566680578165727644uL, 15097957966210449927uL, 16922976911328602910uL, 17689382322260857208uL,
			500013540394364858uL, 748580250866718886uL, 1242879168328830382uL, 1977374033974150939uL,
			2944078676154940804uL, 3659926193048069267uL, 4368137639120453308uL, 4836135668995329356uL,
			5532061633213252278uL, 6448918945643986474uL, 6902733635092675308uL, 7801388544844847127uL,
		};

		public REj()
		{
			_stateSHA512 = new ulong[8];
			_bufferSize = 0;
			_buffer = new byte[BlockSize];
			_length = (_count = 0uL);
			_hashFinished = (_countOverflow = false);
			HashSizeValue = 512;
			try {
				RSn.x<HashAlgorithm>(this, 976, 932);
			} catch (Exception) {
			}
		}

		/// <summary>
		/// Copies every field value into h. Arrays are copied element by element into h's own
		/// arrays, so h shares no storage with this instance.
		/// </summary>
		protected void CopyTo(REj h)
		{
			for (int i = 0; i < _stateSHA512.Length; i++) {
				h._stateSHA512[i] = _stateSHA512[i];
			}
			h._bufferSize = _bufferSize;
			for (int j = 0; j < _buffer.Length; j++) {
				h._buffer[j] = _buffer[j];
			}
			h._count = _count;
			h._length = _length;
			h._hashFinished = _hashFinished;
			h._countOverflow = _countOverflow;
		}

		/// <summary>
		/// Virtual so REw can return an REw; this version always builds a base REj.
		/// </summary>
		public virtual object Clone()
		{
			HashAlgorithm hashAlgorithm = new REj();
			CopyTo(hashAlgorithm as REj);
			return hashAlgorithm as REj;
		}

		public override void Initialize()
		{
			_count = 0uL;
			_length = 0uL;
			_bufferSize = 0;
			_stateSHA512[0] = 7640891576956012808uL;
			_stateSHA512[1] = 13503953896175478587uL;
			_stateSHA512[2] = 4354685564936845355uL;
			_stateSHA512[3] = 11912009170470909681uL;
			_stateSHA512[4] = 5840696475078001361uL;
			_stateSHA512[5] = 11170449401992604703uL;
			_stateSHA512[6] = 2270897969802886507uL;
			_stateSHA512[7] = 6620516959819538809uL;
			_hashFinished = (_countOverflow = false);
		}

		/// <summary>
		/// Callers pass n from 1 to 61, so the left shift count 64 - n stays between 3 and 63.
		/// </summary>
		private ulong RotateRight(ulong x, int n)
		{
			return (x >> n) | (ulong)((long)x << 64 - n);
		}

		/// <summary>
		/// Padding happens only on the first call; later calls re-emit the same state bytes.
		/// </summary>
		protected override byte[] HashFinal()
		{
			if (!_hashFinished) {
				ProcessFinalBlock();
				for (int i = 0; i < _buffer.Length; i++) {
					_buffer[i] = 0;
				}
				_count = 0uL;
				_length = 0uL;
				_hashFinished = true;
			}
			HashValue = new byte[HashSizeValue / 8];
			for (int j = 0; j < HashValue.Length; j++) {
				// Reads word j>>3 shifted right by 8*(7-(j&7)): j=9 reads word 1 shifted by 48,
				// its second highest byte. With HashSizeValue 384 only words 0–5 are emitted.
				HashValue[j] = (byte)(_stateSHA512[j >> 3] >> ((7 - (j & 7)) << 3));
			}
			return HashValue;
		}

		protected override void HashCore(byte[] data, int start, int length)
		{
			if (data == null) {
				throw new ArgumentNullException("data");
			}
			// Handles one byte per iteration. A full 128-byte buffer triggers Block, which resets
			// _bufferSize to 0.
			while (length > 0 && !_countOverflow) {
				length--;
				byte[] buffer = _buffer;
				int bufferSize = _bufferSize;
				_bufferSize = bufferSize + 1;
				buffer[bufferSize] = data[start++];
				// Adds 8 bits per byte. When _count wraps to 0 the carry goes into _length: a
				// _count of 2^64-8 plus 8 gives 0, and _length becomes 1. If _length also wraps,
				// the overflow flag ends the loop.
				_count += 8uL;
				ulong num = _count;
				if (num == 0L) {
					_length++;
					ulong num2 = _length;
					if (num2 == 0L) {
						_countOverflow = true;
					}
				}
				if ((long)_bufferSize == 128) {
					Block();
				}
			}
		}

		private void Block()
		{
			ulong[] array = new ulong[80];
			for (int i = 0; i < 16; i++) {
				// Builds sixteen big-endian 64-bit words from the 128-byte block; each mask keeps
				// one byte in its own lane.
				array[i] = (ulong)_buffer[i * 8] << 56 & 18374686479671623680uL;
				array[i] |= (ulong)_buffer[i * 8 + 1] << 48 & 71776119061217280uL;
				array[i] |= (ulong)_buffer[i * 8 + 2] << 40 & 280375465082880uL;
				array[i] |= (ulong)_buffer[i * 8 + 3] << 32 & 1095216660480uL;
				array[i] |= (ulong)(_buffer[i * 8 + 4] << 24) & 4278190080uL;
				array[i] |= (ulong)(_buffer[i * 8 + 5] << 16) & 16711680uL;
				array[i] |= (ulong)(_buffer[i * 8 + 6] << 8) & 65280uL;
				array[i] |= (ulong)_buffer[i * 8 + 7] & 255uL;
			}
			// Extends the schedule to 80 words with the small sigma functions: rotations 1 and 8
			// with shift 7 on word j-15, and rotations 19 and 61 with shift 6 on word j-2.
			for (int j = 16; j < 80; j++) {
				ulong num = RotateRight(array[j - 15], 1) ^ RotateRight(array[j - 15], 8) ^ (array[j - 15] >> 7);
				ulong num2 = RotateRight(array[j - 2], 19) ^ RotateRight(array[j - 2], 61) ^ (array[j - 2] >> 6);
				array[j] = array[j - 16] + num + array[j - 7] + num2;
			}
			ulong num3 = _stateSHA512[0];
			ulong num4 = _stateSHA512[1];
			ulong num5 = _stateSHA512[2];
			ulong num6 = _stateSHA512[3];
			ulong num7 = _stateSHA512[4];
			ulong num8 = _stateSHA512[5];
			ulong num9 = _stateSHA512[6];
			ulong num10 = _stateSHA512[7];
			// Each round mixes a (num3) with big sigma and majority and mixes e (num7) with big
			// sigma and choose. It then shifts the eight variables down one place, injecting new
			// values at a and e.
			for (int k = 0; k < 80; k++) {
				ulong num11 = RotateRight(num3, 28) ^ RotateRight(num3, 34) ^ RotateRight(num3, 39);
				ulong num12 = (num3 & num4) ^ (num3 & num5) ^ (num4 & num5);
				ulong num13 = num11 + num12;
				ulong num14 = RotateRight(num7, 14) ^ RotateRight(num7, 18) ^ RotateRight(num7, 41);
				ulong num15 = (num7 & num8) ^ (~num7 & num9);
				ulong num16 = num10 + num14 + num15 + _K[k] + array[k];
				num10 = num9;
				num9 = num8;
				num8 = num7;
				num7 = num6 + num16;
				num6 = num5;
				num5 = num4;
				num4 = num3;
				num3 = num16 + num13;
			}
			// Feed-forward addition into the chained state with wrapping ulong arithmetic, then
			// the buffer is marked empty.
			_stateSHA512[0] += num3;
			_stateSHA512[1] += num4;
			_stateSHA512[2] += num5;
			_stateSHA512[3] += num6;
			_stateSHA512[4] += num7;
			_stateSHA512[5] += num8;
			_stateSHA512[6] += num9;
			_stateSHA512[7] += num10;
			_bufferSize = 0;
		}

		/// <summary>
		/// Pads to a whole 128-byte block: marker 0x80, zeros, then 16 bytes of length. With more
		/// than 111 bytes buffered, e.g. 120, the marker goes at 120, zeros fill to 128, that block
		/// is compressed, and a fresh block of 112 zeros plus the length follows.
		/// </summary>
		private void ProcessFinalBlock()
		{
			if (_bufferSize > 111) {
				byte[] buffer = _buffer;
				int bufferSize = _bufferSize;
				_bufferSize = bufferSize + 1;
				buffer[bufferSize] = 128;
				while (_bufferSize < 128) {
					byte[] buffer2 = _buffer;
					int bufferSize2 = _bufferSize;
					_bufferSize = bufferSize2 + 1;
					buffer2[bufferSize2] = 0;
				}
				Block();
				while (_bufferSize < 112) {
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
				while (_bufferSize < 112) {
					byte[] buffer5 = _buffer;
					int bufferSize5 = _bufferSize;
					_bufferSize = bufferSize5 + 1;
					buffer5[bufferSize5] = 0;
				}
			}
			// Writes the length as a 128-bit big-endian value: _length fills bytes 112–119 and
			// _count fills bytes 120–127.
			_buffer[112] = (byte)(_length >> 56);
			_buffer[113] = (byte)(_length >> 48);
			_buffer[114] = (byte)(_length >> 40);
			_buffer[115] = (byte)(_length >> 32);
			_buffer[116] = (byte)(_length >> 24);
			_buffer[117] = (byte)(_length >> 16);
			_buffer[118] = (byte)(_length >> 8);
			_buffer[119] = (byte)_length;
			_buffer[120] = (byte)(_count >> 56);
			_buffer[121] = (byte)(_count >> 48);
			_buffer[122] = (byte)(_count >> 40);
			_buffer[123] = (byte)(_count >> 32);
			_buffer[124] = (byte)(_count >> 24);
			_buffer[125] = (byte)(_count >> 16);
			_buffer[126] = (byte)(_count >> 8);
			_buffer[127] = (byte)_count;
			Block();
		}
	}
}
