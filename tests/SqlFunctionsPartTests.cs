using System.Linq;
using System.Data;
using SqlFunctions;
using Xunit;

namespace MelmeTro.Tests
{
  /// <summary>
  /// Part 006 (SqlFunctions): the cache's SQL dialects, found by their ADO.NET provider name.
  /// </summary>
  public class SqlFunctionsPartTests
  {
    [Fact]
    public void SqliteDialectIsFoundByProviderNameAndWritesSqliteSql()
    {
      ProviderBase provider = ProviderBase.ForProviderName("system.data.sqlite");
      Assert.IsType<SqliteAdoNetDialect>(provider);
      Assert.Equal("System.Data.SQLite", provider.GetConnectionName());
      Assert.Equal("ALTER TABLE a RENAME TO b", provider.BuildRenameTableSql("a", "b"));
      Assert.Equal(1, provider.ConvertParameterValue(true, DbType.Boolean));
      Assert.Equal("\"x[1]\"", provider.FormatValue("x[1]"));
      Assert.Null(ProviderBase.ForProviderName("No.Such.Provider"));
    }

    [Fact]
    public void AcquireOnFullSlotsGoesOnWhenASlotIsReleased()
    {
      var slots = new ConcurrencySlots(1);
      Assert.Equal(0, slots.Acquire());
      var second = System.Threading.Tasks.Task.Run(() => slots.Acquire());
      System.Threading.Thread.Sleep(200);
      slots.Release(0);
      Assert.True(second.Wait(10000));
      Assert.Equal(0, second.Result);
    }

    [Fact]
    public void SqliteDialectsWriteDatePartAsStrftime()
    {
      // SQLite has no DATEPART: the select list's DATEPART(year, d) is written as strftime('%Y', d).
      ProviderBase provider = ProviderBase.ForProviderName("system.data.sqlite");
      Assert.Equal("SELECT strftime('%Y', [d]) AS [y], [a] FROM [t]",
        provider.BuildStatement(EvdeFen.Sql.SqlParser.Parse("SELECT DATEPART(year, d) AS y, a FROM t", provider.GetDialect())));
      Assert.Equal("SELECT strftime('%Y', [d]) AS [y], [a] FROM [t]",
        new Asn1Codec.SqliteDialect().BuildStatement(EvdeFen.Sql.SqlParser.Parse("SELECT DATEPART(year, d) AS y, a FROM t")));
    }

      // SubjectPublicKeyInfo of an RSA key (modulus 197, exponent 65537), parameters NULL.
    private static readonly byte[] RsaKeyInfo = {
      0x30, 0x1D,
        0x30, 0x0D, 0x06, 0x09, 0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01, 0x01, 0x01, 0x05, 0x00,
        0x03, 0x0C, 0x00, 0x30, 0x09, 0x02, 0x02, 0x00, 0xC5, 0x02, 0x03, 0x01, 0x00, 0x01 };

    [Fact]
    public void PublicKeyInfoReadsTheAlgorithmAndTheRsaKeyAndWritesThemBack()
    {
      SubjectPublicKeyInfo info = new SubjectPublicKeyInfo();
      info.Decode(RsaKeyInfo);
      Assert.Equal("1.2.840.113549.1.1.1", info.Algorithm.ObjectId.Oid);
      RsaPublicKey2 key = Assert.IsType<RsaPublicKey2>(info.ParsedKey);
      Assert.Equal(new byte[] { 0x00, 0xC5 }, key.Modulus.Content);
      Assert.Equal(new byte[] { 0x01, 0x00, 0x01 }, key.PublicExponent.Content);
      Assert.Equal(RsaKeyInfo, info.ToBytes());

      // Without parameters after the identifier, none are written back either.
      byte[] noParameters = { 0x30, 0x1B, 0x30, 0x0B, 0x06, 0x09, 0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01, 0x01, 0x01,
        0x03, 0x0C, 0x00, 0x30, 0x09, 0x02, 0x02, 0x00, 0xC5, 0x02, 0x03, 0x01, 0x00, 0x01 };
      SubjectPublicKeyInfo bare = new SubjectPublicKeyInfo();
      bare.Decode(noParameters);
      Assert.False(bare.Algorithm.Parameters.IsDefinite());
      Assert.Equal(noParameters, bare.ToBytes());

      // A key whose bit string does not start with zero unused bits is refused.
      byte[] badBits = (byte[])RsaKeyInfo.Clone();
      badBits[19] = 0x01;
      AuthException error = Assert.Throws<AuthException>(() => new SubjectPublicKeyInfo().Decode(badBits));
      Assert.Equal(225, error.GetCode());
    }

    [Fact]
    public void YearFunctionGivesTheYearOfADateAndWantsExactlyOneArgument()
    {
      YearFunction year = new YearFunction();
      Assert.Equal("2024", year.Evaluate(new[] { "2024-05-06" }));
      Assert.ThrowsAny<System.Exception>(() => year.Evaluate(new[] { "2024-05-06", "x" }));
    }

    [Fact]
    public void NpgsqlDialectIsFoundByProviderNameAndWritesPostgreSqlDefinitions()
    {
      ProviderBase provider = ProviderBase.ForProviderName("npgsql");
      Assert.IsType<NpgsqlDialect>(provider);
      EvdeFen.Sql.Dialect dialect = provider.GetDialect();
      // Unquoted names fold to lower case; IF EXISTS is written back only where it was asked for.
      Assert.Equal("ALTER TABLE \"t\" ADD COLUMN \"name\" VARCHAR(20) NOT NULL",
        provider.BuildStatement(EvdeFen.Sql.SqlParser.Parse("ALTER TABLE t ADD COLUMN Name VARCHAR(20) NOT NULL", dialect)));
      Assert.Equal("ALTER TABLE \"t\" DROP COLUMN IF EXISTS \"name\"",
        provider.BuildStatement(EvdeFen.Sql.SqlParser.Parse("ALTER TABLE t DROP COLUMN IF EXISTS Name", dialect)));
      Assert.Equal("ALTER TABLE \"t\" DROP COLUMN \"name\"",
        provider.BuildStatement(EvdeFen.Sql.SqlParser.Parse("ALTER TABLE t DROP COLUMN Name", dialect)));
      Assert.Equal("SELECT \"a\" FROM \"t\" LIMIT 5  OFFSET 10",
        provider.BuildStatement(EvdeFen.Sql.SqlParser.Parse("SELECT a FROM t LIMIT 5 OFFSET 10", dialect)).TrimEnd());
    }

