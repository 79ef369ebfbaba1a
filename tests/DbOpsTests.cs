using Xunit;

namespace MelmeTro.Tests
{
  /// <summary>
  /// The db operations from the console against the local MariaDB (127.0.0.1:3306) and PostgreSQL
  /// (127.0.0.1:5432): database melmetro_test, user melmetro / melmetro-pw, tables of their own.
  /// The connection is given as DbOps' Info() documents it: -driver (the ADO.NET provider name) and -conn.
  /// </summary>
  public class DbOpsTests
  {
    // Named per test process, so runs side by side against one database do not meet.
    static readonly string Pets = "dbops_pets_" + System.Diagnostics.Process.GetCurrentProcess().Id;
    static readonly string OldPets = "dbops_old_pets_" + System.Diagnostics.Process.GetCurrentProcess().Id;
    static readonly string CountOlder = "dbops_count_older_" + System.Diagnostics.Process.GetCurrentProcess().Id;

    const string PgConn = "Host=127.0.0.1;Port=5432;Database=melmetro_test;UserName=melmetro;Password=melmetro-pw;";
    const string MyConn = "Server=127.0.0.1;Port=3306;Database=melmetro_test;User ID=melmetro;Password=melmetro-pw;";
    const string Pg = "Npgsql";
    const string My = "MySql.Data.MySqlClient";

    static (int code, string output, string error) Db(string op, string driver, string conn, params string[] rest)
    {
      var args = new string[rest.Length + 5];
      args[0] = op; args[1] = "-driver"; args[2] = driver; args[3] = "-conn"; args[4] = conn;
      rest.CopyTo(args, 5);
      return Melmetro.Run(args);
    }

    static void Schema(string driver, string conn, params string[] statements)
    {
      foreach (var sql in statements)
      {
        var r = Db("dbNonQuery", driver, conn, "-query", sql);
        Assert.True(r.code == 0, sql + ": " + r.output + r.error);
      }
    }

    static void PgPets()
    {
      Schema(Pg, PgConn, "DROP VIEW IF EXISTS " + OldPets, "DROP TABLE IF EXISTS " + Pets, "DROP FUNCTION IF EXISTS " + CountOlder + "(integer)",
        "CREATE TABLE " + Pets + " (id INTEGER PRIMARY KEY, name VARCHAR(40) NOT NULL, age INTEGER)",
        "INSERT INTO " + Pets + " VALUES (1, 'Rex', 3), (2, 'Tom', 7), (3, 'Kit', 1)",
        "CREATE VIEW " + OldPets + " AS SELECT name FROM " + Pets + " WHERE age > 2",
        "CREATE FUNCTION " + CountOlder + "(min_age integer) RETURNS integer AS 'SELECT count(*)::integer FROM " + Pets + " WHERE age > min_age' LANGUAGE sql");
    }

    static void MyPets()
    {
      Schema(My, MyConn, "DROP VIEW IF EXISTS " + OldPets, "DROP TABLE IF EXISTS " + Pets,
        "CREATE TABLE " + Pets + " (id INT PRIMARY KEY, name VARCHAR(40) NOT NULL, age INT)",
        "INSERT INTO " + Pets + " VALUES (1, 'Rex', 3), (2, 'Tom', 7), (3, 'Kit', 1)",
        "CREATE VIEW " + OldPets + " AS SELECT name FROM " + Pets + " WHERE age > 2");
    }

    [Fact]
    public void PostgresQueryTakesAParameter()
    {
      PgPets();
      var r = Db("dbQuery", Pg, PgConn, "-query", "SELECT name FROM " + Pets + " WHERE age > @age ORDER BY name",
        "-paramname", "age", "-paramvalue", "2", "-paramtype", "integer");
      Assert.True(r.code == 0, r.output + r.error);
      Assert.Contains("Rex", r.output);
      Assert.Contains("Tom", r.output);
      Assert.DoesNotContain("Kit", r.output);
    }

