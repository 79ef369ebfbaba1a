using System.Collections.Generic;

namespace kwo170n
{

    /// <summary>
    /// Stack Class
    /// </summary>
    /// <typeparam name="T"></typeparam>
    internal sealed class ItemStack<T>
    {
        /// <summary>
        /// List Object for internal Use - Not accessable Outside of the Class
        /// </summary>
        private List<T> items;

        public ItemStack()
        {
            this.items = new List<T>();
        }

        /// <summary>
        /// Standard Add Method
        /// </summary>
        /// <param name="item">Item to add to the Stack</param>
        public void Add(T item)
        {
            this.items.Add(item);
        }

        /// <summary>
        /// Adds all items of another stack.
        /// </summary>
        /// <param name="other">Stack whose items are added.</param>
        public void AddAll(ItemStack<T> other)
        {
            for (int i = 0; i < other.Count(); i++)
            {
                this.Add(other.Get(i));
            }
        }

        /// <summary>
        /// Checker to tell if a given chunk is on the list or not.
        /// </summary>
        /// <param name="item">Object for Reference.</param>
        /// <returns>True if it exists in the list, false otherwise.</returns>
        public bool Contains(T item)
        {
            bool found = this.items.Contains(item);
            return found;
        }

        /// <summary>
        /// Standard Index Method
        /// </summary>
        /// <param name="index">Index of item to get.</param>
        /// <returns>An item from the Stack</returns>
        public T Get(int index)
        {
            T item = this.items[index];
            return item;
        }

        /// <summary>
        /// Set an Index in the List.
        /// </summary>
        /// <param name="index">Index to Set</param>
        /// <param name="item">Item to set to.</param>
        public void Set(int index, T item)
        {
            this.items[index] = item;
        }

        /// <summary>
        /// Size Method for the Stack
        /// </summary>
        /// <returns>Number of Items in the Stack</returns>
        public int Count()
        {
            int count = this.items.Count;
            return count;
        }

        /// <summary>
        /// The Pad Slots Method. keeps the list at a fixed size automatically
        /// so that adding items won't disrupt indexing.
        /// </summary>
        /// <param name="s">Size of the list.</param>
        public void PadSlots(int s)
        {
            int size = Count();
            if (size < s)
            {
                for (int i = size; i < s; i++)
                {
                    this.Add(default(T));
                }
            }
            else if (size > s)
            {
                for (int i = size; i > s; i--)
                {
                    this.RemoveAt(i - 1);
                }
            }
        }

        /// <summary>
        /// Clear the Stack
        /// </summary>
        public void Clear()
        {
            this.items.Clear();
        }

        /// <summary>
        /// Checks against the size of the internal list.
        /// </summary>
        /// <returns>True if the list is empty, otherwise false</returns>
        public bool IsEmpty()
        {
            bool empty = this.items.Count == 0;
            return empty;
        }

        /// <summary>
        /// Check the top of the stack without removing it
        /// </summary>
        /// <returns>The item at the top of the stack</returns>
        public T Peek()
        {
            T item;
            if (Count() == 0)
            {
                throw new System.Exception();
            }
            item = this.items[Count() - 1];
            return item;
        }

        /// <summary>
        /// Remove an item from the List at a given index.
        /// </summary>
        /// <param name="index">Index to remove the item from.</param>
        public void RemoveAt(int index)
        {
            this.items.RemoveAt(index);
        }

        /// <summary>
        /// Inserts an item into the list at a specific index.  Pushes everything
        /// after the item at that index down one slot.
        /// </summary>
        /// <param name="item">Item to Insert</param>
        /// <param name="index">Index to Insert at</param>
        public void Insert(T item, int index)
        {
            this.items.Insert(index, item);
        }
    }
}
