/*
 * Implements two HashAlgorithm families, a prime sieve and a 64-bit-block cipher setup. Sha512Base
 * runs a SHA-512 style compression over 128-byte blocks, and its subclasses change only the
 * starting chaining values and the digest length. KeccakBase is a Keccak-f[1600] sponge whose
 * subclasses change only the rate and the digest length. Each hash buffers input in HashCore,
 * processes each full block, and pads and emits the digest in HashFinal. Initialize must run
 * before hashing because it sets the chaining state, and for Keccak it also allocates the state
 * and buffer. Each Clone builds a new instance of its own type and copies the running state into
 * it through CopyStateTo.
 */
using System;
using System.Security.Cryptography;
using nsoftware.Sys.Internal.Public;

namespace Ciphers {
	internal class Sha512Base : HashAlgorithm {
		private const int BlockSize = 128;
		/// <summary>
		/// Eight 64-bit chaining words. They stay zero until Initialize or a subclass override
		/// loads the starting values, and ProcessBlock adds each block's result into them.
		/// </summary>
		protected ulong[] State;
		/// <summary>
		/// Count of bytes waiting in buffer, from 0 to 127. ProcessBlock resets it to 0, and
		/// PadMessage relies on it to decide where the length field can go.
		/// </summary>
		private int bufferOffset;
		private byte[] buffer;
		/// <summary>
		/// High half of a 128-bit message length in bits. HashCore carries into it whenever the low
		/// half wraps past 2^64.
		/// </summary>
		private ulong bitCountHigh;
		/// <summary>
		/// Set by HashFinal, so that a repeated HashFinal returns the digest from State again
		/// instead of padding a second time.
		/// </summary>
		private bool finalized;
		private bool overflow;
		private ValueHolder bitCountLow;

		public Sha512Base () {
			bitCountLow = new ValueHolder();
			State = new ulong[8];
			bufferOffset = 0;
			buffer = new byte[BlockSize];
			bitCountHigh = 0UL;
			bitCountLow.Value = 0UL;
			finalized = false;
			overflow = false;
			HashSizeValue = 512;
			try {
				MelmeTro.BeldeVio.GetInfo.InitializeHash<HashAlgorithm>(this, 751, 'ˆ');
			} catch (Exception) {
			}
		}

		/// <summary>
		/// Copies the chaining words, the buffered bytes, both halves of the length and both flags.
		/// The clone can therefore continue hashing from the same point, or finish the same digest.
		/// </summary>
		protected void CopyStateTo (Sha512Base target)
		{
			for (int i = 0; i < State.Length; i++)
			{
				target.State[i] = State[i];
			}
			target.bufferOffset = bufferOffset;
			for (int i = 0; i < buffer.Length; i++)
			{
				target.buffer[i] = buffer[i];
			}
			target.bitCountHigh = bitCountHigh;
			target.bitCountLow.Value = bitCountLow.Value;
			target.finalized = finalized;
			target.overflow = overflow;
		}

		public virtual object Clone () {
			Sha512Base clone = new Sha512Base();
			CopyStateTo(clone);
			return clone;
		}

		/// <summary>
		/// Resets the length and buffer position and loads this class's starting chaining values.
		/// Subclasses call this first and then overwrite all eight words, so only the counters and
		/// flags reset here take effect for them.
		/// </summary>
		public override void Initialize () {
			bitCountLow.Value = 0UL;
			bitCountHigh = 0UL;
			bufferOffset = 0;
			State[0] = 7640891576956012808UL;
			State[1] = 13503953896175478587UL;
			State[2] = 4354685564936845355UL;
			State[3] = 11912009170470909681UL;
			State[4] = 5840696475078001361UL;
			State[5] = 11170449401992604703UL;
			State[6] = 2270897969802886507UL;
			State[7] = 6620516959819538809UL;
			finalized = false;
			overflow = false;
		}

		/// <summary>
		/// Only called with counts from 1 to 61, so both shift amounts stay inside 1..63.
		/// </summary>
		private ulong RotateRight (ulong value, int count) => (value >> count | value << (64 - count));

		/// <summary>
		/// Pads and compresses once, then wipes the buffer and length. The output is the first
		/// HashSizeValue/8 bytes of State, read big-endian. For example, i = 9 reads State[1]
		/// shifted by ((7-9)&amp;7)&lt;&lt;3 = 48. A 224-bit digest takes 28 bytes: State[0..2]
		/// plus the top four bytes of State[3].
		/// </summary>
		protected override byte[] HashFinal () {
			if (!finalized) {
				PadMessage();
				for (int i = 0; i < buffer.Length; i++) {
					buffer[i] = 0;
				}
				bitCountLow.Value = 0UL;
				bitCountHigh = 0UL;
				finalized = true;
			}
			HashValue = new byte[HashSizeValue >> 3];
			for (int i = 0; i < HashValue.Length; i++) {
				HashValue[i] = (byte)(State[i >> 3] >> (((7 - i) & 7) << 3));
			}
			return HashValue;
		}

