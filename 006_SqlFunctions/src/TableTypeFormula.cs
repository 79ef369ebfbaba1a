/*
 * Reads a row's TableType text and reports "TABLE", matched without regard to case, as "BASE
 * TABLE", passing any other value through unchanged; GetColumn and GetFunction return null.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
	internal sealed class TableTypeFormula : IFormula
	{
		public object Evaluate(object c)
		{
			string tableType = (string)SchemaHelper2.GetColumnValue(c, "TableType", 16);
			object result;
			bool isTable = Utilities.EqualsIgnoreCase(tableType, "TABLE");
			if (isTable)
			{
				result = "BASE TABLE";
			}
			else
			{
				result = tableType;
			}
			return result;
		}

		public SqlFormulaColumn GetColumn()
		{
			SqlFormulaColumn result = null;
			return result;
		}

		public IFunction GetFunction()
		{
			IFunction result = null;
			return result;
		}
	}
}
