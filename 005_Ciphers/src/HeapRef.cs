/*
 * Link-only list node: in heap mode the next node's address is the 32-bit value stored at Index
 * itself, with 0 ending the list, and without a heap the link is held in the next field. The
 * parameterless constructor gives a node with no heap and Index -1, and ToHandle wraps a node's
 * heap and Index in a HeapHandle.
 */
using System;
namespace Ciphers {
    internal sealed class HeapRef {
        public int Index;
        private HeapRef next;
        internal static byte[] Scratch;
        private RssPushKeyword.ElementHolder holder = new RssPushKeyword.ElementHolder();
        public HeapRef(HeapMemory heap, int index) {
            holder.child = heap;
            this.Index = index;
        }
        public HeapRef() {
            this.Index = -1;
        }
        public HeapRef Next() {
            long nextIndex;
            HeapRef result;
            bool flag = !(holder.child == null);
            if (!flag) {
                result = next;
            } else {
                // Index is passed to ReadLong as an address, so it must already include
                // BaseOffset.
                nextIndex = holder.child.ReadLong(this.Index);
                flag = !(nextIndex == 0L);
                if (!flag) {
                    result = null;
                } else {
                    result = new HeapRef(holder.child, (int)nextIndex);
                }
            }
            return result;
        }
        public void SetNext(HeapRef node) {
            bool hasHeap = !(holder.child == null);
            if (!hasHeap) {
                next = node;
            } else {
                holder.child.WriteLong(this.Index, (long)(node == null ? 0 : node.Index));
            }
        }
        public static HeapHandle ToHandle(HeapRef node) {
            HeapHandle handle = new HeapHandle(node.holder.child, node.Index);
            return handle;
        }
    }
}