		/// <summary>
		/// Takes one byte at a time into the 128-byte buffer and adds 8 bits to the length per
		/// byte, carrying into bitCountHigh when the low word wraps to 0. ProcessBlock runs as soon
		/// as the buffer fills. Once the 128-bit count itself wraps, overflow stays set and no
		/// further bytes are taken.
		/// </summary>
		protected override void HashCore (byte[] data, int offset, int count) {
			if (data == null)
				throw new ArgumentNullException("data");
			while (count > 0 && !overflow) {
				count--;
				buffer[bufferOffset++] = data[offset++];
				bitCountLow.Value += 8UL;
				if (bitCountLow.Value == 0UL) {
					bitCountHigh++;
					if (bitCountHigh == 0UL) {
						overflow = true;
					}
				}
				if (bufferOffset == BlockSize) {
					ProcessBlock();
				}
			}
		}

		/// <summary>
		/// Loads sixteen big-endian 64-bit words from the buffer and extends them to 80 schedule
		/// words. It then runs 80 rounds over working copies a..h, using RoundConstants[t] and
		/// w[t]. Finally it adds the working copies back into State and empties the buffer.
		/// </summary>
		private void ProcessBlock () {
			ulong[] w = new ulong[80];
			for (int t = 0; t < 16; t++)
			{
				w[t] = ((ulong)buffer[t * 8] << 56) & 0xFF00000000000000UL;
				w[t] |= ((ulong)buffer[t * 8 + 1] << 48) & 0xFF000000000000UL;
				w[t] |= ((ulong)buffer[t * 8 + 2] << 40) & 0xFF0000000000UL;
				w[t] |= ((ulong)buffer[t * 8 + 3] << 32) & 0xFF00000000UL;
				w[t] |= ((ulong)buffer[t * 8 + 4] << 24) & 0xFF000000UL;
				w[t] |= ((ulong)buffer[t * 8 + 5] << 16) & 0xFF0000UL;
				w[t] |= ((ulong)buffer[t * 8 + 6] << 8) & 0xFF00UL;
				w[t] |= buffer[t * 8 + 7] & 0xFFUL;
			}
			for (int t = 16; t < 80; t++)
			{
				ulong s0 = RotateRight(w[t - 15], 1) ^ RotateRight(w[t - 15], 8) ^ (w[t - 15] >> 7);
				ulong s1 = RotateRight(w[t - 2], 19) ^ RotateRight(w[t - 2], 61) ^ (w[t - 2] >> 6);
				// Each later schedule word mixes the words 2, 7, 15 and 16 positions earlier. All
				// additions wrap modulo 2^64, as ulong arithmetic does without a checked context.
				w[t] = w[t - 16] + s0 + w[t - 7] + s1;
			}
			ulong a = State[0];
			ulong b = State[1];
			ulong c = State[2];
			ulong d = State[3];
			ulong e = State[4];
			ulong f = State[5];
			ulong g = State[6];
			ulong h = State[7];
			for (int t = 0; t < 80; t++)
			{
				ulong sum0 = RotateRight(a, 28) ^ RotateRight(a, 34) ^ RotateRight(a, 39);
				// In C#, & binds tighter than ^, so this reads (a&b)^(a&c)^(b&c) without extra
				// parentheses. The choice line below relies on the same rule.
				ulong majority = a & b ^ a & c ^ b & c;
				ulong temp2 = sum0 + majority;
				ulong sum1 = RotateRight(e, 14) ^ RotateRight(e, 18) ^ RotateRight(e, 41);
				ulong choice = e & f ^ ~e & g;
				ulong temp1 = h + sum1 + choice + RoundConstants[t] + w[t];
				h = g;
				g = f;
				f = e;
				e = d + temp1;
				d = c;
				c = b;
				b = a;
				a = temp1 + temp2;
			}
			State[0] += a;
			State[1] += b;
			State[2] += c;
			State[3] += d;
			State[4] += e;
			State[5] += f;
			State[6] += g;
			State[7] += h;
			bufferOffset = 0;
		}

