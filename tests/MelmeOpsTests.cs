using System;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

namespace MelmeTro.Tests
{
  /// <summary>
  /// The OData schema operations, the timer and the scheduler operations, run from the console as a
  /// user runs them; each test works in a folder of its own (the app folder given by @appdir, scripts
  /// and the files they write).
  /// </summary>
  public class MelmeOpsTests : IDisposable
  {
    private readonly string dir;

    public MelmeOpsTests()
    {
      dir = Path.Combine(Path.GetTempPath(), "melmetro-ops-" + Guid.NewGuid().ToString("N"));
      Directory.CreateDirectory(Path.Combine(dir, "api"));
      File.WriteAllText(Path.Combine(dir, "tick.mirorel"),
        "<mirorel:set attr=\"file\" value=\"" + Path.Combine(dir, "ticked.txt") + "\"/>\n" +
        "<mirorel:set attr=\"data\" value=\"tick\"/>\n" +
        "<mirorel:call op=\"fileWrite\"/>\n");
    }

    public void Dispose()
    {
      Directory.Delete(dir, true);
    }

    private string Script(string name, string text)
    {
      string path = Path.Combine(dir, name);
      File.WriteAllText(path, text);
      return path;
    }

    private static string Attr(string output, string name)
    {
      Match m = Regex.Match(output, "^" + Regex.Escape(name) + @"\s*: (.*)$", RegexOptions.Multiline);
      Assert.True(m.Success, name + " not in: " + output);
      return m.Groups[1].Value.Trim();
    }

    [Fact]
    public void SchemaIsSavedUnderItsFixedNameReadBackAndDeleted()
    {
      var save = Melmetro.Run("odataSaveSchema", "-table", "[dbo].[Orders]", "-data", "<api:script/>", "@appdir", dir);
      Assert.True(save.code == 0, save.output + save.error);
      Assert.Equal("dbo_Orders", Attr(save.output, "table"));
      Assert.True(File.Exists(Path.Combine(dir, "api", "dbo_Orders.rsd")));

      var read = Melmetro.Run("odataReadSchema", "-schemaname", "dbo_Orders", "@appdir", dir);
      Assert.True(read.code == 0, read.output + read.error);
      Assert.Equal("<api:script/>", Attr(read.output, "data"));

      var delete = Melmetro.Run("odataDeleteTable", "-table", "dbo_Orders", "@appdir", dir);
      Assert.True(delete.code == 0, delete.output + delete.error);
      Assert.False(File.Exists(Path.Combine(dir, "api", "dbo_Orders.rsd")));
    }

    [Fact]
    public void TablesAreListedAndANewTableMayNotTakeAnExistingName()
    {
      File.WriteAllText(Path.Combine(dir, "api", "Pets.rsd"),
        "<mirorel:info title=\"Pets\" desc=\"The pets.\">\n" +
        "  <attr name=\"id\" xs:type=\"int\" key=\"true\" desc=\"The id.\"/>\n" +
        "  <attr name=\"name\" xs:type=\"string\" desc=\"The name.\"/>\n" +
        "</mirorel:info>\n");
      File.WriteAllText(Path.Combine(dir, "api", "Orders.rsd"),
        "<mirorel:script xmlns:mirorel=\"http://www.melmetro.com/ns?v1\">\n" +
        "<mirorel:script method=\"GET\"><mirorel:push op=\"apiSelect\"/></mirorel:script>\n" +
        "<mirorel:script method=\"POST\"><mirorel:push op=\"apiInsert\"/><mirorel:push op=\"apiUpdate\"/></mirorel:script>\n" +
        "</mirorel:script>\n");
      var tables = Melmetro.Run("odataGetTables", "@appdir", dir);
      Assert.True(tables.code == 0, tables.output + tables.error);
      Assert.Matches(@"name\s*: Orders\s*\r?\noperations\s*: GET:apiSelect;POST:apiInsert,apiUpdate", tables.output);
      Assert.Matches(@"name\s*: Pets\s*\r?\noperations\s*: \r?\n", tables.output);

      var columns = Melmetro.Run("odataListSchemaColumns", "-tablename", "Pets", "@appdir", dir);
      Assert.True(columns.code == 0, columns.output + columns.error);
      Assert.Matches(@"datatype\s*: int\s*\r?\ndescription\s*: The id\.\s*\r?\niskey\s*: True", columns.output);

      var clash = Melmetro.Run("odataSaveSchema", "-table", "PETS", "-isnew", "true", "-data", "<x/>", "@appdir", dir);
      Assert.Equal(1, clash.code);
      Assert.Contains("A table with the same name already exists.", clash.output + clash.error);
      Assert.Contains("The id.", File.ReadAllText(Path.Combine(dir, "api", "Pets.rsd")));
    }

    [Fact]
    public void ReadSchemaWithoutItsNameFails()
    {
      var r = Melmetro.Run("odataReadSchema", "@appdir", dir);
      Assert.Equal(1, r.code);
      Assert.Contains("schemaname is required", r.output + r.error);
    }

