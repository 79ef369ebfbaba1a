using Asn1Codec;
using System;

namespace Asn1Codec
{
	/// <summary>
	/// A quick, array-based stack implementation for strings.  It does not
	/// manage growth nearly as well as the generic stack type.
	/// </summary>
	internal sealed class StringStack2
	{
		private string[] items;
		private int capacity;
		private int count;
		/// <summary>
		/// The mark is stored only; no other member here reads or changes it.
		/// </summary>
		private int mark;

		private SysTablesQuery.IndexHolder holder;

		/// <summary>
		/// Creates a new StringStack with the default capacity (16).
		/// </summary>
		public StringStack2() {
			this.holder = new SysTablesQuery.IndexHolder();
			items = new string[16];
			holder.Indexes = new int[16];
			capacity = 16;
			count = 0;
			mark = 0;
		}

		///<summary>
		///Removes all items from the stack.
		///</summary>

		public void Clear() { count = 0; }

		/// <summary>
		/// Pushes a new string on the stack, growing as needed
		/// </summary>
		/// <param name="newval">the string to add</param>
		public void Push( string newval ) {
			// Strings and their counters grow together so each index keeps its paired value.
			if( count == capacity ) {
				// Doubling keeps growth rare: pushes 17 and 33 copy 16 and 32 items.
				capacity *= 2;
				string[] l = new string[capacity];
				Array.Copy( items, 0, l, 0, count );
				items = l;
				int[] n = new int[capacity];
				Array.Copy(holder.Indexes, 0, n ,0, count);
				holder.Indexes = n;
			} 
			items[count] = newval;
			// A reused slot may still hold the counter of a popped string, so it is set back to
			// zero.
			holder.Indexes[count] = 0;
			count++;
		}

		/// <summary>
		/// Removes the topmost object from the stack.
		/// </summary>
		public void Pop() { count--; }

		/// <summary>
		/// Sets the index of the next string to be returned from the 
		/// interator.
		/// </summary>
		/// <param name="newval">the new index</param>
		public void SetMark( int newval ) { mark = newval; }

		/// <summary>
		/// Gets the index of the next string to be returned from the 
		/// iterator.
		/// </summary>
		public int GetMark() { return mark; }

		/// <summary>
		/// Gets the topmost string from the stack.
		/// </summary>
		/// <returns></returns>
		public string Peek() { return (string)items[count-1]; }

		/// <summary>
		/// Gets the string at a particular position within the stack.
		/// </summary>
		/// <param name="loc">the position in the stack to get the string
		/// from</param>
		/// <returns>the string at the stack position</returns>
		public string PeekAt( int loc ) { return ((string)items[loc]); }

		/// <summary>
		/// Sets the int value associated with the string at the top of the stack.
		/// </summary>
		/// <param name="val">the value to set</param>
		public void SetTopValue( int val ) { holder.Indexes[count-1] = val; }

		/// <summary>
		/// Gets the int value associated with the string at the top of the stack.
		/// </summary>
		public int TopValue() { return holder.Indexes[count-1]; }

		/// <summary>
		/// Gets the int value associated with the string at the given index
		/// in the stack.
		/// </summary>
		public int ValueAt( int index ) { return holder.Indexes[index]; }
		/// <summary>
		/// Increments the integer value that is tied to the last string on
		/// the stack.
		/// </summary>
		public void IncrementTop() { holder.Indexes[count-1]++; }

		/// <summary>
		/// Gets the number of items currently on the stack.
		/// </summary>
		public int Depth() { return count; }
	}
}
