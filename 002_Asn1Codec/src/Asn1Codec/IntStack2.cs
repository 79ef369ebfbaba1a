using Asn1Codec;
using System;

namespace Asn1Codec
{
	/// <summary>
	/// An implementation of a stack holding ints.
	/// </summary>
	internal sealed class IntStack2
	{
		//storage
		private int capacity;
		private HeaderParser.BufferSlot slot;


		/// <summary>
		/// Creates a new stack.
		/// </summary>
		public IntStack2() {
			slot.indices = new int[16];
			capacity = 16;
			// The backing array and the capacity field start together at 16 and must stay equal in
			// length.
			slot.count = 0;
		}

		/// <summary>
		/// Old values stay in the array and are overwritten by later pushes.
		/// </summary>
		public void Reset() { slot.count = 0; }

		/// <summary>
		/// Adds an integer to the top of the stack; growing
		/// as needed.
		/// </summary>
		/// <param name="newval">the int to push</param>
		public void Push( int newval ) {
			slot.indices[slot.count++] = newval;
			// The stack grows as soon as it fills, so the next Push always has a free slot; 16
			// items leads to 32.
			if( slot.count == capacity ) {
				capacity *= 2;
				int[] node = new int[capacity];
				Array.Copy( slot.indices, 0, node, 0, slot.count );
				slot.indices = node;
			}
		}

		/// <summary>
		/// Removes an integer from the top of the stack.
		/// </summary>
		/// <returns>the int popped</returns>
		public int Pop() { return slot.indices[--slot.count]; }

		/// <summary>
		/// Gets the integer at the top of the stack.
		/// </summary>
		/// <returns></returns>
		public int Peek() { return slot.indices[slot.count-1]; }
		/// <summary>
		/// Returns the current size of the stack.
		/// </summary>
		/// <returns></returns>
		public int Size() { return slot.count; }
	}
}