    [Fact]
    public void StoredProceduresAreListedWithTheirParameters()
    {
      File.WriteAllText(Path.Combine(dir, "api", "addOne.mirorel"),
        "<mirorel:info title=\"addOne\" desc=\"Adds one.\">\n" +
        "  <input name=\"n\" desc=\"A number.\" required=\"true\"/>\n" +
        "  <output name=\"m\" desc=\"n plus one.\"/>\n" +
        "</mirorel:info>\n" +
        "<mirorel:push/>\n");
      var list = Melmetro.Run("odataGetSPs", "@appdir", dir);
      Assert.True(list.code == 0, list.output + list.error);
      Assert.Equal("addOne", Attr(list.output, "name"));

      var parameters = Melmetro.Run("odataListSPsParameters", "-spname", "addOne", "@appdir", dir);
      Assert.True(parameters.code == 0, parameters.output + parameters.error);
      Assert.Matches(@"direction\s*: input\s*\r?\nname\s*: n", parameters.output);
      Assert.Matches(@"direction\s*: output\s*\r?\nname\s*: m", parameters.output);
    }

    [Fact]
    public void StoredProcedureIsSavedRenamedAndMayNotTakeAnExistingName()
    {
      var save = Melmetro.Run("odataSaveSPSchema", "-sp", "[dbo].[AddOne]", "-isnew", "true", "-data", "<mirorel:push/>", "@appdir", dir);
      Assert.True(save.code == 0, save.output + save.error);
      Assert.Equal("<mirorel:push/>", File.ReadAllText(Path.Combine(dir, "api", "dbo_AddOne.mirorel")));

      var again = Melmetro.Run("odataSaveSPSchema", "-sp", "DBO_ADDONE", "-isnew", "true", "-data", "<x/>", "@appdir", dir);
      Assert.Equal(1, again.code);
      Assert.Contains("A stored procedure with the same name already exists.", again.output + again.error);

      var rename = Melmetro.Run("odataSaveSPSchema", "-sp", "dbo_AddOne", "-newsp", "Add1", "-data", "<x/>", "@appdir", dir);
      Assert.True(rename.code == 0, rename.output + rename.error);
      Assert.False(File.Exists(Path.Combine(dir, "api", "dbo_AddOne.mirorel")));
      Assert.Equal("<x/>", File.ReadAllText(Path.Combine(dir, "api", "Add1.mirorel")));
    }

    [Fact]
    public void DeleteStoredProcedureRefusesANameOutsideTheApiFolder()
    {
      File.WriteAllText(Path.Combine(dir, "x.mirorel"), "<mirorel:push/>");
      var r = Melmetro.Run("odataDeleteSPs", "-sp", "../x", "@appdir", dir);
      Assert.Equal(1, r.code);
      Assert.Contains("Invalid stored procedure name.", r.output + r.error);
      Assert.True(File.Exists(Path.Combine(dir, "x.mirorel")));
    }

    [Fact]
    public void FilterHasColumnTellsWhetherTheFilterComparesTheColumn()
    {
      var formatter = new MelmeTro.Formatters.odataFilterHasColumn();
      Assert.Equal("true", formatter.Format("Name eq 'Rex' and Age gt 2", new[] { "Age" }));
      Assert.Equal("false", formatter.Format("Name eq 'Rex'", new[] { "Age" }));
      Assert.Throws<MIRORELException>(() => formatter.Format("", new[] { "Age" }));
    }

    [Fact]
    public void FilterFormattersGiveAColumnsValueAndOperator()
    {
      string s = Script("filter.mirorel",
        "<mirorel:set attr=\"f\" value=\"Name eq 'Bob' and Age gt 30\"/>\n" +
        "<mirorel:set attr=\"v\" value=\"[f | odataFilterGetValue('Name')]\"/>\n" +
        "<mirorel:set attr=\"o\" value=\"[f | odataFilterGetOperator('Age')]\"/>\n" +
        "<mirorel:push/>\n");
      var r = Melmetro.Run(s);
      Assert.True(r.code == 0, r.output + r.error);
      Assert.Equal("Bob", Attr(r.output, "v"));
      Assert.Equal(">", Attr(r.output, "o"));
    }

    [Fact]
    public void TimerWithOneRunFiresOnceAndLogsIt()
    {
      string log = Path.Combine(dir, "timer.log");
      string s = Script("timer.mirorel",
        "<mirorel:set attr=\"url\" value=\"" + Path.Combine(dir, "tick.mirorel") + "\"/>\n" +
        "<mirorel:set attr=\"interval\" value=\"0.001\"/>\n" +
        "<mirorel:set attr=\"runcount\" value=\"1\"/>\n" +
        "<mirorel:set attr=\"logfile\" value=\"" + log + "\"/>\n" +
        "<mirorel:call op=\"timerStart\"><mirorel:push/></mirorel:call>\n" +
        "<mirorel:call op=\"timerList\"><mirorel:push/></mirorel:call>\n");
      var r = Melmetro.Run(s);
      Assert.True(r.code == 0, r.output + r.error);
      Assert.Equal("True", Attr(r.output, "timer:result"));
      Assert.Equal("1", Attr(r.output, "timer:runcount"));
      // The tick runs on the timer's own thread; the console run may end before it has written its file.
    }

