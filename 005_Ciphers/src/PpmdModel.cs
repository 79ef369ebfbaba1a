using System;

namespace Ciphers
{
	/// <summary>
	/// The PPMd variant I (revision 1) model of zip method 98 and its range coder. Contexts (12
	/// bytes: symbol count - 1, flags, frequency sum, states, suffix) and states (6 bytes: symbol,
	/// frequency, successor) live in a HeapMemory handed out by BlockAllocator; the text area holds
	/// the symbols seen, below the units. PpmdDecoder drives it (Allocate once the header is read,
	/// then Decode for each batch of input), PpmdEncoder2 likewise (AllocateMemory, then Encode).
	/// </summary>
	internal sealed partial class PpmdModel
	{
		private const int MaxFrequency = 124;
		private const int PeriodBits = 7;
		private const int BinScale = 1 << 14;
		private const uint RangeTop = 1u << 24;
		private const uint RangeBottom = 1u << 15;

		/// <summary>
		/// Input kept in hand before a symbol is decoded while more is to come: one symbol can escape
		/// through every order and read up to four bytes at each.
		/// </summary>
		private const int InputReserve = 256;

		private static readonly ushort[] InitialBinaryEscapes = { 0x3CDD, 0x1F3F, 0x59BF, 0x48F3, 0x64A1, 0x5ABC, 0x6632, 0x6051 };
		private static readonly byte[] ExpEscape = { 25, 14, 9, 7, 5, 5, 4, 4, 4, 3, 3, 3, 2, 2, 2, 2 };

		internal HeapHandle TextArea;

		private readonly int maxOrder;
		private readonly int memoryMegabytes;
		private readonly int restoreMethod;
		private readonly BlockAllocator allocator;
		private HeapMemory heap;

		private readonly byte[] ns2Index = new byte[260];
		private readonly byte[] ns2BinIndex = new byte[256];
		private readonly ushort[,] binarySummary = new ushort[25, 64];
		private readonly SeeContext[,] see = new SeeContext[24, 32];
		private readonly SeeContext dummySee = new SeeContext();
		private readonly bool[] masked = new bool[256];
		private readonly int[] found = new int[256];

		private int minContext;
		private int maxContext;
		private int foundState;
		private int orderFall;
		private int initialEscape;
		private int prevSuccess;
		private int runLength;
		private int initialRunLength;

		private uint low;
		private uint range;
		private uint code;
		private bool coderReady;
		private byte[] input = new byte[8192];
		private int inputStart;
		private int inputEnd;
		private bool inputComplete;
		private long outputLeft;
		private bool encoderReady;

		/// <summary>Secondary escape estimation: one adaptive escape frequency.</summary>
		internal sealed class SeeContext
		{
			internal ushort Summ;
			internal int Shift;
			internal int Count;

			internal uint Mean()
			{
				uint r = (uint)(Summ >> Shift);
				Summ = (ushort)(Summ - r);
				return r + (r == 0 ? 1u : 0u);
			}

			internal void Update()
			{
				if (Shift < PeriodBits && --Count == 0)
				{
					Summ = (ushort)(Summ << 1);
					Count = 3 << Shift++;
				}
			}
		}

		/// <summary>
		/// What one encoding step codes: the input the codec holds, or, with no codec, the end of the
		/// stream.
		/// </summary>
		internal sealed class PpmdContext
		{
			internal readonly Asn1Codec.CodecBase2 Codec;

			public PpmdContext()
			{
			}

			public PpmdContext(Asn1Codec.CodecBase2 codec)
			{
				Codec = codec;
			}
		}

		/// <summary>order is the model order (2..16), size the model memory in megabytes.</summary>
		public PpmdModel(int order, int size) : this(order, size, 0)
		{
		}

		/// <summary>restore is the header's restoration method: 0 restarts the model when memory
		/// runs out, 1 cuts it off.</summary>
		public PpmdModel(int order, int size, int restore)
		{
			maxOrder = order;
			memoryMegabytes = size;
			restoreMethod = restore;
			allocator = new BlockAllocator(this);
			for (int i = 0, k = 0; i < BlockAllocator.BinCount; i++)
			{
				int step = i >= 12 ? 4 : (i >> 2) + 1;
				do
				{
					allocator.SizeToBin[k++] = (short)i;
				}
				while (--step != 0);
				allocator.BinSizes[i] = (short)k;
			}
			ns2BinIndex[0] = 0;
			ns2BinIndex[1] = 2;
			for (int i = 2; i < 11; i++)
			{
				ns2BinIndex[i] = 4;
			}
			for (int i = 11; i < 256; i++)
			{
				ns2BinIndex[i] = 6;
			}
			int n = 0;
			for (; n < 5; n++)
			{
				ns2Index[n] = (byte)n;
			}
			for (int m = n, k = 1; n < 260; n++)
			{
				ns2Index[n] = (byte)m;
				if (--k == 0)
				{
					k = ++m - 4;
				}
			}
			for (int i = 0; i < 24; i++)
			{
				for (int k = 0; k < 32; k++)
				{
					see[i, k] = new SeeContext();
				}
			}
			dummySee.Shift = PeriodBits;
			dummySee.Count = 64;
		}

