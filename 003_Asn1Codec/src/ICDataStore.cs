using System;
using System.Collections;
using System.Xml.Schema;
using System.Net.NetworkInformation;
using System.Reflection.Emit;
using System.Security;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.IO.Compression;
using System.Web.Caching;
using System.Net.Mail;
using System.Security.Principal;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Net.Security;
using System.Web;
using System.Xml.Serialization;
using System.Runtime.CompilerServices;

namespace Asn1Codec
{
	/// <summary>
	/// A stack of ints backed by a growable int array.
	/// </summary>
	internal sealed class IntStack
	{
		/// <summary>
		/// Values, Count and Position on this state object hold the backing array, the number of
		/// items in use and the array length; Position is kept equal to Values.Length.
		/// </summary>
		private CryptoStreamProcessor.CipherState state;

		/// <summary>
		/// Only the count is reset; the old values stay in the array and are overwritten by later
		/// pushes.
		/// </summary>
		public void Clear()
		{
			int o = 0;
			this.state.Count = o;
		}

		/// <summary>
		/// The item is stored first and the array grows afterwards once it is full, so there is
		/// always one free slot for the next push. With 16 slots, the 16th push makes Count 16 and
		/// the array grows to 32.
		/// </summary>
		public void Push(int s)
		{
			checked
			{
				int[] array = this.state.Values;
				int num2 = unchecked(this.state.Count++);
				array[num2] = s;
				bool flag = this.state.Count == this.state.Position;
				if (flag)
				{
					// In a checked block, doubling past int.MaxValue throws OverflowException
					// instead of wrapping to a negative size.
					int i = this.state.Position * 2;
					this.state.Position = i;
					int[] array2 = new int[this.state.Position];
					Array.Copy(this.state.Values, 0, array2, 0, this.state.Count);
					this.state.Values = array2;
				}
			}
		}

		/// <summary>
		/// There is no empty check: popping with Count at 0 sets Count to -1 and then throws
		/// IndexOutOfRangeException, which leaves the stack unusable until Clear.
		/// </summary>
		public int Pop()
		{
			int[] array = this.state.Values;
			int num = checked(this.state.Count - 1);
			this.state.Count = num;
			int num3 = array[num];
			return num3;
		}

		public int Peek()
		{
			int num = this.state.Values[checked(unchecked(this.state.Count) - 1)];
			return num;
		}

		public int Count()
		{
			int num = this.state.Count;
			return num;
		}

		public IntStack()
		{
			this.state = new CryptoStreamProcessor.CipherState();
			this.state.Values = new int[16];
			this.state.Position = 16;
			this.state.Count = 0;
		}

		internal sealed class ParseState
		{
			internal bool Ready;
			internal ByteBuffer2 Head;
			internal ByteBuffer2 Tail;
			internal bool IsClosed;
			internal StreamAdapter Left;
			internal StreamAdapter Right;
			internal ByteBuffer2 Root;
			internal int Length;
			internal ByteBuffer2 Next;
			internal PacketForwarder Options;
			internal bool IsEnabled;
			internal bool Strict;
			internal int Depth;
			internal bool Quiet;
			internal IDocumentWriter Handler;

			internal ParseState()
			{
			}
		}
	}

	/// <summary>
	/// A stack of strings + ints. Maintains order inwardly in array: Strings start at 0.
	/// </summary>
	internal sealed class StringStack
	{
		private string[] items;
		private int[] counts;
		private int count;
		private int mark;
		private Support.ParseState state;

		public void Clear()
		{
			this.count = 0;
		}

		/// <summary>
		/// This grows before storing, unlike IntStack, so a full array is only doubled when another
		/// string actually arrives. items and counts are always grown together so that the same
		/// index refers to one entry in both.
		/// </summary>
		public void Push(string s)
		{
			bool flag = this.count == this.state.k;
			if (flag)
			{
				checked
				{
					int num = this.state.k * 2;
					this.state.k = num;
					string[] array = new string[this.state.k];
					Array.Copy(this.items, 0, array, 0, this.count);
					this.items = array;
					int[] array2 = new int[this.state.k];
					Array.Copy(this.counts, 0, array2, 0, this.count);
					this.counts = array2;
				}
			}
			this.items[this.count] = s;
			checked
			{
				// Each new entry starts with a counter of zero, even in a slot reused after Pop or
				// Clear.
				this.counts[this.count] = 0;
				this.count++;
			}
		}

