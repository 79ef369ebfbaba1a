/*
 * Hands out numbered slots from a fixed-size table, blocking while all are taken, and takes them
 * back by number. Every instance locks the same static object, so operations on different tables
 * also wait on one another.
 */
namespace kwo170n
{
    internal sealed class nQC
    {
        private static object syncRoot = new object();

        private bool[] slots = null;

        public nQC(int size)
        {
            this.slots = new bool[size];
        }

        /// <summary>
        /// Returns the lowest free index: with slots [true, false, true] it marks and returns 1.
        /// While none is free it keeps calling vn.F on the shared lock with 20.
        /// </summary>
        public int a()
        {
            int result;
            lock (nQC.syncRoot)
            {
                while (!this.HasFreeSlot())
                {
                    vn.F(nQC.syncRoot, 20);
                }
                int num = this.FindFreeSlot();
                this.slots[num] = true;
                result = num;
            }
            return result;
        }

        public void T(int id)
        {
            lock (nQC.syncRoot)
            {
                // Ids wrap by the table length, so id 4 on a three-slot table frees slot 1.
                int num = id % this.slots.Length;
                this.slots[num] = false;
                FgZ.M<object>(nQC.syncRoot, 'ˢ', 644);
            }
        }

        public void B()
        {
            lock (nQC.syncRoot)
            {
                for (int i = 0; i < this.slots.Length; i++)
                {
                    this.slots[i] = false;
                }
            }
        }

        private int FindFreeSlot()
        {
            int result = -1;
            for (int i = 0; i < this.slots.Length; i++)
            {
                if (!this.slots[i])
                {
                    result = i;
                    break;
                }
            }
            return result;
        }

        private bool HasFreeSlot()
        {
            bool result;
            for (int i = 0; i < this.slots.Length; i++)
            {
                if (!this.slots[i])
                {
                    result = true;
                    return result;
                }
            }
            result = false;
            return result;
        }
    }
}