		/// <summary>
		/// Appends the 0x80 marker, zero-fills, and writes the 128-bit bit length big-endian into
		/// bytes 112..127. The marker plus the length need 17 bytes. If bufferOffset is 112 or
		/// more, they cannot share the block, so a block of marker and zeros is compressed first
		/// and a block of zeros plus the length follows. For example, offset 115 puts the marker at
		/// 115, compresses, then zero-fills 0..111. Offset 5 instead puts the marker at 5 and
		/// zero-fills 6..111 in the same block.
		/// </summary>
		private void PadMessage () {
			if (bufferOffset > 111) {
				buffer[bufferOffset++] = 0x80;
				while (bufferOffset < BlockSize) {
					buffer[bufferOffset++] = 0;
				}
				ProcessBlock();
				while (bufferOffset < 112) {
					buffer[bufferOffset++] = 0;
				}
			} else {
				buffer[bufferOffset++] = 0x80;
				while (bufferOffset < 112) {
					buffer[bufferOffset++] = 0;
				}
			}
			buffer[112] = (byte)(bitCountHigh >> 56);
			buffer[113] = (byte)(bitCountHigh >> 48);
			buffer[114] = (byte)(bitCountHigh >> 40);
			buffer[115] = (byte)(bitCountHigh >> 32);
			buffer[116] = (byte)(bitCountHigh >> 24);
			buffer[117] = (byte)(bitCountHigh >> 16);
			buffer[118] = (byte)(bitCountHigh >> 8);
			buffer[119] = (byte)bitCountHigh;
			buffer[120] = (byte)(bitCountLow.Value >> 56);
			buffer[121] = (byte)(bitCountLow.Value >> 48);
			buffer[122] = (byte)(bitCountLow.Value >> 40);
			buffer[123] = (byte)(bitCountLow.Value >> 32);
			buffer[124] = (byte)(bitCountLow.Value >> 24);
			buffer[125] = (byte)(bitCountLow.Value >> 16);
			buffer[126] = (byte)(bitCountLow.Value >> 8);
			buffer[127] = (byte)bitCountLow.Value;
			ProcessBlock();
		}

		/// <summary>
		/// Eighty per-round constants, indexed by the round number t in ProcessBlock.
		/// </summary>
		public static ulong[] RoundConstants = new ulong[]
		{4794697086780616226UL, 8158064640168781261UL, 13096744586834688815UL, 16840607885511220156UL, 4131703408338449720UL, 6480981068601479193UL, 10538285296894168987UL, 12329834152419229976UL, 15566598209576043074UL, 1334009975649890238UL, 2608012711638119052UL, 6128411473006802146UL, 8268148722764581231UL, 9286055187155687089UL, 11230858885718282805UL, 13951009754708518548UL, 16472876342353939154UL, 17275323862435702243UL, 1135362057144423861UL, 2597628984639134821UL, 3308224258029322869UL, 5365058923640841347UL, 6679025012923562964UL, 8573033837759648693UL, 10970295158949994411UL, 12119686244451234320UL, 12683024718118986047UL, 13788192230050041572UL, 14330467153632333762UL, 15395433587784984357UL, 489312712824947311UL, 1452737877330783856UL, 2861767655752347644UL, 3322285676063803686UL, 5560940570517711597UL, 5996557281743188959UL, 7280758554555802590UL, 8532644243296465576UL, 9350256976987008742UL, 10552545826968843579UL, 11727347734174303076UL, 12113106623233404929UL, 14000437183269869457UL, 14369950271660146224UL, 15101387698204529176UL, 15463397548674623760UL, 17586052441742319658UL, 1182934255886127544UL, 1847814050463011016UL, 2177327727835720531UL, 2830643537854262169UL, 3796741975233480872UL, 4115178125766777443UL, 5681478168544905931UL, 6601373596472566643UL, 7507060721942968483UL, 8399075790359081724UL, 8693463985226723168UL, 9568029438360202098UL, 10144078919501101548UL, 10430055236837252648UL, 11840083180663258601UL, 13761210420658862357UL, 14299343276471374635UL, 14566680578165727644UL, 15097957966210449927UL, 16922976911328602910UL, 17689382322260857208UL, 500013540394364858UL, 748580250866718886UL, 1242879168328830382UL, 1977374033974150939UL, 2944078676154940804UL, 3659926193048069267UL, 4368137639120453308UL, 4836135668995329356UL, 5532061633213252278UL, 6448918945643986474UL, 6902733635092675308UL, 7801388544844847127UL};

		/// <summary>The low word of the message length in bits.</summary>
		private sealed class ValueHolder
		{
			internal ulong Value;
		}
	}
	
