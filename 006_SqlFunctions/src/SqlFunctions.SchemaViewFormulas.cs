/*
 * Derives the values of schema-view columns from the raw column values of each row, and holds the
 * data types and the query filter that go with those views. Every formula class reads strings
 * through SchemaHelper2.GetColumnValue, parses them with -1 as the fallback, and picks a result
 * from the parsed DataType code, returning null where the value does not apply. GetColumn and
 * GetFunction return null in every formula, so Evaluate carries all the behaviour. The remaining
 * types are plain holders for table and column layouts, a comparer that sorts ColumnInfo by
 * ordinal, and a SqlModifier that removes WHERE comparisons on columns that are not keys.
 */
using EvdeFen.Sql;
using System.Collections.Generic;

namespace SqlFunctions
{
	internal sealed class PrecisionFormula : IFormula
	{
		/// <summary>
		/// The precision is passed through only for the DataType codes in the case list; anything
		/// else, or a precision at or below -1, gives null. For example, precision "10" with
		/// DataType "2" gives 10, while the same precision with DataType "5" gives null.
		/// SqlPrecisionFormula has an identical body, so a change to the code list here must be
		/// made there as well.
		/// </summary>
		public object Evaluate(object row)
		{
			int num = Utilities.ParseInt((string)SchemaHelper2.GetColumnValue(row, "NumericPrecision", 16), -1);
			int num2 = Utilities.ParseInt((string)SchemaHelper2.GetColumnValue(row, "DataType", 16), -1);
			object result;
			if (num <= -1)
			{
				result = null;
			}
			else
			{
				switch (num2)
				{
				case 2:
				case 7:
				case 8:
				case 10:
				case 11:
				case 12:
				case 15:
					result = num;
					break;
				default:
					result = null;
					break;
				}
			}
			return result;
		}

		public SqlFormulaColumn GetColumn()
		{
			return null;
		}

		public IFunction GetFunction()
		{
			return null;
		}
	}

	internal sealed class DefaultPrecisionFormula : IFormula
	{
		/// <summary>
		/// Unlike PrecisionFormula, this does not require a stored precision: it substitutes a
		/// default when the parsed value is -1 or less. DataType 5 or 6 with no precision gives 6,
		/// DataType 17 with no precision gives 0, and any other DataType gives null even when a
		/// precision is stored. DefaultSqlPrecisionFormula repeats this logic exactly.
		/// </summary>
		public object Evaluate(object row)
		{
			int num = Utilities.ParseInt((string)SchemaHelper2.GetColumnValue(row, "NumericPrecision", 16), -1);
			int num2 = Utilities.ParseInt((string)SchemaHelper2.GetColumnValue(row, "DataType", 16), -1);
			object result;
			if (num2 != 5)
			{
				if (num2 != 6)
				{
					if (num2 != 17)
					{
						result = null;
					}
					else
					{
						result = ((num <= -1) ? 0 : num);
					}
				}
				else
				{
					result = ((num <= -1) ? 6 : num);
				}
			}
			else
			{
				result = ((num <= -1) ? 6 : num);
			}
			return result;
		}

		public SqlFormulaColumn GetColumn()
		{
			return null;
		}

		public IFunction GetFunction()
		{
			return null;
		}
	}

	internal sealed class ScaleFormula : IFormula
	{
		/// <summary>
		/// Uses the same gating as PrecisionFormula but reads NumericScale, and its code list is
		/// shorter: codes 8 and 15 yield a precision but never a scale. For example, scale "2" with
		/// DataType "8" gives null. SqlScaleFormula is a copy of this method.
		/// </summary>
		public object Evaluate(object row)
		{
			int num = Utilities.ParseInt((string)SchemaHelper2.GetColumnValue(row, "NumericScale", 16), -1);
			int num2 = Utilities.ParseInt((string)SchemaHelper2.GetColumnValue(row, "DataType", 16), -1);
			object result;
			if (num <= -1)
			{
				result = null;
			}
			else
			{
				switch (num2)
				{
				case 2:
				case 7:
				case 10:
				case 11:
				case 12:
					result = num;
					break;
				default:
					result = null;
					break;
				}
			}
			return result;
		}

