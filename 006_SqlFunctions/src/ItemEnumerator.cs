using System;
using System.Collections;
using System.Collections.Generic;

namespace SqlFunctions
{
	/// <summary>
	/// Enumerator for Collections.
	/// </summary>
	public class ItemEnumerator<T> : IEnumerator<T>
	{
		private ExpressionList<T> coll;
		private int currIndex;
        private T curr;

		/// <summary>
		/// Creates the Enumerator for the specified collection.
		/// </summary>
		/// <param name="coll">The collection of objects to enumerate.</param>
		public ItemEnumerator(ExpressionList<T> coll)
		{
			this.coll = coll;
			// Starts before the first item, so the first MoveNext moves to index 0.
			this.currIndex = -1;
			this.curr = default(T);
		}

		/// <summary>
		/// Moves the enumerator to the next item in the list.
		/// </summary>
		/// <returns><b>true</b> if the enumerator can move to the next item; <b>false</b> otherwise.</returns>
		public bool MoveNext()
		{
			bool v;

			this.currIndex++;

			// Count is read again on every call rather than cached.
			if (this.currIndex >= this.coll.GetCount())
			{
				v = false;
			}
			else
			{
				this.curr = this.coll[this.currIndex];
				v = true;
			}

			return v;
		}

		/// <summary>
		/// Resets the enumerator back to the first object in the list.
		/// </summary>
		public void Reset()
		{
			// This does not clear curr. Current keeps returning the last item until MoveNext runs
			// again.
			this.currIndex = -1;
		}

        public void Dispose()
        {
        }

        /// <summary>
        /// The current item in the list.
        /// </summary>
        public T Current
        {
            get
            {
                // Returns default(T) before the first MoveNext. After MoveNext returns false, it
                // still returns the last item reached.
                return this.curr;
            }
        }

        /// <summary>
        /// The current item in the list.
        /// </summary>
        object IEnumerator.Current
        {
            get
            {
                object v = this.Current;
                return v;
            }
        }
	}
}