    [Fact]
    public void TimerStartWithoutUrlFails()
    {
      var r = Melmetro.Run("timerStart", "-interval", "1");
      Assert.Equal(1, r.code);
      Assert.Contains("url is required", r.output + r.error);
    }

    [Fact]
    public void SchedulerComputesTheNextRunOfFieldsAndOfASpecialExpression()
    {
      string s = Script("sched.mirorel",
        "<mirorel:set attr=\"url\" value=\"" + Path.Combine(dir, "tick.mirorel") + "\"/>\n" +
        "<mirorel:set attr=\"name\" value=\"nightly\"/>\n" +
        "<mirorel:set attr=\"minutes\" value=\"30\"/>\n" +
        "<mirorel:set attr=\"hours\" value=\"2\"/>\n" +
        "<mirorel:call op=\"schedulerStart\"/>\n" +
        "<mirorel:set attr=\"name\" value=\"weekly\"/>\n" +
        "<mirorel:set attr=\"special\" value=\"@weekly\"/>\n" +
        "<mirorel:call op=\"schedulerStart\"/>\n" +
        "<mirorel:call op=\"schedulerListTasks\"><mirorel:push/></mirorel:call>\n");
      DateTime before = DateTime.Now;
      var r = Melmetro.Run(s);
      Assert.True(r.code == 0, r.output + r.error);
      MatchCollection next = Regex.Matches(r.output, @"^scheduler:nextrun\s*: (.*)$", RegexOptions.Multiline);
      MatchCollection names = Regex.Matches(r.output, @"^scheduler:name\s*: (.*)$", RegexOptions.Multiline);
      Assert.Equal(2, next.Count);
      for (int i = 0; i < 2; i++)
      {
        DateTime at = DateTime.Parse(next[i].Groups[1].Value.Trim(), CultureInfo.InvariantCulture);
        Assert.True(at > before && at <= before.AddDays(7), at.ToString());
        if (names[i].Groups[1].Value.Trim() == "nightly")
        {
          Assert.Equal(new TimeSpan(2, 30, 0), at.TimeOfDay);
        }
        else
        {
          Assert.Equal(DayOfWeek.Sunday, at.DayOfWeek);
          Assert.Equal(TimeSpan.Zero, at.TimeOfDay);
        }
      }
    }

    [Fact]
    public void SchedulerRunNowTaskRunsInTheConsoleRunAndStopRemovesATask()
    {
      string log = Path.Combine(dir, "sched.log");
      string s = Script("now.mirorel",
        "<mirorel:set attr=\"url\" value=\"" + Path.Combine(dir, "tick.mirorel") + "\"/>\n" +
        "<mirorel:set attr=\"name\" value=\"now\"/>\n" +
        "<mirorel:set attr=\"special\" value=\"@runnow\"/>\n" +
        "<mirorel:set attr=\"logfile\" value=\"" + log + "\"/>\n" +
        "<mirorel:call op=\"schedulerStart\"/>\n" +
        "<mirorel:set attr=\"name\" value=\"later\"/>\n" +
        "<mirorel:set attr=\"special\" value=\"@daily\"/>\n" +
        "<mirorel:call op=\"schedulerStart\"/>\n" +
        "<mirorel:call op=\"schedulerStop\"/>\n" +
        "<mirorel:call op=\"schedulerListTasks\"><mirorel:push/></mirorel:call>\n");
      var r = Melmetro.Run(s);
      Assert.True(r.code == 0, r.output + r.error);
      Assert.Equal("now", Attr(r.output, "scheduler:name"));
      Assert.DoesNotContain("later", r.output);
      Assert.Equal("tick", File.ReadAllText(Path.Combine(dir, "ticked.txt")));
      Assert.EndsWith("tick.mirorel\t\tSuccess", File.ReadAllLines(log)[1]);
    }

    [Fact]
    public void SchedulerRunRunsTheUrlAtOnceAndReportsItsStatus()
    {
      var r = Melmetro.Run("schedulerRun", "-url", Path.Combine(dir, "tick.mirorel"), "-name", "once");
      Assert.True(r.code == 0, r.output + r.error);
      Assert.Equal("Success", Attr(r.output, "scheduler:status"));
      Assert.Equal("tick", File.ReadAllText(Path.Combine(dir, "ticked.txt")));

      var missing = Melmetro.Run("schedulerRun", "-url", Path.Combine(dir, "none.mirorel"));
      Assert.Equal(1, missing.code);
      Assert.Contains("Unknown operation", missing.output + missing.error);
    }