		public SqlFormulaColumn GetColumn()
		{
			return null;
		}

		public IFunction GetFunction()
		{
			return null;
		}
	}

	internal sealed class SqlPrecisionFormula : IFormula
	{
		public object Evaluate(object row)
		{
			// Same body and code list as PrecisionFormula.Evaluate.
			int num = Utilities.ParseInt((string)SchemaHelper2.GetColumnValue(row, "NumericPrecision", 16), -1);
			int num2 = Utilities.ParseInt((string)SchemaHelper2.GetColumnValue(row, "DataType", 16), -1);
			object result;
			if (num <= -1)
			{
				result = null;
			}
			else
			{
				switch (num2)
				{
				case 2:
				case 7:
				case 8:
				case 10:
				case 11:
				case 12:
				case 15:
					result = num;
					break;
				default:
					result = null;
					break;
				}
			}
			return result;
		}

		public SqlFormulaColumn GetColumn()
		{
			return null;
		}

		public IFunction GetFunction()
		{
			return null;
		}
	}

	internal sealed class DefaultSqlPrecisionFormula : IFormula
	{
		public object Evaluate(object row)
		{
			// Same defaults as DefaultPrecisionFormula.Evaluate: 6 for codes 5 and 6, and 0 for
			// code 17.
			int num = Utilities.ParseInt((string)SchemaHelper2.GetColumnValue(row, "NumericPrecision", 16), -1);
			int num2 = Utilities.ParseInt((string)SchemaHelper2.GetColumnValue(row, "DataType", 16), -1);
			object result;
			if (num2 != 5)
			{
				if (num2 != 6)
				{
					if (num2 != 17)
					{
						result = null;
					}
					else
					{
						result = ((num <= -1) ? 0 : num);
					}
				}
				else
				{
					result = ((num <= -1) ? 6 : num);
				}
			}
			else
			{
				result = ((num <= -1) ? 6 : num);
			}
			return result;
		}

		public SqlFormulaColumn GetColumn()
		{
			return null;
		}

		public IFunction GetFunction()
		{
			return null;
		}
	}

	internal sealed class SqlScaleFormula : IFormula
	{
		public object Evaluate(object row)
		{
			// Same body and code list as ScaleFormula.Evaluate.
			int num = Utilities.ParseInt((string)SchemaHelper2.GetColumnValue(row, "NumericScale", 16), -1);
			int num2 = Utilities.ParseInt((string)SchemaHelper2.GetColumnValue(row, "DataType", 16), -1);
			object result;
			if (num <= -1)
			{
				result = null;
			}
			else
			{
				switch (num2)
				{
				case 2:
				case 7:
				case 10:
				case 11:
				case 12:
					result = num;
					break;
				default:
					result = null;
					break;
				}
			}
			return result;
		}

		public SqlFormulaColumn GetColumn()
		{
			return null;
		}

		public IFunction GetFunction()
		{
			return null;
		}
	}

	internal sealed class LengthFormula : IFormula
	{
		/// <summary>
		/// There is no check for a missing length here. For DataType 1 or 16, an unparsable or
		/// absent Length is returned as -1 rather than null. Every other code gives null.
		/// </summary>
		public object Evaluate(object row)
		{
			int num = Utilities.ParseInt((string)SchemaHelper2.GetColumnValue(row, "Length", 16), -1);
			int num2 = Utilities.ParseInt((string)SchemaHelper2.GetColumnValue(row, "DataType", 16), -1);
			object result;
			if (num2 != 1)
			{
				if (num2 != 16)
				{
					result = null;
				}
				else
				{
					result = num;
				}
			}
			else
			{
				result = num;
			}
			return result;
		}

