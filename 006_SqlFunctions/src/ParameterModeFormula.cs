/*
 * Turns a row's Direction value into a parameter-mode label: the text is parsed as an integer with
 * -1 as fallback, 0 and 2 give "INOUT", 3 to 5 give "OUT", and anything else gives "IN". GetColumn
 * and GetFunction return null.
 */
using EvdeFen.Sql;
using SqlFunctions;

namespace SqlFunctions
{
	internal sealed class ParameterModeFormula : IFormula
	{
		public object Evaluate(object c)
		{
			string direction = (string)SchemaHelper2.GetColumnValue(c, "Direction", 16);
			int num = Utilities.ParseInt(direction, -1);
			object result;
			switch (num)
			{
			case 0:
				result = "INOUT";
				break;
			case 1:
				result = "IN";
				break;
			case 2:
				result = "INOUT";
				break;
			case 3:
				result = "OUT";
				break;
			case 4:
				result = "OUT";
				break;
			case 5:
				result = "OUT";
				break;
			default:
				result = "IN";
				break;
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