    [Fact]
    public void MariaDbQueryTakesAParameter()
    {
      MyPets();
      var r = Db("dbQuery", My, MyConn, "-query", "SELECT name FROM " + Pets + " WHERE name = @name", "-paramname", "name", "-paramvalue", "Kit");
      Assert.True(r.code == 0, r.output + r.error);
      Assert.Contains("db:name", r.output);
      Assert.Contains("Kit", r.output);
      Assert.DoesNotContain("Rex", r.output);
    }

    [Fact]
    public void PostgresInsertUpdateDeleteReportRowsChanged()
    {
      PgPets();
      Assert.Matches(@"rowseffected\s*:\s*1", Db("dbNonQuery", Pg, PgConn, "-query", "INSERT INTO " + Pets + " VALUES (4, 'Max', 9)").output);
      Assert.Matches(@"rowseffected\s*:\s*2", Db("dbNonQuery", Pg, PgConn, "-query", "UPDATE " + Pets + " SET age = age + 1 WHERE age > 5").output);
      Assert.Matches(@"rowseffected\s*:\s*3", Db("dbNonQuery", Pg, PgConn, "-query", "DELETE FROM " + Pets + " WHERE age > 2").output);
      Assert.Contains("Kit", Db("dbQuery", Pg, PgConn, "-query", "SELECT name FROM " + Pets).output);
    }

    [Fact]
    public void MariaDbInsertUpdateDeleteReportRowsChanged()
    {
      MyPets();
      Assert.Matches(@"rowseffected\s*:\s*1", Db("dbNonQuery", My, MyConn, "-query", "INSERT INTO " + Pets + " VALUES (4, 'Max', 9)").output);
      Assert.Matches(@"rowseffected\s*:\s*2", Db("dbNonQuery", My, MyConn, "-query", "UPDATE " + Pets + " SET age = age + 1 WHERE age > 5").output);
      Assert.Matches(@"rowseffected\s*:\s*3", Db("dbNonQuery", My, MyConn, "-query", "DELETE FROM " + Pets + " WHERE age > 2").output);
      var r = Db("dbQuery", My, MyConn, "-query", "SELECT name FROM " + Pets);
      Assert.Contains("Kit", r.output);
      Assert.DoesNotContain("Max", r.output);
    }

    [Fact]
    public void PostgresListsTablesAndViews()
    {
      PgPets();
      var tables = Db("dbListTables", Pg, PgConn);
      Assert.True(tables.code == 0, tables.output + tables.error);
      Assert.Matches(@"db:name\s*:\s*" + Pets, tables.output);
      var views = Db("dbListViews", Pg, PgConn);
      Assert.True(views.code == 0, views.output + views.error);
      Assert.Matches(@"db:name\s*:\s*" + OldPets, views.output);
    }

    [Fact]
    public void MariaDbListsTablesAndViews()
    {
      MyPets();
      var tables = Db("dbListTables", My, MyConn);
      Assert.True(tables.code == 0, tables.output + tables.error);
      Assert.Matches(@"db:name\s*:\s*" + Pets, tables.output);
      var views = Db("dbListViews", My, MyConn);
      Assert.True(views.code == 0, views.output + views.error);
      Assert.Matches(@"db:name\s*:\s*" + OldPets, views.output);
    }

    [Fact]
    public void PostgresListsFunctionsAndTheirParameters()
    {
      PgPets();
      var sps = Db("dbListSPs", Pg, PgConn);
      Assert.True(sps.code == 0, sps.output + sps.error);
      Assert.Matches(@"db:name\s*:\s*" + CountOlder, sps.output);
      var ps = Db("dbListSPsParameters", Pg, PgConn, "-sp", CountOlder);
      Assert.True(ps.code == 0, ps.output + ps.error);
      Assert.Matches(@"db:parameter_name\s*:\s*min_age", ps.output);
      Assert.Matches(@"db:parameter_mode\s*:\s*IN", ps.output);
    }