    [Fact]
    public void Db2DialectKeepsTheScaleOfAnAlteredColumnType()
    {
      ProviderBase provider = ProviderBase.ForProviderName("IBM.Data.DB2");
      string sql = provider.BuildStatement(EvdeFen.Sql.SqlParser.Parse("ALTER TABLE t ALTER price SET DATA TYPE DECIMAL(10,2)", provider.GetDialect()));
      Assert.EndsWith(" SET DATA TYPE DECIMAL(10,2)", sql);
      // An ALTER with no SET DATA TYPE goes to the common parser from its ALTER keyword.
      sql = provider.BuildStatement(EvdeFen.Sql.SqlParser.Parse("ALTER TABLE t ALTER price DECIMAL(10,2)", provider.GetDialect()));
      Assert.EndsWith(" SET DATA TYPE DECIMAL(10,2)", sql);
    }

    [Fact]
    public void Db2DialectReadsTheColumnOfARename()
    {
      ProviderBase provider = ProviderBase.ForProviderName("IBM.Data.DB2");
      string sql = provider.BuildStatement(EvdeFen.Sql.SqlParser.Parse("ALTER TABLE t RENAME COLUMN a TO b", provider.GetDialect()));
      Assert.EndsWith(" RENAME COLUMN \"A\" TO \"B\"", sql);
    }

    [Fact]
    public void OleDbDialectIsFoundByProviderNameAndPagesAsSqlServerDoes()
    {
      ProviderBase provider = ProviderBase.ForProviderName("system.data.oledb");
      Assert.IsType<OleDbDialect>(provider);
      // LIMIT with OFFSET becomes a ROW_NUMBER window: rows 11 to 15 in the sort order.
      Assert.Equal("SELECT * FROM (SELECT ROW_NUMBER() OVER (ORDER BY [a] ASC ) AS RowNum, [a] FROM t WHERE [b] = 1) AS RowConstrainedResult WHERE RowNum >= 11 AND RowNum < 16 ORDER BY RowNum",
        provider.BuildStatement(EvdeFen.Sql.SqlParser.Parse("SELECT a FROM t WHERE b = 1 ORDER BY a LIMIT 5 OFFSET 10", provider.GetDialect())));
      Assert.IsType<JetOleDbDialect>(ProviderBase.ForProviderName("Microsoft.Jet.OLEDB.4.0"));
    }

    [Fact]
    public void SchemaScriptDescribesTheColumnsAndCallsTheGivenOperations()
    {
      EvdeFen.Sql.TableInfo table = new EvdeFen.Sql.TableInfo("", "", "Orders", "TABLE", "", "The orders", false, null);
      // ordinal, id, catalog, schema, table alias, name, type (11 int), size, precision, scale, type name,
      // db-generated, owned by db, hidden, nullable, read-only, key, auto-increment, description, reference, extra
      EvdeFen.Sql.ColumnInfo id = new EvdeFen.Sql.ColumnInfo(0, "Id", "", "", "Orders", "Id", 11, 10, 10, 0, "int",
        false, true, false, false, false, true, false, "The order id", "", null);
      EvdeFen.Sql.ColumnInfo name = new EvdeFen.Sql.ColumnInfo("Name", 16, 40);
      string script = SchemaHelper.BuildScript(table, new[] { id, name }, null, "dbGet", "dbPost", "", "", "", true);
      Assert.Contains("<mirorel:info title=\"Orders\" description=\"The orders\">", script);
      Assert.Contains("<attr name=\"Id\" xs:type=\"int\" key=\"true\" readonly=\"false\" description=\"The order id\"/>", script);
      Assert.Contains("<attr name=\"Name\" xs:type=\"string\" columnsize=\"40\"", script);
      Assert.Contains("<mirorel:script method=\"GET\">\r\n    <mirorel:call op=\"dbGet\">", script);
      Assert.Contains("<mirorel:call op=\"dbPost\">", script);
      // An operation left empty gets no method script.
      Assert.DoesNotContain("method=\"MERGE\"", script);
    }

    [Fact]
    public void RadixFormatterConvertsBetweenBasesAndWantsAnOutputBase()
    {
      RadixFormatter radix = new RadixFormatter();
      Assert.Equal("FF", radix.Format("255", new[] { "16" }));
      Assert.Equal("255", radix.Format("FF", new[] { "10", "16" }));
      Assert.Equal("11111111", radix.Format("377", new[] { "2", "8" }));
      Assert.Equal("0", radix.Format("0", new[] { "36" }));
      Assert.ThrowsAny<System.Exception>(() => radix.Format("255", new string[0]));
    }

    [Fact]
    public void IsChildPathFormatterTellsAPathUnderTheAttributePath()
    {
      // The attribute value is the parent; the argument is the path tested as its child.
      IsChildPathFormatter ischild = new IsChildPathFormatter();
      Assert.Equal("true", ischild.Format("/tmp/a", new[] { "/tmp/a/b.txt" }));
      Assert.Equal("false", ischild.Format("/tmp/a/b.txt", new[] { "/tmp/a" }));
    }

