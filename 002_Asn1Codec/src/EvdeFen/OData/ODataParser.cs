using System;
using System.Globalization;
using System.Text;
using Asn1Codec;
using EvdeFen.Sql;

namespace EvdeFen.OData
{
	/// <summary>
	/// Reads an OData request (the navigation path with its key, $select, $filter, $orderby, $top,
	/// $skip) into a SQL statement. The values a query compares are parameters @1, @2, ... in the
	/// order of ParameterValues; ParameterNames holds the column each value is compared with.
	/// </summary>
	public class ODataParser
	{
		public SqlStatement Statement;
		public TypedStack<SqlToken> ParameterNames = new TypedStack<SqlToken>();
		public TypedStack<SqlToken> ParameterValues = new TypedStack<SqlToken>();
		public TypedHashtable<string, string> ParameterTypeMap = new TypedHashtable<string, string>();
		/// <summary>
		/// Every column the request names (selected, compared, ordered or written).
		/// </summary>
		public TypedStack<string> Columns = new TypedStack<string>();

		private ObjectHashtable columnNames;
		private string text;
		private int pos;

		public static ODataParser ParseSelect(string navigation, string table, string select, string filter, string top, string skip, string orderBy, TypedStack<string> keys, TypedHashtable<string, string> columnTypes)
		{
			return ParseSelect(navigation, table, select, filter, top, skip, orderBy, keys, columnTypes, null, null, null, true);
		}

		public static ODataParser ParseSelect(string navigation, string table, string select, string filter, string top, string skip, string orderBy, TypedStack<string> keys, TypedHashtable<string, string> columnTypes, ObjectHashtable columnNames, string search, TypedHashtable<string, string> validationInfo, bool supportWildcard)
		{
			if (!StringUtil.IsNullOrEmpty(search))
			{
				throw new NotSupportedException("$search is not supported.");
			}
			ODataParser parser = new ODataParser(columnTypes, columnNames);
			bool count = navigation != null && navigation.EndsWith("/$count", StringComparison.Ordinal);
			if (count)
			{
				navigation = navigation.Substring(0, navigation.Length - "/$count".Length);
			}
			StringBuilder sql = new StringBuilder("SELECT ");
			if (count)
			{
				sql.Append("COUNT(*) AS count");
			}
			else if (StringUtil.IsNullOrEmpty(select) || select.Trim() == "*")
			{
				if (!supportWildcard && validationInfo != null && validationInfo.GetCount() > 0)
				{
					select = string.Join(",", new System.Collections.Generic.List<string>(Values(validationInfo)).ToArray());
					sql.Append(parser.NameList(select));
				}
				else
				{
					sql.Append("*");
				}
			}
			else
			{
				sql.Append(parser.NameList(select));
			}
			// A $filter read on its own (the odataFilter formatters) names no table: its statement has no FROM.
			bool statement = navigation != null || table != null;
			if (statement)
			{
				sql.Append(" FROM ").Append(Quote(TableName(navigation, table)));
			}

			string where = parser.KeyCondition(navigation, keys, true);
			if (!StringUtil.IsNullOrEmpty(filter))
			{
				parser.text = filter;
				parser.pos = 0;
				string condition = parser.ReadOr();
				parser.SkipSpace();
				if (parser.pos < filter.Length)
				{
					throw new FormatException("Unexpected text in $filter at " + parser.pos + ": " + filter.Substring(parser.pos));
				}
				where = where == null ? condition : "(" + where + ") AND (" + condition + ")";
			}
			if (where != null)
			{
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
					sql.Append(" ORDER BY ").Append(parser.OrderList(orderBy));
				}
				if (!StringUtil.IsNullOrEmpty(top))
				{
					sql.Append(" LIMIT ").Append(Count(top, "$top"));
				}
				if (!StringUtil.IsNullOrEmpty(skip))
				{
					// MySQL takes OFFSET only after a LIMIT.
					sql.Append(StringUtil.IsNullOrEmpty(top) ? " LIMIT " + int.MaxValue : "").Append(" OFFSET ").Append(Count(skip, "$skip"));
				}
			}
			if (statement || where != null)
			{
				parser.Statement = Read(sql.ToString());
			}
			return parser;
		}

		public static ODataParser ParseInsert(string navigation, string table, string[] columns)
		{
			ODataParser parser = new ODataParser(null, null);
			StringBuilder sql = new StringBuilder("INSERT INTO ").Append(Quote(TableName(navigation, table))).Append(" (");
			StringBuilder values = new StringBuilder();
			for (int i = 0; i < columns.Length; i++)
			{
				sql.Append(i > 0 ? ", " : "").Append(parser.Column(columns[i]));
				values.Append(i > 0 ? ", " : "").Append("@").Append(i + 1);
			}
			sql.Append(") VALUES (").Append(values).Append(")");
			parser.Statement = Read(sql.ToString());
			return parser;
		}

