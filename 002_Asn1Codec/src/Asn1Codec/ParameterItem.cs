using System;


namespace Asn1Codec
{

	/// <summary>
	/// ParameterItem is a parameter.
	/// </summary>
	internal sealed class ParameterItem
	{
		private const int OP_NUM = 0;
		private const int OP_STRING = 1;


		private String		_name;
		private String		_prefix;
		private String		_suffix;
		private bool		encoded;

		private FtpSession.ScratchHolder _value;


		/// <summary>
		/// Range is [start, end). With trimming, the outer characters accepted by the checks are
		/// skipped; with quote, at most one leading and one trailing double quote is removed. start
		/// may equal end, which gives "".
		/// </summary>
		static String GetToken(char[] tokens, int start, int end, bool trim, bool quote)
		{
			if (trim)
			{
				while (start < tokens.Length && EcCurve.IsValidCharacter(tokens[start], 441, 'ǫ'))
				{
					start++;
				}

				while (end > start && EcCurve.IsValidCharacter(tokens[end - 1], 412, 'ǎ'))
				{
					end--;
				}
			}

			if (quote)
			{
				// delete Double quotes
				if (start < end && (tokens[start] == '"'))
				{
					start++;
				}

				// delete Double quotes
				if (end > start && (tokens[end - 1] == '"'))
				{
					end--;
				}
			}

			return new string(tokens, start, end - start);
		}


		/// <summary>
		/// get all tokens
		/// </summary>
		/// <param name="command"></param>
		/// <returns></returns>
		public static EntryList ParseAttributes(String command)
		{
			return SplitPairs(command, ';');
		}


		/// <summary>
		/// Percent-decodes the ASCII form of cur, taking the two characters after each % as one
		/// byte, then turns the bytes into text in the given charset. language is not used. A %
		/// in the last two positions is kept as a literal byte.
		/// </summary>
		private static String Decode(String cur, String encode, String language)
		{
			var nbytes = BufferHelper.ToAsciiBytes(cur);
			var result = new ByteBuilder();
			result.SetEncoding(encode);

			int index = 0;
			while (index < nbytes.Length)
			{
				var b = nbytes[index++];
				if (b == '%' && index + 1 < nbytes.Length)
				{
					b = TextCodec2.ParseHexByte(nbytes, index);
					index += 2;
				}
				result.AppendInt((int)b);
			}

			return result.ToText();
		}