    [Fact]
    public void RadixFormatterConvertsNegativeNumbersAndLowercaseDigits()
    {
      RadixFormatter radix = new RadixFormatter();
      Assert.Equal("-FF", radix.Format("-255", new[] { "16" }));
      Assert.Equal("255", radix.Format("ff", new[] { "10", "16" }));
    }

    [Fact]
    public void DateFormattersWriteFileTimesAndRfc1123InUtc()
    {
      // 2024-02-29T10:00:00Z as a Windows file time (100 ns ticks since 1601-01-01 UTC).
      Assert.Equal("133536744000000000", new ToFileTimeFormatter().Format("2024-02-29T10:00:00Z", new string[0]));
      string back = new FileTimeFormatter().Format("133536744000000000", new[] { "file" });
      Assert.Equal("133536744000000000", back);
      long now = long.Parse(new FileTimeFormatter2().Format("", new string[0]));
      Assert.InRange(now, System.DateTime.UtcNow.AddMinutes(-5).ToFileTimeUtc(), System.DateTime.UtcNow.AddMinutes(5).ToFileTimeUtc());
      // RFC 1123 is written in UTC, whatever the machine's zone.
      var local = new System.DateTime(2024, 2, 29, 10, 0, 0, System.DateTimeKind.Local);
      Assert.Equal(local.ToUniversalTime().ToString("r"), new DateValue(local).Format("r"));
    }

    [Fact]
    public void RegisteredArrayAndEscapeFormattersRunFromAScript()
    {
      string script = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "p006b-formatters.mirorel");
      System.IO.File.WriteAllText(script,
        "<mirorel:set attr='a#1' value='3'/><mirorel:set attr='a#2' value='5'/><mirorel:set attr='a#3' value='5'/><mirorel:set attr='a#4' value='10'/>" +
        "<mirorel:set attr='x' value='a&lt;b&amp;c'/><mirorel:set attr='n' value='629104150021'/>" +
        "<mirorel:set attr='sum' value='[a | arraysum]'/><mirorel:set attr='avg' value='[a | arrayaverage]'/>" +
        "<mirorel:set attr='median' value='[a | arraymedian]'/><mirorel:set attr='mode' value='[a | arraymode]'/>" +
        "<mirorel:set attr='xml' value='[x | xmlencode]'/><mirorel:set attr='csv' value='[x | csvescape]'/>" +
        "<mirorel:set attr='check' value='[n | checksum]'/><mirorel:push/>");
      var r = Melmetro.Run(script, "-@json");
      Assert.Equal(0, r.code);
      Assert.Contains("\"sum\":\"23\"", r.output);
      Assert.Contains("\"avg\":\"5.75\"", r.output);
      Assert.Contains("\"median\":\"5\"", r.output);
      Assert.Contains("\"mode\":\"5\"", r.output);
      Assert.Contains("\"xml\":\"a&lt;b&amp;c\"", r.output);
      // The GS1 check digit of an EAN-13 body.
      Assert.Contains("\"check\":\"3\"", r.output);
    }

    [Fact]
    public void DefiniteSequenceHoldingAnIndefiniteLengthChildIsDecoded()
    {
      // A 13-byte SEQUENCE whose one extension has an indefinite length.
      byte[] ber = { 0x30, 0x0D, 0x30, 0x80, 0x06, 0x03, 0x55, 0x1D, 0x13, 0x04, 0x02, 0x30, 0x00, 0x00, 0x00 };
      var extensions = new ExtensionSet();
      extensions.Decode(ber);
      Assert.Equal(1, extensions.Children.C());
    }

    [Fact]
    public void StripHtmlRemovesTheTagsAfterAStrayGreaterThan()
    {
      Assert.Equal("a > b x", new StripHtmlFormatter().Format("a > b <b>x</b>", new string[0]));
    }

    [Fact]
    public void MedianOfNoValuesIsZero()
    {
      Assert.Equal("0", new ArrayMedianFormatter().Format(new string[0], new string[0]));
    }

    [Fact]
    public void SchemaCacheFindsATableMissingEarlierOnceItsListExpiresAndLoadsAgain()
    {
      var cache = new SchemaCache(new EvdeFen.Sql.SchemaInfo("cat", "sch", null), null);
      // The first lookup of t1 finds nothing: it is remembered as missing.
      cache.LoadTables("t1", new EvdeFen.Sql.TableInfo[0]);
      Assert.Equal(0, cache.GetTables("t1", 60).GetCount());
      System.Threading.Thread.Sleep(20);
      cache.Expire(0);
      // t1 has been made since; the next load of the whole list holds it.
      cache.MarkTablesState(null);
      cache.LoadTables(null, new[] { new EvdeFen.Sql.TableInfo("cat", "sch", "t1", "TABLE", null, null, false, null) });
      Assert.Equal(1, cache.GetTables("t1", 60).GetCount());
    }

    [Fact]
    public void ParserReadsTheCacheControlStatements()
    {
      var kill = EvdeFen.Sql.SqlParser.Parse("KILL QUERY 'q-17'");
      Assert.Equal("q-17", kill.GetKill().GetQueryId());
      Assert.Null(kill.GetSelect());
      // KILL wants QUERY before the id.
      var bad = EvdeFen.Sql.SqlParser.Parse("KILL 'q-17'");
      Assert.Null(bad.GetStatement());
      Assert.Contains("'QUERY' expected", bad.GetFailedParseException().Message);

      var memory = EvdeFen.Sql.SqlParser.Parse("MEMORYQUERY people 'SELECT id FROM people WHERE name = ''Ann'''");
      Assert.Equal("people", memory.GetMemoryQuery().GetTableName());
      Assert.Equal("SELECT id FROM people WHERE name = 'Ann'", memory.GetMemoryQuery().GetQuery());
      Assert.Equal("SELECT * FROM asys_tables", EvdeFen.Sql.SqlParser.Parse("METAQUERY 'SELECT * FROM asys_tables';").GetMetaQuery().GetQuery());

      // A bare RESET is the statement, not a procedure of that name; only SCHEMA CACHE resets the schema cache.
      var reset = EvdeFen.Sql.SqlParser.Parse("RESET");
      Assert.Equal(EvdeFen.Sql.StatementType.RESET, reset.GetStatementType());
      Assert.False(reset.IsStoredProcedure());
      Assert.False(reset.GetReset().GetResetSchemaCache());
      Assert.True(EvdeFen.Sql.SqlParser.Parse("reset schema cache").GetReset().GetResetSchemaCache());
      Assert.False(EvdeFen.Sql.SqlParser.Parse("RESET QUERY CACHE").GetReset().GetResetSchemaCache());

      string gram = "  <sync><before><t id='1'/></before><after><t id='1' name='x'/></after></sync>";
      Assert.Equal(gram, EvdeFen.Sql.SqlParser.Parse(gram).GetXml().GetXmlString());
      // Its ';' (in entities) don't split it into statements.
      string amp = "<sync><after><t id='1'>a&amp;b</t></after></sync>";
      Assert.Equal(amp, Assert.Single(EvdeFen.Sql.SqlParser.ParseAll(amp)).GetXml().GetXmlString());
    }

