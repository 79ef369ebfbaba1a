/*
 * Reads an IMAP-style string one token at a time, moving a position forward toward a limit. P
 * reads the next token, choosing its form from the first non-space character: a brace-counted
 * literal, a quoted string unescaped by S, a parenthesized list returned with its brackets and
 * nesting, or an atom ending at a space. i returns P's result, and D reports whether input
 * remains. w returns the text of the last quoted string in the whole input. T builds a quoted,
 * backslash-escaped string.
 */
using kwo170n;
using System;
using System.Collections;
namespace WelviVel
{
	sealed partial class ImapTokenizer
	{
		public const string y = "\r\n";
		const char OpenParen = '(';
		const char CloseParen = ')';
		const char Space = ' ';
		const char OpenBrace = '{';
		const char CloseBrace = '}';
		const char Quote = '"';
		const char Backslash = '\\';
		int limit;
		internal ImapTokenizer(string text) : this(text, false) { }
		EdY.SharedText source = new EdY.SharedText();
		int position = 0;
		/// <summary>
		/// With stripParens, a leading '(' is skipped by starting at position 1 and a trailing ')'
		/// is cut by lowering limit, so "(A B)" is scanned as "A B".
		/// </summary>
		internal ImapTokenizer(string text, bool stripParens)
		{
			this.source.F = text;
			limit = text.Length;
			if (stripParens)
			{
				if (limit > 0)
				{
					if (text[0] == OpenParen)
					{
						this.position++;
					}
					if (text[limit - 1] == CloseParen)
					{
						limit--;
					}
				}
			}
		}
		internal string i()
		{
			IEnumerable token = P(true);
			return token as string;
		}
		internal string P(bool unused)
		{
			int end;
			int start = this.position;
			if (!D())
			{
				return "";
			}
			try
			{
				char current;
				while ((current = this.source.F[this.position++]) == Space) ;
				if (current == OpenBrace)
				{
					int close = this.source.F.IndexOf(CloseBrace, this.position);
					int count = RHj.Qj(TextByteUtil.Sk(this.source.F, start + 1, close));
					// For "{3}\r\nabc", close is 2; if RHj.Qj yields 3, position becomes
					// 2+1+2+3=8, the end of "abc", assuming a CRLF follows the brace.
					this.position = close + 1 + y.Length + count;
					end = this.position;
					if (this.position < limit && this.source.F[this.position] == Space)
					{
						this.position++;
					}
					return TextByteUtil.Sk(this.source.F, close + 1 + y.Length, end) as string;
				}
				else if (current == Quote)
				{
					Riw buffer = new Riw();
					// S stops on the closing quote, and the 2 steps past it and the separating
					// space.
					this.position = S(this.source.F, this.position, buffer) + 2;
					return buffer.B();
				}
				else if (current == OpenParen)
				{
					// depth counts unclosed '(' so nested lists come back whole; quoted strings
					// and literals are jumped over so their brackets are not counted.
					int depth = 1;
					while (this.position < limit)
					{
						switch (this.source.F[this.position++])
						{
							case Quote:
								this.position = this.source.F.IndexOf(Quote, this.position);
								// A quote after a backslash is escaped, so the search moves to the
								// next quote.
								while (this.source.F[this.position - 1] == Backslash)
								{
									this.position = this.source.F.IndexOf(Quote, this.position + 1);
								}
								this.position++;
								break;
							case OpenBrace:
								int close = this.source.F.IndexOf(CloseBrace, this.position);
								int count = RHj.Qj(TextByteUtil.Sk(this.source.F, this.position, close));
								this.position = close + 1 + y.Length + count;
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
							break;
						}
					}
					end = this.position;
					if (this.position < limit && this.source.F[this.position] == Space)
					{
						this.position++;
					}
					return TextByteUtil.Sk(this.source.F, start, end) as string;
				}
				else
				{
					this.position = this.source.F.IndexOf(Space, this.position) + 1;
					// IndexOf gives -1 when no space is left, making position 0; it is set to
					// limit+1 so the token runs to limit.
					if (this.position == 0)
					{
						this.position = limit + 1;
					}
					return TextByteUtil.Sk(this.source.F, start, this.position - 1) as string;
				}
			}
			catch (Exception)
			{
				// An index out of range on malformed input ends reading and yields an empty token.
				this.position = limit;
				return "";
			}
		}
		internal string w()
		{
			if (!D())
			{
				return "";
			}
			try
			{
				// The search ignores position and works back from the end of the whole text,
				// passing over backslash-escaped quotes.
				int closeQuote = this.source.F.LastIndexOf(Quote);
				int openQuote = this.source.F.LastIndexOf(Quote, closeQuote - 1);
				while (this.source.F[openQuote - 1] == Backslash)
				{
					openQuote = this.source.F.LastIndexOf(Quote, openQuote - 1);
				}
				return TextByteUtil.Sk(this.source.F, openQuote + 1, closeQuote);
			}
			catch (Exception)
			{
				return "";
			}
		}
		internal static int S(string text, int index, Riw buffer)
		{
			while (index < text.Length)
			{
				char current = text[index];
				if (current == Quote)
				{
					break;
				}
				if (current == Backslash && index < text.Length - 1)
				{
					index++;
					char next = text[index];
					// A backslash before a quote or backslash is dropped; before any other
					// character both are kept.
					if (next != Quote && next != Backslash)
					{
						buffer.Fz(current);
					}
					current = next;
				}
				buffer.Fz(current);
				index++;
			}
			int result = index;
			return result;
		}
		internal static string T(string text, bool skipOuter)
		{
			object buffer = new Riw();
			for (int index = 0; index < text.Length; index++)
			{
				char current = text[index];
				if (current == Backslash || current == Quote)
				{
					// With skipOuter, a quote or backslash in the first or last place is dropped
					// instead of escaped.
					if (skipOuter && (index == 0 || index + 1 == text.Length))
					{
						continue;
					}
					(buffer as Riw).Fz(Backslash);
				}
				(buffer as Riw).Fz(current);
			}
			IConvertible result = Quote + ((Riw)buffer).B() + Quote;
			return (string)result;
		}
		internal bool D()
		{
			bool hasMore = this.position < limit;
			return hasMore;
		}
	}
}