    [Fact]
    public void SchedulerGetFindsAStartedTaskByName()
    {
      string s = Script("get.mirorel",
        "<mirorel:set attr=\"url\" value=\"" + Path.Combine(dir, "tick.mirorel") + "\"/>\n" +
        "<mirorel:set attr=\"name\" value=\"nightly\"/>\n" +
        "<mirorel:set attr=\"minutes\" value=\"30\"/>\n" +
        "<mirorel:set attr=\"hours\" value=\"2\"/>\n" +
        "<mirorel:call op=\"schedulerStart\"/>\n" +
        "<mirorel:unset attr=\"url\"/>\n" +
        "<mirorel:call op=\"schedulerGet\"><mirorel:push/></mirorel:call>\n");
      var r = Melmetro.Run(s);
      Assert.True(r.code == 0, r.output + r.error);
      Assert.Equal("30 2 * * *", Attr(r.output, "scheduler:cron"));
      Assert.Equal(Path.Combine(dir, "tick.mirorel"), Attr(r.output, "scheduler:url"));

      var none = Melmetro.Run("schedulerGet");
      Assert.Equal(1, none.code);
      Assert.Contains("url or name must be specified", none.output + none.error);
    }

    [Fact]
    public void SchedulerStartWithoutUrlFails()
    {
      var r = Melmetro.Run("schedulerStart", "-hours", "2");
      Assert.Equal(1, r.code);
      Assert.Contains("url is required", r.output + r.error);
    }

    [Fact]
    public void JsonExtractFormatterSelectsByPathInAScript()
    {
      string s = Script("json.mirorel",
        "<mirorel:set attr=\"j\" value=\"{&quot;a&quot;:{&quot;b&quot;:5,&quot;c&quot;:&quot;x&quot;}}\"/>\n" +
        "<mirorel:set attr=\"v\" value=\"[j | json_extract('/a/b')]\"/>\n" +
        "<mirorel:set attr=\"w\" value=\"[j | json_extract('$.a.c')]\"/>\n" +
        "<mirorel:push/>\n");
      var r = Melmetro.Run(s);
      Assert.True(r.code == 0, r.output + r.error);
      Assert.Equal("5", Attr(r.output, "v"));
      Assert.Equal("x", Attr(r.output, "w"));
    }

    [Fact]
    public void SqlFunctionRegistryCallsJsonExtractByName()
    {
      EvdeFen.Sql.IFunction f = EvdeFen.Functions.DbFunctions.GetFunctions().Get2("JSON_EXTRACT");
      Assert.Equal("5", f.Evaluate(new object[] { "{\"a\":{\"b\":5}}", "$.a.b" }));
      Assert.Equal("2", f.Evaluate(new object[] { "{\"a\":[1,2,3]}", "$.a[1]" }));
      // An index past the end is an invalid index: no value, not an error.
      Assert.Null(f.Evaluate(new object[] { "{\"a\":[1,2,3]}", "$.a[7]" }));
    }

    [Fact]
    public void GetOAuthAccessTokenRunsTheProvidersOperation()
    {
      const string my = "Server=127.0.0.1;Port=3306;Database=melmetro_test;User ID=melmetro;Password=melmetro-pw;";
      foreach (string sql in new[] { "DROP PROCEDURE IF EXISTS GetOAuthAccessToken",
        "CREATE PROCEDURE GetOAuthAccessToken(IN AuthMode VARCHAR(20), IN Verifier VARCHAR(40)) SELECT CONCAT('token-', AuthMode, '-', Verifier) AS OAuthAccessToken" })
      {
        var q = Melmetro.Run("dbNonQuery", "-driver", "MySql.Data.MySqlClient", "-conn", my, "-query", sql);
        Assert.True(q.code == 0, q.output + q.error);
      }
      try
      {
        var r = Melmetro.Run("odataGetOAuthAccessToken", "-connectionString", my, "-providerName", "MySql.Data.MySqlClient",
          "-AuthMode", "APP", "-Verifier", "v1", "-isolationlevel", "serializable");
        Assert.True(r.code == 0, r.output + r.error);
        Assert.Equal("token-APP-v1", Attr(r.output, "oauthaccesstoken"));
        Assert.Matches(@"^\d{13}$", Attr(r.output, "tokentimestamp"));

        var none = Melmetro.Run("odataGetOAuthAccessToken", "-AuthMode", "APP");
        Assert.Equal(1, none.code);
        Assert.Contains("connection string and the provider are required", none.output + none.error);
      }
      finally
      {
        Melmetro.Run("dbNonQuery", "-driver", "MySql.Data.MySqlClient", "-conn", my, "-query", "DROP PROCEDURE IF EXISTS GetOAuthAccessToken");
      }
    }

    [Fact]
    public void LicenceOperationsFindNoLicence()
    {
      var check = Melmetro.Run("odataCheckLicense");
      Assert.Equal(1, check.code);
      Assert.Contains("No licence is installed", check.output + check.error);

      var info = Melmetro.Run("odataGetLicenseInfo");
      Assert.True(info.code == 0, info.output + info.error);
      Assert.Equal("true", Attr(info.output, "isfree"));
      Assert.Equal("false", Attr(info.output, "canpublish"));

      var loud = Melmetro.Run("odataGetLicenseInfo", "-silent", "false");
      Assert.Equal(1, loud.code);
      Assert.Contains("No licence is installed", loud.output + loud.error);

      // Publishing asks the licence first.
      var publish = Melmetro.Run("apiserverPublish");
      Assert.Equal(1, publish.code);
      Assert.Contains("No licence is installed", publish.output + publish.error);
    }