    /// <summary>The settings a data access is opened with (the connection's own catalog calls are not used here).</summary>
    private class SettingsConnection : EvdeFen.Sql.IDataConnection
    {
      private readonly Asn1Codec.TypedList<string> names = new Asn1Codec.TypedList<string>();
      private readonly System.Collections.Generic.Dictionary<string, string> values = new System.Collections.Generic.Dictionary<string, string>();
      public SettingsConnection(string provider, string conn) { SetConnectionProperty("providername", provider); SetConnectionProperty("connectionstring", conn); }
      public string GetCatalogName() { return null; }
      public string GetSchemaName() { return null; }
      public EvdeFen.Sql.TableInfo[] GetTables(string c, string s, string t) { return null; }
      public EvdeFen.Sql.TableInfo[] GetViews(string c, string s, string t) { return null; }
      public EvdeFen.Sql.ColumnInfo[] GetColumns(string c, string s, string t) { return null; }
      public EvdeFen.Sql.SpInfo[] GetProcedures(string c, string s, string p) { return null; }
      public EvdeFen.Sql.SpParameterInfo[] GetProcedureParameters(string c, string s, string p) { return null; }
      public Asn1Codec.TypedList<string> ListConnectionPropertyNames() { return names; }
      public string GetConnectionProperty(string name) { string v; return values.TryGetValue(name, out v) ? v : null; }
      public void SetConnectionProperty(string name, string value) { if (!values.ContainsKey(name)) names.Add(name); values[name] = value; }
      public EvdeFen.Sql.IFunctionResolver GetFunctionResolver() { return null; }
      public void RegisterFunction(EvdeFen.Sql.IFunction function) { }
      public EvdeFen.Sql.IFunction ResolveFunction(string name) { return null; }
      public EvdeFen.Sql.ILogger GetLogger() { return null; }
    }

    [Fact]
    public void DataAccessProxyForgetsAnEarlierOracleOwnerWhenSetToPostgreSql()
    {
      var proxy = new dbops.RealDbDataAccessProxy();
      proxy.SetConnection(new SettingsConnection("Oracle.DataAccess.Client", "User Id=scott;Password=tiger;Data Source=orcl"));
      proxy.SetConnection(new SettingsConnection("Npgsql", "Host=127.0.0.1;Port=5432;Database=melmetro_test;UserName=melmetro;Password=melmetro-pw;"));
      proxy.Connect();
      try
      {
        proxy.ExecuteQuery(new EvdeFen.Sql.SQLQuery(EvdeFen.Sql.SqlParser.Parse("CREATE TABLE IF NOT EXISTS proxy_owner_t (id INT)"), 1), new EvdeFen.Sql.QueryParameterCollection(), 0);
        // With no schema asked, the table is looked for in PostgreSQL's own schemas, not in the Oracle owner's.
        Assert.Single(proxy.GetColumns(null, null, "proxy_owner_t"));
      }
      finally { proxy.Disconnect(); }
    }

    [Fact]
    public void DataAccessProxySendsResetToMariaDbAndAnswersItItselfForPostgreSql()
    {
      var statement = EvdeFen.Sql.SqlParser.Parse("RESET QUERY CACHE");
      var maria = new dbops.RealDbDataAccessProxy();
      maria.SetConnection(new SettingsConnection("MySql.Data.MySqlClient", "Server=127.0.0.1;Port=3306;Database=melmetro_test;User ID=melmetro;Password=melmetro-pw;"));
      maria.Connect();
      var pg = new dbops.RealDbDataAccessProxy();
      pg.SetConnection(new SettingsConnection("Npgsql", "Host=127.0.0.1;Port=5432;Database=melmetro_test;UserName=melmetro;Password=melmetro-pw;"));
      pg.Connect();
      try
      {
        // MariaDB gets the statement: its answer is the server's own (the test user may not reload caches).
        var refused = Assert.ThrowsAny<System.Exception>(() => maria.ExecuteQuery(new EvdeFen.Sql.SQLQuery(statement, 1), new EvdeFen.Sql.QueryParameterCollection(), 0));
        Assert.Contains("RELOAD", refused.Message);
        // PostgreSQL, which has no such statement, is not sent it: the proxy answers no rows changed.
        var rs = pg.ExecuteQuery(new EvdeFen.Sql.SQLQuery(statement, 1), new EvdeFen.Sql.QueryParameterCollection(), 0);
        Assert.IsType<dbops.RealDbUpdateResultSet>(rs);
        Assert.Equal(0, rs.GetRowsAffected());
      }
      finally { maria.Disconnect(); pg.Disconnect(); }
    }

