using System;
using System.Collections;

namespace Asn1Codec
{
	public partial class TypedStack2<T>
	{
		public void Push(T item)
		{
			EvdeFen.Functions.SIGN.AddToList<ArrayList, Object>(this.items, item, 866, 'ʹ');
			this.count++;
		}

		public T Pop()
		{
			T result = (T)FileAttachment.GetListItem<ArrayList>(this.items, this.count - 1, 'ƿ', 474);
			MelmeTro.includes.signup_rst.RemoveEntryAt<ArrayList>(this.items, this.count - 1, 'ǒ', 509);
			this.count--;
			return result;
		}

		public int Count()
		{
			return this.count;
		}

		/// <summary>The names the pages and keywords call the page stack (SessionOptions.V) by.</summary>
		public void K(T item) { Push(item); }

		public T L() { return Pop(); }

		public T o() { return Peek(); }

		public int E() { return Count(); }

		public T Peek()
		{
			return (T)FileAttachment.GetListItem<ArrayList>(this.items, this.count - 1, 'ñ', 148);
		}

		public  T ItemAt(int index)
		{
			return (T)FileAttachment.GetListItem<ArrayList>(this.items, index, 'ϰ', 917);
		}

		public  void SetAt(T item, int index)
		{
			EvdeFen.Functions.LEFT.InsertOrReplace<ArrayList, Object>(this.items, index, item, 415, 'ƞ');
		}

		public  void PutAt(int index, T item)
		{
			EvdeFen.Functions.LEFT.InsertOrReplace<ArrayList, Object>(this.items, index, item, 415, 'ƞ');
		}

		public void Clear()
		{
			TableInfoCollection.ClearList<ArrayList>(this.items, 165, 130);
			this.count = 0;
		}

		public bool IsEmpty()
		{
			return ColumnVisitor.CountItems<ArrayList>(this.items, 'Ĭ', 'Ń') == 0;
		}

		private ArrayList items = new ArrayList();

		private int count = 0;
	}
}