		public SqlFormulaColumn GetColumn()
		{
			return null;
		}

		public IFunction GetFunction()
		{
			return null;
		}
	}

	internal sealed class CharSetFormula : IFormula
	{
		public object Evaluate(object row)
		{
			// Only DataType 16 reports a character set. Every other code, including an unparsable
			// one that becomes -1, yields null.
			int num = Utilities.ParseInt((string)SchemaHelper2.GetColumnValue(row, "DataType", 16), -1);
			object result;
			if (num != 16)
			{
				result = null;
			}
			else
			{
				result = "UNICODE";
			}
			return result;
		}

		public SqlFormulaColumn GetColumn()
		{
			return null;
		}

		public IFunction GetFunction()
		{
			return null;
		}
	}

	internal sealed class OrdinalComparer : IComparer<ColumnInfo>
	{
		/// <summary>
		/// Gives a negative, zero or positive result from the ordinal difference, so a sort puts
		/// columns in ascending ordinal order. For example, ordinals 3 and 5 give -2, which places
		/// the left column first.
		/// </summary>
		public int Compare(ColumnInfo left, ColumnInfo right)
		{
			return left.GetOrdinal() - right.GetOrdinal();
		}
	}

	internal sealed class TableDefinition
	{
		/// <summary>
		/// ColumnCount is taken from the array's length, so a null columns array fails here with a
		/// NullReferenceException.
		/// </summary>
		public TableDefinition(string name, ColumnSpec[] columns)
		{
			Name = name;
			Columns = columns;
			ColumnCount = Columns.Length;
		}

		/// <summary>
		/// Lets ColumnCount differ from Columns.Length; code that reads these fields has to choose
		/// which of the two to trust.
		/// </summary>
		public TableDefinition(string name, ColumnSpec[] columns, int columnCount)
		{
			Name = name;
			Columns = columns;
			ColumnCount = columnCount;
		}

		public string Name;

		public int ColumnCount;

		public ColumnSpec[] Columns;
	}

	internal sealed class ColumnSpec
	{
		/// <summary>
		/// Chains to the three-argument constructor with an empty description.
		/// </summary>
		public ColumnSpec(string name, int size) : this(name, "", size)
		{
		}

		public ColumnSpec(string name, string description, int size)
		{
			Name = name;
			Size = size;
			Description = description;
		}

		public string Name;

		public int Size;

		public string Description;
	}

	internal sealed class ColumnDefinition
	{
		/// <summary>
		/// Uses the column name as the type expression as well, and leaves Formula null.
		/// </summary>
		public ColumnDefinition(string name, int length, int precision) : this(name, name, length, precision)
		{
		}

		public ColumnDefinition(string name, string type_name, int length, int precision) : this(name, type_name, length, precision, null)
		{
		}

		public ColumnDefinition(string name, string type_name, int length, int precision, IFormula formula)
		{
			Name = name;
			Precision = precision;
			Size = length;
			Expression = type_name;
			Formula = formula;
		}

		public string Name;

		public int Size;

		/// <summary>
		/// Receives the type_name constructor argument, not a SQL expression built by this class.
		/// </summary>
		public string Expression;

		public int Precision;

		/// <summary>
		/// Null unless the five-argument constructor supplies one.
		/// </summary>
		public IFormula Formula;
	}

	internal class KeyColumnFilter : SqlModifier
	{
		/// <summary>
		/// The map is keyed by lowercase table name. When keysOnly is false, columns are never
		/// dropped, so the filter leaves the query unchanged.
		/// </summary>
		public KeyColumnFilter(TypedHashtable<string, ColumnInfoCollection> columnsByTable, SqlTable table, bool keysOnly)
		{
			this.columnsByTable = columnsByTable;
			this.keysOnly = keysOnly;
			this.table = table;
		}