		/// <summary>
		/// Takes the model memory and starts the model. length is the number of bytes to decode (a
		/// negative one: up to the end mark or the end of input).
		/// </summary>
		public bool Allocate(long length)
		{
			if (!allocator.TryGrow(memoryMegabytes))
			{
				return false;
			}
			heap = allocator.Store;
			outputLeft = length;
			RestartModel();
			return true;
		}

		/// <summary>Takes the model memory and starts the model for encoding.</summary>
		public bool AllocateMemory(long reserved)
		{
			if (!allocator.TryGrow(memoryMegabytes))
			{
				return false;
			}
			heap = allocator.Store;
			RestartModel();
			return true;
		}

		/// <summary>
		/// Codes the input the context's codec holds into coder; with no codec it ends the stream
		/// (the end mark, an escape out of the order -1 context, then the four bytes that close the
		/// range coder, as 7-Zip writes it) and gives 1.
		/// </summary>
		public int Encode(PpmdContext context, Asn1Codec.BitWriter2 coder)
		{
			if (!encoderReady)
			{
				low = 0;
				range = 0xFFFFFFFF;
				encoderReady = true;
			}
			if (context.Codec == null)
			{
				EncodeSymbol(-1, coder);
				for (int i = 0; i < 4; i++, low <<= 8)
				{
					coder.WriteBits((int)(low >> 24), 8);
				}
				encoderReady = false;
				return 1;
			}
			Asn1Codec.CodecBase2 codec = context.Codec;
			while (codec.inputPosition < codec.inputEnd)
			{
				EncodeSymbol(codec.input[codec.inputPosition++] & 0xFF, coder);
			}
			return 0;
		}

		/// <summary>
		/// remaining is the number of input bytes still to come; 0 says all input is in hand, so the
		/// last symbols may be decoded from what is left.
		/// </summary>
		public void Restart(long remaining)
		{
			inputComplete = remaining == 0;
		}

		/// <summary>
		/// Takes the input the bit reader holds and decodes symbols into the window while it has room.
		/// Returns 1 when the stream is done (the length decoded or the end mark read), else 0.
		/// </summary>
		public int Decode(Asn1Codec.BitBuffer bits, Asn1Codec.SlidingWindow window)
		{
			int b;
			while ((b = bits.ReadBits(8)) >= 0)
			{
				Append(b);
			}
			if (outputLeft == 0)
			{
				return 1;
			}
			if (!coderReady)
			{
				if (inputEnd - inputStart < 4 && !inputComplete)
				{
					return 0;
				}
				low = 0;
				range = 0xFFFFFFFF;
				code = 0;
				for (int i = 0; i < 4; i++)
				{
					code = (code << 8) | NextByte();
				}
				coderReady = true;
			}
			while (true)
			{
				if (outputLeft == 0)
				{
					return 1;
				}
				if (window.Y() == 0 || (!inputComplete && inputEnd - inputStart < InputReserve))
				{
					return 0;
				}
				int symbol = DecodeSymbol();
				if (symbol < 0)
				{
					if (symbol == -1)
					{
						return 1;
					}
					throw new CodecException(101, "Error decoding compressed data.");
				}
				window.i(symbol);
				if (outputLeft > 0)
				{
					outputLeft--;
				}
			}
		}

		private void Append(int value)
		{
			if (inputEnd == input.Length)
			{
				int count = inputEnd - inputStart;
				byte[] target = count * 2 > input.Length ? new byte[input.Length * 2] : input;
				Buffer.BlockCopy(input, inputStart, target, 0, count);
				input = target;
				inputStart = 0;
				inputEnd = count;
			}
			input[inputEnd++] = (byte)value;
		}

		private uint NextByte()
		{
			if (inputStart == inputEnd)
			{
				throw new CodecException(150, "PPMd stream ends early.");
			}
			return input[inputStart++];
		}

		#region memory

		private int Byte(int address)
		{
			return heap.ReadChar(address) & 0xFF;
		}

		private void SetByte(int address, int value)
		{
			heap.WriteChar(address, (char)(value & 0xFF));
		}

		private int Word(int address)
		{
			return heap.ReadShort(address);
		}

		private void SetWord(int address, int value)
		{
			heap.WriteShort(address, value & 0xFFFF);
		}

		private int Ref(int address)
		{
			return (int)heap.ReadLong(address);
		}

		private void SetRef(int address, int value)
		{
			heap.WriteLong(address, (uint)value);
		}

		private int NumStats(int context) { return Byte(context); }
		private void SetNumStats(int context, int value) { SetByte(context, value); }
		private int Flags(int context) { return Byte(context + 1); }
		private void SetFlags(int context, int value) { SetByte(context + 1, value); }
		private int SummFreq(int context) { return Word(context + 2); }
		private void SetSummFreq(int context, int value) { SetWord(context + 2, value); }
		private int Stats(int context) { return Ref(context + 4); }
		private void SetStats(int context, int value) { SetRef(context + 4, value); }
		private int Suffix(int context) { return Ref(context + 8); }
		private void SetSuffix(int context, int value) { SetRef(context + 8, value); }
		private static int OneState(int context) { return context + 2; }

