/*
 * Gathers, as public string constants, the names of connection properties such as command timeout,
 * provider name, connection string and date handling. Their spellings mix lowercase and camel
 * case, so callers should use these constants rather than retype the names.
 */
using System.Data.Common;
using MelmeTro;

namespace dbops
{
	public class RealDBConnectionPrps
	{
		public const string TABLE_NAME_MAX_SIZE = "TableNameMaxSize";
		public const string COMMAND_TIMEOUT = "commandtimeout";
		public const string PROVIDER_NAME = "providername";
		public const string CONNECTION_STRING = "connectionstring";
		public const string STORES_UPPERCASE_IDENTIFIERS = "StoresUpperCaseIdentifiers";
		public const string STORES_LOWERCASE_IDENTIFIERS = "StoresLowerCaseIdentifiers";
		public const string CONVERT_DATETIME_TO_GMT = "convertdatetimetogmt";
		public const string DATETIME_STRING_FORMAT = "DateTimeStringFormat";
		public const string BOOLEAN_AS_BIT = "BooleanAsBit";
		public const string QUERY_PASSTHROUGH = "QueryPassthrough";
		public const string IGNORE_TYPE_ERRORS = "ignoretypeerrors";
		public const string REPLACE_INVALID_DATES_WITH_NULL = "ReplaceInvalidDatesWithNull";
		public const string BYTES_PER_CHARACTER = "BytesPerCharacter";
	}
}
