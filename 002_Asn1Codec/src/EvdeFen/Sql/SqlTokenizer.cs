using System;
using System.Collections.Generic;
using System.Text;

namespace EvdeFen.Sql
{
	public enum SqlTokenKind
	{
		Identifier,
		String,
		Number,
		Parameter,
		Symbol
	}

	/// <summary>
	/// A token of SQL text. Value is the text with its quotes taken off; a token equals a string
	/// where it is that word or symbol unquoted (case aside).
	/// </summary>
	public sealed class SqlToken
	{
		public readonly string Value;
		public readonly bool WasQuoted;
		public readonly SqlTokenKind Kind;
		public readonly int Position;

		public SqlToken(string value, bool wasQuoted, SqlTokenKind kind, int position)
		{
			Value = value;
			WasQuoted = wasQuoted;
			Kind = kind;
			Position = position;
		}

		public bool IsParameter
		{
			get { return Kind == SqlTokenKind.Parameter; }
		}

		/// <summary>
		/// True where the token is the (unquoted) word or symbol given.
		/// </summary>
		public bool Is(string word)
		{
			return !WasQuoted && (Kind == SqlTokenKind.Identifier || Kind == SqlTokenKind.Symbol) && string.Equals(Value, word, StringComparison.OrdinalIgnoreCase);
		}

		public override bool Equals(object other)
		{
			string word = other as string;
			if (word != null)
			{
				return Is(word);
			}
			SqlToken token = other as SqlToken;
			return token != null && token.Kind == Kind && token.WasQuoted == WasQuoted && token.Value == Value;
		}

		public override int GetHashCode()
		{
			return (Value ?? "").ToUpperInvariant().GetHashCode();
		}

		public override string ToString()
		{
			return Value;
		}

		public static implicit operator string(SqlToken token)
		{
			return token == null ? null : token.Value;
		}
	}

	/// <summary>
	/// Splits SQL text into tokens: names ("quoted", [bracketed] and `quoted` too), 'strings',
	/// numbers, parameters (@name, :name, ?) and symbols. Comments (-- and /* */) are skipped.
	/// </summary>
	public partial class SqlTokenizer
	{
		private static readonly string[] TwoCharSymbols = { "<>", "!=", "<=", ">=", "||", "==" };

		private readonly string _sql;
		private readonly List<SqlToken> _tokens = new List<SqlToken>();
		private int _index;
		private int _mark;

		/// <summary>
		/// A value as an SQL literal: NULL, a number or boolean as it is, anything else between
		/// single quotes (a quote inside doubled).
		/// </summary>
		public static string Quote(object value)
		{
			return new SqlValueExpression((SqlValue) value).ToSql();
		}

		/// <summary>
		/// A value as an SQL literal; literals are written alike for every database the options
		/// are for.
		/// </summary>
		public static string Quote(object value, RebuildOptions options)
		{
			return Quote(value);
		}

		public SqlTokenizer(string sql)
		{
			_sql = sql ?? "";
			Scan();
		}

		/// <summary>
		/// The text from the mark (the start, or where MarkStart last put it) to the end of the
		/// last token read.
		/// </summary>
		public string GetStatementText()
		{
			int end = ReadEnd();
			return end > _mark ? _sql.Substring(_mark, end - _mark) : "";
		}

		/// <summary>
		/// Puts the mark after the last token read.
		/// </summary>
		public void MarkStart()
		{
			_mark = ReadEnd();
		}

		/// <summary>
		/// The offset after the last token read: an unquoted token ends with its text, a quoted
		/// one before the blanks that precede the next token.
		/// </summary>
		private int ReadEnd()
		{
			if (_index == 0)
			{
				return 0;
			}
			SqlToken last = _tokens[_index - 1];
			if (!last.WasQuoted)
			{
				return last.Position + last.Value.Length;
			}
			int end = _index < _tokens.Count ? _tokens[_index].Position : _sql.Length;
			while (end > last.Position && char.IsWhiteSpace(_sql[end - 1]))
			{
				end--;
			}
			return end;
		}

		/// <summary>
		/// True where every token is read.
		/// </summary>
		public bool EOF()
		{
			return _index >= _tokens.Count;
		}

		/// <summary>
		/// The offset in the text of the next token (the text's length at its end).
		/// </summary>
		public int CurrentPosition()
		{
			return _index < _tokens.Count ? _tokens[_index].Position : _sql.Length;
		}

		/// <summary>
		/// The next token, read; null at the end.
		/// </summary>
		public SqlToken NextToken()
		{
			return _index < _tokens.Count ? _tokens[_index++] : null;
		}

		/// <summary>
		/// The next token, left unread; null at the end.
		/// </summary>
		public SqlToken LookaheadToken2()
		{
			return _index < _tokens.Count ? _tokens[_index] : null;
		}

		/// <summary>
		/// The token after the next one, left unread; null past the end.
		/// </summary>
		internal SqlToken LookaheadToken(int ahead)
		{
			return _index + ahead < _tokens.Count ? _tokens[_index + ahead] : null;
		}