		private int Symbol(int state) { return Byte(state); }
		private void SetSymbol(int state, int value) { SetByte(state, value); }
		private int Freq(int state) { return Byte(state + 1); }
		private void SetFreq(int state, int value) { SetByte(state + 1, value); }
		private int Successor(int state) { return Ref(state + 2); }
		private void SetSuccessor(int state, int value) { SetRef(state + 2, value); }

		private void CopyState(int target, int source)
		{
			for (int i = 0; i < 6; i++)
			{
				SetByte(target + i, Byte(source + i));
			}
		}

		private void SwapStates(int a, int b)
		{
			for (int i = 0; i < 6; i++)
			{
				int t = Byte(a + i);
				SetByte(a + i, Byte(b + i));
				SetByte(b + i, t);
			}
		}

		private HeapHandle Handle(int address)
		{
			return new HeapHandle(heap, address);
		}

		private static int Address(HeapHandle handle)
		{
			return handle == null ? 0 : handle.Offset;
		}

		#endregion

		#region model

		private void RestartModel()
		{
			allocator.Initialize();
			orderFall = maxOrder;
			runLength = initialRunLength = -(maxOrder < 12 ? maxOrder : 12) - 1;
			prevSuccess = 0;
			minContext = maxContext = Address(allocator.TakeTop());
			SetSuffix(minContext, 0);
			SetNumStats(minContext, 255);
			SetFlags(minContext, 0);
			SetSummFreq(minContext, 256 + 1);
			foundState = allocator.Tail.Offset;
			allocator.Tail.Advance(256 / 2 * BlockAllocator.ChunkBytes);
			SetStats(minContext, foundState);
			for (int i = 0; i < 256; i++)
			{
				int s = foundState + i * 6;
				SetSymbol(s, i);
				SetFreq(s, 1);
				SetSuccessor(s, 0);
			}
			for (int i = 0, m = 0; m < 25; m++)
			{
				while (ns2Index[i] == m)
				{
					i++;
				}
				for (int k = 0; k < 8; k++)
				{
					ushort value = (ushort)(BinScale - InitialBinaryEscapes[k] / (i + 1));
					for (int r = 0; r < 64; r += 8)
					{
						binarySummary[m, k + r] = value;
					}
				}
			}
			for (int i = 0, m = 0; m < 24; m++)
			{
				while (ns2Index[i + 3] == m + 3)
				{
					i++;
				}
				for (int k = 0; k < 32; k++)
				{
					SeeContext s = see[m, k];
					s.Shift = PeriodBits - 4;
					s.Summ = (ushort)((2 * i + 5) << s.Shift);
					s.Count = 7;
				}
			}
		}

		private int CreateSuccessors(bool skip, int s1, int c)
		{
			int upBranch = Successor(foundState);
			int[] ps = new int[maxOrder + 1];
			int numPs = 0;
			if (!skip)
			{
				ps[numPs++] = foundState;
			}
			int fSymbol = Symbol(foundState);
			while (Suffix(c) != 0)
			{
				int s;
				c = Suffix(c);
				if (s1 != 0)
				{
					s = s1;
					s1 = 0;
				}
				else if (NumStats(c) != 0)
				{
					for (s = Stats(c); Symbol(s) != fSymbol; s += 6)
					{
					}
					if (Freq(s) < MaxFrequency - 9)
					{
						SetFreq(s, Freq(s) + 1);
						SetSummFreq(c, SummFreq(c) + 1);
					}
				}
				else
				{
					s = OneState(c);
					SetFreq(s, Freq(s) + ((NumStats(Suffix(c)) == 0 && Freq(s) < 24) ? 1 : 0));
				}
				int successor = Successor(s);
				if (successor != upBranch)
				{
					c = successor;
					if (numPs == 0)
					{
						return c;
					}
					break;
				}
				ps[numPs++] = s;
			}
			int upSymbol = Byte(upBranch);
			int upSuccessor = upBranch + 1;
			int flags = (fSymbol >= 0x40 ? 0x10 : 0) + (upSymbol >= 0x40 ? 0x08 : 0);
			int upFreq;
			if (NumStats(c) == 0)
			{
				upFreq = Freq(OneState(c));
			}
			else
			{
				int s;
				for (s = Stats(c); Symbol(s) != upSymbol; s += 6)
				{
				}
				uint cf = (uint)Freq(s) - 1;
				uint s0 = (uint)(SummFreq(c) - NumStats(c)) - cf;
				upFreq = (int)(1 + ((2 * cf <= s0) ? (5 * cf > s0 ? 1u : 0u) : (cf + 2 * s0 - 3) / s0));
			}
			do
			{
				int c1 = Address(allocator.TakeTop());
				if (c1 == 0)
				{
					return 0;
				}
				SetNumStats(c1, 0);
				SetFlags(c1, flags);
				int one = OneState(c1);
				SetSymbol(one, upSymbol);
				SetFreq(one, upFreq);
				SetSuccessor(one, upSuccessor);
				SetSuffix(c1, c);
				SetSuccessor(ps[--numPs], c1);
				c = c1;
			}
			while (numPs != 0);
			return c;
		}

