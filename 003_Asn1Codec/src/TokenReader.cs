/*
 * Splits a text into space-separated tokens one at a time: bare atoms, quoted strings with
 * backslash escapes, counted literals written as {n} then CRLF then n characters, and
 * parenthesized lists taken whole. A cursor in state.Id moves through the text in state.Name on
 * each ReadElement or ReadText call, and HasMore reports whether it is still before end. Any
 * exception while reading moves the cursor to end, so later reads return an empty string. Static
 * helpers unescape quoted text into a TextBuilder and build an escaped, quoted copy of a string.
 */
using System;

namespace Asn1Codec
{
	internal sealed class TokenReader
	{
		internal TokenReader(string text)
			: this(text, false)
		{
		}

		internal TokenReader(string text, bool stripParentheses)
		{
			this.state = new CryptoHelpers.FileRecord();
			this.state.Id = 0;
			this.state.Name = text;
			this.end = StringLengthHelper.ComputeChecksum<string>(text, 709, 742);
			// With stripParentheses, a leading '(' is skipped by starting the cursor at 1 and a
			// trailing ')' is excluded by pulling end back one, so the list's items are read one
			// by one instead of as a single token.
			if (stripParentheses && this.end > 0)
			{
				if ('(' == CryptoHelpers.GetCharAt<string>(text, 0, 655, 676))
				{
					this.state.Id++;
				}
				if (')' == CryptoHelpers.GetCharAt<string>(text, this.end - 1, 744, 707))
				{
					this.end--;
				}
			}
		}

		internal string ReadText()
		{
			return this.ReadElement(true);
		}

		private static string StripParentheses(string text)
		{
			int start = 0;
			if (start < StringLengthHelper.ComputeChecksum<string>(text, 445, 414) && '(' == CryptoHelpers.GetCharAt<string>(text, start, 84, 127))
			{
				start++;
			}
			int stop = StringLengthHelper.ComputeChecksum<string>(text, 712, 747);
			if (stop > start && ')' == CryptoHelpers.GetCharAt<string>(text, stop - 1, 761, 722))
			{
				stop--;
			}
			return TextCodec3.SubstringRange(text, start, stop);
		}

		internal string ReadElement(bool raw)
		{
			if (!this.HasMore())
			{
				return "";
			}
			try
			{
				int start = this.state.Id;
				char c;
				do
				{
					c = CryptoHelpers.GetCharAt<string>(this.state.Name, this.state.Id++, 25, 50);
				}
				while (c == ' ');
				string token;
				if (c == '{')
				{
					// For "{5}\r\nhello x", close is 2 and length is 5, so the cursor becomes
					// 2+1+2+5 = 10, the space there is skipped, and the token is the text from 5
					// to 10, "hello".
					int close = BlockCipherTransform.IndexOfChar<string>(this.state.Name, '}', this.state.Id, 940, (char)907);
					int length = ImapSession.ParseInt(TextCodec3.SubstringRange(this.state.Name, start + 1, close));
					this.state.Id = close + 1 + StringLengthHelper.ComputeChecksum<string>(NewLine, 376, 347) + length;
					int literalEnd = this.state.Id;
					if (this.state.Id < this.end && ' ' == CryptoHelpers.GetCharAt<string>(this.state.Name, this.state.Id, 669, 694))
					{
						this.state.Id++;
					}
					token = TextCodec3.SubstringRange(this.state.Name, close + 1 + StringLengthHelper.ComputeChecksum<string>(NewLine, 625, 594), literalEnd);
				}
				else if (c == '"')
				{
					TextBuilder builder = new TextBuilder();
					// CopyQuoted returns the index of the closing quote; adding 2 steps past that
					// quote and one separating space.
					this.state.Id = TokenReader.CopyQuoted(this.state.Name, this.state.Id, builder) + 2;
					token = builder.ToText();
				}
				else if (c == '(')
				{
					int depth = 1;
					// depth tracks nesting; quoted strings and literals are jumped over so
					// parentheses inside them are not counted.
					while (depth != 0 && this.state.Id < this.end)
					{
						char next = CryptoHelpers.GetCharAt<string>(this.state.Name, this.state.Id++, 525, 550);
						switch (next)
						{
						case '"':
						{
							this.state.Id = BlockCipherTransform.IndexOfChar<string>(this.state.Name, '"', this.state.Id, 902, 'Ρ');
							// A quote with a backslash before it is escaped, so the search goes on
							// to the next quote.
							while (CryptoHelpers.GetCharAt<string>(this.state.Name, this.state.Id - 1, 916, 959) == '\\')
							{
								this.state.Id = BlockCipherTransform.IndexOfChar<string>(this.state.Name, '"', this.state.Id + 1, 170, (char)141);
							}
							this.state.Id++;
							break;
						}
						case '{':
						{
							int close = BlockCipherTransform.IndexOfChar<string>(this.state.Name, '}', this.state.Id, 358, (char)321);
							int length = ImapSession.ParseInt(TextCodec3.SubstringRange(this.state.Name, this.state.Id, close));
							this.state.Id = close + 1 + StringLengthHelper.ComputeChecksum<string>(NewLine, 903, 932) + length;
							break;
						}
						case '(':
							depth++;
							break;
						case ')':
							depth--;
							break;
						}
					}
					int listEnd = this.state.Id;
					if (this.state.Id < this.end && ' ' == CryptoHelpers.GetCharAt<string>(this.state.Name, this.state.Id, 476, 503))
					{
						this.state.Id++;
					}
					// The list token keeps its outer parentheses.
					token = TextCodec3.SubstringRange(this.state.Name, start, listEnd);
				}
				else
				{
					this.state.Id = BlockCipherTransform.IndexOfChar<string>(this.state.Name, ' ', this.state.Id, 683, '\u028c') + 1;
					// A zero here means the search found no further space, so the atom runs to
					// end; using end + 1 makes the Id - 1 below equal end.
					if (this.state.Id == 0)
					{
						this.state.Id = this.end + 1;
					}
					token = TextCodec3.SubstringRange(this.state.Name, start, this.state.Id - 1);
				}
				return token;
			}
			catch (Exception)
			{
				this.state.Id = this.end;
			}
			return "";
		}