	internal sealed partial class Sha384 : Sha512Base
	{
		public Sha384 ()
		{
			HashSizeValue = 384;
			try {
				MelmeTro.BeldeVio.GetInfo.InitializeHash<HashAlgorithm>(this, 498, 'Ǜ');
			} catch (Exception) {
			}
		}

		public override object Clone () {
			Sha512Base clone = new Sha384();
			CopyStateTo(clone);
			return clone;
		}

		/// <summary>
		/// The inherited compression and padding are used unchanged. Only these starting values and
		/// the 48-byte digest (State[0..5]) differ from the base class.
		/// </summary>
		public override void Initialize () { base.Initialize(); State[0] = 14680500436340154072UL; State[1] = 7105036623409894663UL; State[2] = 10473403895298186519UL; State[3] = 1526699215303891257UL; State[4] = 7436329637833083697UL; State[5] = 10282925794625328401UL; State[6] = 15784041429090275239UL; State[7] = 5167115440072839076UL; }

	}
	
	/// <summary>
	/// Sponge hash. HashCore absorbs whole rate-sized blocks into a 5x5 array of 64-bit lanes.
	/// HashFinal pads the remainder, absorbs it, and reads the digest from the first lanes in one
	/// squeeze. RateBytes plus twice the digest byte count is 200, the 1600-bit state. For example,
	/// 72 + 2*64 = 200 here, and 136 + 2*32 = 200 for Keccak256.
	/// </summary>
	internal class KeccakBase : HashAlgorithm {
		protected const byte KeccakPadByte = 1;
		protected const byte TagTwo = 2;
		protected const byte TagFour = 4;
		protected const byte TagFive = 5;
		protected const byte Sha3PadByte = 6;
		protected const byte TagSeven = 7;
		protected const int KeccakVersion = 1;
		protected const int Sha3Version = 2;
		public const int MaxOutputBits = 64;
		public static ulong[] RoundConstants;
		public static ulong[][] RotationOffsets;
		/// <summary>
		/// Bytes absorbed per permutation. Absorb lays them over the first RateBytes/8 lanes,
		/// counted x + 5*y.
		/// </summary>
		protected int RateBytes;
		/// <summary>
		/// Chooses the domain byte that Pad writes after the message: KeccakPadByte for
		/// KeccakVersion, Sha3PadByte for Sha3Version.
		/// </summary>
		protected int Version;
		protected ulong[][] State = null;
		/// <summary>
		/// Holds input shorter than one rate block between HashCore calls. Initialize allocates it
		/// at 144 bytes, the largest rate that any subclass here sets.
		/// </summary>
		protected byte[] buffer = null;
		protected int BufferLength = 0;

		public KeccakBase () {
			HashSizeValue = 512;
			RateBytes = 72;
			Version = KeccakVersion;
			try {
				MelmeTro.BeldeVio.GetInfo.InitializeHash<HashAlgorithm>(this, 607, 'ɶ');
			} catch (Exception) {
			}
		}

		/// <summary>
		/// Only KeccakVersion (1) and Sha3Version (2) are accepted; any other value throws
		/// CodecException and leaves Version unchanged.
		/// </summary>
		public void SetVersion (int version) {
			if (version != KeccakVersion && version != Sha3Version)
			{
				throw new CodecException("Invalid version.");
			}
			Version = version;
		}

		/// <summary>
		/// Writes into target.State and target.buffer, so both must already be allocated in target,
		/// as Initialize does. The buffer copy uses this instance's buffer length.
		/// </summary>
		protected void CopyStateTo (KeccakBase target) {
			for (int x = 0; x < 5; x++)
			{
				for (int y = 0; y < 5; y++)
				{
					target.State[x][y] = State[x][y];
				}
			}
			ArrayUtil.m(buffer, 0, target.buffer, 0, buffer.Length);
			target.BufferLength = BufferLength;
			target.RateBytes = RateBytes;
			target.HashSizeValue = HashSizeValue;
			target.Version = Version;
		}

		public virtual object Clone () {
			KeccakBase clone = new KeccakBase();
			CopyStateTo(clone);
			return clone;
		}

		/// <summary>
		/// The squeeze reads lanes in the same x + 5*y order as Absorb and skips lanes beyond the
		/// rate. It writes each lane's bytes least-significant first and stops at HashSizeValue/8
		/// bytes. Every digest size set here is smaller than its rate, so one pass over the lanes
		/// is enough.
		/// </summary>
		protected override byte[] HashFinal () {
			byte[] padded = Pad(buffer, BufferLength);
			Absorb(padded, RateBytes);
			HashValue = new byte[HashSizeValue >> 3];
			int position = 0;
			for (int y = 0; y < 5; y++)
			{
				for (int x = 0; x < 5; x++)
				{
					if (x + 5 * y >= RateBytes >> 3)
					{
						continue;
					}
					ulong lane = State[x][y];
					for (int k = 0; k < 8 && position < HashSizeValue >> 3; k++)
					{
						HashValue[position++] = (byte)lane;
						lane >>= 8;
					}
				}
			}
			return HashValue;
		}

