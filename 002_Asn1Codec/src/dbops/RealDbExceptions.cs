/*
 * Supplies message texts and an exception factory for the database layer. Each public constant is
 * both a lookup key and the default text of its message, with {0} and {1} placeholders to be
 * filled from the arguments handed to LocalizationContext. The constructor fills a table mapping
 * keys to texts, GetLocalizedString reads it for the fallback language, and the static
 * LocalizedMessage and Exception helpers pass the single INSTANCE to LocalizationContext.
 */
namespace dbops
{
	using EvdeFen.Sql;
	using MelmeTro;
	using Asn1Codec;

	public class RealDbExceptions : ResourceBase
	{
		/// <summary>
		/// Shared instance given to LocalizationContext by both static helpers; it is a plain
		/// public static field, so assigning it elsewhere changes which table they use.
		/// </summary>
		public static RealDbExceptions INSTANCE = new RealDbExceptions();

		/// <summary>
		/// Each constant doubles as a table key, so editing its text also changes its key; the
		/// number of placeholders must match the arguments passed with it.
		/// </summary>
		public const string CONNECTION_IS_NOT_OPEN = "The '{0}' connection is not opened";
		public const string DATA_CONNECTION_MUST_NOT_NULL = "The IDataConnection must be set.";
		public const string CONNECTION_OPEN_FAILED = "The '{0}' connection open failed: {1}";
		public const string DATA_TYPE_IS_NOT_SUPPORTED = "The '{0}' data type is not supported.";
		public const string QUERY_STRING_IS_EMPTY = "The query string is empty.";
		public const string MERGE_IS_NOT_SUPPORTED = "The merge operation is not supported in {0} data base.";
		public const string DROP_TABLE_IS_NOT_SUPPORTED = "The drop table operation is not supported in {0} data base.";
		public const string CREATE_TEMP_TABLE_IS_NOT_SUPPORTED = "The create temp table operation is not supported in {0} data base.";
		public const string OPERATION_NOT_SUPPORTED = "'{0}' operation is not supported in '{1}' database.";
		public const string CREATE_TEMP_TABLE_FAILED = "The create '{0}' temp table operation failed.";
		public const string DROP_TABLE_SUCCESS = "Executed query: DROP TABLE [{0}].";
		public const string DROP_TABLE_FAILED = "Failed to drop table [{0}]. Error message: [{1}].";
		public const string VALUE_TYPE_MISMATCH = "The value [{0}] for column [{1}] is not suitable for type: [{2}].";
		public const string PREPARED_PARAMETERS = "Prepared Parameters: {0}.";
		public const string CACHE_PARAMETER = "[Parameter Column:{0}, DataType:{1}, Value:{2}]";
		public const string TRANSACTION_START = "Started transaction";
		public const string TRANSACTION_END = "Ended transaction";
		public const string EXECUTING_MERGE = "Executing merge from [{0}] to [{1}]";
		public const string BATCH_NOT_SUPPORTED = "Cache server or cache driver does not support batch operations. Using single statements.";
		public const string COLUMN_NAME_MISMATCH = "Column name '{0}' does not match the name '{1}' found in the cache.";
		public const string COLUMN_TYPE_MISMATCH = "Column {0} datatype '{1}' does not match the datatype found in the cache.";
		public const string COLUMN_SIZE_MISMATCH = "Column {0} size ({1}) does not match the column size found in the cache ({2}).";
		public const string COLUMN_TYPE_IS_NOT_SUPPORTED_IN_DDL = "The data type {0} is not supported in DDL statement.";
		public const string INVALID_DATETIME_RANGE = "Data time [{0}] does not fall within the expected range.";
		

