using System;
using System.Text;
using Asn1Codec;
using EvdeFen.Sql;

namespace EvdeFen.OData
{
	/// <summary>
	/// Reads the OData query options of a request ($select, $filter, $top, $skip, $orderby, a
	/// "/$count" path) into a SELECT over one table. Every literal of the filter becomes a
	/// parameter named by its 1-based position (@1, @2, ...): ParameterNames holds the column it
	/// is compared with, ParameterValues its value, ParameterTypeMap the column types given.
	/// </summary>
	public class ODataParser
	{
		public SqlStatement Statement;
		public TypedStack<SqlToken> ParameterNames = new TypedStack<SqlToken>();
		public TypedStack<SqlToken> ParameterValues = new TypedStack<SqlToken>();
		public TypedHashtable<string, string> ParameterTypeMap = new TypedHashtable<string, string>();

		private string[] tokens;
		private int pos;

		public static ODataParser ParseSelect(string url, string table, string select, string filter, string top, string skip, string orderBy, TypedStack<string> keys, TypedHashtable<string, string> columnTypes)
		{
			ODataParser parser = new ODataParser();
			StringBuilder sql = new StringBuilder("SELECT ");
			bool count = url != null && url.EndsWith("/$count");
			if (count)
			{
				sql.Append("COUNT(*)");
			}
			else if (StringUtil.IsNullOrEmpty(select) || select.Trim() == "*")
			{
				sql.Append("*");
			}
			else
			{
				sql.Append(QuoteList(select, false));
			}
			sql.Append(" FROM ").Append(Quote(table));
			if (!StringUtil.IsNullOrEmpty(filter))
			{
				parser.tokens = Tokenize(filter);
				StringBuilder where = new StringBuilder();
				parser.ReadOr(where, columnTypes);
				if (parser.pos < parser.tokens.Length)
				{
					throw new MelmeTro.MIRORELException("ODataParser", "Unexpected '" + parser.tokens[parser.pos] + "' in $filter: " + filter);
				}
				sql.Append(" WHERE ").Append(where);
			}
			if (!count)
			{
				// Without $orderby the rows come in key order, so $skip pages stay stable.
				if (StringUtil.IsNullOrEmpty(orderBy) && keys != null && keys.GetCount() > 0)
				{
					orderBy = string.Join(",", keys.ToArray(typeof(string)) as string[]);
				}
				if (!StringUtil.IsNullOrEmpty(orderBy))
				{
					sql.Append(" ORDER BY ").Append(QuoteList(orderBy, true));
				}
				int limit = StringUtil.ToInt(top, -1);
				int offset = StringUtil.ToInt(skip, -1);
				if (limit > -1)
				{
					sql.Append(" LIMIT ").Append(limit);
				}
				if (offset > 0)
				{
					sql.Append(limit > -1 ? "" : " LIMIT " + int.MaxValue).Append(" OFFSET ").Append(offset);
				}
			}
			SqlParser sqlParser = SqlParser.Parse(sql.ToString());
			if (sqlParser.GetStatement() == null)
			{
				throw new MelmeTro.MIRORELException("ODataParser", "Invalid query options: " + sql + ": " + sqlParser.GetFailedParseException());
			}
			parser.Statement = sqlParser.GetStatement();
			return parser;
		}

		private static string Quote(string name)
		{
			name = name.Trim();
			return "[" + name.Replace("]", "]]") + "]";
		}

		/// <summary>
		/// "a, b desc" gives "[a], [b] DESC"; asc/desc are kept only where sortable is set.
		/// </summary>
		private static string QuoteList(string list, bool sortable)
		{
			StringBuilder text = new StringBuilder();
			foreach (string part in list.Split(','))
			{
				string[] words = part.Trim().Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
				if (words.Length == 0)
				{
					continue;
				}
				if (text.Length > 0)
				{
					text.Append(", ");
				}
				text.Append(Quote(words[0]));
				if (sortable && words.Length > 1 && (StringUtil.EqualsIgnoreCase(words[1], "desc") || StringUtil.EqualsIgnoreCase(words[1], "asc")))
				{
					text.Append(" ").Append(words[1].ToUpper());
				}
			}
			return text.ToString();
		}

		private static string[] Tokenize(string filter)
		{
			TypedStack<string> list = new TypedStack<string>();
			int i = 0;
			while (i < filter.Length)
			{
				char c = filter[i];
				if (char.IsWhiteSpace(c))
				{
					i++;
				}
				else if (c == '(' || c == ')' || c == ',')
				{
					list.Add(c.ToString());
					i++;
				}
				else if (c == '\'')
				{
					// A quote inside a string is written twice.
					int start = i++;
					while (i < filter.Length && !(filter[i] == '\'' && (i + 1 >= filter.Length || filter[i + 1] != '\'')))
					{
						i += filter[i] == '\'' ? 2 : 1;
					}
					if (i >= filter.Length)
					{
						throw new MelmeTro.MIRORELException("ODataParser", "Unterminated string in $filter: " + filter);
					}
					list.Add(filter.Substring(start, ++i - start));
				}
				else
				{
					int start = i;
					while (i < filter.Length && !char.IsWhiteSpace(filter[i]) && "(),".IndexOf(filter[i]) < 0)
					{
						// datetime'...' and guid'...' keep their quoted part in the same token.
						if (filter[i] == '\'')
						{
							int end = filter.IndexOf('\'', i + 1);
							i = end < 0 ? filter.Length : end;
						}
						i++;
					}
					list.Add(filter.Substring(start, i - start));
				}
			}
			return list.ToArray(typeof(string)) as string[];
		}

