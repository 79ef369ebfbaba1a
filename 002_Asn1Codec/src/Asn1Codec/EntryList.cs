using System;
using System.Collections;
using System.IO;
using System.Text;

namespace Asn1Codec
{
	internal class EntryList : ArrayList
	{
		public EntryList()
		{	// cstor
		}

		public EntryList(ICollection collection)
		: base(collection)
		{	// cstor
		}

		public EntryList(int capacity)
		: base(capacity)
		{	// cstor
		}

		internal int GetCount()
		{	return Count;
		}

		internal void TruncateTo(int size)
		{	if (size < Count)
			{	RemoveRange(size, Count - size);
			}else
			{	while(size > Count)
				{	Add(null);
				}
			}
		}

		internal virtual void InsertItemAt(Object item,int index)
		{	Insert(index,item);
		}

		internal virtual void AddItem(Object item)
		{	Add(item);
		}

		internal virtual void AddAll(ICollection items)
		{	AddRange(items);
		}

		internal virtual void InsertEntry(int index,Object item)
		{	InsertItemAt(item,index);
		}

		internal virtual void InsertAtIndex(Object item,int index)
		{	Insert(index,item);
		}

		internal Object GetLastItem()
		{	if(Count==0)
			{	throw new Exception();
			}
			return this[Count-1];
		}

		internal Boolean IsEmpty()
		{	return Count==0;
		}

		internal Object GetItem(int index)
		{	return this[index];
		}

		internal Object PeekItem(int index)
		{	return this[index];
		}

		internal virtual Boolean RemoveItemIfPresent(Object item)
		{	int index = IndexOf(item);
			Boolean found = index != -1;
			if (found)
			{	RemoveAt(IndexOf(item));
			}
			return found;
		}

		internal virtual void RemoveAtIndex(int index)
		{	RemoveAt(index);
		}

		public override String ToString()
		{	StringBuilder sb = new StringBuilder();
			sb.Append("[");
			for (Int32 x = 0; x < this.Count; x++)
			{	if (x > 0)
				{	sb.Append(", ");
				}
				sb.Append(Convert.ToString(this.GetItem(x)));
			}
			sb.Append("]");
			return sb.ToString();
		}
	  
		public override Object Clone()
		{	return new EntryList(this);
		}
	}
}
