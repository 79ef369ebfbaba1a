/*
 * Collects characters in a char array that doubles when it fills up, and returns all or part of
 * them as a string. The used length lives in a value holder, while h is the array size.
 */
using System;

namespace Asn1Codec {
    class CharBuilder
    {
		private char[] k;
		private int h;
		private ProviderLimits.ValueHolder v;

		public CharBuilder() : this(16)
		{
		}

		public CharBuilder(int c)
		{
			v = new ProviderLimits.ValueHolder();
			this.k = null;
			v.Value = 0;
			h = 0;
			k = new char[c];
			h = c;
		}

		private void Grow()
		{
			// If doubling overflows to a negative number, the size is clamped to Int32.MaxValue.
			h *= 2;
			if (h < 0)
				h = Int32.MaxValue;
			char[] c = new char[h];
			Array.Copy(this.k, 0, (char[])c, 0, v.Value);
			this.k = c;
		}

		public void Append(char c)
		{
			// The character is stored at the current length and then the array grows if it became
			// full, so a free slot is always left; with the default 16, the 16th append grows the
			// array to 32.
			char[] d = this.k; CharBuilder l = this; int q; int w = (q = v.Value) + 1; l.v.Value = w; d[q] = c;
			if (v.Value == h) {
				this.Grow();
			}
		}

		public int Length { get {
			return v.Value;
			}
		}

		public void Clear()
		{
			v.Value = 0;
		}

		public override string ToString()
		{
			return new string(this.k, 0, v.Value);
		}

		/// <summary>
		/// Clamps the start to 0 and the end to the length, so on five characters Substring(-2, 9)
		/// returns all five; an empty or reversed range gives "".
		/// </summary>
		public string Substring(int c, int d)
		{
			if (c<0)
				c = 0;
			if (d > v.Value)
				d = v.Value;
			if (d<=c)
				return "";
			else
				return new string(this.k, c, d - c);
		}

		internal sealed class ParseState
		{
			internal int index;
			internal char[] inputChars;
			internal char[] outputChars;
			internal char[] tokenChars;
			internal char[] escapeChars;
			internal int[] lineNumbers;
			internal short[] flags;
			internal int[] offsets;
			internal IArchive reader;
			internal int depth;
			internal int mark;
			internal bool isEscaped;
			internal int limit;
			internal int width;
			internal int column;
			internal StreamAdapter source;

			internal ParseState()
			{
			}
		}
	}
}
