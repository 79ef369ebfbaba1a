/*
 * Splits an input string into tokens, one per call to NextToken. NextToken reads from the shared
 * position field, builds the token in a local TextBuilder, and leaves position at the first
 * character it has not consumed. Each call resets tokenType and then sets it from the first
 * character that starts a token; State reports it afterwards. MatchKeyword and AppendIfNext look
 * ahead and advance position themselves when they match. Tokenize prints tokens until one comes
 * back empty, or prints the message of an ExpressionException.
 */
using System;
using System.Runtime.CompilerServices;
using MelmeTro;

namespace Asn1Codec
{
	internal sealed class Tokenizer3
	{
		public const int EndOfInput = -1;

		public const int Number = 1;

		public const int Identifier = 2;

		public const int Text = 3;

		/// <summary>
		/// The values 0 to 4 match the literals NextToken keeps in its local state i: outside
		/// quotes, inside single quotes, inside double quotes, and just after a backslash within
		/// each.
		/// </summary>
		private const int QuoteNone = 0;

		private const int QuoteSingle = 1;

		private const int QuoteDouble = 2;

		private const int EscapeSingle = 3;

		private const int EscapeDouble = 4;

		/// <summary>
		/// Index of the next unread character, advanced by NextToken, MatchKeyword and
		/// AppendIfNext.
		/// </summary>
		private int position;

		private int tokenType;

		private OutputWindow.CommandInfo info;

		public Tokenizer3(string p0) : this(p0, 0)
		{
		}

		public Tokenizer3(string p0, int p1)
		{
			this.info = new OutputWindow.CommandInfo();
			int a = 0;
			this.info.a = a;
			IComparable<string> @string = p0;
			this.info.y = (@string as string);
			this.position = 0;
			this.tokenType = -1;
			int a2 = p1;
			// Bit 1 of p1 turns on quote handling in NextToken; the one-argument constructor
			// passes 0.
			this.info.a = a2;
		}

		public string NextToken()
		{
			bool flag = StringUtil.IsNullOrEmpty(this.info.y);
			if (flag)
			{
				return this.info.y;
			}
			// Quote state i is local, so an open quote never carries into the next call.
			this.tokenType = -1;
			object obj = new TextBuilder();
			int i = 0;
			while (this.position < this.info.y.Length)
			{
				char c = ColumnVisitor.ReadCharAt<string>(this.info.y, this.position, 'ª', 'Å');
				bool consumed = false;
				// With quoting on, an opening quote is consumed but not appended; after a
				// backslash the next character is appended as is, even a quote, so 'a\'b' yields
				// a'b.
				bool flag2 = (this.info.a & 1) != 0;
				if (flag2)
				{
					flag2 = (i == 0);
					if (flag2)
					{
						flag2 = (c == '\'');
						if (flag2)
						{
							i = 1;
						}
						else
						{
							flag2 = (c == '"');
							if (flag2)
							{
								i = 2;
							}
						}
						consumed = (i != 0);
					}
					else if (c == '\\' && i != 3 && i != 4)
					{
						i = ((i == 1) ? 3 : 4);
						consumed = true;
					}
					else
					{
						// The matching closing quote ends the token, position moves past it, and
						// tokenType becomes 3 unless already set.
						bool flag3 = (i == 1 && c == '\'') || (i == 2 && c == '"');
						if (flag3)
						{
							this.position++;
							bool flag4 = this.tokenType == -1;
							if (flag4)
							{
								this.tokenType = 3;
							}
							i = 0;
							return ValueHelper2.ConvertToString<object>(obj as TextBuilder, 'ǻ', 472);
						}
						flag3 = (i == 3);
						if (flag3)
						{
							i = 1;
						}
						flag3 = (i == 4);
						if (flag3)
						{
							i = 2;
						}
						((TextBuilder)obj).Append(c);
						consumed = true;
					}
				}
				if (!consumed)
				{
					// Characters accepted here reach the position++ below without being appended.
					bool flag5 = EcCurve.IsValidCharacter(c, 540, 'Ɏ');
					if (!flag5)
					{
						flag5 = (CharClassifier.P(c, 'ͼ', 783) || c == '.' || c == '@');
						if (flag5)
						{
							bool flag6 = this.tokenType == -1;
							if (flag6)
							{
								this.tokenType = 2;
							}
							bool flag7 = this.tokenType == 2;
							if (flag7)
							{
								// A leading '.' gets a '0' in front, so ".5" becomes "0.5".
								flag7 = (c == '.' && ((TextBuilder)obj).Length == 0);
								if (flag7)
								{
									((TextBuilder)obj).Append('0');
								}
								((TextBuilder)obj).Append(c);
							}
							else
							{
								bool flag8 = this.tokenType == 1;
								if (flag8)
								{
									return ValueHelper2.ConvertToString<object>((TextBuilder)obj, '³', 144);
								}
							}
						}
						else
						{
							flag5 = ReflectiveCryptoConfig.IsAlphaCharacter(c, ';', 67);
							if (flag5)
							{
								bool flag9 = this.tokenType == -1;
								if (flag9)
								{
									this.tokenType = 2;
								}
								// Keywords are tried only at a token's start; MatchKeyword has
								// already skipped the word when "true" returns "1" or "false"
								// returns "0".
								flag5 = (((TextBuilder)obj).Length > 0);
								if (flag5)
								{
									((TextBuilder)obj).Append(c);
								}
								else
								{
									flag5 = this.MatchKeyword("true");
									if (flag5)
									{
										return "1";
									}
									flag5 = this.MatchKeyword("false");
									if (flag5)
									{
										return "0";
									}
									((TextBuilder)obj).Append(c);
								}
							}
							else
							{
								// Other characters form type 1 operator tokens; if a type 2 token
								// is being built it is returned first without advancing, so "a+b"
								// gives "a", "+", "b".
								bool flag10 = this.tokenType == -1;
								if (flag10)
								{
									this.tokenType = 1;
								}
								bool flag11 = this.tokenType == 1;
								if (flag11)
								{
									((TextBuilder)obj).Append(c);
									char c2 = c;
									switch (c2)
									{
									case '*':
										this.AppendIfNext(obj as TextBuilder, '*');
										break;
									case '<':
										this.AppendIfNext((TextBuilder)obj, '=');
										break;
									case '>':
										this.AppendIfNext((TextBuilder)obj, '=');
										break;
									case '=':
										// A lone '=' throws; only "==", "=~" and "=#" pass, and
										// the error carries position + 1.
										flag11 = (this.AppendIfNext(obj as TextBuilder, '=') || this.AppendIfNext(obj as TextBuilder, '~') || this.AppendIfNext((TextBuilder)obj, '#'));
										if (!flag11)
										{
											throw new SqlFunctions.ExpressionException(this.position + 1, "Unknown operator.");
										}
										break;
									case '!':
										this.AppendIfNext(obj as TextBuilder, '=');
										break;
									case '&':
										this.AppendIfNext(obj as TextBuilder, '&');
										break;
									case '|':
										this.AppendIfNext((TextBuilder)obj, '|');
										break;
									}
									// AppendIfNext has already moved onto a pair's second
									// character, so "<=" advances by two in all.
									this.position++;
									return ValueHelper2.ConvertToString<object>(obj as TextBuilder, 'Ĺ', 282);
								}
								flag5 = (this.tokenType == 2);
								if (flag5)
								{
									return ValueHelper2.ConvertToString<object>((TextBuilder)obj, 'Ȏ', 557);
								}
							}
						}
					}
				}
				this.position++;
			}
			return ((TextBuilder)obj).ToString();
		}

