/*
 * Hands out and recycles blocks of 12-byte units inside one HeapMemory for the PPMd model. TryGrow
 * sizes the store, and Initialize lays it out. The text area rises from Origin toward Head, Tail
 * climbs toward Ceiling for bin-sized blocks, and Ceiling drops one unit at a time in TakeTop.
 * Freed blocks wait in per-size bins. When a bin is empty, AllocateRare tries larger bins, merges
 * neighbours in GlueFreeBlocks, or carves space just below Head. Unit counts index SizeToBin as
 * count minus one, so they must lie from 1 to 128.
 */
using System.Runtime.CompilerServices;

namespace Ciphers
{
	internal sealed class BlockAllocator
	{
		public static int TierOne = 4;

		public static int TierTwo = 4;

		public static int TierThree = 4;

		/// <summary>
		/// With three tiers of 4 this is (131 - 4 - 8 - 12) / 4 = 26 by integer division, giving
		/// BinCount 4 + 4 + 4 + 26 = 38.
		/// </summary>
		public static int TierFour = (131 - TierOne - 2 * TierTwo - 3 * TierThree) / 4;

		/// <summary>
		/// Bytes per unit; UnitsToBytes hard-codes the same 12.
		/// </summary>
		public static int ChunkBytes = 12;

		public static int BinCount = TierOne + TierTwo + TierThree + TierFour;

		public HeapMemory Store;

		/// <summary>
		/// Counts down fallbacks to the space below Head; at zero AllocateRare merges free blocks
		/// first, and GlueFreeBlocks resets it to 8192.
		/// </summary>
		public long budget;

		public HeapHandle Origin;

		public HeapHandle Head;

		public HeapHandle Tail;

		public HeapHandle Ceiling;

		/// <summary>
		/// Heap size in bytes set by TryGrow; zero means there is no store.
		/// </summary>
		private int size = 0;

		public short[] BinSizes = new short[BinCount];

		/// <summary>
		/// Indexed by unit count minus one, so it covers counts 1 to 128.
		/// </summary>
		public short[] SizeToBin = new short[128];

		/// <summary>
		/// Free-list heads; each head's value is used as the number of blocks it holds, as
		/// FreeBytes and Defragment read and update it.
		/// </summary>
		public HeapNode[] Bins = new HeapNode[BinCount];

		private readonly PpmdModel model;

		public BlockAllocator(PpmdModel owner)
		{
			model = owner;
		}

		private void Release()
		{
			if (size <= 0)
			{
				return;
			}
			size = 0;
			if (Store != null)
			{
				Store = null;
			}
		}

		/// <summary>
		/// 8u + 4u is 12 bytes per unit, masked to 32 bits; 3 units give 36 bytes.
		/// </summary>
		private long UnitsToBytes(int units)
		{
			return 4294967295L & (8 * units + 4 * units);
		}

		/// <summary>
		/// Keeps the first BinSizes[toBin] units in place and files the rest as free blocks, so
		/// toBin must hold fewer units than fromBin. When no bin has exactly the leftover size, a
		/// piece the size of the bin one step down is filed first and what remains goes to its own
		/// bin.
		/// </summary>
		private void SplitBlock(HeapHandle block, int fromBin, int toBin)
		{
			int units = BinSizes[fromBin] - BinSizes[toBin];
			HeapHandle rest = block.Copy();
			rest.SetOffset((int)((long)block.GetOffset() + UnitsToBytes(BinSizes[toBin])));
			int bin = SizeToBin[units - 1];
			if (BinSizes[bin] != units)
			{
				int binUnits = BinSizes[--bin];
				Bins[bin].Attach(rest, binUnits);
				rest.Advance((int)UnitsToBytes(binUnits));
				units -= binUnits;
			}
			Bins[SizeToBin[units - 1]].Attach(rest, units);
		}

