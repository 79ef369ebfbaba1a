/*
 * Singly linked list node that lives either in a HeapMemory or, when Heap is null, as an ordinary
 * object. In heap mode the node at Address stores a 32-bit value at Address and the next node's
 * address at Address+4, with 0 meaning no successor; in object mode the value sits in the counter
 * and the link in next. A node used as a list head keeps an entry count as its value: Attach
 * inserts right after the head and adds one, while PopHandle removes the first entry and subtracts
 * one.
 */
namespace Ciphers {
    internal class HeapNode {
        internal HeapMemory Heap;
        internal int Address;
        private HeapNode next;
        private AssemblyResolver.PositionCounter counter = new AssemblyResolver.PositionCounter();
        public HeapNode() {
            Heap = null;
        }
        public HeapNode(HeapMemory heap, int address) {
            Heap = heap;
            Address = address;
        }
        public long ReadValue() {
            long value;
            bool hasHeap = !(Heap == null);
            if (!hasHeap) {
                value = this.counter.P;
            } else {
                value = Heap.ReadLong(Address);
            }
            return value;
        }
        public void WriteValue(long value) {
            bool hasHeap = !(Heap == null);
            if (!hasHeap) {
                this.counter.P = value;
            } else {
                Heap.WriteLong(Address, value);
            }
        }
        /// <summary>
        /// In heap mode each call builds a new HeapNode for the successor, so two calls return
        /// distinct objects with the same Address.
        /// </summary>
        public HeapNode GetNext() {
            int nextAddress;
            HeapNode result;
            bool flag = !(Heap == null);
            if (!flag) {
                result = next;
            } else {
                nextAddress = (int)Heap.ReadLong(Address + 4);
                flag = !(nextAddress == 0);
                if (!flag) {
                    result = null;
                } else {
                    result = new HeapNode(Heap, nextAddress);
                }
            }
            return result;
        }
        public void SetNext(HeapNode node) {
            bool hasHeap = !(Heap == null);
            if (!hasHeap) {
                next = node;
            } else {
                // A null node is written as address 0, which GetNext reads back as the end of the
                // list.
                Heap.WriteLong(Address + 4, (long)(node == null ? 0 : node.Address));
            }
        }
        public bool HasNext() {
            bool result = !(GetNext() == null);
            return result;
        }
        public void InsertAfter(HeapNode node) {
            node.SetNext(GetNext());
            SetNext(node);
        }
        public void Unlink() {
            // Needs a successor: without one, GetNext returns null and the second GetNext throws
            // NullReferenceException.
            SetNext(GetNext().GetNext());
        }
        public HeapHandle PopHandle() {
            HeapNode first = GetNext();
            Unlink();
            WriteValue(ReadValue() - 1L);
            HeapHandle handle = CreateHandle(first);
            return handle;
        }
        public static HeapHandle CreateHandle(HeapNode node) {
            HeapHandle handle = new HeapHandle(node.Heap, node.Address);
            return handle;
        }
        public void Attach(HeapHandle handle, int size) {
            // The handle is turned into a block header, linked in directly after this node and
            // given the value 4294967295 (all 32 bits set) before M receives the size.
            object node = HeapHandle.ToBlockHeader(handle);
            InsertAfter((HeapNodeView)node);
            (node as HeapNodeView).WriteValue(4294967295L);
            (node as HeapNodeView).M(size);
            WriteValue(ReadValue() + 1L);
        }
    }
}
