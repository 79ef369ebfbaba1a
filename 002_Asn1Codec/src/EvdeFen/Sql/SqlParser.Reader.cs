using System.Collections.Generic;

namespace EvdeFen.Sql
{
	public partial class SqlParser
	{
		/// <summary>
		/// Reads one expression from the tokens given: a parenthesized list of items (an
		/// SqlExpressionList; one item alone is that item), or a single item. An item is a
		/// comparison (Name = Table.Column) where a comparison follows it, else an expression.
		/// </summary>
		internal static SqlExpression ReadExpressionList(SqlTokenizer tokens, Dialect dialect)
		{
			return new Reader(tokens, dialect).ReadListOrItem();
		}

		private sealed partial class Reader
		{
			internal SqlExpression ReadListOrItem()
			{
				if (Accept("(") == null)
				{
					return ReadListItem();
				}
				List<SqlExpression> items = new List<SqlExpression>();
				do
				{
					items.Add(ReadListItem());
				}
				while (Accept(",") != null);
				_tokens.EnsureNextToken(")");
				return items.Count == 1 ? items[0] : new SqlExpressionList(items.ToArray());
			}

			private SqlExpression ReadListItem()
			{
				SqlExpression left = ReadExpression();
				if (!PeekComparison())
				{
					return left;
				}
				ComparisonType op = ComparisonOf(_tokens.NextToken().Value);
				return new SqlCriteria(left, op, ReadExpression());
			}
		}
	}
}
