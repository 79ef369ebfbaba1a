/*
 * Splits an expression into operator, operand and, when option bit 1 is set, quoted-string tokens,
 * one per GetToken call, with position kept between calls. Each call clears tokenType, and the
 * first significant character picks the kind: digits, '.', '@' or letters start an operand, and
 * other non-space characters form a one- or two-character operator. An empty return marks the end,
 * as LogTokens expects. For "a>=.5" the calls give "a", ">=", "0.5", then "".
 */
using System;
using System.Diagnostics;
using System.Text;

namespace kwo170n
{
	internal sealed class ExpressionTokenizer
	{
		public ExpressionTokenizer(string exprString) : this(exprString, 0)
		{
		}

		/// <summary>
		/// Token kinds reported by GetTokenType; the unknown value stays after a call that found no
		/// token.
		/// </summary>
		public const int TokenUnknown = -1;

		public const int TokenOperator = 1;

		public const int TokenOperand = 2;

		public const int TokenString = 3;

		private const int QuoteNone = 0;

		private const int QuoteSingle = 1;

		private const int QuoteDouble = 2;

		private const int QuoteEscapedSingle = 3;

		private const int QuoteEscapedDouble = 4;

		private int options = 0;

		private string expression;

		private int position;

		private int tokenType;

		public ExpressionTokenizer(string exprString, int options)
		{
			this.expression = exprString;
			this.position = 0;
			this.tokenType = -1;
			this.options = options;
		}

		public string GetToken()
		{
			// A null or empty expression is returned as it is, so callers see end of input at
			// once.
			bool flag = !string.IsNullOrEmpty(this.expression);
			string result;
			if (!flag)
			{
				result = this.expression;
			}
			else
			{
				this.tokenType = -1;
				StringBuilder sb = new StringBuilder();
				int num = 0;
				for (; this.position < this.expression.Length; this.position++)
				{
					char c = this.expression[this.position];
					flag = (this.options & 1) != 0;
					if (flag)
					{
						flag = num == 0;
						if (flag)
						{
							bool flag2 = c == '\'';
							if (flag2)
							{
								num = 1;
							}
							else
							{
								flag2 = c == '"';
								if (flag2)
								{
									num = 2;
								}
							}
							bool flag3 = num != 0;
							if (flag3)
							{
								continue;
							}
						}
						else
						{
							// The backslash itself is not kept; the character after it is appended
							// as is, and the state returns to the plain quote, so a backslash
							// followed by a quote yields the quote.
							bool flag4 = c == '\\' && num != 3 && num != 4;
							if (flag4)
							{
								num = ((num == 1) ? 3 : 4);
							}
							else
							{
								// Only the matching unescaped closing quote ends the token, and it
								// is consumed; the other quote kind is kept as text.
								bool flag5 = (num == 1 && c == '\'') || (num == 2 && c == '"');
								if (flag5)
								{
									this.position++;
									flag = this.tokenType == -1;
									if (flag)
									{
										this.tokenType = 3;
									}
									num = 0;
									result = sb.ToString();
									return result;
								}
								bool flag6 = num == 3;
								if (flag6)
								{
									num = 1;
								}
								bool flag7 = num == 4;
								if (flag7)
								{
									num = 2;
								}
								sb.Append(c);
							}
							continue;
						}
					}
					// Whitespace is skipped everywhere outside quotes and does not end a token.
					bool flag8 = char.IsWhiteSpace(c);
					if (flag8)
					{
						continue;
					}
					bool flag9 = char.IsDigit(c) || c == '.' || c == '@';
					if (flag9)
					{
						flag = this.tokenType == -1;
						if (flag)
						{
							this.tokenType = 2;
						}
						flag = this.tokenType == 2;
						if (flag)
						{
							// A leading dot gets a zero, so ".5" becomes "0.5".
							flag = c == '.' && sb.Length == 0;
							if (flag)
							{
								sb.Append('0');
							}
							sb.Append(c);
						}
						else
						{
							flag = this.tokenType == 1;
							if (flag)
							{
								result = sb.ToString();
								return result;
							}
						}
					}
					else
					{
						bool flag10 = char.IsLetter(c);
						if (flag10)
						{
							flag = this.tokenType == -1;
							if (flag)
							{
								this.tokenType = 2;
							}
							flag = sb.Length > 0;
							if (flag)
							{
								sb.Append(c);
							}
							else
							{
								// At the start of an operand, "true" or "false" in any case is
								// consumed whole and returned as "1" or "0".
								flag = Match("true");
								if (flag)
								{
									result = "1";
									return result;
								}
								flag = Match("false");
								if (flag)
								{
									result = "0";
									return result;
								}
								sb.Append(c);
							}
						}
						else
						{
							flag = this.tokenType == -1;
							if (flag)
							{
								this.tokenType = 1;
							}
							flag = this.tokenType == 1;
							if (flag)
							{
								sb.Append(c);
								char c2 = c;
								switch (c2)
								{
								case '*':
									this.TryAppend(sb, '*');
									break;
								case '<':
								case '>':
									this.TryAppend(sb, '=');
									break;
								case '=':
									// '=' must be followed by '=', '~' or '#'; a lone '=' throws
									// with a one-based position.
									flag = this.TryAppend(sb, '=') || this.TryAppend(sb, '~') || this.TryAppend(sb, '#');
									if (!flag)
									{
										throw new ExpressionEvaluationException(this.position + 1, "Unknown operator.");
									}
									break;
								case '!':
									this.TryAppend(sb, '=');
									break;
								case '&':
									this.TryAppend(sb, '&');
									break;
								case '|':
									this.TryAppend(sb, '|');
									break;
								}
								// Steps past the operator's last character, which TryAppend may
								// already have moved onto.
								this.position++;
								result = sb.ToString();
								return result;
							}
							flag = this.tokenType == 2;
							if (flag)
							{
								// An operand ends at the first operator character, which is left
								// unconsumed for the next call.
								result = sb.ToString();
								return result;
							}
						}
					}
				}
				// End of input returns what was gathered, or an empty string once nothing is left.
				result = sb.ToString();
			}
			return result;
		}

		public void Reset()
		{
			this.position = 0;
		}

		public int GetPosition()
		{
			int g = this.position;
			return g;
		}

		public int GetTokenType()
		{
			int w = this.tokenType;
			return w;
		}

		private bool Match(string s)
		{
			int num = s.Length;
			bool flag = this.expression.Length >= this.position + num;
			if (flag)
			{
				string text = this.expression.Substring(this.position, num);
				bool flag2 = text.ToLower() == s.ToLower();
				if (flag2)
				{
					this.position += num;
					return true;
				}
			}
			return false;
		}

		private bool TryAppend(StringBuilder exprOut, char nextChar)
		{
			// On a match the cursor moves onto the appended character, so the caller's single
			// increment passes both.
			bool flag = this.position + 1 < this.expression.Length && this.expression[this.position + 1] == nextChar;
			bool result;
			if (flag)
			{
				exprOut.Append(nextChar);
				this.position++;
				result = true;
			}
			else
			{
				result = false;
			}
			return result;
		}

		public static void LogTokens(string exprString)
		{
			ExpressionTokenizer tokenizer = new ExpressionTokenizer(exprString);
			try
			{
				string token = tokenizer.GetToken();
				// Stops at the first empty token; an evaluation error ends logging with its
				// message.
				while (!string.IsNullOrEmpty(token))
				{
					Debug.WriteLine(token);
					token = tokenizer.GetToken();
				}
			}
			catch (ExpressionEvaluationException ex)
			{
				Debug.WriteLine(ex.Message);
			}
		}
	}
}
