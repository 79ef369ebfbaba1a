namespace Asn1Codec
{
	using System;
	using System.Collections;
	using System.Text;
	using MelmeTro;
	using EvdeFen.Functions;
	/// <summary>
	/// An ArrayList used as a stack and list. The end of the list is the top of the stack.
	/// </summary>
	public partial class ObjectStack2 : ArrayList {
		public ObjectStack2() {
		}

		public ObjectStack2(System.Collections.ICollection c) : base(c) {
		}

		public ObjectStack2(int c) : base(c) {
		}

		public int GetCount() {
			return Count;
		}

		/// <summary>
		/// Shrinking drops items from the end. Growing pads with nulls until Count equals c.
		/// </summary>
		public void Resize(int c) {
			if (c < Count) {
				((ArrayList)this).RemoveRange(c, Count - c);
				return;
			}

			while (c > Count) {
				SIGN.AddToList<ArrayList, object>((ArrayList)this, null, 363, 'Ž');
			}
		}
		
		/// <summary>
		/// Argument order is item then index. InsertAt takes index then item and forwards here.
		/// </summary>
		public virtual void InsertItem(object c, int d) {
			LEFT.InsertOrReplace<ArrayList, object>((ArrayList)this, d, c, 959, 'ο');
		}
		
		public virtual void Push(object c) {
			SIGN.AddToList<ArrayList, object>((ArrayList)this, c, 690, 'ʤ');
		}
		
		public virtual void AppendCollection(System.Collections.ICollection c) {
			HashSeedDeriver.AppendCollectionRange<ICollection, ArrayList>((ArrayList)this, c, 465, 422);
		}

		public virtual void InsertAt(int c, object d) {
			InsertItem(d, c);
		}

		/// <summary>
		/// Forwards with the arguments swapped to match PlaceItem's (item, index) order.
		/// </summary>
		public virtual void PlaceAt(int i, object o) {
			this.PlaceItem(o, i);
		}
		
		/// <summary>
		/// Sets the item at the index, as every caller means (PlaceAt, the info's value trimming,
		/// the row writers); InsertItem is the insert.
		/// </summary>
		public virtual void PlaceItem(object c, int d) {
			((ArrayList)this)[d] = c;
		}

		// 
		// Since J# does not allow adding and removing element from an array, we added these methods 
		// to ease these process to help us create a List.
		//
		public object Pop() {
			// Throws a plain Exception on an empty list. Otherwise it returns the last item and
			// leaves it in the list.
			if (((ArrayList)this).Count == 0) {
				throw new Exception();
			}
			return ((ArrayList)this)[Count - 1];
		}
		
		public bool IsEmpty() {
			return Count == 0;
		}
		
		public object GetAt(int c) {
			return ((ArrayList)this)[c];
		}
		
		public object ReadAt(int index) {
			return ((ArrayList)this)[index];
		}
		
		public virtual bool RemoveItem(object e) {
			// Removes only the first match by Equals. Returns false when there is none.
			bool ret = ((ArrayList)this).IndexOf(e) != -1;
			if (ret) {
				((ArrayList)this).RemoveAt(((ArrayList)this).IndexOf(e));
			}
			return ret;
		}

		internal virtual void DeleteAt(int c) {
			((ArrayList)this).RemoveAt(c);
		}
		//  to avoid ambiguous methods
		public ArrayListEnumerator CreateCursor() {
			return new ArrayListEnumerator((ArrayList)this);
		}
		
		// 
		// toString just like java version
		public override string ToString() {
			// Formats items as "[a, b]". A null item shows as an empty string, because
			// concatenating with "" turns null into "".
			StringBuilder s = new StringBuilder();
			s.Append('[');
			for (int i = 0; i < Count; ++i) {
				if (i > 0) MelmeTro.Formatters.json_count.AppendText<String, StringBuilder>(s, ", ", 879, 803);
				MelmeTro.Formatters.json_count.AppendText<String, StringBuilder>(s, ((ArrayList)this)[i] + "", 589, 513);
			}
			s.Append(']');
			return s.ToString();
		}
		
		// 
		//  since clone of Java returns Object, I feel this should be fine
		public override object Clone() {
			// A shallow copy. The new list holds the same item references.
			return new ObjectStack2(this);
		}
	} // end of ObjectStack2

	/// <summary>
	/// A typed version of ObjectStack2. Items are stored as object and cast back to T when read.
	/// </summary>
	public class TypedStack<T> : ArrayList {
		//
		// default constructor
		//
		public TypedStack() {
		}
		
		//
		// constructor with another list
		//
		public TypedStack(System.Collections.ICollection c) : base(c) {
		}

		//
		// constructor with initial capacity
		//
		public TypedStack(int c) : base(c) {
		}

		//
		// returns the number of items in stock (== Count)
		//
		public int GetCount() {
			return Count;
		}

		//
		// sets the number of items. If the number is greater than
		// the number of items, than fill with null;
		//
		public void Resize(int c) {
			// Shrinking trims from the end. Growing pads with nulls, which a later cast to a value
			// type T cannot unbox.
			if (c < Count) {
				((ArrayList)this).RemoveRange(c, Count - c);
				return;
			}

			while (c > Count) {
				SIGN.AddToList<ArrayList, object>((ArrayList)this, null, 718, '˘');
			}
		}

		//
		// inserts item in index
		//
		public virtual void InsertItem(T c, int d) {
			LEFT.InsertOrReplace<ArrayList, object>((ArrayList)this, d, (object)c, 461, 'Ǎ');
		}

		//
		// adds an item at the end of the list
		//
		public virtual void Push(T c) {
			SIGN.AddToList<ArrayList, object>((ArrayList)this, (object)c, 647, 'ʑ');
		}

		//
		// adds a collection of items at the end of the list
		//
		public virtual void AppendCollection(System.Collections.ICollection c) {
			HashSeedDeriver.AppendCollectionRange<ICollection, ArrayList>((ArrayList)this, c, 765, 650);
		}

		//
		// same as InsertItem(d, c)
		//
		public virtual void InsertAt(int c, T d) {
			this.InsertItem(d, c);
		}
		
		//
		// same as InsertItem(c, d);
		//
		public virtual void InsertItemAt(T c, int d) {
			LEFT.InsertOrReplace<ArrayList, object>((ArrayList)this, d, (object)c, 705, 'ˀ');
		}

		// 
		// Since J# does not allow adding and removing element from an array, we added these methods 
		// to ease these process to help us create a List.
		//
		// returns the last item in the list
		// throws an exception if empty
		public T Pop() {
			if (((ArrayList)this).Count == 0) {
				throw new Exception();
			}
			// Reads the top item without removing it. Throws when the list is empty.
			T ret = (T) ((ArrayList)this)[Count - 1];
			return ret;
		}
		
		// 
		// returns true if the list contains no items
		public bool IsEmpty() {
			return Count == 0;
		}
		
		//
		// casts the item at the specified index
		//
		public T GetAt(int c) {
			return (T) ((ArrayList)this)[c];
		}

		public T ReadAt(int c) {
			return (T) ((ArrayList)this)[c];
		}

		//
		// remove an item by using the same method.
		//
		public virtual bool RemoveItem(T c) {
			bool ret = ((ArrayList)this).IndexOf(c) != -1;
			if (ret) {
				((ArrayList)this).RemoveAt(((ArrayList)this).IndexOf(c));
			}
			return ret;
		}

		public virtual void DeleteAt(int c) {
			((ArrayList)this).RemoveAt(c);
		}

		// 
		//  to avoid ambiguous methods
		public ArrayListEnumerator CreateCursor() {
			return new ArrayListEnumerator((ArrayList)this);
		}
		
		// 
		// toString just like java version
		public override string ToString() {
			StringBuilder s = new StringBuilder();
			s.Append('[');
			for (int i = 0; i < Count; ++i) {
				if (i > 0) MelmeTro.Formatters.json_count.AppendText<String, StringBuilder>(s, ", ", 630, 570);
				MelmeTro.Formatters.json_count.AppendText<String, StringBuilder>(s, ((ArrayList)this)[i] + "", 1019, 951);
			}
			s.Append(']');
			return s.ToString();
		}
		
		// 
		//  clone of Java implemenation
		public override object Clone() {
			return new TypedStack<T>(this);
		}
		
		//  removes an element at given index
		//  and returns.
		public T PopAt(int c) {
			// The item is read before the delete, so the returned value is the one that was at
			// index c.
			T ret = this.ReadAt(c);
			DeleteAt(c);
			return ret;
		}
	} // end of TypedStack<T>

	sealed class EndOfSequenceException : Exception {
		internal EndOfSequenceException() : base("No more elements.") {
		}
	}

	/// <summary>
	/// A one-way cursor over an ArrayList. It checks Count on each call, so items added while
	/// reading are still reached.
	/// </summary>
	public partial class ArrayListEnumerator {
		private ArrayList list;
		internal int offset;
		internal bool hasCurrent;
		internal bool isClosed;
		
		private ProviderLimits.ValueHolder position = new ProviderLimits.ValueHolder();
		
		internal ArrayListEnumerator() {
			position.Value = 0;
			this.list = null;
		}

		internal ArrayListEnumerator(ArrayList c) {
			position.Value = 0;
			this.list = c;
		}

		public virtual object Next() {
			// A null list is treated as empty, so Next throws EndOfSequenceException instead of a
			// NullReferenceException.
			if (list == null || position.Value >= ColumnVisitor.CountItems<ArrayList>(list, 'ȝ', 'ɲ')) {
				throw new EndOfSequenceException();
			}
			// Post-increment returns the current item and then moves to the next.
			return list[position.Value++];
		}


		public virtual bool HasNext() {
			if (list != null && position.Value < ColumnVisitor.CountItems<ArrayList>(list, '̧', '͈')) {
				return true;
			}
			return false;
		}
	} // end of ArrayListEnumerator
}