		/// <summary>
		/// Takes the heap size and subtracts the gap from Tail to Ceiling, the span from the text
		/// pointer up to Head, and the bytes of every block waiting in a bin.
		/// </summary>
		public long FreeBytes()
		{
			long free = size - (Ceiling.Offset - Tail.Offset) - (Head.Offset - model.TextArea.Offset);
			for (int bin = 0; bin < BinCount; bin++)
			{
				free -= ChunkBytes * BinSizes[bin] * Bins[bin].ReadValue();
			}
			return free;
		}

		/// <summary>
		/// Drains every bin into one temporary list, merging each block with following neighbours
		/// whose low 16 bits read 0xFFFF, then refiles the merged runs. A block absorbed into an
		/// earlier one is set to 0 units, and both passes skip such blocks when they are popped
		/// later.
		/// </summary>
		private void GlueFreeBlocks()
		{
			HeapNode list = Store.AllocateNode();
			// Marks Tail with a zero char while space remains up to Ceiling; the merge loop joins
			// only neighbours that read 0xFFFF.
			if (Tail.GetOffset() != Ceiling.GetOffset())
			{
				Tail.WriteChar('\0');
			}
			HeapNodeView last = new HeapNodeView(list.Heap, list.Address);
			last.SetNext(null);
			for (int bin = 0; bin < BinCount; bin++)
			{
				while (Bins[bin].HasNext())
				{
					HeapNodeView block = HeapHandle.ToBlockHeader(Bins[bin].PopHandle());
					if (block.GetUnits() == 0L)
					{
						continue;
					}
					int address = block.Address;
					while (true)
					{
						HeapNodeView next = new HeapNodeView(block.Heap, (int)(address + block.GetUnits() * 12L));
						if ((next.ReadValue() & 0xFFFF) != 65535)
						{
							break;
						}
						block.SetUnits(block.GetUnits() + next.GetUnits());
						next.SetUnits(0L);
					}
					last.InsertAfter(block);
					last = new HeapNodeView(block.Heap, block.Address);
				}
			}
			while (list.HasNext())
			{
				HeapNodeView block = HeapHandle.ToBlockHeader(list.PopHandle());
				int units = (int)block.GetUnits();
				if (units == 0)
				{
					continue;
				}
				// Runs over 128 units are cut into 128-unit pieces for the last bin; 300 units
				// give two such pieces and leave 44.
				while (units > 128)
				{
					Bins[BinCount - 1].Attach(HeapNodeView.ToHandle(block), 128);
					units -= 128;
					block = new HeapNodeView(block.Heap, block.AdvanceUnits(128));
				}
				int bin = SizeToBin[units - 1];
				// With no bin of exactly this size, the block is filed under the next smaller bin,
				// and the leftover units go to bin remainder - 1.
				if (BinSizes[bin] != units)
				{
					int remainder = units - BinSizes[--bin];
					HeapNodeView tail = new HeapNodeView(block.Heap, block.Address);
					tail.AdvanceUnits(units - remainder);
					Bins[remainder - 1].Attach(HeapNode.CreateHandle(tail), remainder);
				}
				Bins[bin].Attach(HeapNode.CreateHandle(block), BinSizes[bin]);
			}
			budget = 8192L;
		}

		/// <summary>
		/// Needs TryGrow first for Store, Origin and size. For 1 MB, 1048576 / 8 / 12 = 10922,
		/// times 7 and 12 gives 917448, so Head starts that many bytes below Ceiling, and Tail
		/// starts at Head. A budget of 0 makes the first AllocateRare merge free blocks.
		/// </summary>
		public void Initialize()
		{
			for (int index = 0; index < Bins.Length; index++)
			{
				Bins[index] = new HeapNode();
			}
			model.TextArea = Origin.Copy();
			Ceiling = new HeapHandle(Store, Origin.GetOffset() + size);
			int reserved = ChunkBytes * (size / 8 / ChunkBytes * 7);
			Head = new HeapHandle(Store, Ceiling.GetOffset() - reserved);
			Tail = Head.Copy();
			budget = 0L;
		}

