/*
 * Turns an LDAP search filter held as bytes, such as (&(cn=a*)(!(x=1))), into its BER encoding. u
 * parses on first use and caches the result. For &, | and !, Parse cuts out each nested filter
 * with NextFilter, parses it as a separate Rpp over the same bytes and appends its encoding. Any
 * other filter goes to ParseItem as a single comparison, presence test, substring match or
 * extensible match. Every failure is rethrown as CodedException 335 with the cause appended.
 */
using System;
namespace kwo170n
{
	internal sealed class Rpp
	{
		private const byte AndChar = 38;
		private const byte OrChar = 124;
		private const byte NotChar = 33;
		private const byte StarChar = 42;
		private const byte TildeChar = 126;
		private const byte EqualsChar = 61;
		private const byte GreaterChar = 62;
		private const byte LessChar = 60;
		private const byte OpenParen = 40;
		private const byte CloseParen = 41;
		private const byte Backslash = 92;
		private const byte Colon = 58;
		/// <summary>
		/// Tags 160–169 select the filter choice, except 135 for a present test. Tags 128–130 mark
		/// the initial, any and final substrings. In extensible matches, 129 and 130 instead mark
		/// the matching rule and the type.
		/// </summary>
		private const int FilterAnd = 160;
		private const int FilterOr = 161;
		private const int FilterNot = 162;
		private const int FilterEqualityMatch = 163;
		private const int FilterSubstrings = 164;
		private const int FilterGreaterOrEqual = 165;
		private const int FilterLessOrEqual = 166;
		private const int FilterPresent = 135;
		private const int FilterApproxMatch = 168;
		private const int FilterExtensibleMatch = 169;
		private const int ContextTag0 = 128;
		private const int ContextTag1 = 129;
		private const int ContextTag2 = 130;
		private int position;
		private uC.A state;
		internal Rpp(byte[] filter, int offset)
		{
			this.state = new uC.A();
			this.state.b = null;
			this.state.filterBytes = filter;
			this.position = offset;
		}
		private Rpp NextFilter()
		{
			// Whitespace (space and bytes 9–13) is skipped. Running off the end throws, and Parse
			// turns that into code 335.
			while (this.state.filterBytes[this.position] == 32 || this.state.filterBytes[this.position] >= 9 && this.state.filterBytes[this.position] <= 13)
			{
				this.position++;
			}
			Rpp result = null;
			int depth = 0;
			int start = this.position;
			if (this.state.filterBytes[this.position] == OpenParen)
			{
				// Scans to the matching close paren, counting depth and skipping the byte after
				// each backslash. Example: at (a=1)(b=2)) the first call returns a child at the
				// first paren and leaves position at the second. A byte other than '(', such as
				// the parent's closing paren, returns null and ends the child list.
				while (this.position < this.state.filterBytes.Length)
				{
					byte current = this.state.filterBytes[this.position++];
					switch (current)
					{
					case Backslash:
						this.position++;
						break;
					case OpenParen:
						depth++;
						break;
					case CloseParen:
						depth--;
						break;
					}
					if (depth == 0)
					{
						result = new Rpp(this.state.filterBytes, start);
						return result;
					}
				}
				throw new CodedException(335, "Error in filter.");
			}
			return result;
		}
		private void ParseExtensible(BerEncodingBuffer filter, string attribute, string value)
		{
			// Example: for cn:dn the type is cn, and the rule would start past :dn: at index 6.
			// Math.Min clamps that to 5, which gives an empty rule instead of an out-of-range
			// start.
			int index = MelmeTro.OdataOps.DeleteTable.t<string, string>(attribute, ":dn", 884, 830);
			string matchingRule = "";
			string type = "";
			bool dnAttributes = index >= 0;
			if (dnAttributes)
			{
				type = TextByteUtil.Sk(attribute, 0, index);
				matchingRule = TextByteUtil.BI(attribute, Math.Min(index + 4, attribute.Length));
			}
			else
			{
				index = MelmeTro.OdataOps.DeleteTable.t<string, string>(attribute, ":", 95, 21);
				if (index <= -1)
				{
					type = attribute;
				}
				else
				{
					type = TextByteUtil.Sk(attribute, 0, index);
					matchingRule = TextByteUtil.BI(attribute, index + 1);
				}
			}
			// An empty rule or type is left out. The value (tag 131) and the dnAttributes flag
			// (tag 132) are always written, then the set is closed under tag 169.
			if (aR.h<string>(matchingRule, 'µ', 'Ð') > 0)
			{
				filter.O(Asn1Codec.PemEncodingHelper.EncodeAsciiOrLatin(matchingRule), ContextTag1);
			}
			if (aR.h<string>(type, 'ť', 'Ā') > 0)
			{
				filter.O(Asn1Codec.PemEncodingHelper.EncodeAsciiOrLatin(type), ContextTag2);
			}
			filter.O(Asn1Codec.PemEncodingHelper.EncodeAsciiOrLatin(value), 131);
			filter.w(dnAttributes, 132);
			filter.Hc(FilterExtensibleMatch);
		}
		private BerEncodingBuffer ParseItem()
		{
			int start = this.position;
			int filterType = 0;
			BerEncodingBuffer item = new BerEncodingBuffer();
			BerEncodingBuffer substrings = null;
			try
			{
				while (this.state.filterBytes[this.position] != EqualsChar)
				{
					this.position++;
				}
				// The byte before '=' selects ~=, >=, <= or an extensible :=. A plain '=' leaves
				// filterType 0 until the value shows what kind of match it is.
				byte operatorChar = this.state.filterBytes[this.position - 1];
				switch (operatorChar)
				{
				case TildeChar:
					filterType = FilterApproxMatch;
					break;
				case GreaterChar:
					filterType = FilterGreaterOrEqual;
					break;
				case LessChar:
					filterType = FilterLessOrEqual;
					break;
				case Colon:
				{
					string attribute = TextByteUtil.Sj(this.state.filterBytes, start, this.position - 1 - start);
					// The value runs to the first ')' in the rest of the buffer. A ')' at index 0
					// is not trimmed.
					string value = TextByteUtil.Sj(this.state.filterBytes, this.position + 1, this.state.filterBytes.Length - (this.position + 1));
					if (MelmeTro.OdataOps.DeleteTable.t<string, string>(value, ")", 533, 607) > 0)
					{
						value = TextByteUtil.Sk(value, 0, MelmeTro.OdataOps.DeleteTable.t<string, string>(value, ")", 8, 66));
					}
					this.ParseExtensible(item, attribute, value);
					BerEncodingBuffer extensible = new BerEncodingBuffer();
					extensible.HD(item);
					return extensible;
				}
				}
				int end = (filterType != 0) ? (this.position - 1) : this.position;
				byte[] attributeName = new byte[end - start];
				RMO.y(this.state.filterBytes, start, attributeName, 0, end - start);
				item.Hb(attributeName);
				this.position++;
				MemoryStreamWrapper buffer = new MemoryStreamWrapper();
				while (true)
				{
					byte current = this.state.filterBytes[this.position++];
					// A star moves the state along: none becomes present; a second star becomes
					// substrings; equality text becomes substrings with that text as the initial
					// part (128). Inside substrings, each nonempty piece becomes an any part
					// (129). A star after ~=, >= or <= throws.
					if (current == StarChar)
					{
						switch (filterType)
						{
						case 0:
							filterType = FilterPresent;
							break;
						case FilterPresent:
							filterType = FilterSubstrings;
							break;
						case FilterEqualityMatch:
							filterType = FilterSubstrings;
							substrings = new BerEncodingBuffer();
							substrings.O(buffer.Q(), ContextTag0);
							break;
						case FilterSubstrings:
						{
							byte[] part = buffer.Q();
							if (part.Length > 0)
							{
								substrings.O(part, ContextTag1);
							}
							break;
						}
						default:
							throw new CodedException(335, "Error in filter.");
						}
						buffer = new MemoryStreamWrapper();
					}
					else if (current == CloseParen)
					{
						switch (filterType)
						{
						// A lone '*' is a presence test, so the item is rebuilt as just the
						// attribute name under tag 135.
						case FilterPresent:
							item = new BerEncodingBuffer();
							item.O(attributeName, filterType);
							return item;
						case FilterSubstrings:
						{
							// Example (cn=ab*cd*ef): ab becomes initial, cd becomes any, and ef,
							// still buffered at ')', becomes final (130).
							byte[] part = buffer.Q();
							if (part.Length > 0)
							{
								substrings.O(part, ContextTag2);
							}
							substrings.ta();
							item.HD(substrings);
							break;
						}
						case FilterEqualityMatch:
						case FilterGreaterOrEqual:
						case FilterLessOrEqual:
						case FilterApproxMatch:
							item.Hb(buffer.Q());
							break;
						}
						item.Hc(filterType);
						return item;
					}
					else
					{
						switch (filterType)
						{
						case 0:
							filterType = FilterEqualityMatch;
							break;
						case FilterPresent:
							filterType = FilterSubstrings;
							substrings = new BerEncodingBuffer();
							break;
						}
						if (current == Backslash)
						{
							// A backslash followed by a hex digit reads two hex digits as one
							// byte, so a\2ab gives a, 0x2A, b. Otherwise the next byte is taken
							// literally.
							if ((this.state.filterBytes[this.position] < 48 || this.state.filterBytes[this.position] > 57) && (this.state.filterBytes[this.position] < 65 || this.state.filterBytes[this.position] > 70) && (this.state.filterBytes[this.position] < 97 || this.state.filterBytes[this.position] > 102))
							{
								current = this.state.filterBytes[this.position++];
							}
							else
							{
								current = Asn1Codec.TextCodec2.ParseHexByte(this.state.filterBytes, this.position);
								this.position += 2;
							}
						}
						buffer.jY((int)current);
					}
				}
			}
			catch (Exception ex)
			{
				string message = TwoPartConcatProxy.B<string, string>("Error in filter: ", CodedException.P(ex), 'b', 114);
				throw new CodedException(335, message);
			}
		}
		private void Parse()
		{
			try
			{
				byte first = this.state.filterBytes[this.position++];
				if (first != OpenParen)
				{
					throw new CodedException(335, "Error in filter.");
				}
				this.state.b = new BerEncodingBuffer();
				byte operatorChar = this.state.filterBytes[this.position];
				int filterType;
				if (operatorChar != AndChar)
				{
					if (operatorChar != OrChar)
					{
						if (operatorChar != NotChar)
						{
							this.state.b.HD(this.ParseItem());
							return;
						}
						filterType = FilterNot;
					}
					else
					{
						filterType = FilterOr;
					}
				}
				else
				{
					filterType = FilterAnd;
				}
				// Skipping the operator lets NextFilter start at the first child. For
				// (&(a=1)(b=2)), two children are added, then the outer ')' makes NextFilter
				// return null and the set is closed under tag 160.
				this.position++;
				Rpp child;
				while ((child = this.NextFilter()) != null)
				{
					this.state.b.HD(child.u());
				}
				this.state.b.Hc(filterType);
			}
			catch (Exception ex)
			{
				string message = TwoPartConcatProxy.B<string, string>("Error in filter: ", CodedException.P(ex), 'ʖ', 646);
				throw new CodedException(335, message);
			}
		}
		internal BerEncodingBuffer u()
		{
			// state.b stays null until parsing succeeds, so Parse runs once and later calls reuse
			// the cached encoding.
			if (this.state.b == null)
			{
				this.Parse();
			}
			return this.state.b;
		}
		internal sealed class Y
		{
			internal bool t;
			internal bool f;
			internal bool P;
			internal bool W;
			internal bool D;
			internal char h;
			internal char V;
			internal char[] hfe;
			internal string o;
		}
	}
}