		/// <summary>
		/// Reads the next token, which must be the word or symbol given.
		/// </summary>
		public SqlToken EnsureNextToken(string expected)
		{
			SqlToken token = LookaheadToken2();
			if (token == null || !token.Is(expected))
			{
				throw Error("'" + expected + "' expected");
			}
			return NextToken();
		}

		internal int Mark()
		{
			return _index;
		}

		internal void Reset(int mark)
		{
			_index = mark;
		}

		internal Exception Error(string message)
		{
			SqlToken token = LookaheadToken2();
			string found = token == null ? "the end of the statement" : "'" + token.Value + "'";
			return new MelmeTro.MIRORELException("sql:parse", message + " at position " + CurrentPosition() + ", found " + found + ": " + _sql);
		}

		private void Scan()
		{
			int i = 0;
			int n = _sql.Length;
			while (i < n)
			{
				char c = _sql[i];
				if (char.IsWhiteSpace(c))
				{
					i++;
				}
				else if (c == '-' && i + 1 < n && _sql[i + 1] == '-')
				{
					while (i < n && _sql[i] != '\n')
					{
						i++;
					}
				}
				else if (c == '/' && i + 1 < n && _sql[i + 1] == '*')
				{
					int end = _sql.IndexOf("*/", i + 2, StringComparison.Ordinal);
					i = end < 0 ? n : end + 2;
				}
				else if (c == '\'')
				{
					int start = i;
					_tokens.Add(new SqlToken(ReadQuoted(ref i, '\'', '\''), true, SqlTokenKind.String, start));
				}
				else if (c == '"' || c == '`' || c == '[')
				{
					int start = i;
					_tokens.Add(new SqlToken(ReadQuoted(ref i, c, c == '[' ? ']' : c), true, SqlTokenKind.Identifier, start));
				}
				else if (char.IsDigit(c) || (c == '.' && i + 1 < n && char.IsDigit(_sql[i + 1])))
				{
					int start = i;
					while (i < n && (char.IsDigit(_sql[i]) || _sql[i] == '.'))
					{
						i++;
					}
					if (i < n && (_sql[i] == 'e' || _sql[i] == 'E') && i + 1 < n && (char.IsDigit(_sql[i + 1]) || ((_sql[i + 1] == '+' || _sql[i + 1] == '-') && i + 2 < n && char.IsDigit(_sql[i + 2]))))
					{
						i += 2;
						while (i < n && char.IsDigit(_sql[i]))
						{
							i++;
						}
					}
					_tokens.Add(new SqlToken(_sql.Substring(start, i - start), false, SqlTokenKind.Number, start));
				}
				else if (c == '@' && i + 2 < n && _sql[i + 1] == '@' && IsNameChar(_sql[i + 2]))
				{
					// @@IDENTITY, @@session: a server variable, read as a name.
					int start = i;
					i += 2;
					while (i < n && IsNameChar(_sql[i]))
					{
						i++;
					}
					_tokens.Add(new SqlToken(_sql.Substring(start, i - start), false, SqlTokenKind.Identifier, start));
				}
				else if ((c == '@' || c == ':') && i + 1 < n && IsNameChar(_sql[i + 1]))
				{
					int start = i++;
					while (i < n && (IsNameChar(_sql[i]) || _sql[i] == '@'))
					{
						i++;
					}
					_tokens.Add(new SqlToken(_sql.Substring(start, i - start), false, SqlTokenKind.Parameter, start));
				}
				else if (c == '?')
				{
					_tokens.Add(new SqlToken("?", false, SqlTokenKind.Parameter, i++));
				}
				else if (IsNameChar(c) || c == '#' || c == '$')
				{
					int start = i;
					while (i < n && (IsNameChar(_sql[i]) || _sql[i] == '#' || _sql[i] == '$'))
					{
						i++;
					}
					_tokens.Add(new SqlToken(_sql.Substring(start, i - start), false, SqlTokenKind.Identifier, start));
				}
				else
				{
					string symbol = c.ToString();
					if (i + 1 < n && Array.IndexOf(TwoCharSymbols, _sql.Substring(i, 2)) >= 0)
					{
						symbol = _sql.Substring(i, 2);
					}
					_tokens.Add(new SqlToken(symbol, false, SqlTokenKind.Symbol, i));
					i += symbol.Length;
				}
			}
		}

		private static bool IsNameChar(char c)
		{
			return char.IsLetterOrDigit(c) || c == '_';
		}

		/// <summary>
		/// Reads a quoted token; a doubled closing quote stands for one.
		/// </summary>
		private string ReadQuoted(ref int i, char open, char close)
		{
			int start = i;
			StringBuilder text = new StringBuilder();
			i++;
			while (true)
			{
				if (i >= _sql.Length)
				{
					throw new MelmeTro.MIRORELException("sql:parse", "Unterminated " + open + " quote at position " + start + ": " + _sql);
				}
				char c = _sql[i++];
				if (c == close)
				{
					if (i < _sql.Length && _sql[i] == close)
					{
						text.Append(close);
						i++;
						continue;
					}
					return text.ToString();
				}
				text.Append(c);
			}
		}
	}
}