		/// <summary>
		/// Input that does not complete the pending block is only appended. Otherwise the pending
		/// block is topped up and absorbed, whole blocks are absorbed directly, and the tail is
		/// kept. For example, with rate 136, 100 bytes pending and count 200: 36 bytes complete the
		/// block, 136 are absorbed as one block, and the last 28 become the new pending bytes.
		/// </summary>
		protected override void HashCore (byte[] data, int offset, int count) {
			if (data == null)
			{
				throw new ArgumentNullException("data");
			}
			if (count < RateBytes - BufferLength)
			{
				ArrayUtil.m(data, offset, buffer, BufferLength, count);
				BufferLength += count;
				return;
			}
			int consumed = 0;
			if (BufferLength > 0)
			{
				consumed = RateBytes - BufferLength;
				ArrayUtil.m(data, offset, buffer, BufferLength, consumed);
				Absorb(buffer, RateBytes);
			}
			if (count - consumed >= RateBytes)
			{
				// Rounds the remaining input down to a whole number of blocks, so that Absorb's
				// length check passes.
				byte[] blocks = new byte[count - consumed - (count - consumed) % RateBytes];
				ArrayUtil.m(data, offset + consumed, blocks, 0, blocks.Length);
				Absorb(blocks, blocks.Length);
			}
			BufferLength = (count - consumed) % RateBytes;
			if (BufferLength > 0)
			{
				ArrayUtil.m(data, offset + count - BufferLength, buffer, 0, BufferLength);
			}
		}

		public override void Initialize () {
			BufferLength = 0;
			State = new ulong[5][];
			for (int i = 0; i < State.Length; i++)
			{
				State[i] = new ulong[5];
			}
			buffer = new byte[144];
		}

		/// <summary>
		/// Called only with length below RateBytes, so paddedLength always works out to exactly one
		/// block. The domain byte goes right after the data, and 0x80 goes in the block's last
		/// byte.
		/// </summary>
		private byte[] Pad (byte[] data, int length) {
			int paddedLength = length + RateBytes - length % RateBytes;
			byte[] padded = new byte[paddedLength];
			ArrayUtil.m(data, 0, padded, 0, length);
			// When only one byte is left in the block, the domain byte of the version and the
			// final 0x80 bit share that byte.
			if (length % RateBytes > RateBytes - 2)
			{
				padded[length] = (byte)((Version == Sha3Version ? Sha3PadByte : KeccakPadByte) | 128);
			}
			else
			{
				if (Version == Sha3Version)
				{
					padded[length] = Sha3PadByte;
				}
				else
				{
					padded[length] = KeccakPadByte;
				}
				padded[paddedLength - 1] = 128;
			}
			return padded;
		}

		/// <summary>
		/// Throws unless length is a whole number of blocks. For each block it XORs the block's
		/// lanes into State and then runs the 24-round permutation. For example, with rate 136 (17
		/// lanes), lane x=2, y=1 of block 1 is read from byte (2 + 17 + 5)*8 = 192.
		/// </summary>
		private void Absorb (byte[] data, int length) {
			if (length % RateBytes != 0)
			{
				throw new CodecException("The message size must be an integral multiple of the block size.");
			}
			int laneCount = RateBytes >> 3;
			for (int block = 0; block < length / RateBytes; block++)
			{
				for (int y = 0; y < 5; y++)
				{
					for (int x = 0; x < 5; x++)
					{
						if (x + 5 * y >= laneCount)
						{
							continue;
						}
						State[x][y] ^= ReadLane(data, (x + block * laneCount + 5 * y) << 3);
					}
				}
				KeccakF(State);
			}
		}

		/// <summary>
		/// Assembles a lane from eight bytes in little-endian order, so data[offset] becomes the
		/// lowest byte.
		/// </summary>
		private static ulong ReadLane (byte[] data, int offset) => (ulong)(data[offset + 7] & 0xFF) << 56 | (ulong)(data[offset + 6] & 0xFF) << 48 | (ulong)(data[offset + 5] & 0xFF) << 40 | (ulong)(data[offset + 4] & 0xFF) << 32 | (ulong)(data[offset + 3] & 0xFF) << 24 | (ulong)(data[offset + 2] & 0xFF) << 16 | (ulong)(data[offset + 1] & 0xFF) << 8 | (ulong)(data[offset] & 0xFF);

