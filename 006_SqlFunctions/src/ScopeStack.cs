using System.Collections;

namespace SqlFunctions
{
	/// <summary>
	/// A simple object stack backed by an ArrayList.
	/// </summary>
	internal sealed class ScopeStack
	{
        /// <summary>
        /// count always equals list.Count, because Push and Pop change both together.
        /// </summary>
        public void Push(object value)
        {
            list.Add(value);
            count++;
        }

        /// <summary>
        /// On an empty stack, Pop and Peek throw ArgumentOutOfRangeException because the index is
        /// -1.
        /// </summary>
        public object Pop()
        {
            object value = list[count - 1];
            list.RemoveAt(count - 1);
            count--;

            object v = value;
            return v;
        }

        public int GetCount()
        {
            int v = count;
            return v;
        }

        public object Peek()
        {
            object value = list[count - 1];

            object v = value;
            return v;
        }

        /// <summary>
        /// GetAt and ItemAt index from the bottom: index 0 is the first item pushed.
        /// </summary>
        public object GetAt(int index)
        {
            object value = list[index];

            object v = value;
            return v;
        }

        public void SetAt(object item, int index)
        {
            list[index] = item;
        }

        public object ItemAt(int index)
        {
            object value = list[index];

            object v = value;
            return v;
        }

		private ArrayList list = new ArrayList();
		private int count = 0;
	}
}