		/// <summary>
		/// The columns are set from parameters @1.. in their order; the row is the one the
		/// navigation's key names.
		/// </summary>
		public static ODataParser ParseUpdate(string navigation, string table, TypedStack<string> keys, string[] columns, bool hasKeys)
		{
			ODataParser parser = new ODataParser(null, null);
			StringBuilder sql = new StringBuilder("UPDATE ").Append(Quote(TableName(navigation, table))).Append(" SET ");
			for (int i = 0; i < columns.Length; i++)
			{
				sql.Append(i > 0 ? ", " : "").Append(parser.Column(columns[i])).Append(" = @").Append(i + 1);
			}
			sql.Append(" WHERE ").Append(parser.RequiredKey(navigation, keys, hasKeys));
			parser.Statement = Read(sql.ToString());
			return parser;
		}

		public static ODataParser ParseDelete(string navigation, string table, TypedStack<string> keys, bool hasKeys)
		{
			ODataParser parser = new ODataParser(null, null);
			string sql = "DELETE FROM " + Quote(TableName(navigation, table)) + " WHERE " + parser.RequiredKey(navigation, keys, hasKeys);
			parser.Statement = Read(sql);
			return parser;
		}

		private ODataParser(TypedHashtable<string, string> columnTypes, ObjectHashtable columnNames)
		{
			if (columnTypes != null)
			{
				ParameterTypeMap = columnTypes;
			}
			this.columnNames = columnNames;
		}

		private static SqlStatement Read(string sql)
		{
			SqlParser parsed = SqlParser.Parse(sql);
			if (parsed.GetFailedParseException() != null)
			{
				throw parsed.GetFailedParseException();
			}
			return parsed.GetStatement();
		}

		private static System.Collections.Generic.IEnumerable<string> Values(TypedHashtable<string, string> map)
		{
			foreach (object value in map.Values)
			{
				yield return (string)value;
			}
		}

		private static string TableName(string navigation, string table)
		{
			if (!StringUtil.IsNullOrEmpty(table))
			{
				return table;
			}
			string name = navigation == null ? "" : navigation.Trim('/');
			int end = name.IndexOfAny(new char[] { '(', '/' });
			name = end < 0 ? name : name.Substring(0, end);
			if (name.Length == 0)
			{
				throw new FormatException("The table name is missing.");
			}
			return name;
		}

		private static string Quote(string name)
		{
			bool plain = name.Length > 0 && (char.IsLetter(name[0]) || name[0] == '_');
			foreach (char c in name)
			{
				plain &= char.IsLetterOrDigit(c) || c == '_' || c == '.';
			}
			return plain ? name : "[" + name.Replace("]", "]]") + "]";
		}

