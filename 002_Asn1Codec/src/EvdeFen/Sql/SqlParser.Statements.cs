using System.Text;

namespace EvdeFen.Sql
{
	public partial class SqlParser
	{
		public SqlKillStatement GetKill()
		{
			return _statement as SqlKillStatement;
		}

		public SqlResetStatement GetReset()
		{
			return _statement as SqlResetStatement;
		}

		public SqlXmlStatement GetXml()
		{
			return _statement as SqlXmlStatement;
		}

		public SqlMetaQueryStatement GetMetaQuery()
		{
			return _statement as SqlMetaQueryStatement;
		}

		public SqlMemoryQueryStatement GetMemoryQuery()
		{
			return _statement as SqlMemoryQueryStatement;
		}

		public SqlLoadMemoryQueryStatement GetLoadMemoryQuery()
		{
			return _statement as SqlLoadMemoryQueryStatement;
		}

		public SqlQueryCacheStatement GetQueryCacheQuery()
		{
			return _statement as SqlQueryCacheStatement;
		}

		public SqlCommitStatement GetCommit()
		{
			return _statement as SqlCommitStatement;
		}

		private sealed partial class Reader
		{
			private static bool IsControlStatement(SqlToken first)
			{
				foreach (string word in new[] { "KILL", "RESET", "METAQUERY", "MEMORYQUERY", "LOADMEMORYQUERY", "QUERYCACHE", "COMMIT" })
				{
					if (first.Is(word))
					{
						return true;
					}
				}
				return false;
			}

			/// <summary>
			/// KILL QUERY id, RESET [word ...], METAQUERY 'query', MEMORYQUERY table 'query',
			/// LOADMEMORYQUERY table, QUERYCACHE 'statement' and COMMIT.
			/// </summary>
			private SqlStatement ReadControlStatement()
			{
				SqlToken keyword = _tokens.NextToken();
				if (keyword.Is("KILL"))
				{
					_tokens.EnsureNextToken("QUERY");
					return new SqlKillStatement(_dialect, ReadText());
				}
				if (keyword.Is("RESET"))
				{
					StringBuilder words = new StringBuilder();
					while (!_tokens.EOF() && !Peek(";"))
					{
						SqlToken word = _tokens.NextToken();
						if (word.Kind != SqlTokenKind.Identifier)
						{
							throw _tokens.Error("A word expected after RESET");
						}
						words.Append(words.Length > 0 ? " " : "").Append(word.Value);
					}
					return new SqlResetStatement(_dialect, words.ToString());
				}
				if (keyword.Is("METAQUERY"))
				{
					return new SqlMetaQueryStatement(_dialect, ReadText());
				}
				if (keyword.Is("MEMORYQUERY"))
				{
					string table = ReadName();
					return new SqlMemoryQueryStatement(_dialect, table, ReadText());
				}
				if (keyword.Is("LOADMEMORYQUERY"))
				{
					return new SqlLoadMemoryQueryStatement(_dialect, ReadText());
				}
				if (keyword.Is("QUERYCACHE"))
				{
					return new SqlQueryCacheStatement(_dialect, ReadText());
				}
				return new SqlCommitStatement(_dialect);
			}

			/// <summary>
			/// The next token's text (a quoted string, a number or a word).
			/// </summary>
			private string ReadText()
			{
				SqlToken token = _tokens.NextToken();
				if (token == null || token.Is(";"))
				{
					throw _tokens.Error("A text expected");
				}
				return token.Value;
			}
		}
	}
}
