/*
 * A last-in, first-out stack of T kept in an ArrayList, with a count that Push and Pop update
 * together.
 */
using System.Collections;

namespace SqlFunctions
{
	/// <summary>
	/// A simple typed stack backed by an ArrayList.
	/// </summary>
	internal class GenericStack<T>
	{
        public void Push(T value)
        {
            list.Add(value);
            count++;
        }

        /// <summary>
        /// On an empty stack the index is -1 and the ArrayList indexer throws.
        /// </summary>
        public T Pop()
        {
            T value = (T)list[count - 1];
            list.RemoveAt(count - 1);
            count--;

            return value;
        }

        public int GetCount()
        {
            return count;
        }

		private ArrayList list = new ArrayList();
		private int count = 0;
	}
}
