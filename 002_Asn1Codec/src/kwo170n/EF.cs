using System.Text;

namespace kwo170n
{
	/// <summary>
	/// Growable text buffer (a StringBuilder with the calls this namespace uses).
	/// </summary>
	public class EF
	{
		private StringBuilder builder;

		public EF()
		{
			builder = new StringBuilder();
		}

		public EF(int capacity)
		{
			builder = new StringBuilder(capacity);
		}

		public EF(string value) : this()
		{
			builder.Append(value);
		}

		/// <summary>
		/// Setting a larger length pads with '\0'; a smaller one cuts the text.
		/// </summary>
		public int x
		{
			get { return builder.Length; }
			set { builder.Length = value; }
		}

		public char this[int index]
		{
			get { return builder[index]; }
			set { builder[index] = value; }
		}

		public void j(int length)
		{
			builder.Length = length;
		}

		public EF l(string value)
		{
			builder.Append(value);
			return this;
		}

		public EF l(char value)
		{
			builder.Append(value);
			return this;
		}

		public EF l(EF value)
		{
			builder.Append(value == null ? "null" : value.ToString());
			return this;
		}

		public EF l(object value)
		{
			builder.Append(value);
			return this;
		}

		/// <summary>
		/// Appends count characters of value starting at start.
		/// </summary>
		public EF A(string value, int start, int count)
		{
			builder.Append(value, start, count);
			return this;
		}

		/// <summary>
		/// Removes the characters from start up to, not including, end.
		/// </summary>
		public EF B(int start, int end)
		{
			builder.Remove(start, end - start);
			return this;
		}

		public EF r()
		{
			char[] chars = builder.ToString().ToCharArray();
			System.Array.Reverse(chars);
			builder = new StringBuilder(new string(chars));
			return this;
		}

		public override string ToString()
		{
			return builder.ToString();
		}
	}
}