    /// <summary>The JSON functions run here, every other function on the source.</summary>
    private class LocalJsonFunctions : EvdeFen.Sql.IFunctionResolver
    {
      public EvdeFen.Sql.IFunction ResolveFunction(string name) { return null; }
      public EvdeFen.Sql.IFunction GetRegisteredFunction(string name) { return null; }
      public void Register(EvdeFen.Sql.IFunction function) { }
      public bool IsServerSideFunction(string source, string name) { return !name.StartsWith("JSON_", System.StringComparison.OrdinalIgnoreCase); }
    }

    [Fact]
    public void FunctionAliasModifierAsksTheSourceOnlyForWhatItsLocalFunctionsNeed()
    {
      var options = new EvdeFen.Sql.DbOption(new EvdeFen.Sql.DbOptionBuilder());
      var parser = EvdeFen.Sql.SqlParser.Parse("SELECT id, JSON_EXTRACT(doc, '$.a') AS a, UPPER(name) AS n, 5 AS five FROM people ORDER BY n");
      Assert.True(new FunctionAliasModifier(parser, new LocalJsonFunctions(), options).Modify(parser));
      // The local JSON function leaves the column it reads; the source's own function stays; the
      // constant is left to this side; ORDER BY's alias becomes the function it names.
      var columns = parser.GetStatement().GetColumns();
      Assert.Equal(new[] { "id", "doc", "n" }, columns.Select(c => c.HasAlias() ? c.GetAlias() : c.GetColumnName()).ToArray());
      Assert.IsType<EvdeFen.Sql.SqlFormulaColumn>(columns.Get(2));
      Assert.Same(columns.Get(2), parser.GetSelect().GetOrderBy().Get(0).GetExpr());
      // ORDER BY writes the function itself: an alias has no place there.
      Assert.EndsWith(" ORDER BY UPPER(name) ASC", parser.GetStatement().ToSql());

      // A select list left empty gets a constant column, so the query stays valid.
      var only = EvdeFen.Sql.SqlParser.Parse("SELECT JSON_EXTRACT('{}', '$.a') AS a FROM people");
      new FunctionAliasModifier(only, new LocalJsonFunctions(), options).Modify(only);
      Assert.Equal("SELECT 1 AS COLUMN0 FROM people", only.GetStatement().ToSql());
    }

    private static EvdeFen.Sql.ColumnInfo Column(int ordinal, string name, bool isKey)
    {
      return new EvdeFen.Sql.ColumnInfo(ordinal, name, null, null, "t", "t", name, name, 4, 10, 0, 0, "int",
        false, false, false, true, false, isKey, false, null, null, null);
    }

    [Fact]
    public void KeyColumnValidatorKeepsOnlyTheKeyComparisonsOfTheWhereClause()
    {
      var columns = new Asn1Codec.TypedHashtable<string, Asn1Codec.ColumnInfoCollection>();
      columns.Put("t", new Asn1Codec.ColumnInfoCollection(new[] {
        Column(0, "id", true), Column(1, "name", false), Column(2, "a", false) }));
      var parser = EvdeFen.Sql.SqlParser.Parse("UPDATE t SET a = 1 WHERE id = 5 AND name = 'x'");
      Assert.True(new Asn1Codec.KeyColumnValidator(columns, new EvdeFen.Sql.SqlTable("t"), true).Modify(parser));
      // The comparison on the non-key column goes, and the AND with it; the SET list stays.
      Assert.Equal("UPDATE t SET a = 1 WHERE id = 5", parser.GetStatement().ToSql());

      // With no key compared, the WHERE clause goes altogether.
      var noKey = EvdeFen.Sql.SqlParser.Parse("UPDATE t SET a = 1 WHERE name = 'x' OR a = 2");
      new Asn1Codec.KeyColumnValidator(columns, new EvdeFen.Sql.SqlTable("t"), true).Modify(noKey);
      Assert.Null(noKey.GetStatement().GetCriteria());
    }