		/// <summary>
		/// A matching size keeps the current store; otherwise the store is replaced, and Initialize
		/// must follow. Every path returns true.
		/// </summary>
		public bool TryGrow(int megabytes)
		{
			int bytes = megabytes << 20;
			if (size == bytes)
			{
				return true;
			}
			Release();
			Store = new HeapMemory(bytes);
			Origin = new HeapHandle(Store, HeapMemory.BaseOffset);
			size = bytes;
			return true;
		}

		/// <summary>
		/// Serves a bin with no free block by taking the next larger non-empty bin and splitting
		/// it. If all larger bins are empty, it takes the bin's size from just below Head when more
		/// than that many bytes remain above the text pointer; otherwise it returns null.
		/// </summary>
		private HeapHandle AllocateRare(int bin)
		{
			int index = bin;
			if (budget == 0L)
			{
				GlueFreeBlocks();
				if (Bins[index].HasNext())
				{
					return Bins[index].PopHandle();
				}
			}
			do
			{
				if (++index == BinCount)
				{
					budget--;
					int bytes = (int)UnitsToBytes(BinSizes[bin]);
					if (Head.GetOffset() - model.TextArea.GetOffset() > bytes)
					{
						Head.Advance(-bytes);
						// This is a copy of Head, so later Head moves leave it in place.
						return Head.Copy();
					}
					return null;
				}
			}
			while (!Bins[index].HasNext());
			HeapHandle block = Bins[index].PopHandle();
			SplitBlock(block, index, bin);
			return block;
		}

		/// <summary>
		/// If Tail would pass Ceiling, the bump is undone before falling back to AllocateRare, so
		/// the result may be null.
		/// </summary>
		public HeapHandle Allocate(int units)
		{
			int bin = SizeToBin[units - 1];
			HeapHandle result;
			if (Bins[bin].HasNext())
			{
				result = Bins[bin].PopHandle();
			}
			else
			{
				HeapHandle block = Tail.Copy();
				Tail.Advance((int)UnitsToBytes(BinSizes[bin]));
				if (Tail.GetOffset() > Ceiling.GetOffset())
				{
					Tail.Advance((int)(-UnitsToBytes(BinSizes[bin])));
					result = AllocateRare(bin);
				}
				else
				{
					result = block;
				}
			}
			return result;
		}

		/// <summary>
		/// Takes single units from the top until Ceiling meets Tail, then uses bin 0 or
		/// AllocateRare.
		/// </summary>
		public HeapHandle TakeTop()
		{
			HeapHandle result;
			if (Ceiling.GetOffset() != Tail.GetOffset())
			{
				Ceiling.Advance(-ChunkBytes);
				result = Ceiling.Copy();
			}
			else if (Bins[0].HasNext())
			{
				result = Bins[0].PopHandle();
			}
			else
			{
				result = AllocateRare(0);
			}
			return result;
		}

		/// <summary>
		/// Copies 12 bytes per unit at offsets 0, 4 and 8; units must be at least 1, since the
		/// count is tested only after a copy.
		/// </summary>
		private void CopyUnits(HeapHandle target, HeapHandle source, int units)
		{
			HeapMemory heap = source.Store;
			int to = target.Offset;
			int from = source.Offset;
			do
			{
				heap.WriteLong(to, heap.ReadLong(from));
				heap.WriteLong(to + 4, heap.ReadLong(from + 4));
				heap.WriteLong(to + 8, heap.ReadLong(from + 8));
				to += 12;
				from += 12;
			}
			while (--units != 0);
		}

		/// <summary>
		/// If units + 1 maps to the same bin, the block already has room. Otherwise the contents
		/// are copied to a larger block and the old block is freed; on a null allocation the old
		/// block stays as is. SizeToBin[units] limits units to 127.
		/// </summary>
		public HeapHandle ExtendBlock(HeapHandle block, int units)
		{
			HeapHandle result;
			int bin = SizeToBin[units - 1];
			int nextBin = SizeToBin[units];
			if (bin == nextBin)
			{
				result = block;
			}
			else
			{
				HeapHandle grown = Allocate(units + 1);
				if (grown != null)
				{
					CopyUnits(grown, block, units);
					Bins[bin].Attach(block, units);
				}
				result = grown;
			}
			return result;
		}