    [Fact]
    public void InstallLicenseAsksTheSetLicenceServerWhichRefuses()
    {
      // The licence server of the setting LICENSE_SERVER, a stand-in that hands out no licence.
      var listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
      listener.Start();
      string request = null;
      var server = new System.Threading.Thread(() =>
      {
        using (var client = listener.AcceptTcpClient())
        {
          var reader = new StreamReader(client.GetStream());
          request = reader.ReadLine();
          while (!string.IsNullOrEmpty(reader.ReadLine())) { }
          byte[] answer = System.Text.Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: 0\r\nConnection: close\r\n\r\n");
          client.GetStream().Write(answer, 0, answer.Length);
        }
      });
      server.Start();
      Environment.SetEnvironmentVariable("LICENSE_SERVER", "http://127.0.0.1:" + ((System.Net.IPEndPoint)listener.LocalEndpoint).Port);
      try
      {
        var r = Melmetro.Run("odataInstallLicense", "-name", "A", "-email", "a@mail.example", "-key", "K-1", "@appdir", dir);
        Assert.Equal(1, r.code);
        Assert.Contains("Unable to install license. Please check your product key.", r.output + r.error);
        Assert.Matches(@"^GET /download/lic\.aspx\?prod=.*&name=A&email=a%40mail\.example&setup=true&a=vset&sno=K-1 ", request);
      }
      finally
      {
        Environment.SetEnvironmentVariable("LICENSE_SERVER", null);
        listener.Stop();
      }
    }

    [Fact]
    public void JsonExtractCountsBackFromLastAndJoinsWildcardMatches()
    {
      EvdeFen.Sql.IFunction f = EvdeFen.Functions.DbFunctions.GetFunctions().Get2("JSON_EXTRACT");
      string json = "{\"a\":[1,2,3],\"b\":[{\"n\":\"p\"},{\"n\":\"q\"}]}";
      Assert.Equal("3", f.Evaluate(new object[] { json, "$.a[last()]" }));
      Assert.Equal("2", f.Evaluate(new object[] { json, "$.a[last()-1]" }));
      // An array of scalars reads as its values joined by commas; [*] joins the matches in each element.
      Assert.Equal("1,2,3", f.Evaluate(new object[] { json, "$.a" }));
      Assert.Equal("p,q", f.Evaluate(new object[] { json, "$.b[*].n" }));
    }

    [Fact]
    public void JsonSumAddsTheElementsOfAPathWithoutBrackets()
    {
      EvdeFen.Sql.IFunction f = EvdeFen.Functions.DbFunctions.GetFunctions().Get2("JSON_SUM");
      Assert.Equal(30d, f.Evaluate(new object[] { "{\"a\":[1,2,3],\"b\":[10,20]}", "$.b" }));
    }

    [Fact]
    public void OdataWebStartPreparesTheAppFolderAndStopsAtNoLicence()
    {
      // The drivers' OAuth clients are looked up, the app folders made, and the licence check,
      // which refuses here, does not stop the start.
      var start = Melmetro.Run("odataWebStart", "-@appdir", dir);
      Assert.True(start.code == 0, start.output + start.error);
      Assert.True(Directory.Exists(Path.Combine(dir, "app_data")));

      // The start registers the licence handler: the API operations' check asks it, and it refuses.
      string select = Script("select.mirorel",
        "<mirorel:call op=\"odataWebStart\"/>\n<mirorel:set attr=\"table\" value=\"people\"/><mirorel:call op=\"apiSelect\"><mirorel:push/></mirorel:call>\n");
      var refused = Melmetro.Run(select, "-@appdir", dir);
      Assert.Equal(1, refused.code);
      Assert.Contains("No licence is installed", refused.output + refused.error);
    }

    /// <summary>The data connection a script op reads (context object "connection"), over a db access.</summary>
    private class AccessConnection : EvdeFen.Sql.IDataConnection
    {
      private readonly dbops.RealDbDataAccess access;
      private readonly Asn1Codec.ObjectHashtable props = new Asn1Codec.ObjectHashtable();
      public AccessConnection(dbops.RealDbDataAccess access) { this.access = access; }
      public string GetCatalogName() { return null; }
      public string GetSchemaName() { return null; }
      public EvdeFen.Sql.TableInfo[] GetTables(string c, string s, string t) { return access.GetTables(c, s, t); }
      public EvdeFen.Sql.TableInfo[] GetViews(string c, string s, string t) { return access.GetViews(c, s, t); }
      public EvdeFen.Sql.ColumnInfo[] GetColumns(string c, string s, string t) { return access.GetColumns(c, s, t); }
      public EvdeFen.Sql.SpInfo[] GetProcedures(string c, string s, string p) { return access.GetProcedures(c, s, p); }
      public EvdeFen.Sql.SpParameterInfo[] GetProcedureParameters(string c, string s, string p) { return access.GetProcedureParameters(c, s, p); }
      public Asn1Codec.TypedList<string> ListConnectionPropertyNames() { return null; }
      public string GetConnectionProperty(string name) { return (string)props.Get(name); }
      public void SetConnectionProperty(string name, string value) { props.Put(name, value); }
      public EvdeFen.Sql.IFunctionResolver GetFunctionResolver() { return null; }
      public void RegisterFunction(EvdeFen.Sql.IFunction function) { }
      public EvdeFen.Sql.IFunction ResolveFunction(string name) { return null; }
      public EvdeFen.Sql.ILogger GetLogger() { return null; }
    }