		private int ReduceOrder(int s1, int c)
		{
			int s = 0;
			int c1 = c;
			int upBranch = TextArea.Offset;
			int fSymbol = Symbol(foundState);
			SetSuccessor(foundState, upBranch);
			orderFall++;
			while (true)
			{
				if (s1 != 0)
				{
					c = Suffix(c);
					s = s1;
					s1 = 0;
				}
				else
				{
					if (Suffix(c) == 0)
					{
						return c;
					}
					c = Suffix(c);
					if (NumStats(c) != 0)
					{
						for (s = Stats(c); Symbol(s) != fSymbol; s += 6)
						{
						}
						if (Freq(s) < MaxFrequency - 9)
						{
							SetFreq(s, Freq(s) + 2);
							SetSummFreq(c, SummFreq(c) + 2);
						}
					}
					else
					{
						s = OneState(c);
						SetFreq(s, Freq(s) + (Freq(s) < 32 ? 1 : 0));
					}
				}
				if (Successor(s) != 0)
				{
					break;
				}
				SetSuccessor(s, upBranch);
				orderFall++;
			}
			if (Successor(s) <= upBranch)
			{
				int saved = foundState;
				foundState = s;
				int successor = CreateSuccessors(false, 0, c);
				SetSuccessor(s, successor);
				foundState = saved;
			}
			if (orderFall == 1 && c1 == maxContext)
			{
				SetSuccessor(foundState, Successor(s));
				TextArea.Advance(-1);
			}
			return Successor(s);
		}

		private void UpdateModel()
		{
			int fSuccessor = Successor(foundState);
			int fFreq = Freq(foundState);
			int fSymbol = Symbol(foundState);
			int s = 0;
			int c;
			if (fFreq < MaxFrequency / 4 && Suffix(minContext) != 0)
			{
				c = Suffix(minContext);
				if (NumStats(c) == 0)
				{
					s = OneState(c);
					if (Freq(s) < 32)
					{
						SetFreq(s, Freq(s) + 1);
					}
				}
				else
				{
					s = Stats(c);
					if (Symbol(s) != fSymbol)
					{
						do
						{
							s += 6;
						}
						while (Symbol(s) != fSymbol);
						if (Freq(s) >= Freq(s - 6))
						{
							SwapStates(s, s - 6);
							s -= 6;
						}
					}
					if (Freq(s) < MaxFrequency - 9)
					{
						SetFreq(s, Freq(s) + 2);
						SetSummFreq(c, SummFreq(c) + 2);
					}
				}
			}
			c = maxContext;
			if (orderFall == 0 && fSuccessor != 0)
			{
				int cs = CreateSuccessors(true, s, minContext);
				SetSuccessor(foundState, cs);
				if (cs == 0)
				{
					RestoreModel(c);
				}
				else
				{
					maxContext = cs;
				}
				return;
			}
			SetByte(TextArea.Offset, fSymbol);
			TextArea.Advance(1);
			int successor = TextArea.Offset;
			if (TextArea.Offset >= allocator.Head.Offset)
			{
				RestoreModel(c);
				return;
			}
			if (fSuccessor == 0)
			{
				int cs = ReduceOrder(s, minContext);
				if (cs == 0)
				{
					RestoreModel(c);
					return;
				}
				fSuccessor = cs;
			}
			else if (fSuccessor < allocator.Head.Offset)
			{
				int cs = CreateSuccessors(false, s, minContext);
				if (cs == 0)
				{
					RestoreModel(c);
					return;
				}
				fSuccessor = cs;
			}
			if (--orderFall == 0)
			{
				successor = fSuccessor;
				if (maxContext != minContext)
				{
					TextArea.Advance(-1);
				}
			}
			int ns = NumStats(minContext);
			uint s0 = (uint)(SummFreq(minContext) - ns - fFreq);
			int flag = fSymbol >= 0x40 ? 0x08 : 0;
			for (; c != minContext; c = Suffix(c))
			{
				int ns1 = NumStats(c);
				if (ns1 != 0)
				{
					if ((ns1 & 1) != 0)
					{
						int grown = Address(allocator.ExtendBlock(Handle(Stats(c)), (ns1 + 1) >> 1));
						if (grown == 0)
						{
							RestoreModel(c);
							return;
						}
						SetStats(c, grown);
					}
					SetSummFreq(c, SummFreq(c) + (3 * ns1 + 1 < ns ? 1 : 0));
				}
				else
				{
					int s2 = Address(allocator.Allocate(1));
					if (s2 == 0)
					{
						RestoreModel(c);
						return;
					}
					CopyState(s2, OneState(c));
					SetStats(c, s2);
					int freq = Freq(s2);
					SetFreq(s2, freq < MaxFrequency / 4 - 1 ? freq << 1 : MaxFrequency - 4);
					SetSummFreq(c, Freq(s2) + initialEscape + (ns > 2 ? 1 : 0));
				}
				uint cf = 2 * (uint)fFreq * (uint)(SummFreq(c) + 6);
				uint sf = s0 + (uint)SummFreq(c);
				if (cf < 6 * sf)
				{
					cf = 1 + (cf > sf ? 1u : 0u) + (cf >= 4 * sf ? 1u : 0u);
					SetSummFreq(c, SummFreq(c) + 4);
				}
				else
				{
					cf = 4 + (cf > 9 * sf ? 1u : 0u) + (cf > 12 * sf ? 1u : 0u) + (cf > 15 * sf ? 1u : 0u);
					SetSummFreq(c, SummFreq(c) + (int)cf);
				}
				int added = Stats(c) + (ns1 + 1) * 6;
				SetSuccessor(added, successor);
				SetSymbol(added, fSymbol);
				SetFreq(added, (int)cf);
				SetFlags(c, Flags(c) | flag);
				SetNumStats(c, ns1 + 1);
			}
			maxContext = minContext = fSuccessor;
		}

