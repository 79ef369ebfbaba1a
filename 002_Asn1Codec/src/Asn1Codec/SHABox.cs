/*
 * Computes SHA-256, SHA-224, SHA-512 and SHA-384 digests as HashAlgorithm subclasses. HashCore
 * copies bytes into a block buffer and counts them as bits. Each full block (64 bytes for the
 * 32-bit pair, 128 for the 64-bit pair) is compressed into the eight-word State by ProcessBlock.
 * HashFinal pads the last block, appends the bit length, compresses once more and writes State out
 * big-endian, cut to HashSizeValue bits. The 224 and 384 classes reuse their parent's compression
 * and differ only in starting words and output length, and State gets its starting words in
 * Initialize, which has to run before the first bytes are hashed.
 */
using System;
using System.Security;
using System.Security.Permissions;
using System.Security.Cryptography;
using System.Data.OleDb;
using System.Data.Common;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Data.SqlTypes;
using System.Net.Sockets;

using System.ComponentModel.Design;

namespace Asn1Codec
{
	internal partial class Sha256Hash:System.Security.Cryptography.HashAlgorithm
	{
		private const int BlockSize = 64;
		/// <summary>
		/// Running chaining value of eight 32-bit words; protected so Sha224Hash can load its own
		/// starting words and Clone can copy it.
		/// </summary>
		protected uint[] State;
		/// <summary>
		/// Number of bytes of the current partial block held in buffer; ProcessBlock sets it back
		/// to 0, so between calls it stays below 64.
		/// </summary>
		private int bufferCount;
		private byte[] buffer;
		private bool finalized;
		/// <summary>
		/// Set once the 64-bit bit counter wraps past its top; HashCore then takes no more bytes.
		/// </summary>
		private bool overflow;
		private HashCounters gdv;
		public Sha256Hash()
		{
			gdv = new HashCounters();
			// These assignments leave State all zero; the starting words are written by
			// Initialize.
			this.State = new uint[8];
			bufferCount = 0;
			buffer = new byte[64];
			gdv.l = 0u;
			gdv.h = 0u;
			finalized = false;
			overflow = false;
			// Digest length in bits; HashFinal divides it by 8 to size the output, and the
			// Sha224Hash constructor lowers it to 224 after this body runs.
			HashSizeValue = 256;
			try
			{
				HashDigestField.InitializeHash<System.Security.Cryptography.HashAlgorithm>(this, 640, '˝');
			}
			catch (System.Exception)
			{
			}
		}
		/// <summary>
		/// Copies every field element by element, so source and target share no arrays and no
		/// HashCounters instance and can go on hashing independently; target's arrays must already
		/// exist, which its constructor provides.
		/// </summary>
		protected void CopyStateTo(Sha256Hash target)
		{
			for (int i = 0; i < this.State.Length; i++)
			{
				target.State[i] = this.State[i];
			}
			target.bufferCount = bufferCount;
			for (int i = 0; i < buffer.Length; i++)
			{
				target.buffer[i] = buffer[i];
			}
			target.gdv.l = gdv.l;
			target.gdv.h = gdv.h;
			target.finalized = finalized;
			target.overflow = overflow;
		}
		public virtual object Clone()
		{
			Sha256Hash copy = new Sha256Hash();
			this.CopyStateTo(copy);
			return copy;
		}
		/// <summary>
		/// Resets the bit counter, the buffer fill and both flags and loads the eight SHA-256
		/// starting words; old buffer bytes are left in place but are dead because bufferCount is
		/// 0.
		/// </summary>
		public override void Initialize()
		{
			gdv.h = 0u;
			gdv.l = 0u;
			bufferCount = 0;
			this.State[0] = 1779033703u;
			this.State[1] = 3144134277u;
			this.State[2] = 1013904242u;
			this.State[3] = 2773480762u;
			this.State[4] = 1359893119u;
			this.State[5] = 2600822924u;
			this.State[6] = 528734635u;
			this.State[7] = 1541459225u;
			finalized = false;
			overflow = false;
		}
		/// <summary>
		/// Rotates right; the counts used here run from 2 to 25, so both shift amounts stay inside
		/// 1 to 31.
		/// </summary>
		private uint RotateRight(uint value, int bits)
		{
			return value >> bits | value << 32 - bits;
		}
		/// <summary>
		/// Pads and compresses the tail only on the first call after Initialize; a repeat call
		/// skips straight to serialising State and returns the same digest. With HashSizeValue 224
		/// the output is 28 bytes, read from State[0] to State[6] only.
		/// </summary>
		protected override byte[] HashFinal()
		{
			if (!finalized)
			{
				this.PadMessage();
				// Once the tail is folded into State, the buffered bytes and the bit count are
				// wiped.
				for (int i = 0; i < buffer.Length; i++)
				{
					buffer[i] = 0;
				}
				gdv.h = 0u;
				gdv.l = 0u;
				finalized = true;
			}
			HashValue = new byte[HashSizeValue / 8];
			for (int i = 0; i < HashValue.Length; i++)
			{
				// Big-endian output: word i>>2, byte (3-i)&3 counted from the low end. For i = 5,
				// (3-5)&3 = 2, shift 16, so output byte 5 is the second-highest byte of State[1].
				HashValue[i] = (byte)(this.State[i >> 2] >> ((3 - i & 3) << 3));
			}
			return HashValue;
		}
		/// <summary>
		/// Takes bytes one at a time; each adds 8 to the low count word gdv.h, and a wrap to zero
		/// carries into gdv.l. Example: after 2^29 bytes gdv.h goes from 4294967288 to 0 and gdv.l
		/// becomes 1.
		/// </summary>
		protected override void HashCore(byte[] array, int ibStart, int cbSize)
		{
			if (array == null) throw new System.ArgumentNullException("data");
			while (cbSize > 0 && !overflow)
			{
				cbSize--;
				buffer[bufferCount++] = array[ibStart++];
				gdv.h = gdv.h + 8u;
				if (gdv.h == 0u)
				{
					gdv.l = gdv.l + 1u;
					if (gdv.l == 0u) overflow = true;
				}
				// ProcessBlock consumes the full buffer and resets bufferCount, so the next byte
				// lands at index 0.
				if (bufferCount == 64) this.ProcessBlock();
			}
		}
		/// <summary>
		/// Compresses the 64-byte buffer into State: loads 16 big-endian words, extends them to 64
		/// with the sigma mixes, runs 64 rounds over working copies a to h and adds the results
		/// back into State.
		/// </summary>
		private void ProcessBlock()
		{
			uint[] words = new uint[64];
			for (int i = 0; i < 16; i++)
			{
				// Byte 4i becomes the high byte: bytes 01 02 03 04 give the word 0x01020304.
				words[i] = (uint)(buffer[i * 4] << 24 & 4278190080L);
				words[i] |= (uint)buffer[i * 4 + 1] << 16 & 16711680u;
				words[i] |= (uint)buffer[i * 4 + 2] << 8 & 65280u;
				words[i] |= buffer[i * 4 + 3] & 255u;
			}
			uint sigma0;
			uint sigma1;
			// Each new word uses the words 2, 7, 15 and 16 places back, so the words must be built
			// in ascending order.
			for (int i = 16; i < 64; i++)
			{
				sigma0 = RotateRight(words[i - 15], 7) ^ RotateRight(words[i - 15], 18) ^ words[i - 15] >> 3;
				sigma1 = RotateRight(words[i - 2], 17) ^ RotateRight(words[i - 2], 19) ^ words[i - 2] >> 10;
				words[i] = words[i - 16] + sigma0 + words[i - 7] + sigma1;
			}
			uint a = this.State[0];
			uint b = this.State[1];
			uint c = this.State[2];
			uint d = this.State[3];
			uint e = this.State[4];
			uint f = this.State[5];
			uint g = this.State[6];
			uint h = this.State[7];
			for (int i = 0; i < 64; i++)
			{
				sigma0 = RotateRight(a, 2) ^ RotateRight(a, 13) ^ RotateRight(a, 22);
				uint majority = a & b ^ a & c ^ b & c;
				uint temp2 = sigma0 + majority;
				sigma1 = RotateRight(e, 6) ^ RotateRight(e, 11) ^ RotateRight(e, 25);
				uint choice = e & f ^ ~e & g;
				uint temp1 = h + sigma1 + choice + roundConstants[i] + words[i];
				// The shift of a to h must come after temp1 and temp2, which are computed from the
				// old values.
				h = g;
				g = f;
				f = e;
				e = d + temp1;
				d = c;
				c = b;
				b = a;
				a = temp1 + temp2;
			}
			// Adding the block's starting state back in chains each block's result into the next.
			this.State[0] += a;
			this.State[1] += b;
			this.State[2] += c;
			this.State[3] += d;
			this.State[4] += e;
			this.State[5] += f;
			this.State[6] += g;
			this.State[7] += h;
			bufferCount = 0;
		}
		/// <summary>
		/// Appends the 0x80 marker, zero fill and the 8-byte big-endian bit length so the message
		/// ends on a block boundary; over 55 buffered bytes leaves no room, so an extra block is
		/// compressed. Example: bufferCount 60 puts 0x80 at 60, zeros 61 to 63, compresses, then
		/// zeros 0 to 55; bufferCount 10 puts 0x80 at 10 and zeros 11 to 55.
		/// </summary>
		private void PadMessage()
		{
			if (bufferCount > 55)
			{
				buffer[bufferCount++] = 128;
				while (bufferCount < 64)
				{
					buffer[bufferCount++] = 0;
				}
				this.ProcessBlock();
				while (bufferCount < 56)
				{
					buffer[bufferCount++] = 0;
				}
			}
			else
			{
				buffer[bufferCount++] = 128;
				while (bufferCount < 56)
				{
					buffer[bufferCount++] = 0;
				}
			}
			// High count word gdv.l goes first, then gdv.h: after 3 bytes gdv.h is 24, so bytes 56
			// to 62 are 0 and byte 63 is 24.
			buffer[56] = (byte)(gdv.l >> 24);
			buffer[57] = (byte)(gdv.l >> 16);
			buffer[58] = (byte)(gdv.l >> 8);
			buffer[59] = (byte)gdv.l;
			buffer[60] = (byte)(gdv.h >> 24);
			buffer[61] = (byte)(gdv.h >> 16);
			buffer[62] = (byte)(gdv.h >> 8);
			buffer[63] = (byte)gdv.h;
			this.ProcessBlock();
		}
		/// <summary>
		/// Round constants indexed by round number in ProcessBlock; public static, so every
		/// instance reads the same array.
		/// </summary>
		public static uint[] roundConstants = new uint[]{1116352408u, 1899447441u, 3049323471u, 3921009573u, 961987163u, 1508970993u, 2453635748u, 2870763221u, 3624381080u, 310598401u, 607225278u, 1426881987u, 1925078388u, 2162078206u, 2614888103u, 3248222580u, 3835390401u, 4022224774u, 264347078u, 604807628u, 770255983u, 1249150122u, 1555081692u, 1996064986u, 2554220882u, 2821834349u, 2952996808u, 3210313671u, 3336571891u, 3584528711u, 113926993u, 338241895u, 666307205u, 773529912u, 1294757372u, 1396182291u, 1695183700u, 1986661051u, 2177026350u, 2456956037u, 2730485921u, 2820302411u, 3259730800u, 3345764771u, 3516065817u, 3600352804u, 4094571909u, 275423344u, 430227734u, 506948616u, 659060556u, 883997877u, 958139571u, 1322822218u, 1537002063u, 1747873779u, 1955562222u, 2024104815u, 2227730452u, 2361852424u, 2428436474u, 2756734187u, 3204031479u, 3329325298u};
		/// <summary>
		/// The 64-bit message bit length as two words: h the low word, l the high word.
		/// </summary>
		internal sealed class HashCounters
		{
			internal uint l;
			internal uint h;
		}
	}
	internal sealed partial class Sha224Hash:Sha256Hash
	{
		/// <summary>
		/// Runs after the Sha256Hash constructor, replacing its 256-bit output size.
		/// </summary>
		public Sha224Hash()
		{
			HashSizeValue = 224;
			try
			{
				HashDigestField.InitializeHash<System.Security.Cryptography.HashAlgorithm>(this, 214, '\u008B');
			}
			catch (System.Exception)
			{
			}
		}
		public override object Clone()
		{
			Sha224Hash copy = new Sha224Hash();
			this.CopyStateTo(copy);
			return copy;
		}
		/// <summary>
		/// base.Initialize must run first: it resets counters and flags and writes the SHA-256
		/// words, which the lines below overwrite.
		/// </summary>
		public override void Initialize()
		{
			base.Initialize();
			this.State[0] = 3238371032u;
			this.State[1] = 914150663u;
			this.State[2] = 812702999u;
			this.State[3] = 4144912697u;
			this.State[4] = 4290775857u;
			this.State[5] = 1750603025u;
			this.State[6] = 1694076839u;
			this.State[7] = 3204075428u;
		}
	}
	/// <summary>
	/// Same design as Sha256Hash with 64-bit words, 128-byte blocks, 80 rounds and a 128-bit bit
	/// count split into highBitCount and lowBitCount.
	/// </summary>
	internal class Sha512Hash:System.Security.Cryptography.HashAlgorithm
	{
		private const int BlockSize = 128;
		/// <summary>
		/// Field initialisers allocate the arrays before any constructor body, so a new instance is
		/// ready as a CopyStateTo target; State stays zero until Initialize.
		/// </summary>
		protected ulong[] State = new ulong[8];
		private int bufferCount = 0;
		private byte[] buffer = new byte[128];
		private ulong highBitCount = 0ul;
		private ulong lowBitCount = 0ul;
		private bool finalized = false;
		private bool overflow = false;
		public Sha512Hash()
		{
			HashSizeValue = 512;
			try
			{
				HashDigestField.InitializeHash<System.Security.Cryptography.HashAlgorithm>(this, 736, 'ʽ');
			}
			catch (System.Exception)
			{
			}
		}
		protected void CopyStateTo(Sha512Hash target)
		{
			for (int i = 0; i < State.Length; i++)
			{
				target.State[i] = State[i];
			}
			target.bufferCount = bufferCount;
			for (int i = 0; i < buffer.Length; i++)
			{
				target.buffer[i] = buffer[i];
			}
			target.highBitCount = highBitCount;
			target.lowBitCount = lowBitCount;
			target.finalized = finalized;
			target.overflow = overflow;
		}
		public virtual object Clone()
		{
			Sha512Hash copy = new Sha512Hash();
			CopyStateTo(copy);
			return copy;
		}
		public override void Initialize()
		{
			this.lowBitCount = 0ul;
			highBitCount = 0ul;
			bufferCount = 0;
			State[0] = 7640891576956012808ul;
			State[1] = 13503953896175478587ul;
			State[2] = 4354685564936845355ul;
			State[3] = 11912009170470909681ul;
			State[4] = 5840696475078001361ul;
			State[5] = 11170449401992604703ul;
			State[6] = 2270897969802886507ul;
			State[7] = 6620516959819538809ul;
			finalized = false;
			overflow = false;
		}
		private ulong RotateRight(ulong value, int bits)
		{
			return value >> bits | value << 64 - bits;
		}
		protected override byte[] HashFinal()
		{
			if (!finalized)
			{
				PadMessage();
				for (int i = 0; i < buffer.Length; i++)
				{
					buffer[i] = 0;
				}
				this.lowBitCount = 0ul;
				highBitCount = 0ul;
				finalized = true;
			}
			// Sha384Hash sets 384 bits, giving 48 bytes taken from State[0] to State[5].
			HashValue = new byte[HashSizeValue / 8];
			for (int i = 0; i < HashValue.Length; i++)
			{
				// Word i>>3, byte (7-i)&7 from the low end: for i = 9, (7-9)&7 = 6, shift 48, the
				// second-highest byte of State[1].
				HashValue[i] = (byte)(State[i >> 3] >> ((7 - i & 7) << 3));
			}
			return HashValue;
		}
		protected override void HashCore(byte[] array, int ibStart, int cbSize)
		{
			if (array == null) throw new System.ArgumentNullException("data");
			while (cbSize > 0 && !overflow)
			{
				cbSize--;
				buffer[bufferCount++] = array[ibStart++];
				// lowBitCount wraps after 2^61 bytes and carries into highBitCount; overflow stops
				// input only when that carry wraps too.
				lowBitCount = lowBitCount + 8ul;
				if (lowBitCount == 0ul)
				{
					highBitCount++;
					if (highBitCount == 0ul) overflow = true;
				}
				if (bufferCount == BlockSize) this.ProcessBlock();
			}
		}
		private void ProcessBlock()
		{
			ulong[] words = new ulong[80];
			for (int i = 0; i < 16; i++)
			{
				words[i] = (ulong)buffer[i * 8] << 56 & 18374686479671623680ul;
				words[i] |= (ulong)buffer[i * 8 + 1] << 48 & 71776119061217280ul;
				words[i] |= (ulong)buffer[i * 8 + 2] << 40 & 280375465082880ul;
				words[i] |= (ulong)buffer[i * 8 + 3] << 32 & 1095216660480ul;
				// These bytes are shifted as int, and a byte of 128 or more gives a negative int
				// whose widening sets the upper bits; the mask keeps only the intended byte.
				words[i] |= (ulong)(buffer[i * 8 + 4] << 24) & 4278190080ul;
				words[i] |= (ulong)(buffer[i * 8 + 5] << 16) & 16711680ul;
				words[i] |= (ulong)(buffer[i * 8 + 6] << 8) & 65280ul;
				words[i] |= buffer[i * 8 + 7] & 255ul;
			}
			ulong sigma0;
			ulong sigma1;
			for (int i = 16; i < 80; i++)
			{
				sigma0 = RotateRight(words[i - 15], 1) ^ RotateRight(words[i - 15], 8) ^ words[i - 15] >> 7;
				sigma1 = RotateRight(words[i - 2], 19) ^ RotateRight(words[i - 2], 61) ^ words[i - 2] >> 6;
				words[i] = words[i - 16] + sigma0 + words[i - 7] + sigma1;
			}
			ulong a = State[0];
			ulong b = State[1];
			ulong c = State[2];
			ulong d = State[3];
			ulong e = State[4];
			ulong f = State[5];
			ulong g = State[6];
			ulong h = State[7];
			for (int i = 0; i < 80; i++)
			{
				sigma0 = RotateRight(a, 28) ^ RotateRight(a, 34) ^ RotateRight(a, 39);
				ulong majority = a & b ^ a & c ^ b & c;
				ulong temp2 = sigma0 + majority;
				sigma1 = RotateRight(e, 14) ^ RotateRight(e, 18) ^ RotateRight(e, 41);
				ulong choice = e & f ^ ~e & g;
				ulong temp1 = h + sigma1 + choice + roundConstants[i] + words[i];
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
			bufferCount = 0;
		}
		private void PadMessage()
		{
			// The marker plus the 16-byte length fit only while bufferCount is at most 111; above
			// that a spill block is compressed first. Example: bufferCount 120 writes 0x80 at 120,
			// zeros 121 to 127, compresses, then zeros 0 to 111.
			if (bufferCount > 111)
			{
				buffer[bufferCount++] = 128;
				while (bufferCount < BlockSize)
				{
					buffer[bufferCount++] = 0;
				}
				this.ProcessBlock();
				while (bufferCount < 112)
				{
					buffer[bufferCount++] = 0;
				}
			}
			else
			{
				buffer[bufferCount++] = 128;
				while (bufferCount < 112)
				{
					buffer[bufferCount++] = 0;
				}
			}
			// 128-bit big-endian length: highBitCount fills bytes 112 to 119, lowBitCount bytes
			// 120 to 127.
			buffer[112] = (byte)(highBitCount >> 56);
			buffer[113] = (byte)(highBitCount >> 48);
			buffer[114] = (byte)(highBitCount >> 40);
			buffer[115] = (byte)(highBitCount >> 32);
			buffer[116] = (byte)(highBitCount >> 24);
			buffer[117] = (byte)(highBitCount >> 16);
			buffer[118] = (byte)(highBitCount >> 8);
			buffer[119] = (byte)highBitCount;
			buffer[120] = (byte)(lowBitCount >> 56);
			buffer[121] = (byte)(lowBitCount >> 48);
			buffer[122] = (byte)(lowBitCount >> 40);
			buffer[123] = (byte)(lowBitCount >> 32);
			buffer[124] = (byte)(lowBitCount >> 24);
			buffer[125] = (byte)(lowBitCount >> 16);
			buffer[126] = (byte)(lowBitCount >> 8);
			buffer[127] = (byte)lowBitCount;
			this.ProcessBlock();
		}
		/// <summary>
		/// 80 round constants, one per round of ProcessBlock.
		/// </summary>
		public static ulong[] roundConstants = new ulong[]{4794697086780616226ul, 8158064640168781261ul, 13096744586834688815ul, 16840607885511220156ul, 4131703408338449720ul, 6480981068601479193ul, 10538285296894168987ul, 12329834152419229976ul, 15566598209576043074ul, 1334009975649890238ul, 2608012711638119052ul, 6128411473006802146ul, 8268148722764581231ul, 9286055187155687089ul, 11230858885718282805ul, 13951009754708518548ul, 16472876342353939154ul, 17275323862435702243ul, 1135362057144423861ul, 2597628984639134821ul, 3308224258029322869ul, 5365058923640841347ul, 6679025012923562964ul, 8573033837759648693ul, 10970295158949994411ul, 12119686244451234320ul, 12683024718118986047ul, 13788192230050041572ul, 14330467153632333762ul, 15395433587784984357ul, 489312712824947311ul, 1452737877330783856ul, 2861767655752347644ul, 3322285676063803686ul, 5560940570517711597ul, 5996557281743188959ul, 7280758554555802590ul, 8532644243296465576ul, 9350256976987008742ul, 10552545826968843579ul, 11727347734174303076ul, 12113106623233404929ul, 14000437183269869457ul, 14369950271660146224ul, 15101387698204529176ul, 15463397548674623760ul, 17586052441742319658ul, 1182934255886127544ul, 1847814050463011016ul, 2177327727835720531ul, 2830643537854262169ul, 3796741975233480872ul, 4115178125766777443ul, 5681478168544905931ul, 6601373596472566643ul, 7507060721942968483ul, 8399075790359081724ul, 8693463985226723168ul, 9568029438360202098ul, 10144078919501101548ul, 10430055236837252648ul, 11840083180663258601ul, 13761210420658862357ul, 14299343276471374635ul, 14566680578165727644ul, 15097957966210449927ul, 16922976911328602910ul, 17689382322260857208ul, 500013540394364858ul, 748580250866718886ul, 1242879168328830382ul, 1977374033974150939ul, 2944078676154940804ul, 3659926193048069267ul, 4368137639120453308ul, 4836135668995329356ul, 5532061633213252278ul, 6448918945643986474ul, 6902733635092675308ul, 7801388544844847127ul};
	}
	internal sealed class Sha384Hash:Sha512Hash
	{
		public Sha384Hash()
		{
			HashSizeValue = 384;
			try
			{
				HashDigestField.InitializeHash<System.Security.Cryptography.HashAlgorithm>(this, 299, 'Ŷ');
			}
			catch (System.Exception)
			{
			}
		}
		public override object Clone()
		{
			Sha384Hash copy = new Sha384Hash();
			CopyStateTo(copy);
			return copy;
		}
		/// <summary>
		/// Calls base first for the counter and flag reset, then replaces all eight words; all
		/// eight feed compression, though HashFinal emits only State[0] to State[5].
		/// </summary>
		public override void Initialize()
		{
			base.Initialize();
			State[0] = 14680500436340154072ul;
			State[1] = 7105036623409894663ul;
			State[2] = 10473403895298186519ul;
			State[3] = 1526699215303891257ul;
			State[4] = 7436329637833083697ul;
			State[5] = 10282925794625328401ul;
			State[6] = 15784041429090275239ul;
			State[7] = 5167115440072839076ul;
		}
	}
}