		/// <summary>
		/// There is no empty check; Pop on an empty stack makes count -1, and later Peek or Push
		/// calls then fail on index -1.
		/// </summary>
		public void Pop()
		{
			this.count--;
		}

		/// <summary>
		/// The mark is a single value for the whole stack; Push, Pop and Clear never change it.
		/// </summary>
		public void SetMark(int s)
		{
			this.mark = s;
		}

		public int GetMark()
		{
			int num = this.mark;
			return num;
		}

		public string Peek()
		{
			string text = this.items[this.count - 1];
			return text;
		}

		/// <summary>
		/// x indexes from the bottom (0) and is not checked against count, so slots above the top
		/// can still return strings that were popped.
		/// </summary>
		public string ItemAt(int x)
		{
			string text = this.items[x];
			return text;
		}

		public void SetTopCount(int i)
		{
			this.counts[this.count - 1] = i;
		}

		public int TopCount()
		{
			int num = this.counts[this.count - 1];
			return num;
		}

		public int CountAt(int i)
		{
			int num = this.counts[i];
			return num;
		}

		public void IncrementTopCount()
		{
			int[] counts = this.counts;
			int num = this.count - 1;
			int num2 = counts[num];
			checked
			{
				counts[num] = unchecked(num2 + 1);
			}
		}

		public int Count()
		{
			int num = this.count;
			return num;
		}

		public StringStack()
		{
			this.state = new Support.ParseState();
			this.items = new string[16];
			this.counts = new int[16];
			this.state.k = 16;
			this.count = 0;
			this.mark = 0;
		}
	}

	/// <summary>
	/// A growable buffer of characters.
	/// </summary>
	internal sealed class CharBuffer
	{
		/// <summary>
		/// Creates a new StringBuffer 
		/// </summary>
		///
		///
		public CharBuffer() : this(16) { }
		/// <summary> The actual buffer
		///
		/// </summary>
		private char[] buffer = null;
		/// <summary>size is where the next character will be stored.
		/// </summary>
		private int size = 0;
		/// <summary> Current array capacity
		/// </summary>
		private int capacity = 0;
		/// <summary> Creates a StringBuffer with initCapacity initial capacity.
		/// </summary>
		/// <param name="int">initCapacity
		/// </param>
		public CharBuffer(int initCapacity)
		{
			buffer = new char[initCapacity];
			capacity = initCapacity;
		}
		/// <summary> Double the buffer size
		/// </summary>
		private void expand()
		{
			// Doubling an int near its limit wraps to a negative number; it is then clamped to
			// int.MaxValue so the allocation below gets a positive length.
			capacity *= 2;
			if (capacity < 0)
			{
				capacity = System.Int32.MaxValue;
			}
			char[] tempArray = new char[capacity];
			Array.Copy(buffer, 0, tempArray, 0, size);
			buffer = tempArray;
		}
		/// <summary> Appends a char to the end of the string buffer.
		/// </summary>
		/// <param name="char">add
		/// </param>
		public void Append(char add)
		{
			// As in IntStack, growth happens after the write so the next Append always has room. A
			// capacity of 0 from the constructor breaks that, because the first write already goes
			// out of range.
			buffer[size++] = add;
			if (size == capacity)
				expand();
		}
		/// <summary> Retrieve the string length (size). 
		/// </summary>
		public int Length
		{
			get
			{
				return size;
			}

		}
		/// <summary> Clear the StringBuffer
		/// </summary>
		public void Clear()
		{
			size = 0;
		}
		/// <summary> Convert current StringBuffer to a string.
		/// </summary>
		override public System.String ToString()
		{
			return new string(buffer, 0, size);
		}
		/// <summary> Substring function
		/// </summary>
		/// <param name="int">start
		/// </param>
		/// <param name="int">end
		/// </param>
		public System.String Substring(int start, int end)
		{
			// Out-of-range bounds are clamped rather than rejected, and an empty or reversed range
			// gives "". For example, Substring(-3, 99) on 5 characters returns all 5.
			if (start < 0)
				start = 0; // sort of mimic exception handling
			if (end > size)
				end = size;
			if (end <= start)
				return "";
			return new string(buffer, start, end - start);
		}
	}

	/// <summary>
	/// Splits a dotted or bracketed path into its steps and walks them.
	/// </summary>
	internal sealed class PathWalker
	{
		/// <summary> Clear the auxiliary stack and reset the auxiliary pointer.
		/// </summary>
		public void Reset()
		{
			auxStack.Clear();
			pointer = 0;
		}
		/// <summary> Set the auxiliary pointer from the underlying stack.
		/// </summary>
		/// <param name="path">The path to expand into the auxiliary stack and set the