		/// <summary>
		/// Memory ran out (or the text area reached the units): the model starts again, or with the
		/// cut-off method, when at least half the memory is in use, drops its oldest branches.
		/// </summary>
		private void RestoreModel(int c1)
		{
			TextArea = allocator.Origin.Copy();
			if (restoreMethod != 0)
			{
				int c;
				for (c = maxContext; c != c1; c = Suffix(c))
				{
					SetNumStats(c, NumStats(c) - 1);
					if (NumStats(c) == 0)
					{
						int s = Stats(c);
						SetFlags(c, (Flags(c) & 0x10) + (Symbol(s) >= 0x40 ? 0x08 : 0));
						CopyState(OneState(c), s);
						allocator.ReleaseHead(Handle(s));
						int one = OneState(c);
						SetFreq(one, (Freq(one) + 11) >> 3);
					}
					else
					{
						Refresh(c, (NumStats(c) + 3) >> 1, 0);
					}
				}
				for (; c != minContext; c = Suffix(c))
				{
					if (NumStats(c) == 0)
					{
						int one = OneState(c);
						SetFreq(one, Freq(one) - (Freq(one) >> 1));
					}
					else
					{
						SetSummFreq(c, SummFreq(c) + 4);
						if (SummFreq(c) > 128 + 4 * NumStats(c))
						{
							Refresh(c, (NumStats(c) + 2) >> 1, 1);
						}
					}
				}
			}
			long size = (long)memoryMegabytes << 20;
			if (restoreMethod == 0 || allocator.FreeBytes() < (size >> 1))
			{
				RestartModel();
				return;
			}
			while (Suffix(maxContext) != 0)
			{
				maxContext = Suffix(maxContext);
			}
			do
			{
				CutOff(maxContext, 0);
				allocator.Defragment();
			}
			while (allocator.FreeBytes() > 3 * (size >> 2));
			allocator.budget = 0;
			orderFall = maxOrder;
		}

		private void Refresh(int c, int oldUnits, int scale)
		{
			int i = NumStats(c);
			int s = Address(allocator.MoveBlock(Handle(Stats(c)), oldUnits, (i + 2) >> 1));
			SetStats(c, s);
			int flags = Flags(c);
			int escFreq;
			int sumFreq;
			flags = (flags & (0x10 + 0x04 * scale)) + (Symbol(s) >= 0x40 ? 0x08 : 0);
			escFreq = SummFreq(c) - Freq(s);
			SetFreq(s, (Freq(s) + scale) >> scale);
			sumFreq = Freq(s);
			do
			{
				s += 6;
				escFreq -= Freq(s);
				SetFreq(s, (Freq(s) + scale) >> scale);
				sumFreq += Freq(s);
				flags |= Symbol(s) >= 0x40 ? 0x08 : 0;
			}
			while (--i != 0);
			escFreq = (escFreq + scale) >> scale;
			SetSummFreq(c, sumFreq + escFreq);
			SetFlags(c, flags);
		}

