/*
 * Partial class holding mutable working state as public fields. Offset starts at -1 and IsFinal at
 * true, while the other numbers start at zero and the arrays at null.
 */
using System;
namespace Asn1Codec
{
	internal sealed partial class Formatter
	{
		public Formatter()
		{
		}

		public byte[] Iv = null;

		public byte[] Block = null;

		public byte[] Tag = null;

		public byte[] Nonce = null;

		public uint Counter = 0U;

		public int Rounds = 0;

		public bool IsFinal = true;

		public ulong Length = 0UL;

		public ulong Bits = 0UL;

		public ulong[] Words = null;

		public ulong[] Mask = null;

		public byte[] Buffer = null;

		public uint[] Schedule = null;

		public int Index = 0;

		public int Offset = -1;
	}
}
