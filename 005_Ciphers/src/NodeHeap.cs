/*
 * A min-heap of Huffman nodes ordered by frequency, stored as an implicit binary tree in Nodes,
 * with the children of i at 2i+1 and 2i+2. The constructor adds a leaf for each nonzero frequency
 * and heapifies. HuffmanTree then extracts the two smallest nodes and inserts their parent until
 * one node is left.
 */
using System;

namespace Ciphers
{
    internal sealed class NodeHeap
    {
        internal HuffmanNode[] Nodes;
        public static int InfiniteFrequency = 50000000;

        /// <summary>
        /// Capacity is size, and each merge takes out two nodes and puts back one, so it never
        /// needs more room than the starting leaves. Fewer than two nonzero frequencies throws code
        /// 0x84, which callers treat as the single-symbol case.
        /// </summary>
        public NodeHeap(short[] frequencies, int size)
        {
            this.Nodes = new HuffmanNode[size];
            this.Count = 0;
            for (int i = 0; i < frequencies.Length; i++)
            {
                if (frequencies[i] != 0)
                {
                    this.Nodes[this.Count++] = new HuffmanNode(frequencies[i], i);
                }
            }
            if (this.Count < 2)
            {
                throw new CodecException(0x84, "Trivial heap exception.");
            }
            for (int j = (this.Count / 2) - 1; j >= 0; j--)
            {
                this.SiftDown(j);
            }
        }

        /// <summary>
        /// Moves the last node to the root and sifts it down; an empty heap throws.
        /// </summary>
        public HuffmanNode ExtractMin()
        {
            if (this.Count < 1)
            {
                throw new CodecException(0xc7, "extract attempted of empty heap");
            }
            object p = this.Nodes[0];
            this.Nodes[0] = this.Nodes[this.Count - 1];
            this.Count--;
            this.SiftDown(0);
            return (HuffmanNode) p;
        }

        public void Insert(HuffmanNode node)
        {
            if (this.Count == this.Nodes.Length)
            {
                throw new CodecException(0xc7, "heap too large");
            }
            this.Count++;
            int i;
            // Sift-up: parents with a larger frequency move down into the hole until the new
            // node's place is found. On equal frequencies the parent stays above.
            for (i = this.Count - 1; (i > 0) && (this.Nodes[(i - 1) / 2].Frequency > node.Frequency); i = (i - 1) / 2)
            {
                this.Nodes[i] = this.Nodes[(i - 1) / 2];
            }
            this.Nodes[i] = node;
        }

        private void SiftDown(int position)
        {
            // A missing child gets InfiniteFrequency, so it is not chosen as long as the real
            // frequencies are smaller.
            int num = (((2 * position) + 1) < this.Count) ? this.Nodes[(2 * position) + 1].Frequency : InfiniteFrequency;
            int num2 = (((2 * position) + 2) < this.Count) ? this.Nodes[(2 * position) + 2].Frequency : InfiniteFrequency;
            int index = position;
            // Strict comparisons keep the parent when a child ties with it, which ends the
            // recursion.
            if (num < this.Nodes[position].Frequency)
            {
                index = (2 * position) + 1;
            }
            if (num2 < this.Nodes[index].Frequency)
            {
                index = (2 * position) + 2;
            }
            if (index != position)
            {
                object obj2 = this.Nodes[position];
                this.Nodes[position] = this.Nodes[index];
                this.Nodes[index] = (HuffmanNode) obj2;
                this.SiftDown(index);
            }
        }

        public int Count = 0;
    }
}