		/// <summary>Drops the successors that point into the text area and the contexts deeper than
		/// the model order allows; 0 when the context itself goes.</summary>
		private int CutOff(int c, int order)
		{
			int i;
			int ns = NumStats(c);
			if (ns == 0)
			{
				int s = OneState(c);
				int successor = Successor(s);
				if (successor >= allocator.Head.Offset)
				{
					if (order < maxOrder)
					{
						successor = CutOff(successor, order + 1);
					}
					else
					{
						successor = 0;
					}
					SetSuccessor(s, successor);
					if (successor != 0 || order <= 9)
					{
						return c;
					}
				}
				allocator.ReleaseHead(Handle(c));
				return 0;
			}
			int units = (ns + 2) >> 1;
			int stats = Address(allocator.GrowBlock(Handle(Stats(c)), units));
			SetStats(c, stats);
			i = ns;
			for (int s = stats + ns * 6; s >= stats; s -= 6)
			{
				if (Successor(s) < allocator.Head.Offset)
				{
					SetSuccessor(s, 0);
					SwapStates(s, stats + i-- * 6);
				}
				else if (order < maxOrder)
				{
					SetSuccessor(s, CutOff(Successor(s), order + 1));
				}
				else
				{
					SetSuccessor(s, 0);
				}
			}
			if (i != ns && order != 0)
			{
				SetNumStats(c, i);
				if (i < 0)
				{
					allocator.ReleaseBlock(Handle(stats), units);
					allocator.ReleaseHead(Handle(c));
					return 0;
				}
				if (i == 0)
				{
					SetFlags(c, (Flags(c) & 0x10) + (Symbol(stats) >= 0x40 ? 0x08 : 0));
					CopyState(OneState(c), stats);
					allocator.ReleaseBlock(Handle(stats), units);
					int one = OneState(c);
					SetFreq(one, (Freq(one) + 11) >> 3);
				}
				else
				{
					Refresh(c, units, SummFreq(c) > 16 * i ? 1 : 0);
				}
			}
			return c;
		}

		private void Rescale()
		{
			int stats = Stats(minContext);
			int s = foundState;
			if (s != stats)
			{
				byte[] tmp = new byte[6];
				for (int k = 0; k < 6; k++)
				{
					tmp[k] = (byte)Byte(s + k);
				}
				for (; s != stats; s -= 6)
				{
					CopyState(s, s - 6);
				}
				for (int k = 0; k < 6; k++)
				{
					SetByte(s + k, tmp[k]);
				}
			}
			int escFreq = SummFreq(minContext) - Freq(s);
			SetFreq(s, Freq(s) + 4);
			int adder = orderFall != 0 ? 1 : 0;
			SetFreq(s, (Freq(s) + adder) >> 1);
			int sumFreq = Freq(s);
			int i = NumStats(minContext);
			do
			{
				s += 6;
				escFreq -= Freq(s);
				SetFreq(s, (Freq(s) + adder) >> 1);
				sumFreq += Freq(s);
				if (Freq(s) > Freq(s - 6))
				{
					int s1 = s;
					byte[] tmp = new byte[6];
					for (int k = 0; k < 6; k++)
					{
						tmp[k] = (byte)Byte(s1 + k);
					}
					do
					{
						CopyState(s1, s1 - 6);
						s1 -= 6;
					}
					while (s1 != stats && tmp[1] > Freq(s1 - 6));
					for (int k = 0; k < 6; k++)
					{
						SetByte(s1 + k, tmp[k]);
					}
				}
			}
			while (--i != 0);
			if (Freq(s) == 0)
			{
				int numStats = NumStats(minContext);
				i = 0;
				do
				{
					i++;
					s -= 6;
				}
				while (Freq(s) == 0);
				escFreq += i;
				SetNumStats(minContext, numStats - i);
				if (NumStats(minContext) == 0)
				{
					int symbol = Symbol(stats);
					int freq = (2 * Freq(stats) + escFreq - 1) / escFreq;
					if (freq > MaxFrequency / 3)
					{
						freq = MaxFrequency / 3;
					}
					int successor = Successor(stats);
					allocator.ReleaseBlock(Handle(stats), (numStats + 2) >> 1);
					SetFlags(minContext, (Flags(minContext) & 0x10) + (symbol >= 0x40 ? 0x08 : 0));
					foundState = OneState(minContext);
					SetSymbol(foundState, symbol);
					SetFreq(foundState, freq);
					SetSuccessor(foundState, successor);
					return;
				}
				int n0 = (numStats + 2) >> 1;
				int n1 = (NumStats(minContext) + 2) >> 1;
				if (n0 != n1)
				{
					SetStats(minContext, Address(allocator.MoveBlock(Handle(stats), n0, n1)));
				}
				int flags = Flags(minContext) & ~0x08;
				s = Stats(minContext);
				flags |= Symbol(s) >= 0x40 ? 0x08 : 0;
				i = NumStats(minContext);
				do
				{
					s += 6;
					flags |= Symbol(s) >= 0x40 ? 0x08 : 0;
				}
				while (--i != 0);
				SetFlags(minContext, flags);
			}
			SetSummFreq(minContext, sumFreq + escFreq - (escFreq >> 1));
			SetFlags(minContext, Flags(minContext) | 0x04);
			foundState = Stats(minContext);
		}

		private void NextContext()
		{
			int c = Successor(foundState);
			if (orderFall == 0 && c >= allocator.Head.Offset)
			{
				minContext = maxContext = c;
			}
			else
			{
				UpdateModel();
				minContext = maxContext;
			}
		}