		/// <summary>
		/// Only position is rewound; tokenType keeps its last value.
		/// </summary>
		public void Reset()
		{
			this.position = 0;
		}

		public int Position()
		{
			return this.position;
		}

		public int State()
		{
			return this.tokenType;
		}

		private bool MatchKeyword(string p0)
		{
			// Returns false without moving when fewer than length characters remain; otherwise
			// compares both strings after GetPathPart and advances position by length only on a
			// match.
			int length = ValueHelper.MeasureStringLength<string>(p0, 49, 36);
			bool flag = ValueHelper.MeasureStringLength<string>(this.info.y, 695, 674) < this.position + length;
			bool result;
			if (flag)
			{
				result = false;
			}
			else
			{
				flag = !MelmeTro.unauth_rst.StringsEqual<string, string>(MelmeTro.includes.infoModal_rst.GetPathPart<string>(ByteConverter.Substring(this.info.y, this.position, this.position + length), 870, 849), MelmeTro.includes.infoModal_rst.GetPathPart<string>(p0, 863, 872), 310, 331);
				if (flag)
				{
					result = false;
				}
				else
				{
					this.position += length;
					result = true;
				}
			}
			return result;
		}

		private bool AppendIfNext(TextBuilder p0, char p1)
		{
			// On a match p1 is appended and position moves onto it, leaving the caller to step
			// past.
			bool flag = this.position + 1 < ValueHelper.MeasureStringLength<string>(this.info.y, 544, 565) && ColumnVisitor.ReadCharAt<string>(this.info.y, this.position + 1, 'ű', 'Ğ') == p1;
			bool result;
			if (flag)
			{
				p0.Append(p1);
				this.position++;
				result = true;
			}
			else
			{
				result = false;
			}
			return result;
		}

		public static void Tokenize(string p0)
		{
			Tokenizer3 tokenizer = new Tokenizer3(p0);
			try
			{
				string token = tokenizer.NextToken();
				while (!StringUtil.IsNullOrEmpty(token))
				{
					ConsoleOutput.WriteLineToConsole<string>(token, 'Ϗ', 'ύ');
					token = tokenizer.NextToken();
				}
			}
			catch (SqlFunctions.ExpressionException obj)
			{
				ConsoleOutput.WriteLineToConsole<string>(StringUtil.GetErrorMessage(obj), '̑', '̓');
			}
		}

		/// <summary>
		/// Rounds p0 to p1 fractional digits with midpoint mode p2 via Math.Round.
		/// </summary>
		internal static double RoundValue(double p0, int p1, MidpointRounding p2, int p3, int p4)
		{
			return System.Math.Round(p0, p1, p2);
		}
	}
}
