using System;
using System.IO;
using System.Linq;
using Asn1Codec;
using EvdeFen.OData;
using EvdeFen.Sql;
using Xunit;

namespace MelmeTro.Tests
{
  /// <summary>
  /// The API operations against the local MariaDB (127.0.0.1:3306) and PostgreSQL (127.0.0.1:5432):
  /// database melmetro_test, user melmetro / melmetro-pw, tables of their own (apiops_*).
  /// apiSelect, apiInsert, apiUpdate, apiDelete and apiExecuteSP check the licence first, which always
  /// refuses here; what runs behind that check (the request read by ODataParser, run by ConnectionTester)
  /// is called directly, in an operation context of the engine.
  /// </summary>
  public class ApiOpsTests : IClassFixture<ApiOpsTests.Cleanup>
  {
    /// <summary>Drops this run's tables and procedures when the tests are done.</summary>
    public sealed class Cleanup : IDisposable
    {
      public void Dispose()
      {
        Melmetro.Run("dbNonQuery", "-driver", Pg, "-conn", PgConn, "-query", $"DROP TABLE IF EXISTS {P}");
        Melmetro.Run("dbNonQuery", "-driver", Pg, "-conn", PgConn, "-query", $"DROP FUNCTION IF EXISTS {A}(numeric, numeric)");
        Melmetro.Run("dbNonQuery", "-driver", My, "-conn", MyConn, "-query", $"DROP TABLE IF EXISTS {P}");
        Melmetro.Run("dbNonQuery", "-driver", My, "-conn", MyConn, "-query", $"DROP PROCEDURE IF EXISTS {A}");
      }
    }

    const string PgConn = "Host=127.0.0.1;Port=5432;Database=melmetro_test;UserName=melmetro;Password=melmetro-pw;";
    const string MyConn = "Server=127.0.0.1;Port=3306;Database=melmetro_test;User ID=melmetro;Password=melmetro-pw;";
    const string Pg = "Npgsql";
    const string My = "MySql.Data.MySqlClient";
    // Names of this run's own, so that runs side by side on the one test database keep apart.
    static readonly string P = "apiops_pets_" + System.Diagnostics.Process.GetCurrentProcess().Id;
    static readonly string A = "apiops_add_" + System.Diagnostics.Process.GetCurrentProcess().Id;

    static void Sql(string driver, string conn, params string[] statements)
    {
      foreach (var sql in statements)
      {
        var r = Melmetro.Run("dbNonQuery", "-driver", driver, "-conn", conn, "-query", sql);
        Assert.True(r.code == 0, sql + ": " + r.output + r.error);
      }
    }

    static void Pets(string driver, string conn)
    {
      Sql(driver, conn, $"DROP TABLE IF EXISTS {P}",
        $"CREATE TABLE {P} (id INTEGER PRIMARY KEY, name VARCHAR(40) NOT NULL, age INTEGER)",
        $"INSERT INTO {P} VALUES (1, 'Rex', 3), (2, 'Tom', 7), (3, 'Kit', 1)");
    }

    /// <summary>An operation whose work is the test's body; it takes the inputs named.</summary>
    sealed class Body : MIRORELOperation
    {
      readonly Action<MIRORELContext> body;
      readonly string[] inputs;
      public Body(Action<MIRORELContext> body, string[] inputs) { this.body = body; this.inputs = inputs; }
      public string Info()
      {
        return "<mirorel:info desc='Test body.'>" + string.Concat(inputs.Select(i => "<input name='" + i + "'/>")) + "</mirorel:info>";
      }
      public void Exec(MIRORELContext ctx) { body(ctx); }
    }

    sealed class Items : MIRORELCallback
    {
      public readonly System.Collections.Generic.List<MIRORELItem> List = new System.Collections.Generic.List<MIRORELItem>();
      readonly MIRORELContext ctx;
      public Items(MIRORELContext ctx) { this.ctx = ctx; }
      public void FireItem(MIRORELItem item) { var copy = ctx.CreateItem(); copy.CopyFrom(item); List.Add(copy); }
    }

