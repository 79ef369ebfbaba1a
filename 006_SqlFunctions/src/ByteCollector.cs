/*
 * Collects single bytes in a ByteBuilder and gives them back as an array or as a string decoded by
 * ByteUtils, which Matches and Equals compare with text.
 */
using System;

namespace SqlFunctions
{
	internal sealed class ByteCollector
	{
		private ByteBuilder builder;

		public ByteCollector()
		{
			this.builder = new ByteBuilder();
		}

		public int Add(byte value)
		{
			this.builder.AppendByte(value);
			return 0;
		}

		public bool Matches(string text)
		{
			// A null argument is compared as the empty string, so an empty collector matches null.
			if (text == null)
			{
				text = "";
			}
			return this.GetString().Equals(text);
		}

		public string GetString()
		{
			return ByteUtils.GetString(this.builder.ToArray());
		}

		public byte[] GetBytes()
		{
			return this.builder.ToArray();
		}

		public override bool Equals(object obj)
		{
			bool result;
			if (obj is string)
			{
				result = this.Matches((string)obj);
			}
			else
			{
				result = base.Equals(obj);
			}
			return result;
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}
	}
}
