using System.Collections;

namespace Ciphers
{
	/// <summary>
	/// A stack that can also be read as a list (the expression parser's operands and priorities,
	/// request header lists).
	/// </summary>
	internal sealed class OperandStack : ArrayList
	{
		public void Push(object item)
		{
			Add(item);
		}

		public object Pop()
		{
			if (Count == 0)
			{
				throw new CodecException(Asn1Codec.ObjectStack.EmptyErrorCode, "Stack is empty.");
			}
			object top = this[Count - 1];
			RemoveAt(Count - 1);
			return top;
		}

		/// <summary>The top entry, left on the stack; null when the stack is empty.</summary>
		public object Peek()
		{
			return Count == 0 ? null : this[Count - 1];
		}

		public int Size()
		{
			return Count;
		}

		// the number of entries
		public int M()
		{
			return Count;
		}

		// appends item
		public void E(object item)
		{
			Add(item);
		}

		// the entry at index
		public object g(int index)
		{
			return this[index];
		}
	}
}