    /// <summary>The items the body pushes, run with the inputs given as name, value pairs.</summary>
    static MIRORELItem[] Feed(Action<MIRORELContext> body, params string[] pairs)
    {
      var ctx = new MirorelRequestHandler(Path.GetTempPath(), "").CreateContext(new FeedRequestHandler(null), null, null);
      var input = ctx.CreateItem();
      var names = new string[pairs.Length / 2];
      for (int i = 0; i < pairs.Length; i += 2)
      {
        input.SetAttr(pairs[i], pairs[i + 1]);
        names[i / 2] = pairs[i];
      }
      var items = new Items(ctx);
      ctx.Call(new Body(body, names), input, items);
      return items.List.ToArray();
    }

    /// <summary>The columns an API script for apiops_pets declares (attr name, type), as mirorelGetInfo gives them.</summary>
    static ConnectionTester.DataObjCallBack PetsInfo(MIRORELContext ctx)
    {
      var callBack = ConnectionTester.GenerateCallBack(ctx);
      foreach (var column in new[] { "id:int", "name:string", "age:int" })
      {
        var item = ctx.CreateItem();
        item.SetAttr("info:type", "data");
        item.SetAttr("info:name", column.Split(':')[0]);
        item.SetAttr("info:datatype", column.Split(':')[1]);
        item.SetAttr("info:iskey", column.StartsWith("id") ? "true" : "false");
        callBack.FireItem(item);
      }
      return callBack;
    }

    /// <summary>apiSelect's work behind its licence check: the OData request read, its values bound, the query run.</summary>
    static MIRORELItem[] Select(string driver, string conn, string select, string filter, string top, string skip, string orderBy)
    {
      return Feed(ctx =>
      {
        var callBack = PetsInfo(ctx);
        var parser = ODataParser.ParseSelect(P, P, select, filter, top, skip, orderBy, new TypedStack<string>(), null,
          ConnectionTester.GetValidateInfo(callBack), null, callBack.validationInfo, callBack.supportWildcard);
        ODataValidator.Validate(parser, callBack.validationInfo);
        var parameters = new QueryParameterCollection();
        for (int i = 0; i < parser.ParameterValues.GetCount(); i++)
        {
          var parameter = new QueryParameter("" + (i + 1), parser.ParameterValues.ReadAt(i).Value);
          parameter.SetDataType(SqlMetadataHelper.ResolveTypeCode(parser.ParameterValues.ReadAt(i).WasQuoted ? "string" : "int"));
          parameters.Add(parameter);
        }
        ConnectionTester.DoSelect(null, ctx, conn, ConnectionTester.AddLimitInformation(parser.Statement, callBack.supportLimitLength), parameters, callBack, driver);
      });
    }

    static string[] Names(MIRORELItem[] items)
    {
      return items.Select(i => i.GetAttr("name")).ToArray();
    }

    /// <summary>A console run against an app folder of the test's own, where the connections are stored.</summary>
    static (int code, string output, string error) App(string app, params string[] args)
    {
      return Melmetro.Run(args.Concat(new[] { "@appdir", app }).ToArray());
    }

    static string NewApp()
    {
      string app = Path.Combine(Path.GetTempPath(), "apiops-" + Guid.NewGuid().ToString("N"));
      Directory.CreateDirectory(app);
      return app;
    }

    [Fact]
    public void TestConnectionOnBothServersAndRefused()
    {
      foreach (var op in new[] { "apiTestConnection", "odataTestConnection" })
      {
        var r = Melmetro.Run(op, "-connectionstring", PgConn, "-providerclass", Pg);
        Assert.True(r.code == 0, r.output + r.error);
        Assert.Contains("success", r.output);
        r = Melmetro.Run(op, "-connectionstring", MyConn, "-providerclass", My);
        Assert.True(r.code == 0, r.output + r.error);
        Assert.Contains("MariaDB", r.output);
        r = Melmetro.Run(op, "-connectionstring", "Server=127.0.0.1;Port=1;Database=melmetro_test;User ID=melmetro;Password=x;", "-providerclass", My);
        Assert.Equal(1, r.code);
        r = Melmetro.Run(op, "-connectionstring", PgConn);
        Assert.Equal(1, r.code);
        Assert.Contains("provider are required", r.output + r.error);
      }
    }

