/*
 * Computes SHA-1 digests as a HashAlgorithm. HashCore copies input in chunks into a 64-byte buffer
 * and keeps a 64-bit bit count in a SessionStore.HashState, whose count, seed and version fields
 * hold the buffer fill, the high count word and the low count word. Each full buffer is compressed
 * into buckets[0] to buckets[4] by ProcessBlock. HashFinal pads, appends the length, compresses
 * and writes the five words big-endian, and Initialize must run before hashing to load the
 * starting words.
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
	internal sealed class Sha1Hash:System.Security.Cryptography.HashAlgorithm
	{
		private const int HashLength = 20;
		private byte[] buffer;
		private bool finalized;
		/// <summary>
		/// Scratch area for the 80 expanded message words, refilled on every ProcessBlock call.
		/// </summary>
		private uint[] schedule;
		private SessionStore.HashState hashState;
		public Sha1Hash()
		{
			hashState = new SessionStore.HashState();
			// Sized by HashLength, but only entries 0 to 4 serve as chaining words.
			hashState.buckets = new uint[HashLength];
			hashState.count = 0;
			this.buffer = new byte[64];
			hashState.seed = 0u;
			hashState.version = 0u;
			finalized = false;
			schedule = new uint[80];
			HashSizeValue = 160;
			try
			{
				HashDigestField.InitializeHash<System.Security.Cryptography.HashAlgorithm>(this, 170, '÷');
			}
			catch (System.Exception)
			{
			}
		}
		/// <summary>
		/// Copies buffer, counters, flag and schedule element by element into a fresh instance, so
		/// the copy shares no arrays with this one.
		/// </summary>
		public object Clone()
		{
			Sha1Hash copy = new Sha1Hash();
			for (int i = 0; i < HashLength; i++)
			{
				copy.hashState.buckets[i] = hashState.buckets[i];
			}
			copy.hashState.count = hashState.count;
			for (int i = 0; i < this.buffer.Length; i++)
			{
				copy.buffer[i] = this.buffer[i];
			}
			copy.hashState.seed = hashState.seed;
			copy.hashState.version = hashState.version;
			copy.finalized = finalized;
			for (int i = 0; i < schedule.Length; i++)
			{
				copy.schedule[i] = schedule[i];
			}
			return copy;
		}
		public override void Initialize()
		{
			hashState.version = 0u;
			hashState.seed = 0u;
			hashState.count = 0;
			hashState.buckets[0] = 1732584193u;
			hashState.buckets[1] = 4023233417u;
			hashState.buckets[2] = 2562383102u;
			hashState.buckets[3] = 271733878u;
			hashState.buckets[4] = 3285377520u;
			finalized = false;
		}
		protected override byte[] HashFinal()
		{
			if (!finalized)
			{
				this.PadMessage();
				for (int i = 0; i < 64; i++)
				{
					this.buffer[i] = 0;
				}
				hashState.version = 0u;
				hashState.seed = 0u;
				finalized = true;
			}
			HashValue = new byte[HashLength];
			for (int i = 0; i < HashLength; i++)
			{
				// For i below 20, i>>2 picks buckets[0] to buckets[4], and 8*(3-(i&3)) sends the
				// high byte out first: i = 6 gives bits 16 to 23 of buckets[1].
				HashValue[i] = (byte)(hashState.buckets[i >> 2] >> 8 * (3 - (i & 3)));
			}
			return HashValue;
		}
		protected override void HashCore(byte[] array, int ibStart, int cbSize)
		{
			if (array == null) throw new System.ArgumentNullException("data");
			// Consumes input a chunk at a time; count reaching 64 triggers ProcessBlock, which
			// resets count to 0.
			while (cbSize > 0)
			{
				int chunk = MelmeTro.help.odata.pg_apiformathtml_rst.MinimumOf(cbSize, 64 - hashState.count, 608, 'ɜ');
				SocketHelper.c(array, ibStart, this.buffer, hashState.count, chunk);
				ibStart += chunk;
				cbSize -= chunk;
				hashState.count = hashState.count + chunk;
				// version holds the low 32 bits of the bit count, so a sum smaller than the old
				// value means it wrapped and seed takes the carry. Example: version 4294967040
				// plus a 64-byte chunk (512 bits) gives 256, and seed goes up by 1.
				uint lowBits = hashState.version + (uint)(chunk * 8);
				if (lowBits < hashState.version)
				{
					hashState.seed = hashState.seed + 1u;
					if (hashState.seed == 0u) return;
				}
				hashState.version = lowBits;
				if (hashState.count == 64) this.ProcessBlock();
			}
		}
		private void ProcessBlock()
		{
			for (int i = 0; i < 16; i++)
			{
				schedule[i] = (uint)(this.buffer[i * 4] << 24 & 4278190080L);
				schedule[i] |= (uint)this.buffer[i * 4 + 1] << 16 & 16711680u;
				schedule[i] |= (uint)this.buffer[i * 4 + 2] << 8 & 65280u;
				schedule[i] |= this.buffer[i * 4 + 3] & 255u;
			}
			uint temp;
			// Each extended word is the XOR of four earlier words, rotated left by one bit.
			for (int i = 16; i < 80; i++)
			{
				temp = schedule[i - 3] ^ schedule[i - 8] ^ schedule[i - 14] ^ schedule[i - 16];
				schedule[i] = temp << 1 | temp >> 31;
			}
			uint a = hashState.buckets[0];
			uint b = hashState.buckets[1];
			uint c = hashState.buckets[2];
			uint d = hashState.buckets[3];
			uint e = hashState.buckets[4];
			// Four stages of 20 rounds follow; they differ only in the boolean mix of b, c and d
			// and in which roundConstants entry is added.
			for (int i = 0; i < 20; i++)
			{
				temp = (a << 5 | a >> 27) + (b & c | ~b & d) + e + schedule[i] + roundConstants[0];
				e = d;
				d = c;
				// b is rotated left by 30 bits as it moves into c.
				c = b << 30 | b >> 2;
				b = a;
				a = temp;
			}
			for (int i = 20; i < 40; i++)
			{
				temp = (a << 5 | a >> 27) + (b ^ c ^ d) + e + schedule[i] + roundConstants[1];
				e = d;
				d = c;
				c = b << 30 | b >> 2;
				b = a;
				a = temp;
			}
			for (int i = 40; i < 60; i++)
			{
				temp = (a << 5 | a >> 27) + (b & c | b & d | c & d) + e + schedule[i] + roundConstants[2];
				e = d;
				d = c;
				c = b << 30 | b >> 2;
				b = a;
				a = temp;
			}
			for (int i = 60; i < 80; i++)
			{
				temp = (a << 5 | a >> 27) + (b ^ c ^ d) + e + schedule[i] + roundConstants[3];
				e = d;
				d = c;
				c = b << 30 | b >> 2;
				b = a;
				a = temp;
			}
			hashState.buckets[0] += a;
			hashState.buckets[1] += b;
			hashState.buckets[2] += c;
			hashState.buckets[3] += d;
			hashState.buckets[4] += e;
			hashState.count = 0;
		}
		/// <summary>
		/// Same layout as the SHA-256 padding: 0x80 marker, zeros up to byte 56, then seed and
		/// version as the big-endian 64-bit length; more than 55 buffered bytes forces an extra
		/// block.
		/// </summary>
		private void PadMessage()
		{
			if (hashState.count > 55)
			{
				this.buffer[hashState.count++] = 128;
				while (hashState.count < 64)
				{
					this.buffer[hashState.count++] = 0;
				}
				this.ProcessBlock();
				while (hashState.count < 56)
				{
					this.buffer[hashState.count++] = 0;
				}
			}
			else
			{
				this.buffer[hashState.count++] = 128;
				while (hashState.count < 56)
				{
					this.buffer[hashState.count++] = 0;
				}
			}
			this.buffer[56] = (byte)(hashState.seed >> 24);
			this.buffer[57] = (byte)(hashState.seed >> 16);
			this.buffer[58] = (byte)(hashState.seed >> 8);
			this.buffer[59] = (byte)hashState.seed;
			this.buffer[60] = (byte)(hashState.version >> 24);
			this.buffer[61] = (byte)(hashState.version >> 16);
			this.buffer[62] = (byte)(hashState.version >> 8);
			this.buffer[63] = (byte)hashState.version;
			this.ProcessBlock();
		}
		private static uint[] roundConstants = new uint[]{1518500249u, 1859775393u, 2400959708u, 3395469782u};
	}

	/// <summary>The session store: this piece holds only the SHA-1 state a Sha1Hash keeps.</summary>
	internal partial class SessionStore
	{
		/// <summary>
		/// Plain field holder; a new instance has a null buckets array, so Sha1Hash allocates it in
		/// its constructor.
		/// </summary>
		internal sealed class HashState
		{
			internal uint[] buckets;
			internal int count;
			internal uint seed;
			internal uint version;

			internal HashState()
			{
			}
		}
	}
}