		private void Update1()
		{
			int s = foundState;
			SetFreq(s, Freq(s) + 4);
			SetSummFreq(minContext, SummFreq(minContext) + 4);
			if (Freq(s) > Freq(s - 6))
			{
				SwapStates(s, s - 6);
				foundState = s -= 6;
				if (Freq(s) > MaxFrequency)
				{
					Rescale();
				}
			}
			NextContext();
		}

		private void Update1First()
		{
			prevSuccess = 2 * Freq(foundState) >= SummFreq(minContext) ? 1 : 0;
			runLength += prevSuccess;
			SetSummFreq(minContext, SummFreq(minContext) + 4);
			SetFreq(foundState, Freq(foundState) + 4);
			if (Freq(foundState) > MaxFrequency)
			{
				Rescale();
			}
			NextContext();
		}

		private void UpdateBinary()
		{
			SetFreq(foundState, Freq(foundState) + (Freq(foundState) < 196 ? 1 : 0));
			prevSuccess = 1;
			runLength++;
			NextContext();
		}

		private void Update2()
		{
			SetSummFreq(minContext, SummFreq(minContext) + 4);
			SetFreq(foundState, Freq(foundState) + 4);
			if (Freq(foundState) > MaxFrequency)
			{
				Rescale();
			}
			runLength = initialRunLength;
			UpdateModel();
			minContext = maxContext;
		}

		private SeeContext MakeEscFreq(int numMasked, out uint escFreq)
		{
			int ns = NumStats(minContext);
			if (ns == 0xFF)
			{
				escFreq = 1;
				return dummySee;
			}
			SeeContext s = see[ns2Index[ns + 2] - 3,
				(SummFreq(minContext) > 11 * (ns + 1) ? 1 : 0)
				+ (2 * ns < NumStats(Suffix(minContext)) + numMasked ? 2 : 0)
				+ Flags(minContext)];
			escFreq = s.Mean();
			return s;
		}

		#endregion

		#region range decoder

		private uint GetThreshold(uint total)
		{
			return code / (range /= total);
		}

		private void DecodeRange(uint start, uint size)
		{
			start *= range;
			low += start;
			code -= start;
			range *= size;
			while ((low ^ (low + range)) < RangeTop || (range < RangeBottom && SetRangeToBottom()))
			{
				code = (code << 8) | NextByte();
				range <<= 8;
				low <<= 8;
			}
		}

		private bool SetRangeToBottom()
		{
			range = (0 - low) & (RangeBottom - 1);
			return true;
		}

		private void EncodeRange(uint start, uint size, uint total, Asn1Codec.BitWriter2 coder)
		{
			low += start * (range /= total);
			range *= size;
			NormalizeEncoder(coder);
		}

		private void NormalizeEncoder(Asn1Codec.BitWriter2 coder)
		{
			while ((low ^ (low + range)) < RangeTop || (range < RangeBottom && SetRangeToBottom()))
			{
				coder.WriteBits((int)(low >> 24), 8);
				range <<= 8;
				low <<= 8;
			}
		}

		private void EncodeSymbol(int symbol, Asn1Codec.BitWriter2 coder)
		{
			int ns = NumStats(minContext);
			if (ns != 0)
			{
				int s = Stats(minContext);
				uint summ = (uint)SummFreq(minContext);
				if (Symbol(s) == symbol)
				{
					EncodeRange(0, (uint)Freq(s), summ, coder);
					foundState = s;
					Update1First();
					return;
				}
				prevSuccess = 0;
				uint sum = (uint)Freq(s);
				int i = ns;
				do
				{
					s += 6;
					if (Symbol(s) == symbol)
					{
						EncodeRange(sum, (uint)Freq(s), summ, coder);
						foundState = s;
						Update1();
						return;
					}
					sum += (uint)Freq(s);
				}
				while (--i != 0);
				Array.Clear(masked, 0, 256);
				masked[Symbol(s)] = true;
				i = ns;
				do
				{
					s -= 6;
					masked[Symbol(s)] = true;
				}
				while (--i != 0);
				EncodeRange(sum, summ - sum, summ, coder);
			}
			else
			{
				int one = OneState(minContext);
				int row = ns2Index[Freq(one) - 1];
				int column = ns2BinIndex[NumStats(Suffix(minContext))] + prevSuccess + Flags(minContext) + ((runLength >> 26) & 0x20);
				uint prob = binarySummary[row, column];
				if (Symbol(one) == symbol)
				{
					range = (range >> 14) * prob;
					NormalizeEncoder(coder);
					binarySummary[row, column] = (ushort)(prob + (1 << 7) - ((prob + 32) >> 7));
					foundState = one;
					UpdateBinary();
					return;
				}
				low += prob * (range >>= 14);
				range *= BinScale - prob;
				NormalizeEncoder(coder);
				prob = prob - ((prob + 32) >> 7);
				binarySummary[row, column] = (ushort)prob;
				initialEscape = ExpEscape[prob >> 10];
				Array.Clear(masked, 0, 256);
				masked[Symbol(one)] = true;
				prevSuccess = 0;
			}
			while (true)
			{
				int numMasked = NumStats(minContext);
				do
				{
					orderFall++;
					if (Suffix(minContext) == 0)
					{
						return;
					}
					minContext = Suffix(minContext);
				}
				while (NumStats(minContext) == numMasked);
				uint escFreq;
				SeeContext escape = MakeEscFreq(numMasked, out escFreq);
				int s = Stats(minContext);
				uint sum = 0;
				int i = NumStats(minContext) + 1;
				do
				{
					int current = Symbol(s);
					if (current == symbol)
					{
						uint lowCount = sum;
						int s1 = s;
						do
						{
							if (!masked[Symbol(s)])
							{
								sum += (uint)Freq(s);
							}
							s += 6;
						}
						while (--i != 0);
						EncodeRange(lowCount, (uint)Freq(s1), sum + escFreq, coder);
						escape.Update();
						foundState = s1;
						Update2();
						return;
					}
					if (!masked[current])
					{
						sum += (uint)Freq(s);
					}
					masked[current] = true;
					s += 6;
				}
				while (--i != 0);
				EncodeRange(sum, escFreq, sum + escFreq, coder);
				escape.Summ = (ushort)(escape.Summ + sum + escFreq);
			}
		}