    [Fact]
    public void ProviderListsFromAStoredConnection()
    {
      Pets(Pg, PgConn);
      Pets(My, MyConn);
      Sql(Pg, PgConn, $"CREATE OR REPLACE FUNCTION {A}(a numeric, b numeric) RETURNS numeric AS 'SELECT a + b' LANGUAGE sql");
      string app = NewApp();
      foreach (var (name, driver, conn) in new[] { ("pg", Pg, PgConn), ("my", My, MyConn) })
      {
        var r = App(app, "appCreateConnection", "-name", name, "-providerName", driver, "-connectionString", conn);
        Assert.True(r.code == 0, r.output + r.error);
        r = App(app, "apiGetProviderTables", "-connectionName", name, "-tableorview", "TABLES", "-@json");
        Assert.True(r.code == 0, r.output + r.error);
        Assert.Contains("\"tablename\":\"" + P + "\"", r.output);
        r = App(app, "apiGetProviderTableColumns", "-connectionName", name, "-table", P, "-@json");
        Assert.True(r.code == 0, r.output + r.error);
        Assert.Contains("\"columnname\":\"age\"", r.output);
        Assert.Contains("\"isnullable\":", r.output);
        // MariaDB's routines are read by SQL only under the project's own MySQL provider (behind its licence).
        if (name == "my") continue;
        r = App(app, "apiGetProviderSPs", "-connectionName", name);
        Assert.True(r.code == 0, r.output + r.error);
        Assert.Contains(A, r.output);
        r = App(app, "apiGetProviderSPsParameters", "-connectionName", name, "-sp", A);
        Assert.True(r.code == 0, r.output + r.error);
        Assert.Contains("parameter_name", r.output);
      }
      Assert.Equal(1, App(app, "apiGetProviderTableColumns", "-connectionName", "pg").code);
      Assert.Equal(1, App(app, "apiGetProviderTables", "-connectionName", "nosuchconnection").code);
      Directory.Delete(app, true);
    }

    [Fact]
    public void DataOperationsCheckTheLicenceFirst()
    {
      string app = NewApp();
      Assert.Equal(0, App(app, "appCreateConnection", "-name", "pg", "-providerName", Pg, "-connectionString", PgConn).code);
      foreach (var op in new[] { "apiSelect", "apiInsert", "apiUpdate", "apiDelete", "apiExecuteSP" })
      {
        var r = App(app, op, "-procedure", A);
        Assert.Equal(1, r.code);
        Assert.Contains("License", r.output + r.error);
      }
      Directory.Delete(app, true);
    }

    [Theory]
    [InlineData(Pg, PgConn)]
    [InlineData(My, MyConn)]
    public void SelectFiltersOrdersAndPages(string driver, string conn)
    {
      Pets(driver, conn);
      Assert.Equal(new[] { "Rex", "Tom" }, Names(Select(driver, conn, "name", "age gt 2", null, null, "name")));
      Assert.Equal(new[] { "Tom" }, Names(Select(driver, conn, "id,name", "age gt 2 and not startswith(name,'R')", null, null, null)));
      Assert.Equal(new[] { "Rex" }, Names(Select(driver, conn, "name", null, "1", "1", "age desc")));
      // A quote in a value is a value, not SQL.
      Assert.Empty(Select(driver, conn, "name", "name eq 'x'' OR ''1''=''1'", null, null, null));
      var count = Feed(ctx => ConnectionTester.DoSelect(null, ctx, conn,
        ConnectionTester.AddLimitInformation(ODataParser.ParseSelect($"{P}/$count", P, null, "age lt 5", "1", null, null, null, null).Statement, null),
        new QueryParameterCollection { new QueryParameter("1", 11, "5") }, null, driver));
      Assert.Equal("2", count[0].GetAttr("count"));
    }