		/// auxiliary pointer at.
		/// </param>
		public void SetPath(System.String path)
		{
			// Each call replaces the list of steps and restarts the walk from its first step.
			auxStack = Expand(path);
			pointer = 0;
		}
		/// <summary> Get the next token from the auxiliary stack.
		/// </summary>
		/// <returns>The next token in the auxiliary stack.
		/// </returns>
		public System.String Next()
		{
			System.String a;
			if (auxStack == null || !this.HasNext())
			{
				a = null;
			}
			else
			{
				System.Object tempAux0 = auxStack;
				int tempAux1;
				pointer = (tempAux1 = pointer) + 1;
				a = (System.String)((System.Collections.ArrayList)tempAux0)[tempAux1];
			}
			return a;
		}
		/// <summary> Whether or not we have a next item in the auxiliary stack.
		/// </summary>
		/// <returns>true for yes, false for no.
		/// </returns>
		public bool HasNext()
		{
			bool a = auxStack != null && pointer < auxStack.Count;
			return a;
		}
		/// <summary> Whether or not the path is valid.
		/// </summary>
		/// <param name="path">An XPATH to validate.
		/// </param>
		/// <returns>true for yes, false for no.
		/// </returns>
		public static bool IsValidPath(System.String path)
		{
			bool a;

			int first;
			if (PemEncodingHelper.IsNullOrShort(path))
			{
				a = false;
			}
			else if (path[0] == '$')
			{
				a = true;
			}
			else if (path[0] == '/')
			{
				a = false;
			}
			else if ((path.IndexOf("['") >= 0) && (path.IndexOf("']") > 0))
			{
				a = true;
			}
			else
			{
				first = path.IndexOf((System.Char)'.');
				// A plain path needs a '.' that is neither the first character nor the last, and
				// is not followed by another '.' or '/'. So "a.b" passes, while ".a", "a." and
				// "a..b" fail.
				if ((first > 0 && path.Length > (first + 1)) && (path[first + 1] != '.' && path[first + 1] != '/'))
				{
					a = true;
				}
				else
				{
					a = false;
				}
			}
			return a;
		}
		/// <summary> Expand a path into a list of steps.
		/// </summary>
		/// <param name="String">path to expand</param>
		/// <returns>A list containing the expanded path.</returns>
		private static EntryList Expand(System.String path)
		{
			int x;
            
			EntryList array = new EntryList();
			int index = 0;
			int pathLen = path.Length;
			char c;
			// This starts as '0' so that a '.' at position 0 is not taken as the second half of
			// "..".
			char lastChar = '0';
			for (x = 0; x < pathLen; ++x)
			{
				c = path[x];
				switch (c)
				{
						
					case '.':
						// The first '.' of "a..b" adds "a", and the second adds "..". A "." at the
						// very start yields nothing.
						if (lastChar == '.')
						{
							array.Add("..");
						}
						else if (x - index > 0)
						{
							array.Add(path.Substring(index, x - index));
						}
						index = x + 1;
						break;

					case '[':
						/// Just take the stuff we've seen.
						if (x - index > 0)
						{
							array.Add(path.Substring(index, x - index));
						}
						// The '[' stays inside the step, so the later ']' handling can either skip
						// the quotes or keep the brackets.
						index = x;
						break;

					case ']':
						if (lastChar == '\'')
						{
							/// Don't want to include either the ' or the quotes in the string.
							array.Add(path.Substring(index + 2, x - 3 - index));
						}
						else
						{
							/// Ok, we are probably on an index, such as a[5]. In which case, we also want
							/// to include the '[' part (to determine the 'stuff' we are working with later,
							/// i.e., is it a collection or something else?, can just check for the [).
							array.Add(path.Substring(index, x + 1 - index));
						}
						index = x + 1;
						break;

					// A backslash is passed over and has no escaping effect; the next character is
					// handled as usual.
					case '\\':
						break;

				}
				lastChar = c;
			}
			// Anything after the last separator becomes the final step, so "a.b" gives "a" then
			// "b".
			if (index < pathLen)
			{
				array.Add(path.Substring(index));
			}
			return array;
		}

		private EntryList auxStack = null;
		private int pointer = 0;

		public PathWalker()
		{

		}
	}

}
