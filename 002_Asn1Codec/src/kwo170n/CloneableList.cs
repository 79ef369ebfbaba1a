using System;
using System.Collections;
using System.Collections.Generic;


namespace kwo170n
{
		/// <summary>This class is a generic list implementation that can clone its elements.</summary>
		public class CloneableList<T> : IList<T>, IList, ICopyable
		{
			#region Class Declarations
			/// <summary>
			/// The new wrapper adopts the given list object itself through X, not a copy, so
			/// changes made through either one show in both.
			/// </summary>
			public static implicit operator CloneableList<T>(List<T> myList)
			{
				CloneableList<T> result = new CloneableList<T>();
				result.X(myList);
				return result;
			}

			/// <summary>
			/// Returns the backing list itself, so edits to the result change this object; a null
			/// wrapper throws NullReferenceException.
			/// </summary>
			public static implicit operator List<T>(CloneableList<T> myList)
			{
				return myList.S();
			}
			#endregion

			#region Object Methods
			#region Element Specific
			/// <summary>This method will insert an item at a given index position
			/// within the arraylist, at the desired position (index).</summary>
			/// <param name="index">the index where the insert should happen</param>
			/// <param name="insertObj">the object to insert at index</param>
			public void r(int index, T insertObj)
			{
				items.Insert(index, insertObj);
			}

			/// <summary>This method will add each member of a given collection to this object.</summary>
			/// <param name="collection">the collection of objects that should be added to this object.</param>
			public void K(ICollection<T> collection)
			{
				items.AddRange(collection);
			}

			///<summary>This method returns the element at the given index.
			///this function is your basic getter for the internal array of this object.</summary>
			///<param name="index">the index to return.</param>
			///<returns>Element at index location</returns>
			public T u(int index)
			{
				return this[index];
			}

			/// <summary>This method will replace
			/// the value at the appropriate spot with
			/// the given object...</summary>
			/// <param name="index">the element you want to replace</param>
			/// <param name="putObject">the object that you wish to put there</param>
			public void D(int index, T putObject)
			{
				this[index] = putObject;
			}

			///<summary>This method makes a copy of itself and returns the new appropriate clone.
			///Elements that can clone themselves are cloned; all others are added as they are.</summary>
			///<returns>Clone of this itself</returns>
			public object nY()
			{
				// Only elements implementing ICopyable are cloned, and the result of their nY is cast
				// back to T, which throws if it returns another type. All other elements,
				// including nulls, are shared with the copy.
				CloneableList<T> toRet = new CloneableList<T>();
				foreach (T elem in this)
				{
					if (elem is ICopyable)
					{
						toRet.Add((T)((ICopyable)elem).nY());
					} else {
						toRet.Add(elem);
					}
				}
				return toRet;
			}

			///<summary>This method returns the enumeration to use to iterate on this list.
			///Required to satisfy the IList requirements for this object.
			///Required by IList.</summary>
			IEnumerator IEnumerable.GetEnumerator()
			{
				// The enumerator reads by index with no version check. Changing the list during a
				// foreach does not throw: added items are visited and removals shift later items.
				return new CloneableListEnumerator<T>(this);
			}

			///<summary>This method returns the enumeration to use to iterate on this list.
			///Required to satisfy the IList requirements for this object.
			///Required by IList.</summary>
			IEnumerator<T> IEnumerable<T>.GetEnumerator()
			{
				return new CloneableListEnumerator<T>(this);
			}

			public CloneableListEnumerator<T> g()
			{
				return new CloneableListEnumerator<T>(this);
			}

			#endregion // Element Specific

			#region List Specific
			///<summary>The list that holds the elements.</summary>
			private List<T> items = new List<T>();

			/// <summary>
			/// Replaces the backing list with the given object without copying; passing null makes
			/// later calls throw.
			/// </summary>
			public void X(List<T> list)
			{
				items = list;
			}

			public List<T> S()
			{
				return items;
			}

			///<summary>This Item gives the requested index in the array list.
			///This is required to satisfy the IList interface requirement.</summary>
			///<value>This Item gives the requested index in the array list</value>
			public T this[int index]
			{
				get
				{
					return this.items[index];
				}
				set
				{
					this.items[index] = value;
				}
			}

			///<summary>This method returns the number of elements in the list.</summary>
			public int v()
			{
				return this.items.Count;
			}
			#endregion // List Specific

			#region Array List Methodical
			/// <summary>Converts the array list to an array</summary>
			public T[] S(Type targetType)
			{
				// The array length is taken from the current count, so an empty list yields an
				// empty array.
				T[] elemList = new T[this.v()];

				for(int i = 0; i < this.v(); ++i)
				{
					elemList[i] = this.u(i);
				}
				return elemList;
			}

