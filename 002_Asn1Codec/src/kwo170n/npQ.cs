/*
 * Splits a connection string into key/value entries, one entry per call to Q. Reading starts at
 * cursor.W and each entry ends at the separator in cursor.o, which starts as ';' and can be
 * changed with N. Q runs a per-character state machine over the int constants at the end of the
 * class, collecting key or value characters in the shared buffer and trimming them with TrimKey or
 * TrimValue. The cursor persists between calls, so Q must be called repeatedly until it returns
 * null. T allows entries that have a key but no '='.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Runtime.CompilerServices;
using System.Security.Permissions;
using Microsoft.VisualBasic.CompilerServices;

namespace kwo170n
{
	internal class npQ
	{
		/// <summary>
		/// A null string throws after the flag and separator are set but before connectionString,
		/// buffer and the cursor position are assigned.
		/// </summary>
		public npQ(string cons)
		{
			this.checkKeywords = false;
			this.cursor.o = ';';
			bool flag = cons == null;
			checked
			{
				if (flag)
				{
					throw ProviderMessages.T("ConnectionStringException", "The connection string is invalid.", new object[0]);
				}
				this.connectionString = cons;
				this.cursor.W = 0;
				this.buffer = new EF();
			}
		}

		/// <summary>
		/// When true, a key followed directly by the separator, or by the end of input, becomes an
		/// entry with a null value instead of raising a syntax error.
		/// </summary>
		public void T(bool checkingKeywords)
		{
			this.checkKeywords = checkingKeywords;
		}

		/// <summary>
		/// Takes effect from the next character Q reads, so entries of one string can be split by
		/// different separators.
		/// </summary>
		public void N(char separator)
		{
			checked
			{
				this.cursor.o = separator;
			}
		}

		/// <summary>
		/// Returns null once the cursor has reached the bound given by aR.h. Otherwise it builds
		/// one entry and leaves the cursor after the separator that ended it.
		/// </summary>
		public KeyValueToken Q()
		{
			KeyValueToken result;
			if (!(this.cursor.W < aR.h<string>(this.connectionString, 'ǲ', 'Ɨ')))
			{
				result = null;
			}
			else
			{
				KeyValueToken entry = new KeyValueToken();
				this.buffer.j(0);
				int state = KeyStart;
				int length = aR.h<string>(this.connectionString, '\u008C', 'é');
				char c = '\0';
				while (this.cursor.W < length)
				{
					c = RBg.m<string>(this.connectionString, this.cursor.W, 'ʓ', 'ʟ');
					switch (state)
					{
					// Separators and characters that nYQ.k accepts are skipped before a key
					// starts, so ";;k=v" yields key k.
					case KeyStart:
						if (this.cursor.o != c && !nYQ.k(c, 757, 670))
						{
							if (c == '\0')
							{
								state = NullTerminated;
							}
							else if (c == '=')
							{
								state = AfterEquals;
							}
							else
							{
								state = InKey;
								this.buffer.l(c);
							}
						}
						break;
					case InKey:
						if (c == '=')
						{
							state = AfterEquals;
						}
						else
						{
							if (this.checkKeywords && this.cursor.o == c)
							{
								state = KeyOnly;
								entry.n = npQ.TrimKey(this.buffer);
								entry.u = StringTools.KI(entry.n);
								break;
							}
							this.buffer.l(c);
						}
						break;
					// A second '=' right after the first is kept as a literal '=' in the key: for
					// "a==b=c" the key becomes "a=b" and the value "c".
					case AfterEquals:
						if (c == '=')
						{
							state = InKey;
							this.buffer.l('=');
						}
						else
						{
							// The character that ended the key is not consumed here. The state
							// becomes ValueStart, and the block after the switch treats that same
							// character as the value's first one.
							entry.n = npQ.TrimKey(this.buffer);
							entry.u = StringTools.KI(entry.n);
							if (!(entry.u != null && aR.h<string>(entry.u, 'R', '7') != 0))
							{
								throw ProviderMessages.T("ConnectionStringException", "Invalid connection string syntax at index [{0}]", new object[]
								{
									this.cursor.W
								});
							}
							if (!npQ.IsValidKeyName(entry.u, this.cursor.o))
							{
								throw ProviderMessages.T("ConnectionStringException", "Invalid connection string key name [{0}]", new object[]
								{
									entry.u
								});
							}
							this.buffer.j(0);
							state = ValueStart;
						}
						break;
					case ValueStart:
					case InValue:
						break;
					// Inside quotes the separator is ordinary text; a '\0', or reaching the end
					// before the closing quote, is a syntax error.
					case InDoubleQuote:
						if (c == '"')
						{
							state = DoubleQuoteEnd;
						}
						else
						{
							if (c == '\0')
							{
								throw ProviderMessages.T("ConnectionStringException", "Invalid connection string syntax at index [{0}]", new object[]
								{
									this.cursor.W
								});
							}
							this.buffer.l(c);
						}
						break;
					case DoubleQuoteEnd:
						if (c == '"')
						{
							state = InDoubleQuote;
							this.buffer.l(c);
						}
						else
						{
							entry.t = npQ.TrimValue(this.buffer, false);
							state = AfterQuotedValue;
						}
						break;
					case InSingleQuote:
						if (c == '\'')
						{
							state = SingleQuoteEnd;
						}
						else
						{
							if (c == '\0')
							{
								throw ProviderMessages.T("ConnectionStringException", "Invalid connection string syntax at index [{0}]", new object[]
								{
									this.cursor.W
								});
							}
							this.buffer.l(c);
						}
						break;
					// A doubled quote inside a quoted value yields one literal quote: 'it''s'
					// gives it's.
					case SingleQuoteEnd:
						if (c == '\'')
						{
							state = InSingleQuote;
							this.buffer.l(c);
						}
						else
						{
							// Quoted text is taken untrimmed, so spaces inside the quotes survive.
							entry.t = npQ.TrimValue(this.buffer, false);
							state = AfterQuotedValue;
						}
						break;
					case AfterQuotedValue:
						break;
					case NullTerminated:
						if (!(c == '\0' || nYQ.k(c, 84, 63)))
						{
							throw ProviderMessages.T("ConnectionStringException", "Invalid connection string syntax at index [{0}]", new object[]
							{
								this.cursor.W
							});
						}
						break;
					default:
						throw ProviderMessages.T("ConnectionStringException", "Invalid connection string syntax at index [{0}]", new object[]
						{
							this.cursor.W
						});
					}
					// The breaks in this block leave the while loop rather than a switch, with
					// cursor.W still on the separator.
					if (state == InValue)
					{
						if (this.cursor.o == c)
						{
							break;
						}
						this.buffer.l(c);
					}
					else if (state == ValueStart)
					{
						if (c == '\'')
						{
							state = InSingleQuote;
						}
						else if (c == '"')
						{
							state = InDoubleQuote;
						}
						else
						{
							if (this.cursor.o == c || c == '\0')
							{
								break;
							}
							state = InValue;
							this.buffer.l(c);
						}
					}
					else if (state == AfterQuotedValue || state == KeyOnly)
					{
						// After a quoted value or a bare key, only characters that nYQ.k accepts
						// may come before the separator. Anything else except '\0' throws, as in
						// "k='v'x".
						if (!nYQ.k(c, 467, 440))
						{
							if (this.cursor.o == c)
							{
								break;
							}
							if (c != '\0')
							{
								throw ProviderMessages.T("ConnectionStringException", "Invalid connection string syntax at index [{0}]", new object[]
								{
									this.cursor.W
								});
							}
							state = NullTerminated;
						}
					}
					this.cursor.W++;
				}
				// This switch runs whether the loop stopped at a separator or at the end of the
				// string, so it finishes every entry.
				switch (state)
				{
				case KeyStart:
				case ValueStart:
				case NullTerminated:
					break;
				// Without T(true), a key with no '=' at the end of the string is a syntax error.
				case InKey:
					if (!this.checkKeywords)
					{
						throw ProviderMessages.T("ConnectionStringException", "Invalid connection string syntax at index [{0}]", new object[]
						{
							this.cursor.W
						});
					}
					entry.n = npQ.TrimKey(this.buffer);
					entry.u = StringTools.KI(entry.n);
					entry.t = null;
					break;
				case InDoubleQuote:
				case InSingleQuote:
					throw ProviderMessages.T("ConnectionStringException", "Invalid connection string syntax at index [{0}]", new object[]
					{
						this.cursor.W
					});
				// An input ending in "k=" gives key k, and t is not assigned on this path.
				case AfterEquals:
					entry.n = npQ.TrimKey(this.buffer);
					entry.u = StringTools.KI(entry.n);
					if (!(entry.u != null && aR.h<string>(entry.u, 'ɋ', 'Ȯ') > 0))
					{
						throw ProviderMessages.T("ConnectionStringException", "Invalid connection string syntax at index [{0}]", new object[]
						{
							this.cursor.W
						});
					}
					break;
				// An unquoted value whose last character is a quote is rejected; for example,
				// "k=ab'" throws.
				case InValue:
				{
					entry.t = npQ.TrimValue(this.buffer, true);
					char last = entry.t.Length > 0 ? RBg.m<string>(entry.t, aR.h<string>(entry.t, '\u0091', 'ô') - 1, 'ė', 'ě') : '\0';
					if (last == '\'' || last == '"')
					{
						throw ProviderMessages.T("ConnectionStringException", "Invalid connection string syntax at index [{0}]", new object[]
						{
							this.cursor.W
						});
					}
					break;
				}
				case DoubleQuoteEnd:
				case SingleQuoteEnd:
				case AfterQuotedValue:
					entry.t = npQ.TrimValue(this.buffer, false);
					break;
				case KeyOnly:
					entry.t = null;
					break;
				default:
					throw ProviderMessages.T("ConnectionStringException", "Invalid connection string syntax at index [{0}]", new object[]
					{
						this.cursor.W
					});
				}
				// Steps past the separator so that the next Q call starts at the following entry.
				if (this.cursor.o == c && this.cursor.W < this.connectionString.Length)
				{
					this.cursor.W++;
				}
				result = entry;
			}
			return result as KeyValueToken;
		}

		/// <summary>
		/// Only trailing characters are trimmed, because KeyStart never lets leading ones into the
		/// buffer.
		/// </summary>
		private static string TrimKey(EF buffer)
		{
			checked
			{
				int num = buffer.x;
				while (0 < num)
				{
					bool flag = nYQ.k(buffer[num - 1], 663, 764);
					if (!flag)
					{
						break;
					}
					num--;
				}
				string text = (string)Ek.Y(buffer, 0, num);
				return text;
			}
		}

		/// <summary>
		/// With fromEnd false the whole buffer is used, which keeps a quoted value exactly as
		/// written; with true, characters accepted by nYQ.k are dropped from both ends.
		/// </summary>
		private static string TrimValue(EF buffer, bool fromEnd)
		{
			checked
			{
				int num = buffer.x;
				int num2 = 0;
				bool flag = fromEnd;
				if (flag)
				{
					while (num2 < num)
					{
						bool flag2 = nYQ.k(buffer[num2], 209, 186);
						if (!flag2)
						{
							break;
						}
						num2++;
					}
					while (0 < num)
					{
						bool flag2 = nYQ.k(buffer[num - 1], 19, 120);
						if (!flag2)
						{
							break;
						}
						num--;
					}
				}
				string text = Ek.Y(buffer, num2, num) as string;
				return text;
			}
		}

		/// <summary>
		/// Rejects a null or empty key, a key whose first character is the separator or is accepted
		/// by nYQ.k, and any key containing '\0'.
		/// </summary>
		private static bool IsValidKeyName(string keyname, char separator)
		{
			return keyname != null && 0 < aR.h<string>(keyname, 'ʌ', '˩') && separator != RBg.m<string>(keyname, 0, '͆', '͊') && !nYQ.k(RBg.m<string>(keyname, 0, 'ǚ', 'ǖ'), 37, 78) && -1 == keyname.IndexOf('\0');
		}

		/// <summary>
		/// Returns either null or the table from DbProviderFactories.GetFactoryClasses. The step
		/// after case 2, and the step after a failed test in case 5, are read from Mj.Du and FYH.A.
		/// </summary>
		internal static DataTable c(char code, short mask)
		{
			DataTable table = null;
			int counter = 0;
			int product = 0;
			byte[] du = Mj.Du;
			char[] a = FYH.A;
			int step = 2;
			for (;;)
			{
				switch (step)
				{
				case 0:
				case 6:
					step = 5;
					break;
				case 1:
					table = null;
					step = 8;
					break;
				case 2:
					counter = 0;
					step = du[108] / 5;
					break;
				case 3:
				case 4:
					// product is either still 0 or equal to mask*(mask+1), a product of two
					// consecutive integers; both are even, so this case always moves to step 7.
					if (product % 2 == 0)
					{
						step = 7;
					}
					else
					{
						step = 5;
					}
					break;
				case 5:
					// Minus binds tighter than ^, so this is ((mask ^ code) - 13) ^ counter, which
					// is zero only when counter equals (mask ^ code) - 13.
					if (((mask ^ code) - 13 ^ counter) == 0)
					{
						step = 9;
					}
					else
					{
						step = a[100] - 55070;
					}
					break;
				case 7:
					return table;
				case 8:
				case 10:
					checked
					{
						counter++;
						// mask is a short, so the largest square, (-32768)² = 1073741824, plus
						// mask still fits in an int, and the checked block never throws.
						product = mask * mask;
						product = mask + product;
					}
					step = 4;
					break;
				case 9:
					table = DbProviderFactories.GetFactoryClasses();
					step = 8;
					break;
				default:
					step = 2;
					break;
				}
			}
		}

		private const int KeyStart = 1;

		private const int InKey = 2;

		private const int AfterEquals = 3;

		private const int ValueStart = 4;

		private const int InValue = 5;

		private const int InDoubleQuote = 6;

		private const int DoubleQuoteEnd = 7;

		private const int InSingleQuote = 8;

		private const int SingleQuoteEnd = 9;

		private const int AfterQuotedValue = 10;

		private const int NullTerminated = 11;

		private const int KeyOnly = 12;

		private string connectionString;

		/// <summary>
		/// A single buffer serves both key and value of an entry; Q clears it at the start and
		/// again once the key has been taken.
		/// </summary>
		private EF buffer;

		private bool checkKeywords;

		/// <summary>
		/// cursor.W is the read position kept across Q calls, and cursor.o is the separator
		/// character.
		/// </summary>
		private FLC.all cursor;
	}
}