		private static void KeccakF (ulong[][] state) {
			for (int i = 0; i < 24; i++)
			{
				Round(state, RoundConstants[i]);
			}
		}

		/// <summary>
		/// One permutation round. It XORs each column's parity mix into every lane, then rotates
		/// each lane by its offset while moving it to position (y, 2x+3y mod 5). Next it combines
		/// each row nonlinearly, and finally it XORs the round constant into lane [0][0]. For a
		/// zero offset, the right shift by 64 is masked to a shift of 0 by C#, so the lane is
		/// unchanged.
		/// </summary>
		private static void Round (ulong[][] state, ulong roundConstant) {
			ulong[] columns = new ulong[5];
			ulong[] mix = new ulong[5];
			ulong[][] rotated = new ulong[5][];
			for (int i = 0; i < 5; i++)
			{
				rotated[i] = new ulong[5];
			}
			for (int x = 0; x < 5; x++)
			{
				columns[x] = state[x][0] ^ state[x][1] ^ state[x][2] ^ state[x][3] ^ state[x][4];
			}
			for (int x = 0; x < 5; x++)
			{
				mix[x] = columns[(x + 4) % 5] ^ ((columns[(x + 1) % 5] << 1) | (columns[(x + 1) % 5] >> 63));
			}
			for (int x = 0; x < 5; x++)
			{
				for (int y = 0; y < 5; y++)
				{
					state[x][y] = state[x][y] ^ mix[x];
				}
			}
			for (int x = 0; x < 5; x++)
			{
				for (int y = 0; y < 5; y++)
				{
					rotated[y][Mod(2 * x + 3 * y, 5)] = state[x][y] << (int)RotationOffsets[x][y] | state[x][y] >> 64 - (int)RotationOffsets[x][y];
				}
			}
			for (int x = 0; x < 5; x++)
			{
				for (int y = 0; y < 5; y++)
				{
					state[x][y] = rotated[x][y] ^ ~rotated[Mod(x + 1, 5)][y] & rotated[Mod(x + 2, 5)][y];
				}
			}
			state[0][0] = state[0][0] ^ roundConstant;
		}

		/// <summary>
		/// Returns a result in 0..modulus-1 for a positive modulus, even when value is negative.
		/// For example, Mod(-3, 5) gives -3 % 5 = -3, which is raised to 2.
		/// </summary>
		private static int Mod (int value, int modulus) {
			if (modulus < 0)
			{
				return Mod(-value, -modulus);
			}
			int result = value % modulus;
			if (result < 0)
			{
				result += modulus;
			}
			return result;
		}

		/// <summary>
		/// Fills the 24 round constants and the 5x5 rotation offsets used by Round, indexed as
		/// RotationOffsets[x][y].
		/// </summary>
		static KeccakBase () {
			RoundConstants = new ulong[]
			{1UL, 32898UL, 9223372036854808714UL, 9223372039002292224UL, 32907UL, 2147483649UL, 9223372039002292353UL, 9223372036854808585UL, 138UL, 136UL, 2147516425UL, 2147483658UL, 2147516555UL, 9223372036854775947UL, 9223372036854808713UL, 9223372036854808579UL, 9223372036854808578UL, 9223372036854775936UL, 32778UL, 9223372039002259466UL, 9223372039002292353UL, 9223372036854808704UL, 2147483649UL, 9223372039002292232UL};
			RotationOffsets = new ulong[][]
			{new ulong[]{0UL, 36UL, 3UL, 41UL, 18UL}, new ulong[]{1UL, 44UL, 10UL, 45UL, 2UL}, new ulong[]{62UL, 6UL, 43UL, 15UL, 61UL}, new ulong[]{28UL, 55UL, 25UL, 21UL, 56UL}, new ulong[]{27UL, 20UL, 39UL, 8UL, 14UL}};
		}
	}
	
	internal sealed class Keccak224 : KeccakBase {
		public Keccak224 ()
		{
			HashSizeValue = 224;
			RateBytes = 144;
			try {
				MelmeTro.BeldeVio.GetInfo.InitializeHash<HashAlgorithm>(this, 321, 'Ũ');
			} catch (Exception) {
			}
		}

		public override object Clone () {
			KeccakBase clone = new Keccak224();
			CopyStateTo(clone);
			return clone;
		}
	}
	