		private static string Count(string value, string option)
		{
			int n;
			if (!int.TryParse(value.Trim(), NumberStyles.None, CultureInfo.InvariantCulture, out n))
			{
				throw new FormatException("The value of " + option + " must be a whole number: " + value);
			}
			return n.ToString(CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// A column as the request names it, written under the name the table has for it.
		/// </summary>
		private string Column(string name)
		{
			name = name.Trim();
			Columns.Add(name);
			if (columnNames != null && columnNames.Get(name.ToLowerInvariant()) is string)
			{
				name = (string)columnNames.Get(name.ToLowerInvariant());
			}
			return Quote(name);
		}

		private string NameList(string names)
		{
			StringBuilder sql = new StringBuilder();
			foreach (string name in names.Split(','))
			{
				sql.Append(sql.Length > 0 ? ", " : "").Append(Column(name));
			}
			return sql.ToString();
		}

		private string OrderList(string orderBy)
		{
			StringBuilder sql = new StringBuilder();
			foreach (string part in orderBy.Split(','))
			{
				string[] words = part.Trim().Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
				if (words.Length == 0 || words.Length > 2 || (words.Length == 2 && !StringUtil.rP(words[1], "asc") && !StringUtil.rP(words[1], "desc")))
				{
					throw new FormatException("Invalid $orderby: " + orderBy);
				}
				sql.Append(sql.Length > 0 ? ", " : "").Append(Column(words[0]));
				if (words.Length == 2)
				{
					sql.Append(" ").Append(words[1].ToUpperInvariant());
				}
			}
			return sql.ToString();
		}

		private string AddParameter(string column, string value, bool quoted, int position)
		{
			ParameterNames.Add(new SqlToken(column, false, SqlTokenKind.Identifier, position));
			ParameterValues.Add(new SqlToken(value, quoted, quoted ? SqlTokenKind.String : SqlTokenKind.Number, position));
			return "@" + ParameterValues.GetCount();
		}

		/// <summary>
		/// The condition of the key in "Table(1)" or "Table(a=1,b='x')", or null where the path
		/// names none. As parameters where asked, else as literals.
		/// </summary>
		private string KeyCondition(string navigation, TypedStack<string> keys, bool asParameters)
		{
			if (navigation == null)
			{
				return null;
			}
			int open = navigation.IndexOf('(');
			int close = navigation.LastIndexOf(')');
			if (open < 0 || close < open)
			{
				return null;
			}
			text = navigation.Substring(open + 1, close - open - 1);
			pos = 0;
			StringBuilder sql = new StringBuilder();
			int index = 0;
			while (true)
			{
				SkipSpace();
				if (pos >= text.Length)
				{
					break;
				}
				int start = pos;
				string column = null;
				if (char.IsLetter(text[pos]) || text[pos] == '_')
				{
					string word = ReadName();
					SkipSpace();
					if (pos < text.Length && text[pos] == '=')
					{
						pos++;
						column = word;
					}
					else
					{
						pos = start;
					}
				}
				if (column == null)
				{
					if (keys == null || index >= keys.GetCount())
					{
						throw new FormatException("No key column is defined for " + navigation + ".");
					}
					column = keys.ReadAt(index);
				}
				bool quoted;
				string value = ReadValue(out quoted);
				if (value == null)
				{
					throw new FormatException("Invalid key in " + navigation + ".");
				}
				sql.Append(sql.Length > 0 ? " AND " : "").Append(Column(column)).Append(" = ");
				sql.Append(asParameters ? AddParameter(column, value, quoted, start) : Literal(value, quoted));
				index++;
				SkipSpace();
				if (pos < text.Length && text[pos] == ',')
				{
					pos++;
				}
			}
			return sql.Length == 0 ? null : sql.ToString();
		}

		private string RequiredKey(string navigation, TypedStack<string> keys, bool hasKeys)
		{
			string condition = hasKeys || (navigation != null && navigation.IndexOf('=') > 0) ? KeyCondition(navigation, keys, false) : null;
			if (condition == null)
			{
				throw new FormatException("The key of the item is missing: " + navigation);
			}
			return condition;
		}

		private static string Literal(string value, bool quoted)
		{
			if (!quoted)
			{
				return value;
			}
			if (value.IndexOf('\\') >= 0)
			{
				throw new FormatException("A key may not hold a backslash.");
			}
			return "'" + value.Replace("'", "''") + "'";
		}

		private void SkipSpace()
		{
			while (pos < text.Length && char.IsWhiteSpace(text[pos]))
			{
				pos++;
			}
		}

		private string ReadName()
		{
			int start = pos;
			while (pos < text.Length && (char.IsLetterOrDigit(text[pos]) || text[pos] == '_' || text[pos] == '.'))
			{
				pos++;
			}
			return text.Substring(start, pos - start);
		}

		private bool ReadWord(string word)
		{
			SkipSpace();
			int end = pos + word.Length;
			if (end <= text.Length && string.Compare(text, pos, word, 0, word.Length, StringComparison.OrdinalIgnoreCase) == 0
				&& (end == text.Length || !(char.IsLetterOrDigit(text[end]) || text[end] == '_')))
			{
				pos = end;
				return true;
			}
			return false;
		}

		/// <summary>
		/// A literal: 'text' (with '' for a quote), a number, true/false, null, or a typed
		/// literal such as datetime'...' or guid'...'; null where none stands here.
		/// </summary>
		private string ReadValue(out bool quoted)
		{
			quoted = false;
			SkipSpace();
			if (pos >= text.Length)
			{
				return null;
			}
			if (char.IsLetter(text[pos]))
			{
				int start = pos;
				string word = ReadName();
				if (pos < text.Length && text[pos] == '\'')
				{
					return ReadValue(out quoted);
				}
				if (StringUtil.rP(word, "true") || StringUtil.rP(word, "false") || StringUtil.rP(word, "null"))
				{
					return word.ToLowerInvariant();
				}
				pos = start;
				return null;
			}
			if (text[pos] == '\'')
			{
				StringBuilder value = new StringBuilder();
				pos++;
				while (true)
				{
					if (pos >= text.Length)
					{
						throw new FormatException("Unclosed string in " + text);
					}
					if (text[pos] == '\'')
					{
						if (pos + 1 < text.Length && text[pos + 1] == '\'')
						{
							value.Append('\'');
							pos += 2;
							continue;
						}
						pos++;
						break;
					}
					value.Append(text[pos++]);
				}
				quoted = true;
				return value.ToString();
			}
			int numberStart = pos;
			if (text[pos] == '-' || text[pos] == '+')
			{
				pos++;
			}
			while (pos < text.Length && (char.IsDigit(text[pos]) || text[pos] == '.'))
			{
				pos++;
			}
			if (pos < text.Length && (text[pos] == 'L' || text[pos] == 'M' || text[pos] == 'd' || text[pos] == 'f'))
			{
				pos++;
			}
			string number = text.Substring(numberStart, pos - numberStart).TrimEnd('L', 'M', 'd', 'f');
			decimal parsed;
			if (!decimal.TryParse(number, NumberStyles.Number, CultureInfo.InvariantCulture, out parsed))
			{
				pos = numberStart;
				return null;
			}
			return number;
		}

		private string ReadOr()
		{
			string left = ReadAnd();
			while (ReadWord("or"))
			{
				left = left + " OR " + ReadAnd();
			}
			return left;
		}

		private string ReadAnd()
		{
			string left = ReadNot();
			while (ReadWord("and"))
			{
				left = left + " AND " + ReadNot();
			}
			return left;
		}

		private string ReadNot()
		{
			if (ReadWord("not"))
			{
				return "NOT " + ReadNot();
			}
			return ReadComparison();
		}

		private static readonly string[][] Operators = new string[][] {
			new string[] { "eq", "=" }, new string[] { "ne", "<>" }, new string[] { "gt", ">" },
			new string[] { "ge", ">=" }, new string[] { "lt", "<" }, new string[] { "le", "<=" } };

		private string ReadComparison()
		{
			SkipSpace();
			if (pos < text.Length && text[pos] == '(')
			{
				pos++;
				string inner = ReadOr();
				SkipSpace();
				Expect(')');
				return "(" + inner + ")";
			}
			int start = pos;
			string name = ReadName();
			if (name.Length == 0)
			{
				throw new FormatException("A column is expected in $filter at " + start + ".");
			}
			SkipSpace();
			if (pos < text.Length && text[pos] == '(')
			{
				return ReadFunction(name, start);
			}
			string op = null;
			foreach (string[] pair in Operators)
			{
				if (ReadWord(pair[0]))
				{
					op = pair[1];
					break;
				}
			}
			if (op == null)
			{
				throw new FormatException("An operator (eq, ne, gt, ge, lt, le) is expected after " + name + ".");
			}
			bool quoted;
			int valueAt = pos;
			string value = ReadValue(out quoted);
			if (value == null)
			{
				throw new FormatException("A value is expected after " + name + " " + op + ".");
			}
			string column = Column(name);
			if (!quoted && value == "null")
			{
				if (op != "=" && op != "<>")
				{
					throw new FormatException("null can only be compared with eq or ne.");
				}
				return column + (op == "=" ? " IS NULL" : " IS NOT NULL");
			}
			return column + " " + op + " " + AddParameter(name, value, quoted, valueAt);
		}

		/// <summary>
		/// contains(col,'x'), startswith(col,'x'), endswith(col,'x') and substringof('x',col) as
		/// LIKE over a parameter.
		/// </summary>
		private string ReadFunction(string function, int start)
		{
			pos++;
			string name;
			bool quoted;
			string value;
			int valueAt;
			if (StringUtil.rP(function, "substringof"))
			{
				valueAt = pos;
				value = ReadValue(out quoted);
				SkipSpace();
				Expect(',');
				SkipSpace();
				name = ReadName();
			}
			else
			{
				SkipSpace();
				name = ReadName();
				SkipSpace();
				Expect(',');
				valueAt = pos;
				value = ReadValue(out quoted);
			}
			SkipSpace();
			Expect(')');
			if (name.Length == 0 || value == null || !quoted)
			{
				throw new FormatException("Invalid arguments of " + function + " in $filter.");
			}
			string pattern = value.Replace("\\", "\\\\").Replace("%", "\\%").Replace("_", "\\_");
			if (StringUtil.rP(function, "contains") || StringUtil.rP(function, "substringof"))
			{
				pattern = "%" + pattern + "%";
			}
			else if (StringUtil.rP(function, "startswith"))
			{
				pattern = pattern + "%";
			}
			else if (StringUtil.rP(function, "endswith"))
			{
				pattern = "%" + pattern;
			}
			else
			{
				throw new NotSupportedException("The function " + function + " is not supported in $filter.");
			}
			string condition = Column(name) + " LIKE " + AddParameter(name, pattern, true, valueAt);
			if (ReadWord("eq"))
			{
				if (ReadWord("false"))
				{
					return "NOT " + condition;
				}
				if (!ReadWord("true"))
				{
					throw new FormatException(function + " can only be compared with true or false.");
				}
			}
			return condition;
		}

		private void Expect(char c)
		{
			if (pos >= text.Length || text[pos] != c)
			{
				throw new FormatException("'" + c + "' is expected in " + text + " at " + pos + ".");
			}
			pos++;
		}
	}
}
