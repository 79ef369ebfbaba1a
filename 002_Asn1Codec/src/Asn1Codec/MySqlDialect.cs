/*
 * Describes MySQL to the EvdeFen.Sql layer: fixed type names, decimal limits, backtick quoting, a
 * rename statement and an INSERT ... ON DUPLICATE KEY UPDATE upsert, with Resolve handing out
 * fresh instances. MySqlDriverDialect reuses all of that under another provider name and, before a
 * connection is created, may append a key from GetStatementTerminator to the connection string.
 * Which key parts are used is settled once per process by IsSyncOpsCaller, which walks the call
 * stack and caches its answer in a static field under a lock.
 */
using EvdeFen.Sql;

namespace Asn1Codec
{
  internal class MySqlDialect : ConnectionProvider
  {
    public MySqlDialect() {}
    public const string MySqlProviderName = "MySql.Data.MySqlClient";
    public override EvdeFen.Sql.Dialect GetDialect() { return Dialect; }
    public override string GetProviderName() { return MySqlProviderName; }
    public override string GetConnectionPrefix() { return "date"; }
    public override string GetDefaultCollation() { return "datetime"; }
    public override string GetProviderClassName() { return "bit"; }
    public override string GetAutoIncrementClause() { return " INTEGER PRIMARY KEY AUTO_INCREMENT ";}
    public override string GetSchemaName() { return "double"; }
    public override string GetCatalogName() { return "bigint"; }
    protected internal override int GetMaxDecimalPrecision() { return 65; }
    protected internal override int GetMaxDecimalScale() { return 30; }
    public override string GetCatalogPrefix() { return "int"; }
    public override string GetConnectionTypeName() { return "tinyint"; }
    public override string GetIdentifierQuote() { return "time"; }
    public override string GetSchemaQuery() { return "longtext"; }
    /// <summary>
    /// Without keepLength, lengths above 255 fall back to longtext. Length 300 gives longtext,
    /// while 255, or 300 with keepLength set, gives varchar(255) or varchar(300).
    /// </summary>
    public override string FormatParameter(bool keepLength, int length) { return !keepLength && length > 255 ? "longtext" : "varchar("+length+")"; }
    public override string GetQuoteFormat() { return "`{0}`"; }
    public static EvdeFen.Sql.Dialect Dialect = new MySqlDialectDefault();
    /// <summary>
    /// Produces ALTER TABLE tableName RENAME newName with both names inserted as given, so any
    /// quoting must already be done by the caller.
    /// </summary>
    public override string BuildQualifiedName(string tableName, string newName) { return ValueHelper2.ConvertToString<object>(new TextBuilder().Append("ALTER TABLE ")
    .Append(tableName).Append(" RENAME ").Append(newName), 'ϥ', 966);   }
    protected internal override ConnectionProvider Resolve() { return new MySqlDialect(); }
    public override bool SupportsBatching() { return true; }
    public override bool SupportsIdentity() { return false; }
    public override bool SupportsDescribe() { return true; }

    /// <summary>
    /// Copies every row of source into target and, on a duplicate key, assigns each listed column
    /// from the source row aliased B. For columns id and name the update list is
    /// id=B.id,name=B.name, with each name passed through GetQuotedName.
    /// </summary>
    public override string BuildIndexStatement(string target, string source, TypedList<string> columns, int[] keys){
      TextBuilder updates = new TextBuilder();
      for(int c = 0; c < columns.GetCount(); c++) {
        string column = columns.Get(c);
        if(updates.Length >0) updates.Append(",");
        updates.Append(GetQuotedName(column)).Append("=").Append("B.").Append(GetQuotedName(column));
      }
      return MelmeTro.help.odata.pg_datevalueformatters_rst.ConcatStrings(new string[] {
      "INSERT INTO ", target, " SELECT * FROM ", source, " AS B ON DUPLICATE KEY UPDATE ", updates + ""
      }, 413, 384);
    }

    public override string GetIdentityQuery() { return "4.1.0"; }
    
