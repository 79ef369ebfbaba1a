/*
 * Keeps Huffman nodes in an array-backed binary min-heap ordered by Weight, with the children of
 * index i at 2i+1 and 2i+2. The constructor builds the heap from a frequency table. ExtractMin and
 * Insert let a caller take the two lightest nodes and put back their merged parent until one tree
 * remains.
 */
namespace Asn1Codec
{
    internal sealed class HuffmanHeap
    {
        internal HuffmanNode2[] Nodes;
        public int Count = 0;

        /// <summary>
        /// Moves the node at index down until neither child is lighter. A missing child counts as
        /// LargeWeight, so it is never chosen.
        /// </summary>
        private void SiftDown(int index)
        {
            int leftWeight = (2 * index + 1 < Count) ? Nodes[2 * index + 1].Weight : HuffmanHeap.LargeWeight;
            int rightWeight = (2 * index + 2 < Count) ? Nodes[2 * index + 2].Weight : HuffmanHeap.LargeWeight;
            int smallest = index;
            if (leftWeight < Nodes[index].Weight)
            {
                smallest = 2 * index + 1;
            }
            if (rightWeight < Nodes[smallest].Weight)
            {
                smallest = 2 * index + 2;
            }
            if (smallest != index)
            {
                HuffmanNode2 node = Nodes[index];
                Nodes[index] = Nodes[smallest];
                Nodes[smallest] = node;
                SiftDown(smallest);
            }
        }

        /// <summary>
        /// Creates a leaf for each nonzero frequency, using its index as the symbol; {0, 5, 0, 3}
        /// gives leaves (5, symbol 1) and (3, symbol 3). Fewer than two such leaves throws.
        /// Heapifying from the last parent down to the root then puts the lightest node first.
        /// </summary>
        public HuffmanHeap(short[] frequencies, int capacity)
        {
            Nodes = new HuffmanNode2[capacity];
            Count = 0;
            for (int i = 0; i < frequencies.Length; i++)
            {
                if (frequencies[i] != 0)
                {
                    Nodes[Count++] = new HuffmanNode2((int)frequencies[i], i);
                }
            }
            if (Count < 2)
            {
                throw new MimeCodecException(132, "Trivial heap exception.");
            }
            for (int i = Count / 2 - 1; i >= 0; i--)
            {
                SiftDown(i);
            }
        }

        public HuffmanNode2 ExtractMin()
        {
            if (Count < 1)
            {
                throw new MimeCodecException(199, "extract attempted of empty heap");
            }
            HuffmanNode2 result = Nodes[0];
            // The last node moves into the root and sinks into place.
            Nodes[0] = Nodes[Count - 1];
            Count--;
            SiftDown(0);
            return result;
        }

        public void Insert(HuffmanNode2 node)
        {
            if (Count == Nodes.Length)
            {
                throw new MimeCodecException(199, "heap too large");
            }
            Count++;
            int i = Count - 1;
            // Parents heavier than node move down one level until node's slot is found; a parent
            // of equal weight stays where it is.
            while (i > 0 && Nodes[(i - 1) / 2].Weight > node.Weight)
            {
                Nodes[i] = Nodes[(i - 1) / 2];
                i = (i - 1) / 2;
            }
            Nodes[i] = node;
        }

        /// <summary>
        /// Sentinel weight given to missing children in SiftDown.
        /// </summary>
        public static int LargeWeight = 50000000;
    }
}