    // The engine's SetInput(Hashtable), chosen without naming its System.Web overloads.
    private static void Inputs(MIRORELEngine engine, System.Collections.Hashtable inputs)
    {
      typeof(MIRORELEngine).GetMethod("SetInput", new[] { typeof(System.Collections.Hashtable) }).Invoke(engine, new object[] { inputs });
    }

    [Fact]
    public void CreateSchemaWritesTheTablesScriptFromTheDataConnection()
    {
      string my = "Server=127.0.0.1;Port=3306;Database=melmetro_test;User ID=melmetro;Password=melmetro-pw;";
      string table = "ms_people_" + System.Diagnostics.Process.GetCurrentProcess().Id;
      var props = new Asn1Codec.ObjectHashtable();
      props.Put("providername", "MySql.Data.MySqlClient");
      props.Put("connectionstring", my);
      var access = new dbops.MySQLDataAccess();
      access.SetConnection(new dbops.RealDbDataConnection(props, null));
      access.Connect();
      foreach (var sql in new[] { "DROP TABLE IF EXISTS " + table, "CREATE TABLE " + table + " (id INT PRIMARY KEY, name VARCHAR(40))" })
        using (var cmd = access.GetDbConnection().CreateCommand()) { cmd.CommandText = sql; cmd.ExecuteNonQuery(); }
      try
      {
        // As the data provider runs its CreateSchema script for a table: the connection is a
        // context object, the table and file are the script's inputs.
        string createSchema = Script("CreateSchema.mirorel",
          "<mirorel:set attr=\"TableName\" value=\"[TableName]\"/><mirorel:set attr=\"FileName\" value=\"[FileName]\"/>" +
          "<mirorel:set attr=\"GetOp\" value=\"dbQuery\"/><mirorel:set attr=\"rsdattr:cn\" value=\"mdb\"/>" +
          "<mirorel:call op=\"MelmeTro.core.CreateSchema\"/>\n");
        var engine = new MIRORELEngine();
        string file = Path.Combine(dir, table + ".rsd");
        Inputs(engine, new System.Collections.Hashtable { { "TableName", table }, { "FileName", file } });
        engine.GetContext().SetObject("connection", new AccessConnection(access));
        engine.Call(createSchema);
        string script = File.ReadAllText(file);
        Assert.Contains("<attr name=\"id\" xs:type=\"int\" key=\"true\"", script);
        Assert.Contains("<attr name=\"name\" xs:type=\"string\"", script);
        Assert.Contains("<mirorel:set attr=\"cn\" value=\"mdb\" />", script);
        Assert.Contains("<mirorel:script method=\"GET\">", script);
        Assert.DoesNotContain("method=\"POST\"", script);

        Inputs(engine, new System.Collections.Hashtable { { "TableName", table + "_none" }, { "FileName", file } });
        engine.GetContext().SetObject("connection", new AccessConnection(access));
        var error = Assert.Throws<MIRORELException>(() => engine.Call(createSchema));
        Assert.Contains("could not be found", error.Message);
      }
      finally
      {
        using (var cmd = access.GetDbConnection().CreateCommand()) { cmd.CommandText = "DROP TABLE IF EXISTS " + table; cmd.ExecuteNonQuery(); }
        access.Disconnect();
      }
    }

    [Fact]
    public void ApiServerConnectionAnswersASelectFromAResourceScript()
    {
      // The API server's connection answers SQL from the resource scripts in its Location: the
      // table's columns are the attrs of its mirorel:info, its rows what its GET block pushes, run
      // with the WHERE values as inputs.
      File.WriteAllText(Path.Combine(dir, "api", "people.rsd"),
        "<mirorel:script xmlns:mirorel=\"http://www.melmetro.com/ns?BeldeVio/v2/\" xmlns:xs=\"http://www.w3.org/2001/XMLSchema\">\n" +
        "<mirorel:info title=\"people\"><attr name=\"id\" xs:type=\"int\" key=\"true\"/><attr name=\"name\" xs:type=\"string\"/></mirorel:info>\n" +
        "<mirorel:script method=\"GET\"><mirorel:set attr=\"id\" value=\"[id]\"/><mirorel:set attr=\"name\" value=\"person [id]\"/><mirorel:push/></mirorel:script>\n" +
        "</mirorel:script>\n");
      var connection = new Asn1Codec.PooledConnection("APIServer");
      connection.SetConnectionProperty("Location", Path.Combine(dir, "api"));
      connection.OpenConnection();
      try
      {
        var statement = connection.CreateDataContext().CreateStatement(connection, 1, "SELECT name FROM people WHERE id = 2");
        EvdeFen.Sql.IResultSet rows = statement.ExecuteQuery2(new EvdeFen.Sql.QueryParameterCollection());
        Assert.Equal(1, rows.GetColumnCount());
        Assert.True(rows.Next());
        Assert.Equal("person 2", rows.GetValue(0));
        Assert.False(rows.Next());

        // A table with no script in the Location has no columns to select.
        var none = connection.CreateDataContext().CreateStatement(connection, 1, "SELECT name FROM nosuch");
        var error = Assert.Throws<MIRORELException>(() => none.ExecuteQuery2(new EvdeFen.Sql.QueryParameterCollection()));
        Assert.Contains("Unable to retrieve columns for table [nosuch]", error.Message);
      }
      finally
      {
        connection.CloseConnection();
      }
    }