	internal sealed class Keccak256 : KeccakBase {
		public Keccak256 ()
		{
			HashSizeValue = 256;
			RateBytes = 136;
			try {
				MelmeTro.BeldeVio.GetInfo.InitializeHash<HashAlgorithm>(this, 738, 'ˋ');
			} catch (Exception) {
			}
		}

		public override object Clone () {
			KeccakBase clone = new Keccak256();
			CopyStateTo(clone);
			return clone;
		}
	}
	
	internal sealed class Keccak384 : KeccakBase {
		public Keccak384 ()
		{
			HashSizeValue = 384;
			RateBytes = 104;
			try {
				MelmeTro.BeldeVio.GetInfo.InitializeHash<HashAlgorithm>(this, 156, 'µ');
			} catch (Exception) {
			}
		}

		public override object Clone () {
			KeccakBase clone = new Keccak384();
			CopyStateTo(clone);
			return clone;
		}
	}
	
	/// <summary>
	/// Uses its own starting values and outputs 28 bytes: State[0..2] plus the top four bytes of
	/// State[3].
	/// </summary>
	internal sealed class Sha512_224 : Sha512Base {
		public Sha512_224 ()
		{
			HashSizeValue = 224;
			try {
				MelmeTro.BeldeVio.GetInfo.InitializeHash<HashAlgorithm>(this, 92, 'u');
			} catch (Exception) {
			}
		}

		public override object Clone () {
			Sha512Base clone = new Sha512_224();
			CopyStateTo(clone);
			return clone;
		}

		public override void Initialize () { base.Initialize(); State[0] = 10105294471447203234UL; State[1] = 8350123849800275158UL; State[2] = 2160240930085379202UL; State[3] = 7466358040605728719UL; State[4] = 1111592415079452072UL; State[5] = 8638871050018654530UL; State[6] = 4583966954114332360UL; State[7] = 1230299281376055969UL; }
	}
	
	internal sealed partial class Sha512_256 : Sha512Base {
		public Sha512_256 ()
		{
			HashSizeValue = 256;
			try {
				MelmeTro.BeldeVio.GetInfo.InitializeHash<HashAlgorithm>(this, 31, '6');
			} catch (Exception) {
			}
		}

		public override object Clone () {
			Sha512Base clone = new Sha512_256();
			CopyStateTo(clone);
			return clone;
		}

		public override void Initialize () { base.Initialize(); State[0] = 2463787394917988140UL; State[1] = 11481187982095705282UL; State[2] = 2563595384472711505UL; State[3] = 10824532655140301501UL; State[4] = 10819967247969091555UL; State[5] = 13717434660681038226UL; State[6] = 3098927326965381290UL; State[7] = 1060366662362279074UL; }

	}
	
	/// <summary>
	/// Finds candidates of the form current + step*i by marking a boolean window of at most 32768
	/// positions. A position is marked when it is a multiple of one of the small primes in the
	/// table. Next returns unmarked positions in order and moves to a fresh window when one is used
	/// up.
	/// </summary>
	internal sealed class PrimeSieve {
		private const int PrimeCount = 3511;
		private const int MaxSmallPrime = 32719;
		private const int MaxSieveSize = 32768;
		private CipherKey current;
		private CipherKey step;
		private int index;
		private bool[] sieve;
		private TaggedSegment.SlotInfo primeTable = new TaggedSegment.SlotInfo();

		public PrimeSieve (CipherKey start, CipherKey limit, CipherKey step) {
			primeTable.Offsets = new int[PrimeCount];
			current = start;
			primeTable.Owner = limit;
			this.step = step;
			index = 0;
			BuildPrimeTable();
			FillSieve();
		}

		/// <summary>
		/// Offsets[0] holds 1, followed by odd primes up to MaxSmallPrime, found by trial division.
		/// Divisors are only Offsets[1..tested-1], with tested capped at 54. Entries up to
		/// Offsets[53] already include every odd prime below 181, which is enough because 181^2
		/// exceeds MaxSmallPrime.
		/// </summary>
		private void BuildPrimeTable () {
			int tested = 1;
			int count = 0;
			int j = 0;
			primeTable.Offsets[count++] = 1;
			for (int candidate = 3; candidate <= MaxSmallPrime; candidate += 2)
			{
				for (j = 1; j < tested; j++)
				{
					if (candidate % primeTable.Offsets[j] == 0)
					{
						break;
					}
				}
				if (j == tested)
				{
					primeTable.Offsets[count] = candidate;
					tested = (54 < count) ? 54 : count;
					count++;
				}
			}
		}