		internal string ReadQuoted()
		{
			if (!this.HasMore())
			{
				return "";
			}
			try
			{
				// Works from the last quote in the whole text, not from the cursor, and leaves the
				// cursor where it is.
				int close = CharFinder.LastIndexOfChar<string>(this.state.Name, '"', 53, (char)110);
				int open = Sha512Digest.h<string>(this.state.Name, '"', close - 1, 901, 929);
				// Steps open back while the character before it is a backslash, so escaped quotes
				// are passed over.
				while (open > 0 && CryptoHelpers.GetCharAt<string>(this.state.Name, open - 1, 342, 381) == '\\')
				{
					open = Sha512Digest.h<string>(this.state.Name, '"', open - 1, 364, 328);
				}
				return TextCodec3.SubstringRange(this.state.Name, open + 1, close);
			}
			catch (Exception)
			{
			}
			return "";
		}

		internal static int CopyQuoted(string text, int index, TextBuilder builder)
		{
			while (index < StringLengthHelper.ComputeChecksum<string>(text, 740, 711))
			{
				char c = CryptoHelpers.GetCharAt<string>(text, index, 269, 294);
				if (c == '"')
				{
					break;
				}
				// Only \" and \\ lose their backslash: a\"b gives a"b, while a\nb keeps \n; a
				// backslash in the last position is copied as is.
				if (c == '\\' && index < StringLengthHelper.ComputeChecksum<string>(text, 521, 554) - 1)
				{
					index++;
					char escaped = CryptoHelpers.GetCharAt<string>(text, index, 199, 236);
					if (escaped != '"' && escaped != '\\')
					{
						builder.Append(c);
					}
					c = escaped;
				}
				builder.Append(c);
				index++;
			}
			return index;
		}

		internal static string RequoteString(string text, bool trimEnds)
		{
			TextBuilder builder = new TextBuilder();
			for (int i = 0; i < StringLengthHelper.ComputeChecksum<string>(text, 342, 373); i++)
			{
				char c = CryptoHelpers.GetCharAt<string>(text, i, 182, 157);
				if (c == '\\' || c == '"')
				{
					// With trimEnds, a quote or backslash in the first or last position is
					// dropped: "a"b" becomes "a\"b" after wrapping.
					if (!trimEnds || (i != 0 && i + 1 != StringLengthHelper.ComputeChecksum<string>(text, 225, 194)))
					{
						builder.Append('\\');
					}
					else
					{
						continue;
					}
				}
				builder.Append(c);
			}
			return '"' + builder.ToText() + '"';
		}

		internal bool HasMore()
		{
			return this.state.Id < this.end;
		}

		/// <summary>
		/// Separator between a literal's {n} header and its contents; its two characters are
		/// counted when skipping a literal.
		/// </summary>
		public const string NewLine = "\r\n";

		private const char OpenParen = '(';

		private const char CloseParen = ')';

		private const char Space = ' ';

		private const char OpenBrace = '{';

		private const char CloseBrace = '}';

		private const char Quote = '"';

		private const char Backslash = '\\';

		/// <summary>
		/// Exclusive limit for the cursor; one short of the text's end when a closing parenthesis
		/// was stripped.
		/// </summary>
		private int end;

		private CryptoHelpers.FileRecord state;
	}
}
