/*
 * A mutable record of key, nonce, data and tag bytes, counters and word buffers, with defaults set
 * at declaration and no behaviour of its own.
 */
using System;

namespace kwo170n {
	internal sealed class CryptoState {
		public byte[] Key = null;
		public byte[] Nonce = null;
		public byte[] Data = null;
		public byte[] Tag = null;
		public uint Flags = 0;
		public int Rounds = 0;
		public bool Enabled = true;
		public ulong Counter = 0;
		public ulong Length = 0;
		public ulong[] State = null;
		public ulong[] Buffer = null;
		public byte[] Block = null;
		public uint[] Words = null;
		public int Position = 0;
		/// <summary>
		/// Starts at -1, unlike Position, which starts at 0.
		/// </summary>
		public int Index = -1;
		internal sealed class Context {
			internal ValueTreeNode Value;
		}
		public CryptoState() {}
	}
}
