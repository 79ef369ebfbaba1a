using EvdeFen.Sql;

namespace Asn1Codec
{
	/// <summary>
	/// Drops from the WHERE clause every column that is not a key of the table, and with it each
	/// comparison that loses a side; logic conditions keep the side that remains.
	/// </summary>
	internal partial class KeyColumnValidator : SqlModifier
	{
		private TypedHashtable<string, ColumnInfoCollection> columnsByTable;

		private SqlTable table;

		private bool keysOnly;

		public KeyColumnValidator(TypedHashtable<string, ColumnInfoCollection> columnsByTable, SqlTable table, bool keysOnly)
		{
			this.columnsByTable = columnsByTable;
			this.table = table;
			this.keysOnly = keysOnly;
		}

		protected override SqlColumn Visit(SqlColumn column)
		{
			// Only plain columns of the criteria are checked, against the table's columns (looked up
			// by the lower-cased table name); a table with no entry keeps every column.
			if (_clause == CLAUSE_TYPE.CRITERIA && column is SqlGeneralColumn)
			{
				string tableName = table.GetName() == null ? null : table.GetName().ToLowerInvariant();
				if (tableName != null && columnsByTable.ContainsKey(tableName))
				{
					ColumnInfo info = columnsByTable.Get2(tableName).ColumnByName(column.GetColumnName());
					// Returning null drops the column; the condition visitor below drops the
					// comparison that held it.
					if (!(info != null && info.GetIsKey()) && keysOnly)
					{
						return null;
					}
				}
			}
			return base.Visit(column);
		}

		protected override SqlConditionNode Visit(SqlConditionNode node)
		{
			if (node is SqlCondition)
			{
				SqlCondition condition = (SqlCondition)node;
				SqlExpression left = Visit(condition.GetLeft());
				SqlExpression right = Visit(condition.GetRight());
				// A new node is built only when a side was replaced or dropped.
				if (ReferenceEquals(left, condition.GetLeft()) && ReferenceEquals(right, condition.GetRight()))
				{
					return condition;
				}
				if (left != null && right != null)
				{
					return new SqlCondition(left, condition.GetLogicOp(), right);
				}
				if (left != null)
				{
					return (SqlConditionNode)left;
				}
				if (right != null)
				{
					return (SqlConditionNode)right;
				}
				return null;
			}
			if (node is SqlCriteria)
			{
				SqlCriteria criteria = (SqlCriteria)node;
				SqlExpression left = Visit(criteria.GetLeft());
				SqlExpression right = Visit(criteria.GetRight());
				if (ReferenceEquals(left, criteria.GetLeft()) && ReferenceEquals(right, criteria.GetRight()))
				{
					return criteria;
				}
				// A comparison cannot stand with one operand, so losing either side removes it.
				if (left != null && right != null)
				{
					return new SqlCriteria(left, criteria.GetOperator(), right);
				}
				return null;
			}
			return base.Visit(node);
		}
	}
}