		/// <summary>
		/// If a free block exists in the new bin, newUnits units are copied there and the old block
		/// is freed; otherwise the block is split in place, which needs the new bin to be smaller.
		/// </summary>
		public HeapHandle MoveBlock(HeapHandle block, int oldUnits, int newUnits)
		{
			HeapHandle result;
			int oldBin = SizeToBin[oldUnits - 1];
			int newBin = SizeToBin[newUnits - 1];
			if (oldBin == newBin)
			{
				result = block;
			}
			else if (Bins[newBin].HasNext())
			{
				HeapHandle moved = Bins[newBin].PopHandle();
				CopyUnits(moved, block, newUnits);
				Bins[oldBin].Attach(block, BinSizes[oldBin]);
				result = moved;
			}
			else
			{
				SplitBlock(block, oldBin, newBin);
				result = block;
			}
			return result;
		}

		/// <summary>
		/// Files the block with its bin's full size, not the count passed in.
		/// </summary>
		public void ReleaseBlock(HeapHandle block, int units)
		{
			int bin = SizeToBin[units - 1];
			Bins[bin].Attach(block, BinSizes[bin]);
		}

		/// <summary>
		/// A unit exactly at Head is marked all ones (low 16 bits 0xFFFF) and Head moves past it;
		/// any other unit goes to bin 0.
		/// </summary>
		public void ReleaseHead(HeapHandle block)
		{
			if (block.Offset != Head.Offset)
			{
				Bins[0].Attach(block, 1);
				return;
			}
			block.Store.WriteLong(block.Offset, 4294967295L);
			Head.Advance(ChunkBytes);
		}

		/// <summary>
		/// Moves Head up past each block at Head that reads 0xFFFF, zeroing its value and counting
		/// it per bin. Each bin then unlinks that many nodes whose next value reads 0 and lowers
		/// its stored count.
		/// </summary>
		public void Defragment()
		{
			int[] counts = new int[BinCount];
			HeapNode node = HeapHandle.ToFreeList(Head.Copy());
			while ((node.ReadValue() & 0xFFFF) == 65535)
			{
				HeapNodeView block = HeapHandle.ToBlockHeader(HeapNode.CreateHandle(node));
				HeapNodeView next = new HeapNodeView(block.Heap, block.Address);
				next.AdvanceUnits((int)next.GetUnits());
				Head.SetOffset(next.Address);
				counts[SizeToBin[(int)(block.GetUnits() - 1L)]]++;
				block.WriteValue(0L);
				node = HeapHandle.ToFreeList(Head.Copy());
			}
			for (int bin = 0; bin < BinCount; bin++)
			{
				node = Bins[bin];
				while (counts[bin] != 0)
				{
					while (node.GetNext().ReadValue() == 0L)
					{
						node.Unlink();
						Bins[bin].WriteValue(Bins[bin].ReadValue() - 1L);
						if (--counts[bin] == 0)
						{
							break;
						}
					}
					node = node.GetNext();
				}
			}
		}

		/// <summary>
		/// A block moves into its bin's first free block only if that free block lies at a higher
		/// address and the block is within 16384 bytes above Head; with Head at 100000, a block at
		/// 120000 stays. The old space is filed in the bin, or Head advances past it.
		/// </summary>
		public HeapHandle GrowBlock(HeapHandle block, int units)
		{
			HeapHandle result;
			int bin = SizeToBin[units - 1];
			if (block.Offset > Head.Offset + 16384 || !Bins[bin].HasNext() || block.Offset > Bins[bin].GetNext().Address)
			{
				result = block;
			}
			else
			{
				HeapHandle moved = Bins[bin].PopHandle();
				CopyUnits(moved, block, units);
				units = BinSizes[bin];
				if (block.Offset != Head.Offset)
				{
					Bins[bin].Attach(block, units);
				}
				else
				{
					Head.Advance((int)UnitsToBytes(units));
				}
				result = moved;
			}
			return result;
		}
	}
}
