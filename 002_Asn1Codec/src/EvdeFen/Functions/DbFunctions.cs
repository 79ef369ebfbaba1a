/*
 * Builds and caches the table that maps each SQL function name to one instance of the class that
 * evaluates it. The first call to GetFunctions fills a static table with one Put per name, and
 * every later call skips that block and hands back the same table object. Because these instances
 * are shared by every lookup, the Evaluate methods of the registered classes shown here keep their
 * working values in locals rather than in fields.
 */
using EvdeFen.Sql;

namespace EvdeFen.Functions
{
	/// <summary>
	/// Holds a list of all valid <see cref="EvdeFen.Sql.IFunction"/>'s defined by <see cref="EvdeFen.Functions"/>.
	/// </summary>
	public partial class DbFunctions
	{
		/// <summary>
		/// Null until the first GetFunctions call; afterwards it holds the one table returned to
		/// every caller, and nothing here clears or rebuilds it.
		/// </summary>
		private static Asn1Codec.TypedHashtable<string, IFunction> _functions;

		/// <summary>
		/// Retrieve the list of all <see cref="EvdeFen.Sql.IFunction"/>'s defined by <see cref="EvdeFen.Functions"/>.
		/// </summary>
		public static Asn1Codec.TypedHashtable<string, IFunction> GetFunctions()
		{
			// The null check makes population happen only once; a caller that adds or replaces
			// entries in the returned table changes what every later call sees, since the same
			// reference is handed out.
			if (_functions == null)
			{
				// The table is assigned before it is filled, so _functions is already non-null
				// while the Put calls below run.
				_functions = new Asn1Codec.TypedHashtable<string, IFunction>();
				// Each key is the name a query uses to call the function; for the classes shown,
				// it equals the name passed to the DbFunction constructor, such as "DEGREES" for
				// DEGREES.
				_functions.Put("ABS", new EvdeFen.Functions.ABS());
				_functions.Put("EXPR", new EvdeFen.Functions.EXPR());
				_functions.Put("SUBSTRING", new EvdeFen.Functions.SUBSTRING());
				_functions.Put("JSON_EXTRACT", new EvdeFen.Functions.JSON_EXTRACT());
				_functions.Put("JSON_AVG", new EvdeFen.Functions.JSON_AVG());
				_functions.Put("JSON_COUNT", new EvdeFen.Functions.JSON_COUNT());
				_functions.Put("JSON_MAX", new EvdeFen.Functions.JSON_MAX());
				_functions.Put("JSON_MIN", new EvdeFen.Functions.JSON_MIN());
				_functions.Put("JSON_SUM", new EvdeFen.Functions.JSON_SUM());
				// String functions follow; related names such as TRIM, LTRIM and RTRIM, or INDEXOF
				// and CHARINDEX, are separate keys, each with its own instance.
				_functions.Put("CONCAT", new EvdeFen.Functions.CONCAT());
				_functions.Put("UPPER", new EvdeFen.Functions.UPPER());
				_functions.Put("ASCII", new EvdeFen.Functions.ASCII());
				_functions.Put("CHAR", new EvdeFen.Functions.CHAR());
				_functions.Put("CHARINDEX", new EvdeFen.Functions.CHARINDEX());
				_functions.Put("INDEXOF", new EvdeFen.Functions.INDEXOF());
				_functions.Put("CONTAINS", new EvdeFen.Functions.CONTAINS());
				_functions.Put("LEN", new EvdeFen.Functions.LEN());
				_functions.Put("LTRIM", new EvdeFen.Functions.LTRIM());
				_functions.Put("NCHAR", new EvdeFen.Functions.NCHAR());
				_functions.Put("SOUNDEX", new EvdeFen.Functions.SOUNDEX());
				_functions.Put("SPACE", new EvdeFen.Functions.SPACE());
				_functions.Put("TRIM", new EvdeFen.Functions.TRIM());
				_functions.Put("RTRIM", new EvdeFen.Functions.RTRIM());
				_functions.Put("UNICODE", new EvdeFen.Functions.UNICODE());
				_functions.Put("PATINDEX", new EvdeFen.Functions.PATINDEX());
				_functions.Put("STR", new EvdeFen.Functions.STR());
				_functions.Put("QUOTENAME", new EvdeFen.Functions.QUOTENAME());
				_functions.Put("STUFF", new EvdeFen.Functions.STUFF());				
				_functions.Put("REPLACE", new EvdeFen.Functions.REPLACE());
				_functions.Put("FORMAT", new EvdeFen.Functions.FORMAT());
				_functions.Put("REPLICATE", new EvdeFen.Functions.REPLICATE());
				_functions.Put("LEFT", new EvdeFen.Functions.LEFT());
				_functions.Put("REVERSE", new EvdeFen.Functions.REVERSE());
				_functions.Put("RIGHT", new EvdeFen.Functions.RIGHT());
				_functions.Put("LOWER", new EvdeFen.Functions.LOWER());
				_functions.Put("STARTSWITH", new EvdeFen.Functions.STARTSWITH());
				_functions.Put("ENDSWITH", new EvdeFen.Functions.ENDSWITH());
				_functions.Put("XML_EXTRACT", new EvdeFen.Functions.XML_EXTRACT());
				_functions.Put("ISNULL", new EvdeFen.Functions.ISNULL());
				_functions.Put("TOSTRING", new EvdeFen.Functions.TOSTRING());
				// Date and time functions start here. DATETIME2FROMPARTS and DATETIMEFROMPARTS
				// build a date from integer parts and raise a function exception naming the first
				// part that fails to convert.
				_functions.Put("CURRENT_TIMESTAMP", new EvdeFen.Functions.CURRENT_TIMESTAMP());
				_functions.Put("DATEFROMPARTS", new EvdeFen.Functions.DATEFROMPARTS());
				_functions.Put("DATENAME", new EvdeFen.Functions.DATENAME());
				_functions.Put("DATEPART", new EvdeFen.Functions.DATEPART());
				_functions.Put("DATETIME2FROMPARTS", new EvdeFen.Functions.DATETIME2FROMPARTS());
				_functions.Put("EOMONTH", new EvdeFen.Functions.EOMONTH());							
				_functions.Put("SMALLDATETIMEFROMPARTS", new EvdeFen.Functions.SMALLDATETIMEFROMPARTS());
				_functions.Put("ISDATE", new EvdeFen.Functions.ISDATE());
				_functions.Put("SYSUTCDATETIME", new EvdeFen.Functions.SYSUTCDATETIME());
				_functions.Put("DATETIMEFROMPARTS", new EvdeFen.Functions.DATETIMEFROMPARTS());
				_functions.Put("SYSUTCDATETIME", new EvdeFen.Functions.SYSUTCDATETIME());
				_functions.Put("TIMEFROMPARTS", new EvdeFen.Functions.TIMEFROMPARTS());
				_functions.Put("YEAR", new EvdeFen.Functions.YEAR());
				_functions.Put("MONTH", new EvdeFen.Functions.MONTH());
				// This DAY instance is separate from the DAY that DAYOFMONTH creates in its own
				// constructor, so the two keys reach the same logic through different objects.
				_functions.Put("DAY", new EvdeFen.Functions.DAY());
				_functions.Put("DATEDIFF", new EvdeFen.Functions.DATEDIFF());
				_functions.Put("DATEADD", new EvdeFen.Functions.DATEADD());
				_functions.Put("FROM_UNIXTIME", new EvdeFen.Functions.FROM_UNIXTIME());
				// Math functions follow; DEGREES multiplies its argument by 180/π, so an input of
				// π returns 180.
				_functions.Put("ACOS", new EvdeFen.Functions.ACOS());
				_functions.Put("ASIN", new EvdeFen.Functions.ASIN());
				_functions.Put("ATAN", new EvdeFen.Functions.ATAN());
				_functions.Put("ATN2", new EvdeFen.Functions.ATN2());
				_functions.Put("CEILING", new EvdeFen.Functions.CEILING());
				_functions.Put("COS", new EvdeFen.Functions.COS());
				_functions.Put("COT", new EvdeFen.Functions.COT());
				_functions.Put("DEGREES", new EvdeFen.Functions.DEGREES());
				_functions.Put("EXP", new EvdeFen.Functions.EXP());
				_functions.Put("FLOOR", new EvdeFen.Functions.FLOOR());
				_functions.Put("LOG", new EvdeFen.Functions.LOG());
				_functions.Put("LOG10", new EvdeFen.Functions.LOG10());
				_functions.Put("PI", new EvdeFen.Functions.PI());
				_functions.Put("POWER", new EvdeFen.Functions.POWER());
				_functions.Put("RADIANS", new EvdeFen.Functions.RADIANS());
				_functions.Put("RAND", new EvdeFen.Functions.RAND());
				_functions.Put("ROUND", new EvdeFen.Functions.ROUND());
				_functions.Put("SIGN", new EvdeFen.Functions.SIGN());
				_functions.Put("SIN", new EvdeFen.Functions.SIN());
				_functions.Put("SQRT", new EvdeFen.Functions.SQRT());
				_functions.Put("SQUARE", new EvdeFen.Functions.SQUARE());
				_functions.Put("TAN", new EvdeFen.Functions.TAN());
				// Current-time functions and date helpers follow; FDMONTH reads its second
				// argument only when at least two are passed.
				_functions.Put("CURRENT_DATE", new EvdeFen.Functions.CURRENT_DATE());
				_functions.Put("GETDATE", new EvdeFen.Functions.GETDATE());
				_functions.Put("GETUTCDATE", new EvdeFen.Functions.GETUTCDATE());
				_functions.Put("SYSDATETIME", new EvdeFen.Functions.SYSDATETIME());
				_functions.Put("STRTODATE", new EvdeFen.Functions.STRTODATE());
				_functions.Put("HEX", new EvdeFen.Functions.HEX());
				_functions.Put("FDQUARTER", new EvdeFen.Functions.FDQUARTER());
				_functions.Put("LDQUARTER", new EvdeFen.Functions.LDQUARTER());
				_functions.Put("FDMONTH", new EvdeFen.Functions.FDMONTH());
				_functions.Put("LDMONTH", new EvdeFen.Functions.LDMONTH());
				_functions.Put("FDWEEK", new EvdeFen.Functions.FDWEEK());
				_functions.Put("LDWEEK", new EvdeFen.Functions.LDWEEK());
				_functions.Put("NEGATE", new EvdeFen.Functions.NEGATE());
				_functions.Put("QUARTER", new EvdeFen.Functions.QUARTER());
				_functions.Put("MOD", new EvdeFen.Functions.MOD());
				_functions.Put("WEEK", new EvdeFen.Functions.WEEK());
				_functions.Put("HOUR", new EvdeFen.Functions.HOUR());
				_functions.Put("MINUTE", new EvdeFen.Functions.MINUTE());
				_functions.Put("SECOND", new EvdeFen.Functions.SECOND());
				// DAYOFWEEK adds one to the value it reads from the date before returning it.
				_functions.Put("DAYOFWEEK", new EvdeFen.Functions.DAYOFWEEK());
				// DAYOFMONTH does no work of its own: it forwards its parameters unchanged to its
				// private DAY instance, including the parameter check.
				_functions.Put("DAYOFMONTH", new EvdeFen.Functions.DAYOFMONTH());
				_functions.Put("DAYOFYEAR", new EvdeFen.Functions.DAYOFYEAR());
				_functions.Put("LOCATE", new EvdeFen.Functions.LOCATE());

				// ATAN2 sits beside ATN2 under a separate key, so both names stay callable.
				_functions.Put("ATAN2", new EvdeFen.Functions.ATAN2());
				_functions.Put("CHAR_LENGTH", new EvdeFen.Functions.CHAR_LENGTH());
				_functions.Put("OCTET_LENGTH", new EvdeFen.Functions.OCTET_LENGTH());
			}
			// Returns the cached table itself, not a copy.
			return _functions;
		}
	}
}
