/*
 * Holds the trace and log message formats used elsewhere in the program and resolves each one to
 * its text for a given language. Each public constant is both a lookup key and its own default
 * text. The constructor fills a string-to-string table that mostly maps each key to itself, and a
 * few keys to a slightly different text. GetLocalizedString returns a table entry only when the
 * requested language matches LocalizationContext.FallbackLanguage, and otherwise returns the key
 * unchanged. FormatMessage passes the shared Instance, a format key and its arguments to
 * LocalizationContext.GetLocalizedMessage, so callers work through the static members.
 */
using System;
using MelmeTro;

namespace Asn1Codec {
  public class TraceMessages : ResourceBase
  {
    /// <summary>
    /// Each constant is a composite format string whose {n} placeholders are filled by position,
    /// and the same string is the key under which the constructor stores its text. A lookup that
    /// misses therefore still gives usable text.
    /// </summary>
    public const string PageSuccessLog = "Page successful: {0} results ({1} ms).";
    public const string SuccessLog = "Success: {0} results ({1} ms).";
    public const string SuccessTimeLog = "Success: ({0} ms).";
    public const string NextPageLog = "NextPage: [{0}].";
    public const string ExecutedQueryLog = "Executed query: [{0}].";
    public const string ExecutingQueryLog = "Executing query: [{0}].";
    public const string SchemaOnlyModeLog = "Mode: [Schema Only].";
    public const string CacheRowsUpdatedLog = "Cache: {0} rows inserted or updated.";
    public const string ConnectionOpenedLog = "Opened {0} connection. Version: {1}.";
    public const string EditionLog = "Edition: [{0}].";
    public const string ConnectionStringLog = "Connection String: {0}";
    public const string ConnectionClosedLog = "Closed {0} connection.";
    public const string ExecutedTableSchemaQueryLog = "Executed table schema query: Table: [{0}],";
    public const string ExecutingTableSchemaQueryLog = "Executing table schema query: [{0}].";
    public const string ExecutedColumnSchemaQueryLog = "Executed column schema query: [{0}],";
    public const string ExecutingColumnSchemaQueryLog = "Executing column schema query: [{0}].";
    public const string ExecutedProcedureSchemaQueryLog = "Executed procedure schema query: [{0}],";
    public const string ExecutingProcedureSchemaQueryLog = "Executing procedure schema query: [{0}],";
    public const string ExecutedProcedureParametersSchemaQueryLog = "Executed procedure parameters schema query: [{0}].";
    public const string ExecutedIndexesSchemaQueryLog = "Executed indexes schema query: [{0}],";
    public const string ExecutingIndexesSchemaQueryLog = "Executing indexes schema query: [{0}].";
    public const string ExecutingCacheQueryLog = "Executing cache query: [{0}]";
    public const string ExecutedCacheQueryLog = "Executed cache query: [{0}]";
    /// <summary>
    /// Takes four arguments in order: query text, rows deleted, rows inserted or updated, and
    /// elapsed milliseconds.
    /// </summary>
    public const string ExecutedQueryRowsLog = "Executed query: [{0}].  Success: {1} rows deleted {2}  rows inserted/updated ({3} ms).";
    public const string ArgsLog = "Args: [{0}].";
    public const string ErrorLog = "Error: {0}";
    public const string CacheFailedLog = "Cache failed: {0}";
    public const string WarningLog = "Warning: {0}";
    public const string InvalidObjectNameLog = "Invalid object name '{0}'.";
    public const string ColumnDatatypeMismatchLog = "Column {0} datatype '{1}' does not match the datatype found in the cache.";
    public const string ColumnSizeMismatchLog = "Column {0} size ({1}) does not match the column size found in the cache ({2}).";
    public const string ReplicateIgnoreDeletedErrorsWarning = "Warning: ReplicateIgnoreDeletedErrors is set to true, an error occured in GETDELETED but was ignored.";
    public const string PacketParsingErrorLog = "Packet parsing error";
    public const string PreLoginConnectionLog = "Connection: PreLogin";
    public const string TlsHelloConnectionLog = "Connection: TLS Negotiation Hello";
    public const string TlsKeyExchangeConnectionLog = "Connection: TLS Key Exchange";
    public const string ApplicationDataConnectionLog = "Connection: Application Data";
    public const string LoginConnectionLog = "Connection: Login";
    public const string SqlBatchLog = "SQL Batch: {0}";
    public const string RpcBatchLog = "RPCBatch: {0}";
    public const string ParameterLog = "Parameter: {0}";
    public const string ParameterValueLog = "Parameter: {0} - {1}";
    public const string SmpRequestRawLog = "SMP Request Raw: ";
    public const string SmpRequestLog = "SMP Request: {0}";
    public const string TdsFragmentRawLog = "TDS Request Raw(Fragment):";
    public const string TdsRequestRawLog = "TDS Request Raw:";
    public const string TdsRequestLog = "TDS Request: {0}";
    public const string SynSmpMissingLog = "The SYN SMP packet is missed";
    public const string TableSchemaReadFailedLog = "Failed to read schema for table: [{0}]. Details: {1}";
    public const string ColumnSchemaReadFailedLog = "Failed to read schema for table: [{0}]. Source column: [{1}]. Details: {2}";
    public const string RetryAttemptLog = "Retrying the request attempt number [{0}] after finding error: {1}";
    public const string UnsuitableValueLog = "The value [{0}] for column [{1}] is not suitable for type: [{2}].";
    public const string PreparedParametersLog = "Batch Processor: Prepared Parameters: {0}.";
    public const string ParameterColumnLog = "[Parameter Column:{0}, DataType:{1}, Value:{2}]";
    public const string PreparingStatementLog = "Batch Processor: Preparing statement: [{0}].";
    /// <summary>
    /// A single space that takes no arguments; it has no table entry, so a lookup returns it as
    /// given.
    /// </summary>
    public const string Separator = " ";
    public const string LastModifiedQueryLog = "Get last modified datetime from '{0}' cache table.";
    public const string CacheTableLockedLog = "The [{0}] cache table is locked.";
    /// <summary>
    /// Per-instance table from message key to the text used for the fallback language; only the
    /// constructor fills it, and GetLocalizedString only reads it.
    /// </summary>
    private MirorelItemAttributes.PropertyHolder messages;
    /// <summary>
    /// Protected internal, so only subclasses and code in this assembly can create instances; other
    /// callers use the shared Instance.
    /// </summary>
    protected internal TraceMessages() {
      messages = new MirorelItemAttributes.PropertyHolder();
      // Constants without a Put call below, such as ConnectionClosedLog, RetryAttemptLog,
      // UnsuitableValueLog and the two schema-read failure formats, get no entry, and a lookup of
      // them returns the key text itself.
      messages.Properties = new TypedHashtable<string, string>();
      messages.Properties.Put(PageSuccessLog, PageSuccessLog);
      messages.Properties.Put(SuccessLog, SuccessLog);
      messages.Properties.Put(SuccessTimeLog, SuccessTimeLog);
      // The stored text adds a trailing space: for the fallback language, GetLocalizedString(lang,
      // NextPageLog) gives "NextPage: [{0}]. ", while any other language gives the constant
      // "NextPage: [{0}]." with no space.
      messages.Properties.Put(NextPageLog, "NextPage: [{0}]. ");
      messages.Properties.Put(ExecutedQueryLog, ExecutedQueryLog);
      messages.Properties.Put(ExecutingQueryLog, ExecutingQueryLog);
      // Stored with a leading space rather than a trailing one, so fallback text for this key
      // starts with a blank.
      messages.Properties.Put(SchemaOnlyModeLog, " Mode: [Schema Only].");
      messages.Properties.Put(CacheRowsUpdatedLog, CacheRowsUpdatedLog);
      messages.Properties.Put(ConnectionOpenedLog, ConnectionOpenedLog);
      messages.Properties.Put(EditionLog, EditionLog);
      messages.Properties.Put(ConnectionStringLog, ConnectionStringLog);
      // This entry and the next five add a trailing space to the key text, so their fallback
      // output differs from the constant by one character.
      messages.Properties.Put(ExecutedTableSchemaQueryLog, "Executed table schema query: Table: [{0}], ");
      messages.Properties.Put(ExecutingTableSchemaQueryLog, "Executing table schema query: [{0}]. ");
      messages.Properties.Put(ExecutedColumnSchemaQueryLog, "Executed column schema query: [{0}], ");
      messages.Properties.Put(ExecutingColumnSchemaQueryLog, "Executing column schema query: [{0}]. ");
      messages.Properties.Put(ExecutedProcedureSchemaQueryLog, "Executed procedure schema query: [{0}], ");
      messages.Properties.Put(ExecutedProcedureParametersSchemaQueryLog, "Executed procedure parameters schema query: [{0}]. ");
      messages.Properties.Put(ExecutedIndexesSchemaQueryLog, ExecutedIndexesSchemaQueryLog);
      messages.Properties.Put(ExecutingIndexesSchemaQueryLog, ExecutingIndexesSchemaQueryLog);
      messages.Properties.Put(ExecutingCacheQueryLog, "Executing cache query: [{0}] ");
      messages.Properties.Put(ExecutedCacheQueryLog, "Executed cache query: [{0}] ");
      messages.Properties.Put(ExecutedQueryRowsLog, ExecutedQueryRowsLog);
      messages.Properties.Put(ArgsLog, ArgsLog);
      messages.Properties.Put(ErrorLog, ErrorLog);
      messages.Properties.Put(CacheFailedLog, CacheFailedLog);
      messages.Properties.Put(WarningLog, WarningLog);
      messages.Properties.Put(InvalidObjectNameLog, InvalidObjectNameLog);
      messages.Properties.Put(ColumnDatatypeMismatchLog, ColumnDatatypeMismatchLog);
      messages.Properties.Put(ColumnSizeMismatchLog, ColumnSizeMismatchLog);
      messages.Properties.Put(ReplicateIgnoreDeletedErrorsWarning, ReplicateIgnoreDeletedErrorsWarning);
      messages.Properties.Put(PacketParsingErrorLog, PacketParsingErrorLog);
      messages.Properties.Put(PreLoginConnectionLog, PreLoginConnectionLog);
      messages.Properties.Put(TlsHelloConnectionLog, TlsHelloConnectionLog);
      messages.Properties.Put(TlsKeyExchangeConnectionLog, TlsKeyExchangeConnectionLog);
      messages.Properties.Put(ApplicationDataConnectionLog, ApplicationDataConnectionLog);
      messages.Properties.Put(LoginConnectionLog, LoginConnectionLog);
      messages.Properties.Put(SqlBatchLog, SqlBatchLog);
      messages.Properties.Put(RpcBatchLog, RpcBatchLog);
      messages.Properties.Put(ParameterLog, ParameterLog);
      messages.Properties.Put(ParameterValueLog, ParameterValueLog);
      messages.Properties.Put(SmpRequestRawLog, SmpRequestRawLog);
      messages.Properties.Put(SmpRequestLog, SmpRequestLog);
      // This entry and the next three also add a trailing space to the key text.
      messages.Properties.Put(TdsFragmentRawLog, "TDS Request Raw(Fragment): ");
      messages.Properties.Put(TdsRequestRawLog, "TDS Request Raw: ");
      messages.Properties.Put(TdsRequestLog, "TDS Request: {0} ");
      messages.Properties.Put(SynSmpMissingLog, "The SYN SMP packet is missed ");
      // The stored text differs from the key in more than spacing: the key "[Parameter Column:{0},
      // DataType:{1}, Value:{2}]" gives "Param @{0}: DataType: {1}, Value: {2}." for the fallback
      // language, with the same three placeholders in the same order.
      messages.Properties.Put(ParameterColumnLog, "Param @{0}: DataType: {1}, Value: {2}.");
      messages.Properties.Put(PreparedParametersLog, PreparedParametersLog);
      messages.Properties.Put(PreparingStatementLog, PreparingStatementLog);
      messages.Properties.Put(LastModifiedQueryLog, LastModifiedQueryLog);
      messages.Properties.Put(CacheTableLockedLog, CacheTableLockedLog);
    }
    /// <summary>
    /// Returns the text for key in language, falling back to the key itself. Only the fallback
    /// language reads the table; every other language gets the key, which is the constant's own
    /// text.
    /// </summary>
    public string GetLocalizedString (string language, string key) {
      // Starting from the key means a miss, an unregistered key or a non-fallback language all
      // return the caller's input unchanged, never null, as long as key is not null.
      string result = key;
      // The comparison goes through MelmeTro.unauth_rst.StringsEqual with the two given numbers
      // passed along as they stand.
      bool isFallback = MelmeTro.unauth_rst.StringsEqual<string, string>(language, LocalizationContext.FallbackLanguage, 927, 994);
      if (isFallback) {
        string text = messages.Properties.Get2(key);
        // A null result from Get2 means no entry for this key, so the key text stays as the
        // result.
        if (text != null) result = text;
      }
      return result;
    }
    /// <summary>
    /// Builds a message from a format key and its arguments through
    /// LocalizationContext.GetLocalizedMessage, passing the shared Instance.
    /// </summary>
    public static string FormatMessage(string format, params object[] args) {
      // The as cast gives null when GetLocalizedMessage returns something other than a string, so
      // callers may receive null.
      return LocalizationContext.GetLocalizedMessage(Instance, format, args) as string;
    }
    /// <summary>
    /// Shared instance, created when the type is initialized and passed to GetLocalizedMessage by
    /// FormatMessage; it is a public non-readonly field, so assigning to it changes the instance
    /// that FormatMessage uses.
    /// </summary>
    public static TraceMessages Instance = new TraceMessages();
  }
}