		private string Next()
		{
			if (pos >= tokens.Length)
			{
				throw new MelmeTro.MIRORELException("ODataParser", "Unexpected end of $filter.");
			}
			return tokens[pos++];
		}

		private bool NextIs(string word)
		{
			return pos < tokens.Length && StringUtil.EqualsIgnoreCase(tokens[pos], word);
		}

		private void ReadOr(StringBuilder sql, TypedHashtable<string, string> columnTypes)
		{
			ReadAnd(sql, columnTypes);
			while (NextIs("or"))
			{
				pos++;
				sql.Append(" OR ");
				ReadAnd(sql, columnTypes);
			}
		}

		private void ReadAnd(StringBuilder sql, TypedHashtable<string, string> columnTypes)
		{
			ReadUnary(sql, columnTypes);
			while (NextIs("and"))
			{
				pos++;
				sql.Append(" AND ");
				ReadUnary(sql, columnTypes);
			}
		}

		private void ReadUnary(StringBuilder sql, TypedHashtable<string, string> columnTypes)
		{
			if (NextIs("not"))
			{
				pos++;
				sql.Append("NOT ");
				ReadUnary(sql, columnTypes);
				return;
			}
			if (NextIs("("))
			{
				pos++;
				sql.Append("(");
				ReadOr(sql, columnTypes);
				Expect(")");
				sql.Append(")");
				return;
			}
			string first = Next();
			string lower = first.ToLower();
			if ((lower == "contains" || lower == "startswith" || lower == "endswith" || lower == "substringof") && NextIs("("))
			{
				pos++;
				string a = Next();
				Expect(",");
				string b = Next();
				Expect(")");
				// substringof takes the text first and the column second.
				string column = lower == "substringof" ? b : a;
				string text = Unquote(lower == "substringof" ? a : b);
				string pattern = (lower == "startswith" ? "" : "%") + text + (lower == "endswith" ? "" : "%");
				sql.Append(Quote(column)).Append(" LIKE ").Append(AddParameter(column, pattern, columnTypes));
				return;
			}
			string op = Next().ToLower();
			string value = Next();
			string sqlOp;
			switch (op)
			{
				case "eq": sqlOp = "="; break;
				case "ne": sqlOp = "<>"; break;
				case "gt": sqlOp = ">"; break;
				case "ge": sqlOp = ">="; break;
				case "lt": sqlOp = "<"; break;
				case "le": sqlOp = "<="; break;
				default:
					throw new MelmeTro.MIRORELException("ODataParser", "Unknown operator '" + op + "' in $filter.");
			}
			if (StringUtil.EqualsIgnoreCase(value, "null") && (sqlOp == "=" || sqlOp == "<>"))
			{
				sql.Append(Quote(first)).Append(sqlOp == "=" ? " IS NULL" : " IS NOT NULL");
				return;
			}
			sql.Append(Quote(first)).Append(" ").Append(sqlOp).Append(" ").Append(AddParameter(first, Unquote(value), columnTypes));
		}

		private void Expect(string token)
		{
			string found = Next();
			if (found != token)
			{
				throw new MelmeTro.MIRORELException("ODataParser", "Expected '" + token + "' but found '" + found + "' in $filter.");
			}
		}

		/// <summary>
		/// 'it''s' gives it's; datetime'2020-01-01' gives 2020-01-01; other words stay as written.
		/// </summary>
		private static string Unquote(string value)
		{
			int quote = value.IndexOf('\'');
			if (quote >= 0 && value.EndsWith("'") && value.Length > quote + 1)
			{
				return value.Substring(quote + 1, value.Length - quote - 2).Replace("''", "'");
			}
			return value;
		}

		private string AddParameter(string column, string value, TypedHashtable<string, string> columnTypes)
		{
			column = column.Trim();
			ParameterNames.Add(new SqlToken(column, false, SqlTokenKind.Identifier, pos));
			ParameterValues.Add(new SqlToken(value, true, SqlTokenKind.String, pos));
			if (columnTypes != null && columnTypes.ContainsKey(column))
			{
				ParameterTypeMap.Put(column, columnTypes.Get2(column));
			}
			return "@" + ParameterValues.GetCount();
		}
	}
}