		/// <summary>
		/// Splits name=value pairs. The separator counts only outside double quotes, and text
		/// before an '=' with no name is skipped up to the next ';'. Then it handles the name*0,
		/// name*1 and name* forms: continuation segments are joined onto their first segment, and
		/// values marked with * are percent-decoded.
		/// </summary>
		public static EntryList SplitPairs(String command, char separator)
		{
			EntryList list = new EntryList();

			// the position of the current token
			int off = 0;
			int next = 0;

			int state = OP_NUM;

			String name = "";
			String value = "";

			// whether this part of value is quoted
			bool quoted = false;

			char[] cmds = new char[0];
			if (command != null && command.Length > 0)
			{
				cmds = command.ToCharArray();
			}

			off = next = 0;

			while (next < cmds.Length)
			{
				char cmd = cmds[next];
				switch (state)
				{
					case OP_NUM:
						if (cmd == ';')
						{
							off = next + 1;
						}
						else if (cmd == '=')
						{
							name = GetToken(cmds, off, next, true, false);
							off = next + 1;
							state = OP_STRING;
						}
						break;
					case OP_STRING:
						if (cmd == '"')
						{
							quoted = !quoted;
						}
						else if (cmd == separator && !quoted)
						{
							// get a token
							value = GetToken(cmds, off, next, true, true);
							list.AddItem(new ParameterItem(name, value));
							off = next + 1;
							state = OP_NUM;
						}
						break;
				}
				next++;
			}

			// deal with the end
			if (state == OP_STRING)
			{
				value = GetToken(cmds, off, next, true, true);
				list.AddItem(new ParameterItem(name, value));
			}


			String basePrefix = "";
			String charset = "";
			String language = "";
			ParameterItem current = null;

			// The list is changed while it is walked, so i is stepped back after each continuation
			// segment.
			for (int i = 0; i < list.GetCount(); i++)
			{
				ParameterItem item = (ParameterItem)list.GetItem(i);
				name = item.GetName();
				value = item.GetValue();
				int pos = name.IndexOf("*0", StringComparison.Ordinal);

				// Get rid of the index of the first segment
				if (pos > 0)
				{
					// basePrefix keeps the name through the '*', e.g. "title*0*" gives "title*",
					// which later matches "title*1" and "title*2*".
					basePrefix = BufferHelper.o(name, 0, pos + 1);
					current = item;
					item.SetName(BufferHelper.o(name, 0, pos));
				}

				if (name.EndsWith("*", StringComparison.Ordinal))
				{
					if (pos < 0)
					{
						item.SetName(BufferHelper.o(name, 0, name.Length - 1));
					}

					int first = value.IndexOf('\'', 0);
					int second = value.IndexOf('\'', first + 1);
					// charset'language'value is split only when the charset is not empty;
					// otherwise the whole value is kept and decoded.
					if (first > 0 && second > first)
					{
						charset = BufferHelper.o(value, 0, first);
						language = BufferHelper.o(value, first + 1, second);
						value = BufferHelper.Substring2(value, second + 1);
						item._prefix = charset;
						item._suffix = language;
					}
					item.encoded = true;
					item.SetValue(value);
				}

				// Join the following segments to the first one
				if (current != null && pos < 0)
				{
					if (name.StartsWith(basePrefix, StringComparison.Ordinal))
					{
						current.SetValue(current.GetValue() + value);
						list.RemoveAtIndex(i);
					}
					else
					{
						current = null;
						basePrefix = "";
					}

					// This also runs on a name that does not match, so that item is checked again
					// now that current is cleared.
					i--;
				}
			}

			for (int i = 0; i < list.GetCount(); i++)
			{
				ParameterItem item = (ParameterItem)list.GetItem(i);
				if (item.encoded)
				{
					item.Decode();
				}
			}

			return list;
		}


		/// <summary>
		/// return true if the name exists
		/// </summary>
		/// <param name="list"></param>
		/// <param name="name"></param>
		public static bool ContainsName(EntryList list, String name)
		{
			for (int i = 0; i < list.GetCount(); i++)
			{
				ParameterItem parameter = (ParameterItem)list.GetItem(i);
				if (parameter.NameMatches(name))
				{
					return true;
				}
			}

			return false;
		}


		/// <summary>
		/// return an empty string if the name doesn't exist
		/// </summary>
		/// <param name="list"></param>
		/// <param name="name"></param>
		/// <returns></returns>
		public static String FindValue(EntryList list, String name)
		{
			for (int i = 0; i < list.GetCount(); i++)
			{
				ParameterItem item = (ParameterItem)list.GetItem(i);
				if (item.NameMatches(name))
				{
					return item.GetValue();
				}
			}

			return "";
		}


		public ParameterItem(String n, String v)
		{
			_value = new FtpSession.ScratchHolder();
			_name = "";
			_value.Payload = "";
			encoded = false;

			SetName(n);
			_value.Payload = v;

		}

		public void SetName(String n)
		{
			this._name = n;
		}




		public String GetName()
		{
			return _name;
		}




		public void SetValue(String v)
		{
			_value.Payload = v;
		}



		public String GetValue()
		{
			return _value.Payload;
		}



		public bool NameMatches(String name)
		{
			return string.Equals(name, this._name, System.StringComparison.OrdinalIgnoreCase);
		}


		public override String ToString()
		{
			return this._name + "=\"" + _value.Payload + "\"";
		}


		/// <summary>
		/// decode
		/// </summary>
		private void Decode()
		{
			if (!encoded)
			{
				return;
			}

			// decode it
			_value.Payload = Decode(_value.Payload, _prefix, _suffix);
		}
	}
}