    [Fact]
    public void SqliteRunsOnMonosProviderWhenSystemDataSqliteIsMissing()
    {
      string file = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "melmetro-dbops-" + System.Guid.NewGuid().ToString("N") + ".sqlite");
      try
      {
        string conn = "Data Source=" + file;
        Schema("System.Data.SQLite", conn, "CREATE TABLE pets (id INTEGER, name TEXT)", "INSERT INTO pets VALUES (1, 'Rex'), (2, 'Tom')");
        var r = Db("dbQuery", "System.Data.SQLite", conn, "-query", "SELECT name FROM pets WHERE id = @id", "-paramname", "id", "-paramvalue", "2", "-paramtype", "integer");
        Assert.True(r.code == 0, r.output + r.error);
        Assert.Contains("Tom", r.output);
        Assert.DoesNotContain("Rex", r.output);
      }
      finally
      {
        System.IO.File.Delete(file);
      }
    }

    [Fact]
    public void BadSqlExitsOneWithTheDatabasesError()
    {
      var r = Db("dbQuery", Pg, PgConn, "-query", "SELEC nonsense");
      Assert.Equal(1, r.code);
      Assert.Contains("syntax error", r.output + r.error);
      r = Db("dbNonQuery", My, MyConn, "-query", "UPDATE no_such_table_here SET a = 1");
      Assert.Equal(1, r.code);
      Assert.Contains("no_such_table_here", r.output + r.error);
    }

    [Fact]
    public void RefusedConnectionExitsOne()
    {
      var r = Db("dbQuery", Pg, "Host=127.0.0.1;Port=1;Database=melmetro_test;UserName=melmetro;Password=melmetro-pw;", "-query", "SELECT 1");
      Assert.Equal(1, r.code);
      Assert.Contains("db:query", r.output + r.error);
      r = Db("dbListTables", My, "Server=127.0.0.1;Port=1;Database=melmetro_test;User ID=melmetro;Password=melmetro-pw;");
      Assert.Equal(1, r.code);
    }

    [Fact]
    public void MissingQueryExitsOne()
    {
      var r = Db("dbQuery", My, MyConn);
      Assert.Equal(1, r.code);
      Assert.Contains("query", r.output + r.error);
    }
  }

  /// <summary>
  /// The SQL normalizer the SQL Server dialect runs before it builds a SELECT (SqlParser.Normalize):
  /// no SQL Server runs here, so the statements are normalized directly.
  /// </summary>
  public class SqlNormalizeTests
  {
    static string Normalize(string sql, EvdeFen.Sql.NormalizationOptions option)
    {
      var parser = EvdeFen.Sql.SqlParser.Parse(sql);
      parser.Normalize(new EvdeFen.Sql.NormalizationOptionBuilder().Config(option, true).Build());
      return parser.GetStatement().ToSql();
    }

    [Fact]
    public void SelectOverAQueryIsMergedUnderTheQuerysAlias()
    {
      Assert.Equal("SELECT q.a FROM t AS q WHERE (q.b = 1 AND q.a > 2)",
        Normalize("SELECT q.a FROM (SELECT t.a FROM t WHERE t.b = 1) q WHERE q.a > 2", EvdeFen.Sql.NormalizationOptions.TableExprWithQuery));
      Assert.Equal("SELECT a, b FROM t AS q WHERE q.a = 1",
        Normalize("SELECT * FROM (SELECT a, b FROM t) q WHERE q.a = 1", EvdeFen.Sql.NormalizationOptions.TableExprWithQuery));
    }

    [Fact]
    public void JoinedQueryBecomesItsTableWithItsCriteriaInTheJoin()
    {
      Assert.Equal("SELECT x.a, q.c FROM x AS x INNER JOIN t AS q ON (x.id = q.id AND q.b = 1)",
        Normalize("SELECT x.a, q.c FROM x JOIN (SELECT t.c, t.id FROM t WHERE t.b = 1) q ON x.id = q.id", EvdeFen.Sql.NormalizationOptions.TableExprWithQuery));
    }

    [Fact]
    public void DistinctInnerQueryIsLeftAsItIs()
    {
      const string sql = "SELECT q.a FROM (SELECT DISTINCT t.a FROM t) q";
      var parser = EvdeFen.Sql.SqlParser.Parse(sql);
      string before = parser.GetStatement().ToSql();
      parser.Normalize(new EvdeFen.Sql.NormalizationOptionBuilder().Config(EvdeFen.Sql.NormalizationOptions.TableExprWithQuery, true).Build());
      Assert.Equal(before, parser.GetStatement().ToSql());
    }
  }
}