		protected override SqlColumn Visit(SqlColumn column)
		{
			// Only general columns inside the criteria clause are candidates for removal;
			// select-list columns and other expression kinds always go to the base visitor.
			bool flag = _clause == SqlModifier.CLAUSE_TYPE.CRITERIA && column is SqlGeneralColumn;
			if (flag)
			{
				// Lowercasing with the invariant culture matches the lowercase keys of
				// columnsByTable, so the lookup does not depend on the current culture.
				string text = Utilities.ToLowerInvariant(table.GetName());
				bool flag3 = columnsByTable.ContainsKey(text);
				if (flag3)
				{
					ColumnInfoCollection columns = columnsByTable.Get(text);
					// The lookup leaves the collection as it is, so the shared map stays intact for
					// later references to the same column name and for later queries.
					ColumnInfo columnInfo = columns.Get(column.GetColumnName());
					bool flag4 = false;
					bool flag5 = columnInfo != null && columnInfo.GetIsKey();
					if (flag5)
					{
						flag4 = true;
					}
					// Returning null marks the column as dropped. A column that is missing from
					// the table's collection counts as a non-key column, and a table that is
					// absent from the map leaves all of its columns untouched.
					bool flag6 = !flag4 && keysOnly;
					if (flag6)
					{
						return null;
					}
				}
			}
			return base.Visit(column);
		}

		protected override SqlConditionNode Visit(SqlConditionNode node)
		{
			// Comparing references detects whether either side changed, so an unchanged node keeps
			// its original instance. For a logical node, a dropped side is replaced by the
			// surviving side. For example, in "key = 1 AND name = 'x'" with keysOnly, the name
			// comparison becomes null and the whole node collapses to "key = 1".
			bool flag = node is SqlCondition;
			SqlConditionNode result;
			if (flag)
			{
				SqlCondition sqlCondition = (SqlCondition)node;
				SqlExpression left = Visit(sqlCondition.GetLeft());
				SqlExpression right = Visit(sqlCondition.GetRight());
				bool flag2 = left != sqlCondition.GetLeft() || right != sqlCondition.GetRight();
				if (flag2)
				{
					bool flag3 = left != null && right != null;
					if (flag3)
					{
						result = new SqlCondition(left, sqlCondition.GetLogicOp(), right);
					}
					else
					{
						bool flag4 = left != null;
						if (flag4)
						{
							result = (SqlConditionNode)left;
						}
						else
						{
							bool flag5 = right != null;
							if (flag5)
							{
								result = (SqlConditionNode)right;
							}
							else
							{
								result = null;
							}
						}
					}
				}
				else
				{
					result = sqlCondition;
				}
			}
			else
			{
				bool flag6 = node is SqlCriteria;
				if (flag6)
				{
					SqlCriteria sqlCriteria = (SqlCriteria)node;
					SqlExpression left2 = Visit(sqlCriteria.GetLeft());
					SqlExpression right2 = Visit(sqlCriteria.GetRight());
					bool flag7 = left2 != sqlCriteria.GetLeft() || right2 != sqlCriteria.GetRight();
					if (flag7)
					{
						// A comparison that loses either operand cannot stand on its own, so the
						// whole comparison is dropped, and the enclosing logical node then passes
						// that null upward.
						bool flag8 = left2 != null && right2 != null;
						if (flag8)
						{
							result = new SqlCriteria(left2, sqlCriteria.GetOperator(), right2);
						}
						else
						{
							result = null;
						}
					}
					else
					{
						result = sqlCriteria;
					}
				}
				else
				{
					result = base.Visit(node);
				}
			}
			return result;
		}

		/// <summary>
		/// Shared with the caller and only read here; it is the source of the key flag for each
		/// column.
		/// </summary>
		private readonly TypedHashtable<string, ColumnInfoCollection> columnsByTable;

		private readonly bool keysOnly;

		private readonly SqlTable table;
	}
}
