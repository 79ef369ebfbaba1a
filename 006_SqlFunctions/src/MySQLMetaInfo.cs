/*
 * Sets up process-wide MySQL dialect options and SQL parsing support. The static constructor of
 * MySqlDbOptions fills the shared DbOptionBuilder, which Config also exposes. It decides whether
 * the database is reported as a schema or as a catalog, and registers a MySqlDialectProcessor with
 * SqlParser, all once, on first use of the class. MySqlDialectProcessor lets the parser accept
 * @@-prefixed names as column terms and writes no terms itself.
 */
using EvdeFen.Sql;
using System;

namespace SqlFunctions
{
	internal class MySqlDbOptions
	{
		public static DbOptionBuilder optionBuilder = new DbOptionBuilder();

		/// <summary>
		/// The same options; most callers read them under this name.
		/// </summary>
		public static DbOptionBuilder Config
		{
			get { return optionBuilder; }
		}

		public static TypedHashtable<string, Type> typeMap = new TypedHashtable<string, Type>();

		public static TypedHashtable<string, Type> typeAliasMap = new TypedHashtable<string, Type>();

		/// <summary>
		/// Static field initializers run before the static constructor body, so this initial value,
		/// not any later assignment, picks the schema or catalog branch below.
		/// </summary>
		public static bool useSchemaProperty = true;

		/// <summary>
		/// Ignores its argument and returns a new MySqlDataAccess on every call.
		/// </summary>
		public static IDataAccess CreateDataAccess(DataAccessOptions rs)
		{
			IDataAccess result = new MySqlDataAccess();
			return result;
		}

		static MySqlDbOptions()
		{
			optionBuilder.Config(DbOptions.AllowEvaluateCriteria, false);
			optionBuilder.Config(DbOptions.AllowNormalizeSQL, true);
			optionBuilder.Config(DbOptions.BatchOperationMode, "General");
			optionBuilder.Config(DbOptions.SupportsAccessMultipleIdSelect, true);
			optionBuilder.Config(DbOptions.SupportNoTableQuery, true);
			optionBuilder.Config(DbOptions.ResultsIncludeSchema, "FullSchema");
			optionBuilder.Config(DbOptions.ExpandAsteriskColumn, false);
			optionBuilder.Config(DbOptions.SupportSchemaOnlyQuery, true);
			optionBuilder.Config(DbOptions.AllowNonKeyColumnInWhereClause, true);
			optionBuilder.Config(DbOptions.UseConnectionPooling, true);
			optionBuilder.Config(DbOptions.ReportsGMTTime, false);
			// Backticks quote identifiers on both sides.
			optionBuilder.Config(DbOptions.IdentifierOpenQuote, "`");
			optionBuilder.Config(DbOptions.IdentifierCloseQuote, "`");
			optionBuilder.Config(DbOptions.SupportTransaction, true);
			optionBuilder.Config(DbOptions.StringFunctions, "CONCAT,INSERT,LEFT,LTRIM,LENGTH,LOCATE,LCASE,REPEAT,REPLACE,RIGHT,RTRIM,SUBSTRING,UCASE,ASCII,CHAR,LOCATE_2,SOUNDEX,SPACE,BIT_LENGTH,CHAR_LENGTH,OCTET_LENGTH,POSITION");
			optionBuilder.Config(DbOptions.NumericFunctions, "ABS,ACOS,ASIN,ATAN,ATAN2,CEILING,COS,COT,EXP,FLOOR,LOG,MOD,SIGN,SIN,SQRT,TAN,PI,RAND,DEGREES,LOG10,POWER,RADIANS,ROUND,TRUNCATE");
			optionBuilder.Config(DbOptions.TimeDateFunctions, "NOW,CURDATE,DAYOFMONTH,DAYOFWEEK,DAYOFYEAR,MONTH,QUARTER,WEEK,YEAR,CURTIME,HOUR,MINUTE,SECOND,TIMESTAMPADD,TIMESTAMPDIFF,DAYNAME,MONTHNAME,CURRENT_DATE,CURRENT_TIME,CURRENT_TIMESTAMP,EXTRACT");
			optionBuilder.Config(DbOptions.IsBulkModeSupport, true);
			// When true, the Database property is the schema and multiple catalogs are not
			// supported. Otherwise Database is the catalog and multiple schemas are not supported.
			if (useSchemaProperty) {
				optionBuilder.Config(DbOptions.SchemaProperty, "Database");
				optionBuilder.Config(DbOptions.SupportsMultipleCatalogs, false);
				optionBuilder.Config(DbOptions.SupportsMultipleSchemas, true);
			} else {
				optionBuilder.Config(DbOptions.CatalogProperty, "Database");
				optionBuilder.Config(DbOptions.SupportsMultipleCatalogs, true);
				optionBuilder.Config(DbOptions.SupportsMultipleSchemas, false);
			}
			optionBuilder.Config(DbOptions.Dialect, "MySQL");
			optionBuilder.Config(DbOptions.DateTimeFormat, new string[] {
				"yyyy-MM-dd HH:mm:ss"
			});
			optionBuilder.Config(DbOptions.SQLCapabilityCriteria, QueryEvaluation.n);
			optionBuilder.Config(DbOptions.CacheMetadataSchemas, false);
			optionBuilder.Config(DbOptions.CacheMetadataTables, false);
			optionBuilder.Config(DbOptions.JdbcDbUrlPattern, "{Server}:{Port}/{Database}");
			optionBuilder.Config(DbOptions.CustomizedProviderFunctionFilter, new FullTextSearchRewriter());
			// Registration sits in the static constructor, so it runs once, the first time
			// MySqlDbOptions is touched.
			SqlParser.RegisterDialectProcessor(new MySqlDialectProcessor());
		}
	}
	internal sealed class MySqlDialectProcessor : SqlDialectProcessor
	{
		/// <summary>
		/// Takes the next token. A value starting with @@ becomes a SqlGeneralColumn; anything else
		/// rewinds the tokenizer to the saved position and returns null, so no input is consumed.
		/// </summary>
		public override SqlExpression ReadTerm(SqlTokenizer tokenizer)
		{
			int position = tokenizer.CurrentPosition();
			string value = tokenizer.NextToken().Value;
			SqlExpression result;
			if (value.StartsWith("@@")) {
				result = new SqlGeneralColumn(value);
			} else {
				tokenizer.Backtrack(position);
				result = null;
			}
			return result;
		}

		/// <summary>
		/// Always returns null and adds no custom rendering.
		/// </summary>
		public override string WriteTerm(SqlExpression expression)
		{
			string result = null;
			return result;
		}
	}
}