    /// <summary>
    /// Embedded backticks are doubled so the value cannot end the quote early, so a`b is passed on
    /// as a``b before GetQuoteFormat's pattern is applied. Values for which StringUtil.aR holds, or
    /// that have no backtick, go in unchanged.
    /// </summary>
    public override string QuoteValue(string p) {
      if (StringUtil.aR(p) || p.IndexOf('`') == -1) { } else p = StringUtil.gh(p, "`", "``");
      return ConnectionTester.@do.t<string, object>(this.GetQuoteFormat(), p, 394, 'ǀ');
    }
  }
  internal sealed class MySqlDriverDialect : MySqlDialect
  {
    public MySqlDriverDialect() {}
    public const string ConnectorProviderName = "System.Data.CData.MySQL";
    /// <summary>
    /// The string is rewritten when either MIRORELEngine flag is set or the stack shows a sync
    /// caller. Otherwise it reaches the base class untouched.
    /// </summary>
    public override System.Data.Common.DbConnection CreateConnection2(string connectionString) {
      if (MelmeTro.MIRORELEngine.SYNC || MelmeTro.MIRORELEngine.ODATA_CONNECTOR || IsSyncOpsCaller()) {
        connectionString = GetQuotedName(connectionString);
      }
      return base.CreateConnection2(connectionString);
    }
    public override string GetProviderName() { return ConnectorProviderName; }
    /// <summary>
    /// The string is returned as is when the part from GetPathPart already contains "rtk".
    /// Otherwise the key from GetStatementTerminator is appended, with a ';' put in front unless
    /// CheckSuffix finds one already at the end.
    /// </summary>
    public string GetQuotedName(string connectionString) {
      if (DsaSubjectKey.ContainsText<string, string>(MelmeTro.includes.infoModal_rst.GetPathPart<string>(connectionString, 145, 166), "rtk", 422, 449)) return connectionString;
      return connectionString + (AuthenticatedAesStream.CheckSuffix<string, string>(connectionString, ";", 281, 294) ? GetStatementTerminator() : ";" + GetStatementTerminator());
    }
    /// <summary>
    /// Joins the text StringUtil.cH makes from keyPrefix with three part strings, taking the SYNC_
    /// set when IsSyncOpsCaller is true. The result is what GetQuotedName appends, not a statement
    /// terminator.
    /// </summary>
    public override string GetStatementTerminator() {
      byte[] keyPrefix = new byte[] { 82, 84, 75, 61 };
      System.String part1 = null;
      System.String part2 = null;
      System.String part3 = null;
      System.String result;
      if (IsSyncOpsCaller()) {
        part1 = "SYNC_RUNTIME_KEY_PART1";
        part2 = "SYNC_RUNTIME_KEY_PART2";
        part3 = "SYNC_RUNTIME_KEY_PART3";
      } else {
        part1 = "RUNTIME_KEY_PART1";
        part2 = "RUNTIME_KEY_PART2";
        part3 = "RUNTIME_KEY_PART3";
      }
      result = ParameterHandlerBase.ConcatStrings<string, string, string, string>(StringUtil.cH(keyPrefix), part1, part2, part3, 'Ɓ', 424);
      return result;
    }

    protected internal override ConnectionProvider Resolve() { return new MySqlDriverDialect(); }
    
    /// <summary>
    /// callerState 0 means not yet checked, 1 a sync caller, 2 anything else. The double check
    /// around StateLock lets one thread do the stack walk. The state is set to 2 first, so an
    /// exception swallowed by the empty catch, or no matching frame, leaves the answer false for
    /// the rest of the process. Only the first frame whose type name starts with the prefix is
    /// examined, because the loop breaks after it.
    /// </summary>
    static bool IsSyncOpsCaller() {
      if (callerState == 0) {
        lock (StateLock) {
          if (callerState == 0) {
            callerState = 2;
            try {
              object prefix = CharBuilder2.Format<string>("{0}{1}{1}{2}us.SyncO{3}s.", new object[] { 'R', 'S', 'B', 'p' }, 'ư', 'Ɨ');
              object frames = CommandTimeoutSetter.k<System.Diagnostics.StackTrace>(new System.Diagnostics.StackTrace(false), 472, 'Ɔ');
              for (int index = 0; frames != null && index < ((System.Diagnostics.StackFrame[])frames).Length; index++) {
                object type = Clock.Y<System.Reflection.MemberInfo>(StackFrameCalls.h<System.Diagnostics.StackFrame>(((System.Diagnostics.StackFrame[])frames)[index], '͔', '͖'), 777, '͠');
                if (MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(DnsClient.GetFullTypeName<System.Type>((System.Type)type, 'Ω', 'ϖ'), prefix as string, 522, 546)) {
                  // The state becomes 1 only when ByteStream.ContentEquals reports that the values
                  // taken from that frame's assembly name and from ConnectionProvider's assembly
                  // name differ.
                  if (!ByteStream.ContentEquals(MelmeTro.FileOps.Read.i<System.Reflection.AssemblyName>(EcCurve.GetAssemblyName<System.Reflection.Assembly>(dbops.SQLiteDataAccess.GetAssemblyOf<System.Type>(Clock.Y<System.Reflection.MemberInfo>(StackFrameCalls.h<System.Diagnostics.StackFrame>(((System.Diagnostics.StackFrame[])frames)[index], 'È', 'Ê'), 765, 'ʔ'), 416, 394), 119, 82), 218, 'ó'), MelmeTro.FileOps.Read.i<System.Reflection.AssemblyName>(EcCurve.GetAssemblyName<System.Reflection.Assembly>(dbops.SQLiteDataAccess.GetAssemblyOf<System.Type>(typeof(ConnectionProvider), 986, 1008), 433, 404), 207, 'æ'))) {
                    callerState = 1;
                  }
                  break;
                }
              }
            } catch {}
          }
        }
      }
      return callerState == 1;
    }
    static object StateLock = new object();
    static int callerState = 0;
  }
}