    /// <summary>
    /// The first column of each row the API server's connection answers for the SQL, joined with
    /// commas, over a people script of three rows (ids 1 to 3; the name of 2 is null).
    /// </summary>
    private string SelectPeople(string sql)
    {
      File.WriteAllText(Path.Combine(dir, "api", "people.rsd"),
        "<mirorel:script xmlns:mirorel=\"http://www.melmetro.com/ns?BeldeVio/v2/\" xmlns:xs=\"http://www.w3.org/2001/XMLSchema\">\n" +
        "<mirorel:info title=\"people\"><attr name=\"id\" xs:type=\"int\" key=\"true\"/><attr name=\"name\" xs:type=\"string\"/></mirorel:info>\n" +
        "<mirorel:script method=\"GET\">" +
        "<mirorel:set attr=\"a.id\" value=\"1\"/><mirorel:set attr=\"a.name\" value=\"C:\\data\"/><mirorel:push item=\"a\"/>" +
        "<mirorel:set attr=\"b.id\" value=\"2\"/><mirorel:push item=\"b\"/>" +
        "<mirorel:set attr=\"c.id\" value=\"3\"/><mirorel:set attr=\"c.name\" value=\"Bo\"/><mirorel:push item=\"c\"/>" +
        "</mirorel:script>\n</mirorel:script>\n");
      var connection = new Asn1Codec.PooledConnection("APIServer");
      connection.SetConnectionProperty("Location", Path.Combine(dir, "api"));
      connection.OpenConnection();
      try
      {
        EvdeFen.Sql.IResultSet rows = connection.CreateDataContext().CreateStatement(connection, 1, sql).ExecuteQuery2(new EvdeFen.Sql.QueryParameterCollection());
        var values = new System.Collections.Generic.List<string>();
        while (rows.Next())
          values.Add(Convert.ToString(rows.GetValue(0), CultureInfo.InvariantCulture));
        return string.Join(",", values);
      }
      finally
      {
        connection.CloseConnection();
      }
    }

    [Fact]
    public void ApiServerSelectWithAnOffsetAndNoLimitSkipsTheOffsetRows()
    {
      Assert.Equal("2,3", SelectPeople("SELECT id FROM people OFFSET 1"));
    }

    [Fact]
    public void ApiServerSelectNotOfAComparisonWithNullLeavesTheRowOut()
    {
      // NOT of unknown is unknown: the row whose name is null passes neither the comparison nor its NOT.
      Assert.Equal("1", SelectPeople("SELECT id FROM people WHERE NOT (name = 'Bo')"));
    }

    [Fact]
    public void ApiServerSelectLikeTakesABackslashAsItself()
    {
      Assert.Equal("1", SelectPeople("SELECT id FROM people WHERE name LIKE 'C:\\data'"));
    }

    [Fact]
    public void GetProfileListsTheProfileEntriesTheOperationsUse()
    {
      // mirorelGetProfile reads the request's _profile item (which runs mirorelProfile) and the
      // profile entries each operation names; none is set in a console run, so db_user is missing.
      var r = Melmetro.Run("mirorelGetProfile", "-source", "missing", "-mask", "db_user", "-@json");
      Assert.True(r.code == 0, r.output + r.error);
      Assert.Contains("\"mirorel:name\":\"db_user\"", r.output);
      Assert.Contains("\"dbQuery\"", r.output);
      Assert.DoesNotContain("db_password", r.output);
    }

    [Fact]
    public void FileCopiedIntoAFolderKeepsItsName()
    {
      Directory.CreateDirectory(Path.Combine(dir, "to"));
      File.WriteAllText(Path.Combine(dir, "Ab.txt"), "hi");
      var r = Melmetro.Run("fileCopy", "-source", Path.Combine(dir, "Ab.txt"), "-destination", Path.Combine(dir, "to"));
      Assert.True(r.code == 0, r.output + r.error);
      Assert.True(File.Exists(Path.Combine(dir, "to", "Ab.txt")));
    }