		/// <summary>One symbol (0..255); -1 for the end mark, -2 for data the model can't hold.</summary>
		private int DecodeSymbol()
		{
			int ns = NumStats(minContext);
			if (ns != 0)
			{
				int s = Stats(minContext);
				uint count = GetThreshold((uint)SummFreq(minContext));
				uint hiCnt = (uint)Freq(s);
				if (count < hiCnt)
				{
					DecodeRange(0, hiCnt);
					foundState = s;
					int symbol = Symbol(s);
					Update1First();
					return symbol;
				}
				prevSuccess = 0;
				int i = ns;
				do
				{
					s += 6;
					if ((hiCnt += (uint)Freq(s)) > count)
					{
						DecodeRange(hiCnt - (uint)Freq(s), (uint)Freq(s));
						foundState = s;
						int symbol = Symbol(s);
						Update1();
						return symbol;
					}
				}
				while (--i != 0);
				if (count >= (uint)SummFreq(minContext))
				{
					return -2;
				}
				DecodeRange(hiCnt, (uint)SummFreq(minContext) - hiCnt);
				Array.Clear(masked, 0, 256);
				masked[Symbol(s)] = true;
				i = ns;
				do
				{
					s -= 6;
					masked[Symbol(s)] = true;
				}
				while (--i != 0);
			}
			else
			{
				int one = OneState(minContext);
				int row = ns2Index[Freq(one) - 1];
				int column = ns2BinIndex[NumStats(Suffix(minContext))] + prevSuccess + Flags(minContext) + ((runLength >> 26) & 0x20);
				uint prob = binarySummary[row, column];
				range >>= 14;
				if (code / range < prob)
				{
					DecodeRange(0, prob);
					binarySummary[row, column] = (ushort)(prob + (1 << 7) - ((prob + 32) >> 7));
					foundState = one;
					int symbol = Symbol(one);
					UpdateBinary();
					return symbol;
				}
				DecodeRange(prob, BinScale - prob);
				prob = prob - ((prob + 32) >> 7);
				binarySummary[row, column] = (ushort)prob;
				initialEscape = ExpEscape[prob >> 10];
				Array.Clear(masked, 0, 256);
				masked[Symbol(one)] = true;
				prevSuccess = 0;
			}
			while (true)
			{
				int numMasked = NumStats(minContext);
				do
				{
					orderFall++;
					if (Suffix(minContext) == 0)
					{
						return -1;
					}
					minContext = Suffix(minContext);
				}
				while (NumStats(minContext) == numMasked);
				uint hiCnt = 0;
				int s = Stats(minContext);
				int i = 0;
				int num = NumStats(minContext) - numMasked;
				do
				{
					if (!masked[Symbol(s)])
					{
						hiCnt += (uint)Freq(s);
						found[i++] = s;
					}
					s += 6;
				}
				while (i != num);
				uint freqSum;
				SeeContext escape = MakeEscFreq(numMasked, out freqSum);
				freqSum += hiCnt;
				uint count = GetThreshold(freqSum);
				if (count < hiCnt)
				{
					int k = 0;
					hiCnt = 0;
					while ((hiCnt += (uint)Freq(found[k])) <= count)
					{
						k++;
					}
					s = found[k];
					DecodeRange(hiCnt - (uint)Freq(s), (uint)Freq(s));
					escape.Update();
					foundState = s;
					int symbol = Symbol(s);
					Update2();
					return symbol;
				}
				if (count >= freqSum)
				{
					return -2;
				}
				DecodeRange(hiCnt, freqSum - hiCnt);
				escape.Summ = (ushort)(escape.Summ + freqSum);
				do
				{
					masked[Symbol(found[--i])] = true;
				}
				while (i != 0);
			}
		}

		#endregion
	}
}
