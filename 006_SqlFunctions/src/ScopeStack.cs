/*
 * A last-in, first-out object stack kept in an ArrayList, with a count that Push and Pop update
 * together and index access counted from the bottom.
 */
using System.Collections;

namespace SqlFunctions
{
	/// <summary>
	/// A simple object stack backed by an ArrayList.
	/// </summary>
	internal sealed class ScopeStack
	{
        public void Push(object value)
        {
            list.Add(value);
            count++;
        }

        public object Pop()
        {
            object value = list[count - 1];
            list.RemoveAt(count - 1);
            count--;

            return value;
        }

        public int GetCount()
        {
            return count;
        }

        /// <summary>
        /// Reads the top without removing it; on an empty stack the index -1 throws.
        /// </summary>
        public object Peek()
        {
            object value = list[count - 1];

            return value;
        }

        public object GetAt(int index)
        {
            object value = list[index];

            return value;
        }

        /// <summary>
        /// Replaces an existing slot, 0 being the bottom, and leaves the count unchanged; note that
        /// the item comes before the index.
        /// </summary>
        public void SetAt(object item, int index)
        {
            list[index] = item;
        }

        public object ItemAt(int index)
        {
            object value = list[index];

            return value;
        }

		private ArrayList list = new ArrayList();
		private int count = 0;
	}
}