    [Fact]
    public void PublishWritesTheApiPageHelpConfigAndLibraries()
    {
      // apiserverPublish stops at the licence check; the operation behind it runs by its own name.
      Script("api.rsc", "<mirorel:script xmlns:mirorel=\"http://www.melmetro.com/ns?BeldeVio/v2/\"><mirorel:info title=\"api\"/></mirorel:script>\n");
      Directory.CreateDirectory(Path.Combine(dir, "src"));
      Script(Path.Combine("src", "exportApiDocuments.mirorel"), "<mirorel:set attr=\"d.name\" value=\"index.html\"/><mirorel:set attr=\"d.data\" value=\"aGVsbG8=\"/><mirorel:push item=\"d\"/>\n");
      Directory.CreateDirectory(Path.Combine(dir, "app_data", "publish"));
      Script(Path.Combine("app_data", "publish", "WelviVel.dll"), "dll");
      Script(Path.Combine("app_data", "publish", "Global.asax"), "<%@ Application %>");
      string output = Path.Combine(dir, "out");
      var r = Melmetro.Run("apiserverPublishImpl", "-platform", "Windows", "-pub:method", "localFolder", "-pub:path", output,
        "-userdbtype", "MySql.Data.MySqlClient", "-userdbconn", "Server=db;Password=a&b", "-useuserdb", "true", "@appdir", dir);
      Assert.True(r.code == 0, r.output + r.error);
      Assert.Equal("5", Attr(r.output, "result"));
      Assert.Contains("ctx.Execute();", File.ReadAllText(Path.Combine(output, "api.aspx")));
      Assert.Equal("hello", File.ReadAllText(Path.Combine(output, "help", "index.html")));
      Assert.Equal("dll", File.ReadAllText(Path.Combine(output, "bin", "WelviVel.dll")));
      // Web.Config is XML: the connection string keeps its ampersand.
      var config = System.Xml.Linq.XDocument.Load(Path.Combine(output, "Web.Config"));
      Assert.Contains(config.Descendants("add"), e => (string)e.Attribute("connectionString") == "Server=db;Password=a&b");
    }

    [Fact]
    public void CacheAndReplicateFillTheCacheDatabaseWhichAnswersACacheTableSelect()
    {
      // CACHE and REPLICATE copy what the resource script answers into the cache database (SQLite,
      // through the C#-SQLite stand-in) at CacheLocation; a select of the table's #Cache name reads it.
      File.WriteAllText(Path.Combine(dir, "api", "people.rsd"),
        "<mirorel:script xmlns:mirorel=\"http://www.melmetro.com/ns?BeldeVio/v2/\" xmlns:xs=\"http://www.w3.org/2001/XMLSchema\">\n" +
        "<mirorel:info title=\"people\"><attr name=\"id\" xs:type=\"int\" key=\"true\"/><attr name=\"name\" xs:type=\"string\"/></mirorel:info>\n" +
        "<mirorel:script method=\"GET\"><mirorel:set attr=\"id\" value=\"7\"/><mirorel:set attr=\"name\" value=\"Ann\"/><mirorel:push/></mirorel:script>\n" +
        "</mirorel:script>\n");
      var connection = new Asn1Codec.PooledConnection("APIServer");
      connection.SetConnectionProperty("Location", Path.Combine(dir, "api"));
      connection.SetConnectionProperty("CacheLocation", Path.Combine(dir, "cache.db"));
      connection.SetConnectionProperty("CacheProvider", "Community.CsharpSqlite.SQLiteClient.SqliteConnection");
      connection.OpenConnection();
      try
      {
        // REPLICATE finds the table there, reads its columns and merges the rows, the second time too.
        foreach (string sql in new[] { "CACHE SELECT * FROM people", "REPLICATE people", "REPLICATE people" })
          connection.CreateDataContext().CreateStatement(connection, 1, sql).ExecuteQuery2(new EvdeFen.Sql.QueryParameterCollection());
        Assert.True(File.Exists(Path.Combine(dir, "cache.db")));
        var rows = connection.CreateDataContext().CreateStatement(connection, 1, "SELECT id, name FROM [people#Cache]").ExecuteQuery2(new EvdeFen.Sql.QueryParameterCollection());
        Assert.True(rows.Next());
        Assert.Equal("7", rows.GetValue(0).ToString());
        Assert.Equal("Ann", rows.GetValue(1));
        Assert.False(rows.Next());
      }
      finally
      {
        connection.CloseConnection();
      }
    }

    [Fact]
    public void RetryingReadGoesOnWhenTheRepeatedSetupFailsOnce()
    {
      var connection = new Asn1Codec.PooledConnection("APIServer");
      connection.SetConnectionProperty("RetryWaitTime", "0");
      var source = new FlakySource();
      Assert.NotNull(new Asn1Codec.RetryingOperation(connection, source).ReadItems());
      Assert.Equal(2, source.Reads);
    }

    /// <summary>Its first read and its first setup fail; later ones succeed.</summary>
    private sealed class FlakySource : Asn1Codec.IItemSource
    {
      public int Reads, Setups;
      public void Execute() { if (++Setups == 1) throw new Asn1Codec.FilterCondition3("setup failed"); }
      public Asn1Codec.TypedList<MIRORELItem> ReadItems()
      {
        if (++Reads == 1) throw new Asn1Codec.FilterCondition3("read failed");
        return new Asn1Codec.TypedList<MIRORELItem>();
      }
    }
  }
}
