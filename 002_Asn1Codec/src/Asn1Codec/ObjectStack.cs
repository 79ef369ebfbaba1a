using System;
using EvdeFen.Functions;

namespace Asn1Codec
{
	/// <summary>
	/// Last-in, first-out stack over a list; the top is the last list element.
	/// </summary>
	internal sealed class ObjectStack
	{
		public const int EmptyErrorCode = 3501;
		public void Push(object d)
		{
			SIGN.AddToList<System.Collections.ArrayList, object>(items, d, 3, '\u0015');
		}

		public object Pop()
		{
			bool flag = this.IsEmpty();
			if (flag)
			{
				// Pop and Peek throw on an empty stack instead of returning null, since null can
				// be a pushed value.
				throw new OpmlException(EmptyErrorCode, "Stack is empty.");
			}
			object result = items.PeekItem(this.Count() - 1);
			items.RemoveAtIndex(this.Count() - 1);
			return result;
		}

		public object Peek()
		{
			bool flag = this.IsEmpty();
			if (flag)
			{
				throw new OpmlException(EmptyErrorCode, "Stack is empty.");
			}
			return items.PeekItem(this.Count() - 1);
		}

		public int Count()
		{
			return items.GetCount();
		}

		public bool IsEmpty()
		{
			return this.Count() == 0;
		}

		public void Clear()
		{
			TableInfoCollection.ClearList<System.Collections.ArrayList>(items, 733, 762);
		}

		/// <summary>
		/// Depth 0 is the top; 1 is the item below it. No bounds check, so a depth at or past Count
		/// reads outside the list.
		/// </summary>
		public object PeekAt(int d)
		{
			return items.PeekItem(this.Count() - d - 1);
		}

		private EntryList items = new EntryList();

		internal sealed class Record
		{
			internal Record()
			{
			}

			internal string label;

			internal int width;

			internal int height;

			internal int depth;

			internal int order;

			internal long timestamp;

			internal bool isEnabled;

			internal bool isHidden;

			internal bool isLocked;

			internal byte[] data;

			internal string description;

			internal int priority;

			internal int index;
		}
	}
}
