namespace Ciphers {
    /// <summary>
    /// A free block of the model's heap seen through its header: the stamp word at Address
    /// (0xFFFFFFFF while the block is free), the next-block link at Address + 4 (HeapNode) and the
    /// block's size in 12-byte units at Address + 8.
    /// </summary>
    internal sealed class HeapNodeView : HeapNode {
        private const int UnitSize = 12;

        public HeapNodeView(HeapMemory heap, int address) : base(heap, address) {
        }

        public long GetUnits() {
            return Heap.ReadLong(Address + 8);
        }

        public void SetUnits(long units) {
            Heap.WriteLong(Address + 8, units);
        }

        /// <summary>Marks the block's size, as Attach does when it puts the block in a bin.</summary>
        public void M(int units) {
            SetUnits(units);
        }

        /// <summary>Moves the view the given number of units on and gives the new address.</summary>
        public int AdvanceUnits(int units) {
            Address += units * UnitSize;
            return Address;
        }

        public static HeapHandle ToHandle(HeapNodeView block) {
            return CreateHandle(block);
        }
    }
}