			///<summary>this method returns true if the object can be found in the ArrayList</summary>
			///<param name="value">value to be checked for existance</param>
			///<returns>true if found; false if not</returns>
			public bool Contains(T value)
			{
				return this.items.Contains(value);
			}

			///<summary>This function will clear out the list and remove all elements.</summary>
			public virtual void Clear()
			{
				this.items.Clear();
			}

			///<summary>This method returns the index of Element in the list</summary>
			///<param name="value">value to return the index for</param>
			///<returns>index of the value, or -1 if it is not found</returns>
			public int IndexOf(T value)
			{
				return this.items.IndexOf(value);
			}

			///<summary>This method returns the current count of elemets in the list</summary>
			///<value>the number of elements in the list</value>
			public int Count
			{
				get { return this.v(); }
			}

			///<summary>This method removes from the list, the item at loc.</summary>
			/// <param name="loc">location of the item to be removed.</param>
			///<returns>void</returns>
			public void RemoveAt(int loc)
			{
				this.items.RemoveAt(loc);
			}

			///<summary>This method will copy the contents of this (array list) to the Target array.</summary>
			///<param name="targetArray">array to write our array to</param>
			///<param name="index">the ndex to start the copy at</param>
			///<returns>void</returns>
			public void CopyTo(T[] targetArray, int index)
			{
				this.items.CopyTo(targetArray, index);
			}
			#endregion // Array List Methodical

			#region Explicit IList Implementation
			/// <summary>
			/// The non-generic members forward to the backing List&lt;T&gt;, so adding or inserting
			/// an object of the wrong type throws ArgumentException.
			/// </summary>
			bool System.Collections.IList.IsReadOnly
			{ get { return ((IList)items).IsReadOnly; } }
			bool System.Collections.IList.IsFixedSize
			{ get { return ((IList)items).IsFixedSize; } }
			object System.Collections.IList.this[int i]
			{
				get { return ((IList)items)[i]; }
				set { ((IList)items)[i] = value; }
			}

			void System.Collections.IList.Remove(object o)
			{
				((IList)items).Remove(o);
			}
			void System.Collections.IList.Insert(int i, object o)
			{
				((IList)items).Insert(i, o);
			}
			int System.Collections.IList.IndexOf(object o)
			{
				return ((IList)items).IndexOf(o);
			}
			bool System.Collections.IList.Contains(object o)
			{
				return ((IList)items).Contains(o);
			}
			int System.Collections.IList.Add(object o)
			{
				return ((IList)items).Add(o);
			}

			void System.Collections.ICollection.CopyTo(Array a, int i)
			{
				((ICollection)items).CopyTo(a, i);
			}
			bool System.Collections.ICollection.IsSynchronized
			{ get { return ((ICollection)items).IsSynchronized; } }
			object System.Collections.ICollection.SyncRoot
			{ get { return ((ICollection)items).SyncRoot; } }

			bool System.Collections.Generic.ICollection<T>.IsReadOnly
			{ get { return ((ICollection<T>)items).IsReadOnly; } }
			#endregion

			#region Generic List methods
			public void Add(T item)
			{
				items.Add(item);
			}
			public void Insert(int idx, T item)
			{
				items.Insert(idx, item);
			}
			public bool Remove(T item)
			{
				return items.Remove(item);
			}
			/// <summary>
			/// Sorts in place with List&lt;T&gt;.Sort, which is not stable: equal elements may
			/// change order.
			/// </summary>
			public void C(Comparison<T> cmpFx)
			{
				items.Sort(cmpFx);
			}
			#endregion
			#endregion
		}

		public class CloneableListEnumerator<T> : IEnumerator<T>
		{
			private CloneableList<T> source;
			private int position;
			private T currentItem;

			/// <summary>
			/// Position starts at -1 so the first MoveNext lands on index 0; Current before that
			/// returns default(T).
			/// </summary>
			public CloneableListEnumerator(CloneableList<T> list)
			{
				source = list;
				position = -1;
				currentItem = default(T);
			}

			/// <summary>
			/// Past the end, position keeps growing on each call and Current keeps the last item
			/// read.
			/// </summary>
			public bool MoveNext()
			{
				position++;
				if (position >= source.v())
				{
					return false;
				}
				currentItem = source[position];
				return true;
			}

			/// <summary>
			/// Current is not cleared here and keeps its last value until the next MoveNext.
			/// </summary>
			public void Reset()
			{
				position = -1;
			}

			void System.IDisposable.Dispose()
			{
			}

			public T Current 
			{
				get { return currentItem; }
			}

			public T i
			{
				get { return currentItem; }
			}

			object System.Collections.IEnumerator.Current
			{
				get { return this.Current; }
			}
		}
}