    /// <summary>An API server connection over the table scripts of a new, empty folder.</summary>
    private static Asn1Codec.PooledConnection ScriptConnection()
    {
      string folder = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "p006b-" + System.Guid.NewGuid().ToString("N"));
      System.IO.Directory.CreateDirectory(folder);
      var connection = new Asn1Codec.PooledConnection("APIServer");
      connection.SetConnectionProperty("Location", folder);
      return connection;
    }

    private static EvdeFen.Sql.IResultSet Query(Asn1Codec.ApiServerConnectionBase connection, int commandType, string sql, params EvdeFen.Sql.QueryParameter[] parameters)
    {
      var collection = new EvdeFen.Sql.QueryParameterCollection();
      foreach (var parameter in parameters) collection.Add(parameter);
      return connection.CreateDataContext().CreateStatement(connection, commandType, sql).ExecuteQuery2(collection);
    }

    [Fact]
    public void DualTableGivesOneRowWhoseDummyIsX()
    {
      var connection = ScriptConnection();
      connection.SetConnectionProperty("IncludeDualTable", "true");
      Assert.IsType<Asn1Codec.DualTableStatement>(connection.CreateDataContext().CreateStatement(connection, 1, "SELECT * FROM DUAL"));
      var rows = Query(connection, 1, "SELECT * FROM dual");
      Assert.Equal("DUMMY", rows.GetMetadata()[0].GetColumnName());
      Assert.True(rows.Next());
      Assert.Equal("X", rows.GetValue(0));
      Assert.False(rows.Next());
      // Functions and operations are evaluated over that row.
      var values = Query(connection, 1, "SELECT LOWER(DUMMY) AS d, 1 + 1 AS two FROM dual");
      Assert.True(values.Next());
      Assert.Equal("x", values.GetValue(0));
      Assert.Equal("2", System.Convert.ToString(values.GetValue(1), System.Globalization.CultureInfo.InvariantCulture));
    }

    [Fact]
    public void SubQueryInFromGetsAQueryStatementWithTheDualTableOn()
    {
      // A sub-query in FROM gives the statement a table without a name.
      var connection = ScriptConnection();
      connection.SetConnectionProperty("IncludeDualTable", "true");
      Assert.IsType<Asn1Codec.StandardStatement>(connection.CreateDataContext().CreateStatement(connection, 1, "SELECT t.a FROM (SELECT 'x' AS a) t"));
    }

    [Fact]
    public void SystemTablesAreQueriedThroughTheQueryEngine()
    {
      var connection = ScriptConnection();
      connection.OpenConnection();
      try
      {
        Assert.IsType<Asn1Codec.UserTableSelectStatement>(connection.CreateDataContext().CreateStatement(connection, 1, "SELECT * FROM sys_sqlinfo"));
        // The engine filters the metadata rows by the WHERE clause...
        var quote = Query(connection, 1, "SELECT VALUE FROM sys_sqlinfo WHERE NAME = 'IDENTIFIER_QUOTE_OPEN_CHAR'");
        Assert.True(quote.Next());
        Assert.Equal("[", quote.GetValue(0));
        Assert.False(quote.Next());
        // ...and sorts them by ORDER BY.
        var names = Query(connection, 1, "SELECT NAME FROM sys_sqlinfo WHERE NAME LIKE 'IDENTIFIER%' ORDER BY NAME DESC");
        var read = new System.Collections.Generic.List<object>();
        while (names.Next()) read.Add(names.GetValue(0));
        Assert.Equal(new object[] { "IDENTIFIER_QUOTE_OPEN_CHAR", "IDENTIFIER_QUOTE_CLOSE_CHAR", "IDENTIFIER_PATTERN" }, read.ToArray());
      }
      finally
      {
        connection.CloseConnection();
      }
    }

    [Fact]
    public void CountIsEvaluatedByTheQueryEngineForEachGroup()
    {
      var connection = ScriptConnection();
      connection.OpenConnection();
      try
      {
        // The aggregates are the engine's own: they need no allowcustomfunctions, and COUNT gives
        // one row for each group, not one for each row read.
        var counts = Query(connection, 1, "SELECT NAME, COUNT(*) FROM sys_sqlinfo WHERE NAME LIKE 'IDENTIFIER%' GROUP BY NAME ORDER BY NAME");
        var read = new System.Collections.Generic.List<string>();
        while (counts.Next()) read.Add(counts.GetValue(0) + "=" + System.Convert.ToString(counts.GetValue(1), System.Globalization.CultureInfo.InvariantCulture));
        Assert.Equal(new[] { "IDENTIFIER_PATTERN=1", "IDENTIFIER_QUOTE_CLOSE_CHAR=1", "IDENTIFIER_QUOTE_OPEN_CHAR=1" }, read.ToArray());
        var total = Query(connection, 1, "SELECT COUNT(*) FROM sys_sqlinfo WHERE NAME LIKE 'IDENTIFIER%'");
        Assert.True(total.Next());
        Assert.Equal("3", System.Convert.ToString(total.GetValue(0), System.Globalization.CultureInfo.InvariantCulture));
        Assert.False(total.Next());
      }
      finally
      {
        connection.CloseConnection();
      }
    }

    [Fact]
    public void ScriptTableRowsAreFilteredSortedAndCountedByTheQueryEngine()
    {
      var connection = ScriptConnection();
      System.Func<string, string, string> planet = (name, moons) =>
        "<mirorel:set attr=\"name\" value=\"" + name + "\"/><mirorel:set attr=\"moons\" value=\"" + moons + "\"/><mirorel:push/>";
      System.IO.File.WriteAllText(System.IO.Path.Combine(connection.GetConnectionProperty("Location"), "planets.rsd"),
        "<mirorel:script xmlns:mirorel=\"http://www.melmetro.com/ns?BeldeVio/v2/\" xmlns:xs=\"http://www.w3.org/2001/XMLSchema\">\n" +
        "<mirorel:info title=\"planets\"><attr name=\"name\" xs:type=\"string\" key=\"true\"/><attr name=\"moons\" xs:type=\"int\"/></mirorel:info>\n" +
        "<mirorel:script method=\"GET\">" + planet("Earth", "1") + planet("Mars", "2") + planet("Venus", "0") + planet("Jupiter", "95") + "</mirorel:script>\n</mirorel:script>\n");
      connection.OpenConnection();
      try
      {
        // The script pushes its rows in its own order; the engine applies WHERE and ORDER BY...
        var rows = Query(connection, 1, "SELECT name FROM planets WHERE moons > 1 ORDER BY moons DESC");
        var read = new System.Collections.Generic.List<object>();
        while (rows.Next()) read.Add(rows.GetValue(0));
        Assert.Equal(new object[] { "Jupiter", "Mars" }, read.ToArray());
        // ...and the aggregates.
        var total = Query(connection, 1, "SELECT COUNT(*) FROM planets WHERE moons > 0");
        Assert.True(total.Next());
        Assert.Equal("3", System.Convert.ToString(total.GetValue(0), System.Globalization.CultureInfo.InvariantCulture));
        Assert.False(total.Next());
      }
      finally
      {
        connection.CloseConnection();
      }
    }

    [Fact]
    public void SystemTablesListTheScriptsOfTheLocation()
    {
      var connection = ScriptConnection();
      string folder = connection.GetConnectionProperty("Location");
      System.Func<string, string, string> script = (title, blocks) =>
        "<mirorel:script xmlns:mirorel=\"http://www.melmetro.com/ns?BeldeVio/v2/\" xmlns:xs=\"http://www.w3.org/2001/XMLSchema\">\n" +
        "<mirorel:info title=\"" + title + "\"><attr name=\"id\" xs:type=\"int\" key=\"true\"/></mirorel:info>\n" + blocks + "</mirorel:script>\n";
      string get = "<mirorel:script method=\"GET\"><mirorel:push/></mirorel:script>\n";
      System.IO.File.WriteAllText(System.IO.Path.Combine(folder, "people.rsd"), script("people", get + "<mirorel:script method=\"POST\"><mirorel:push/></mirorel:script>\n"));
      System.IO.File.WriteAllText(System.IO.Path.Combine(folder, "notes.rsd"), script("notes", get));
      connection.OpenConnection();
      try
      {
        // The tables are the scripts in the Location itself (not its parent folder), named after
        // the file; a script that only answers GET is a view.
        var tables = Query(connection, 1, "SELECT TableName FROM sys_tables");
        Assert.True(tables.Next());
        Assert.Equal("people", tables.GetValue(0));
        Assert.False(tables.Next());
        var views = Query(connection, 1, "SELECT TableName FROM sys_views");
        Assert.True(views.Next());
        Assert.Equal("notes", views.GetValue(0));
        Assert.False(views.Next());
      }
      finally
      {
        connection.CloseConnection();
      }
    }

    [Fact]
    public void ExecArgumentNamingAParameterNotGivenIsRefused()
    {
      var connection = ScriptConnection();
      var statement = connection.CreateDataContext().CreateStatement(connection, 1, "EXEC count_older @min_age = @age");
      Assert.IsType<Asn1Codec.IndexFinder>(statement);
      var error = Assert.Throws<MIRORELException>(() => statement.ExecuteQuery2(new EvdeFen.Sql.QueryParameterCollection()));
      Assert.Contains("Unable to bind the parameter: min_age.", error.Message);
    }

    [Fact]
    public void StatementModifierWritesNumbersOfDecimalColumnsInTheConnectionsCulture()
    {
      var culture = System.Threading.Thread.CurrentThread.CurrentCulture;
      System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
      var connection = ScriptConnection();
      System.IO.File.WriteAllText(System.IO.Path.Combine(connection.GetConnectionProperty("Location"), "goods.rsd"),
        "<mirorel:script xmlns:mirorel=\"http://www.melmetro.com/ns?BeldeVio/v2/\" xmlns:xs=\"http://www.w3.org/2001/XMLSchema\">\n" +
        "<mirorel:info title=\"goods\"><attr name=\"id\" xs:type=\"int\" key=\"true\"/><attr name=\"price\" xs:type=\"double\"/>" +
        "<attr name=\"amount\" xs:type=\"decimal\"/><attr name=\"code\" xs:type=\"string\"/></mirorel:info>\n" +
        "<mirorel:script method=\"GET\"><mirorel:push/></mirorel:script>\n</mirorel:script>\n");
      try
      {
        connection.OpenConnection();
        System.Func<string, string> modified = sql =>
        {
          var parser = EvdeFen.Sql.SqlParser.Parse(sql);
          new Asn1Codec.StatementModifier(connection).Modify(parser);
          return parser.GetStatement().ToSql();
        };
        // Double and decimal columns take the culture's decimal comma, on either side of a
        // comparison and in the values an UPDATE or INSERT gives them...
        Assert.Equal("SELECT id FROM goods WHERE price = 1,5", modified("SELECT id FROM goods WHERE price = 1.5"));
        Assert.Equal("SELECT id FROM goods WHERE 2,25 < amount", modified("SELECT id FROM goods WHERE 2.25 < amount"));
        Assert.Equal("UPDATE goods SET price = 3,75 WHERE id = 1", modified("UPDATE goods SET price = 3.75 WHERE id = 1"));
        // ...while integer and string columns keep the number as written.
        Assert.Equal("SELECT id FROM goods WHERE id = 1.5", modified("SELECT id FROM goods WHERE id = 1.5"));
        Assert.Equal("SELECT id FROM goods WHERE code = 2.5", modified("SELECT id FROM goods WHERE code = 2.5"));
      }
      finally
      {
        System.Threading.Thread.CurrentThread.CurrentCulture = culture;
        connection.CloseConnection();
      }
    }

    [Fact]
    public void ProcedureCallIsRefusedOnAReadOnlyConnection()
    {
      var connection = ScriptConnection();
      connection.SetConnectionProperty("readonly", "true");
      var call = connection.CreateDataContext().CreateStatement(connection, 4, "count_older");
      Assert.IsType<Asn1Codec.StoredProcedureStatement>(call);
      var error = Assert.Throws<MIRORELException>(() => call.ExecuteQuery2(new EvdeFen.Sql.QueryParameterCollection()));
      Assert.Contains("The read-only data source supports only SELECT queries.", error.Message);
    }

    [Fact]
    public void SelectWithoutATableAnswersOneRowOfItsValues()
    {
      var connection = ScriptConnection();
      connection.SetConnectionProperty("IncludeDualTable", "true");
      connection.OpenConnection();
      try
      {
        var rows = Query(connection, 1, "SELECT 'a' AS x, 2 AS y");
        Assert.Equal(new[] { "x", "y" }, new[] { rows.GetMetadata()[0].GetColumnName(), rows.GetMetadata()[1].GetColumnName() });
        Assert.True(rows.Next());
        Assert.Equal("a", rows.GetValue(0));
        Assert.Equal("2", System.Convert.ToString(rows.GetValue(1), System.Globalization.CultureInfo.InvariantCulture));
        Assert.False(rows.Next());
      }
      finally
      {
        connection.CloseConnection();
      }
    }

    [Fact]
    public void TableColumnsListTheAttrsOfATablesScript()
    {
      var connection = ScriptConnection();
      System.Func<string, string, string> script = (title, attrs) =>
        "<mirorel:script xmlns:mirorel=\"http://www.melmetro.com/ns?BeldeVio/v2/\" xmlns:xs=\"http://www.w3.org/2001/XMLSchema\">\n" +
        "<mirorel:info title=\"" + title + "\">" + attrs + "</mirorel:info>\n" +
        "<mirorel:script method=\"GET\"><mirorel:push/></mirorel:script>\n<mirorel:script method=\"POST\"><mirorel:push/></mirorel:script>\n</mirorel:script>\n";
      string folder = connection.GetConnectionProperty("Location");
      System.IO.File.WriteAllText(System.IO.Path.Combine(folder, "people.rsd"), script("people",
        "<attr name=\"id\" xs:type=\"int\" key=\"true\"/><attr name=\"name\" xs:type=\"string\"/>"));
      System.IO.File.WriteAllText(System.IO.Path.Combine(folder, "notes.rsd"), script("notes", "<attr name=\"text\" xs:type=\"string\"/>"));
      connection.OpenConnection();
      try
      {
        // The columns are the attrs of the table's script, narrowed to the table the WHERE names.
        var columns = Query(connection, 1, "SELECT ColumnName, IsKey FROM sys_tablecolumns WHERE TableName = 'people'");
        var read = new System.Collections.Generic.List<string>();
        while (columns.Next()) read.Add(columns.GetValue(0) + "=" + columns.GetValue(1));
        Assert.Equal(new[] { "id=True", "name=False" }, read.ToArray());
      }
      finally
      {
        connection.CloseConnection();
      }
    }

    /// <summary>
    /// A MySQL server on a loopback port that offers TLS with a self-signed certificate: it sends
    /// its greeting, takes the client's TLS request, starts TLS and answers a login packet with an
    /// error. The provider's data access connects to it with useSSL and the given SSLServerCert
    /// (none when null); the result is whether the login came and the client's error.
    /// </summary>
    private static System.Tuple<bool, string> ConnectOverTls(string serverCert)
    {
      var certificate = new System.Security.Cryptography.X509Certificates.X509Certificate2(
        Asn1Codec.CertificateKeyExtractor.BuildPfx("CN=localhost", 3, "pw", 0, 30, null, null, null, 2048, "SHA256"), "pw");
      var listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
      listener.Start();
      bool login = false;
      var server = new System.Threading.Thread(() =>
      {
        try
        {
          using (var client = listener.AcceptTcpClient())
          {
            var stream = client.GetStream();
            stream.ReadTimeout = 10000;
            // Protocol 10, version, thread id, 8 scramble bytes, filler, capabilities 0xFFFF (TLS
            // 0x800 among them), charset, status, upper capabilities 0x0008 (plugin name), scramble
            // length 21, 10 reserved bytes, 12 scramble bytes and their terminator, plugin name.
            var body = new System.Collections.Generic.List<byte> { 10 };
            body.AddRange(System.Text.Encoding.ASCII.GetBytes("5.5.5-test\0"));
            body.AddRange(new byte[] { 1, 0, 0, 0, 1, 2, 3, 4, 5, 6, 7, 8, 0, 0xFF, 0xFF, 33, 2, 0, 8, 0, 21 });
            body.AddRange(new byte[10]);
            body.AddRange(new byte[] { 9, 10, 11, 12, 13, 14, 15, 16, 17, 18, 19, 20, 0 });
            body.AddRange(System.Text.Encoding.ASCII.GetBytes("mysql_native_password\0"));
            stream.Write(new byte[] { (byte)body.Count, 0, 0, 0 }, 0, 4);
            stream.Write(body.ToArray(), 0, body.Count);
            // The TLS request: a 4-byte header and 32 bytes of flags, packet size and charset.
            new System.IO.BinaryReader(stream).ReadBytes(36);
            var ssl = new System.Net.Security.SslStream(stream, false);
            ssl.AuthenticateAsServer(certificate, false, System.Security.Authentication.SslProtocols.Tls | System.Security.Authentication.SslProtocols.Tls11 | System.Security.Authentication.SslProtocols.Tls12, false);
            login = ssl.Read(new byte[4096], 0, 4096) > 0;
            // An error packet: marker 0xFF, code 1045, SQL state 28000 and the message.
            var error = new System.Collections.Generic.List<byte> { 0xFF, 0x15, 0x04 };
            error.AddRange(System.Text.Encoding.ASCII.GetBytes("#28000No login here"));
            ssl.Write(new byte[] { (byte)error.Count, 0, 0, 3 }, 0, 4);
            ssl.Write(error.ToArray(), 0, error.Count);
            ssl.Flush();
            client.Client.Receive(new byte[16]);
          }
        }
        catch (System.Exception)
        {
        }
      });
      server.Start();
      var connection = new Asn1Codec.PooledConnection("MySQL");
      connection.SetConnectionProperty("server", "127.0.0.1");
      connection.SetConnectionProperty("port", ((System.Net.IPEndPoint)listener.LocalEndpoint).Port.ToString());
      connection.SetConnectionProperty("user", "someone");
      connection.SetConnectionProperty("password", "secret");
      connection.SetConnectionProperty("timeout", "10");
      connection.SetConnectionProperty("useSSL", "true");
      if (serverCert != null) connection.SetConnectionProperty("SSLServerCert", serverCert);
      var access = new MySqlDataAccess();
      access.SetConnection(connection);
      try
      {
        System.Exception error = Record.Exception(() => access.Connect());
        Assert.True(server.Join(20000));
        return System.Tuple.Create(login, error == null ? null : error.Message);
      }
      finally
      {
        listener.Stop();
      }
    }

    [Fact]
    public void MySqlLoginOverTlsGoesOnlyToATrustedOrAcceptedServerCertificate()
    {
      // Without SSLServerCert the system's verdict holds: the self-signed certificate is refused
      // and the login never leaves the client.
      var refused = ConnectOverTls(null);
      Assert.False(refused.Item1);
      Assert.Contains("SSL handshake failed", refused.Item2);
      // SSLServerCert=* accepts any certificate, so the login reaches the server.
      var accepted = ConnectOverTls("*");
      Assert.True(accepted.Item1);
      Assert.Contains("No login here", accepted.Item2);
    }
  }
}