    [Theory]
    [InlineData(Pg, PgConn)]
    [InlineData(My, MyConn)]
    public void InsertUpdateDelete(string driver, string conn)
    {
      Pets(driver, conn);
      Feed(ctx =>
      {
        var callBack = PetsInfo(ctx);
        var parameters = new QueryParameterCollection();
        string[] columns = ConnectionTester.GetColumnValues(ctx, callBack, parameters);
        ConnectionTester.DoInsert(null, ctx, conn, ConnectionTester.AddLimitInformation(ODataParser.ParseInsert(P, P, columns).Statement, null), parameters, driver);
      }, "id", "4", "name", "Max", "age", "5", "@x", "not a column");
      Assert.Equal(new[] { "Max" }, Names(Select(driver, conn, "name", "id eq 4", null, null, null)));

      Feed(ctx =>
      {
        var callBack = PetsInfo(ctx);
        var keys = ConnectionTester.ListKeys(callBack, ctx.GetMetaItem());
        var parameters = new QueryParameterCollection();
        string[] columns = ConnectionTester.GetColumnValues(ctx, callBack, parameters);
        var parser = ODataParser.ParseUpdate($"{P}(4)", P, keys, columns, ConnectionTester.IsSupportOrderBy(ctx, keys));
        ConnectionTester.DoUpdate(null, ctx, conn, ConnectionTester.AddLimitInformation(parser.Statement, null), parameters, driver);
      }, "age", "9");
      Assert.Equal(new[] { "Max", "Tom" }, Names(Select(driver, conn, "name", "age gt 6", null, null, "name")));

      Feed(ctx => ConnectionTester.DoDelete(null, ctx, conn,
        ConnectionTester.AddLimitInformation(ODataParser.ParseDelete($"{P}(id=4)", P, null, false).Statement, null), new QueryParameterCollection(), driver));
      Assert.Equal(new[] { "Kit", "Rex", "Tom" }, Names(Select(driver, conn, "name", null, null, null, "name")));
      // Without a key there is no row to delete: nothing is run.
      Assert.ThrowsAny<Exception>(() => ODataParser.ParseDelete(P, P, new TypedStack<string> { "id" }, true));
    }

    [Fact]
    public void ExecuteSPOnBothServers()
    {
      Sql(Pg, PgConn, $"DROP FUNCTION IF EXISTS {A}(numeric, numeric)",
        $"CREATE FUNCTION {A}(a numeric, b numeric) RETURNS numeric AS 'SELECT a + b' LANGUAGE sql");
      Sql(My, MyConn, $"DROP PROCEDURE IF EXISTS {A}", $"CREATE PROCEDURE {A}(IN a INT, IN b INT) SELECT a + b AS total");
      foreach (var (driver, conn, column) in new[] { (Pg, PgConn, A), (My, MyConn, "total") })
      {
        var items = Feed(ctx =>
        {
          // The types the API script declares for its inputs.
          var callBack = ConnectionTester.GenerateCallBack(ctx);
          callBack.supportLimitLength.Put("a", "int");
          callBack.supportLimitLength.Put("b", "int");
          ConnectionTester.AddTargetResults(null, ctx, conn, A, ConnectionTester.GetParameterCollection(ctx, callBack), callBack, driver);
        }, "param:a", "2", "param:b", "3");
        Assert.Equal("5", items[0].GetAttr(column));
      }
    }

    [Fact]
    public void DbCallTakesInParams()
    {
      Sql(Pg, PgConn, $"CREATE OR REPLACE FUNCTION {A}(a numeric, b numeric) RETURNS numeric AS 'SELECT a + b' LANGUAGE sql");
      var r = Melmetro.Run("dbCall", "-driver", Pg, "-conn", PgConn, "-sp", A, "-inparam:a", "2", "-inparam:b", "3", "-paramtype:a", "integer", "-paramtype:b", "integer");
      Assert.True(r.code == 0, r.output + r.error);
      Assert.Contains(": 5", r.output);
    }

    [Fact]
    public void BadRequestsFail()
    {
      Pets(Pg, PgConn);
      Assert.ThrowsAny<Exception>(() => ODataParser.ParseSelect(P, P, null, "age gtt 2", null, null, null, null, null));
      Assert.ThrowsAny<Exception>(() => ODataParser.ParseSelect(P, P, null, null, "ten", null, null, null, null));
      Assert.ThrowsAny<Exception>(() => Select(Pg, PgConn, "nosuchcolumn", null, null, null, null));
      Assert.ThrowsAny<Exception>(() => Select(Pg, "Host=127.0.0.1;Port=1;Database=melmetro_test;UserName=melmetro;Password=x;", "name", null, null, null, null));
    }
  }
}