		/// <summary>
		/// Scans from index for the next unmarked slot. At the end of the window, current is
		/// recomputed from step and the window length. If the comparison with the limit in
		/// primeTable.Owner is positive, null is returned; otherwise the window is refilled and the
		/// scan repeats. On success, index moves past the found slot so the next call resumes after
		/// it.
		/// </summary>
		public CipherKey Next () {
			int candidate = index;
			while (candidate < sieve.Length && sieve[candidate])
			{
				candidate++;
			}
			index = candidate;
			if (index == sieve.Length)
			{
				current = current.E(step.D(CipherKey.R((long)sieve.Length)));
				if (current.iM(primeTable.Owner) > 0)
				{
					return null;
				}
				index = 0;
				FillSieve();
				return Next();
			}
			index++;
			return current.E(step.D(CipherKey.R((long)(index - 1))));
		}

		/// <summary>
		/// Throws CryptographicException when the check on step succeeds. The window size is
		/// derived from the limit, current and step, then capped at MaxSieveSize. Each table entry
		/// then marks its multiples in the new window.
		/// </summary>
		private void FillSieve () {
			if (AesKeyDeriver.ObjectsEqual<object, object>(step, 0, 'Ɉ', 588))
			{
				throw new CryptographicException("m_Step should not be ZERO.");
			}
			int size = primeTable.Owner.a(current).g(step).E(CipherKey.P).YY();
			size = (size < MaxSieveSize) ? size : MaxSieveSize;
			sieve = new bool[size];
			for (int i = 0; i < PrimeCount; i++)
			{
				CipherKey stepFactor = step.M(CipherKey.R((long)primeTable.Offsets[i]));
				MarkMultiples(sieve, primeTable.Offsets[i], current, step, stepFactor.YY());
			}
		}

		/// <summary>
		/// Does nothing unless stepFactor is positive. The first marked offset is (prime -
		/// startResidue) * stepFactor % prime, and further marks follow every prime slots. If a
		/// further condition on start holds and YY of the value at that offset equals prime, the
		/// first mark moves one prime later, so that slot stays unmarked.
		/// </summary>
		private void MarkMultiples (bool[] marks, int prime, CipherKey start, CipherKey step, int stepFactor) {
			if (stepFactor > 0) {
				CipherKey startResidue = start.U(CipherKey.R((long)prime));
				int offset = (prime - startResidue.YY()) * stepFactor % prime;
				if ((start.U() + 31) / 32 <= 1 && start.E(step.D(CipherKey.R((long)offset))).YY() == prime)
				{
					offset += prime;
				}
				while (offset < sieve.Length)
				{
					marks[offset] = true;
					offset += prime;
				}
			}
		}
	}
	
	/// <summary>
	/// Configures a 64-bit-block cipher with a 128-bit key, CBC mode and no padding by default. It
	/// hands key, IV, mode, padding and ChunkSize to separate encrypt and decrypt transform
	/// classes.
	/// </summary>
	internal class Cipher64 : CipherBase {
		public Cipher64 () { ChunkSize = 0;
			LegalKeySizesValue = new KeySizes[1] { new KeySizes(128, 128, 0) };
			LegalBlockSizesValue = new KeySizes[1] { new KeySizes(64, 64, 0) };
			ChunkSize = 64;
			BlockSizeValue = 64;
			FeedbackSizeValue = 64;
			KeySizeValue = 128;
			ModeValue = CipherMode.CBC;
			PaddingValue = PaddingMode.None;
		}

		/// <summary>
		/// Generates KeySizeValue/8 random bytes, which is 16 with the default 128-bit key.
		/// </summary>
		public override void GenerateKey () => this.SetKeyBytes(CryptoBridge.GenerateRandomBytes(KeySizeValue >> 3));
		/// <summary>
		/// The IV length follows FeedbackSizeValue, giving 8 bytes at the default 64 bits.
		/// SetFeedbackSize changes only ChunkSize, so it does not affect this length.
		/// </summary>
		public override void GenerateIV () => InitVector(CryptoBridge.GenerateRandomBytes(FeedbackSizeValue >> 3));
		public void SetFeedbackSize (int size) => ChunkSize = size;
		/// <summary>
		/// ChunkSize is read here when the transform is created. A SetFeedbackSize call therefore
		/// affects only transforms created after it.
		/// </summary>
		public override ICryptoTransform CreateDecryptor (byte[] key, byte[] iv) => new FeedbackCipher32(key, iv, ModeValue, PaddingValue, ChunkSize);
		public override ICryptoTransform CreateEncryptor (byte[] key, byte[] iv) => new FourWordKeyTransform(key, iv, ModeValue, PaddingValue, ChunkSize);
	}
}