		/// <summary>
		/// Key-to-text table filled once in the constructor and afterwards only read, by
		/// GetLocalizedString.
		/// </summary>
		private TypedHashtable<string, string> _errorMessages;
		protected internal RealDbExceptions() : base() {
			this._errorMessages = null;
			this._errorMessages = new TypedHashtable<string, string>();
			// This entry's text differs from its key only by the capital C in Connection, so the
			// fallback-language text reads The '{0}' Connection is not opened.
			this._errorMessages[CONNECTION_IS_NOT_OPEN] = "The '{0}' Connection is not opened";
			this._errorMessages[DATA_CONNECTION_MUST_NOT_NULL] = DATA_CONNECTION_MUST_NOT_NULL;
			this._errorMessages[CONNECTION_OPEN_FAILED] = CONNECTION_OPEN_FAILED;
			this._errorMessages[DATA_TYPE_IS_NOT_SUPPORTED] = DATA_TYPE_IS_NOT_SUPPORTED;
			this._errorMessages[QUERY_STRING_IS_EMPTY] = QUERY_STRING_IS_EMPTY;
			this._errorMessages[MERGE_IS_NOT_SUPPORTED] = MERGE_IS_NOT_SUPPORTED;
			this._errorMessages[DROP_TABLE_IS_NOT_SUPPORTED] = DROP_TABLE_IS_NOT_SUPPORTED;
			this._errorMessages[CREATE_TEMP_TABLE_IS_NOT_SUPPORTED] = CREATE_TEMP_TABLE_IS_NOT_SUPPORTED;
			this._errorMessages[OPERATION_NOT_SUPPORTED] = OPERATION_NOT_SUPPORTED;
			this._errorMessages[CREATE_TEMP_TABLE_FAILED] = CREATE_TEMP_TABLE_FAILED;
			this._errorMessages[DROP_TABLE_SUCCESS] = DROP_TABLE_SUCCESS;
			this._errorMessages[DROP_TABLE_FAILED] = DROP_TABLE_FAILED;
			this._errorMessages[VALUE_TYPE_MISMATCH] = VALUE_TYPE_MISMATCH;
			this._errorMessages[PREPARED_PARAMETERS] = PREPARED_PARAMETERS;
			this._errorMessages[CACHE_PARAMETER] = CACHE_PARAMETER;
			this._errorMessages[TRANSACTION_START] = TRANSACTION_START;
			this._errorMessages[TRANSACTION_END] = TRANSACTION_END;
			this._errorMessages[EXECUTING_MERGE] = EXECUTING_MERGE;
			this._errorMessages[BATCH_NOT_SUPPORTED] = BATCH_NOT_SUPPORTED;
			this._errorMessages[COLUMN_NAME_MISMATCH] = COLUMN_NAME_MISMATCH;
			this._errorMessages[COLUMN_TYPE_MISMATCH] = COLUMN_TYPE_MISMATCH;
			this._errorMessages[COLUMN_SIZE_MISMATCH] = COLUMN_SIZE_MISMATCH;
			this._errorMessages[INVALID_DATETIME_RANGE] = INVALID_DATETIME_RANGE;
			this._errorMessages[COLUMN_TYPE_IS_NOT_SUPPORTED_IN_DDL] = COLUMN_TYPE_IS_NOT_SUPPORTED_IN_DDL;
		}

		/// <summary>
		/// Only the fallback language reads the table; for any other language, or when the lookup
		/// yields null, the key itself is returned as the text. For example, the fallback language
		/// with CONNECTION_IS_NOT_OPEN gives the capitalised variant, while any other language
		/// gives the constant unchanged.
		/// </summary>
		public string GetLocalizedString(string language, string message) {
			string localMsg = message;
			if (string.Equals(language, LocalizationContext.FallbackLanguage)) {
				string msgLoc = (string)this._errorMessages[message];
				if (msgLoc != null) {
					localMsg = msgLoc;
				}
			}
			return localMsg;
		}

		public static string LocalizedMessage(string msg, params object[] args) {
			return LocalizationContext.GetLocalizedMessage(INSTANCE, msg, args);
		}

		/// <summary>
		/// Returns the exception without throwing it, so the caller must throw it; the provider
		/// name becomes its prefix through GetExceptionPrefix.
		/// </summary>
		public static MIRORELException Exception(string providerName, string msg, params object[] args) {
			return LocalizationContext.CreateException(INSTANCE, GetExceptionPrefix(providerName), msg, args);
		}

		/// <summary>
		/// Appends DataAccess to the provider name, so Oracle gives OracleDataAccess; a null name
		/// gives just DataAccess, since C# concatenation treats null as empty.
		/// </summary>
		private static string GetExceptionPrefix(string providerName) {
			return providerName + "DataAccess";
		}
	}
}
