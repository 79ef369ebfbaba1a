// tests/App.config turns xunit's shadow copy off (the Npgsql dialect loads Npgsql.dll from beside
// melmetro.exe) and names the MySqlConnector and Npgsql factories.
using System;
using System.Linq;
using Asn1Codec;
using dbops;
using EvdeFen.Sql;
using Xunit;

namespace MelmeTro.Tests
{
  /// <summary>
  /// The dbops access classes against the local MariaDB (127.0.0.1:3306) and PostgreSQL
  /// (127.0.0.1:5432): database melmetro_test, user melmetro / melmetro-pw, tables of their own.
  /// </summary>
  public class DbAccessTests
  {
    // Named per test process, so runs side by side against one database do not meet.
    static readonly string Pets = "dbt_pets_" + System.Diagnostics.Process.GetCurrentProcess().Id;
    static readonly string OldPets = "dbt_old_pets_" + System.Diagnostics.Process.GetCurrentProcess().Id;
    static readonly string CountOlder = "dbt_count_older_" + System.Diagnostics.Process.GetCurrentProcess().Id;

    const string PgConn = "Host=127.0.0.1;Port=5432;Database=melmetro_test;UserName=melmetro;Password=melmetro-pw;";
    const string MyConn = "Server=127.0.0.1;Port=3306;Database=melmetro_test;User ID=melmetro;Password=melmetro-pw;";

    static readonly string[] PgSchema = {
      "DROP VIEW IF EXISTS " + OldPets, "DROP TABLE IF EXISTS " + Pets, "DROP FUNCTION IF EXISTS " + CountOlder + "(integer)",
      "CREATE TABLE " + Pets + " (id SERIAL PRIMARY KEY, name VARCHAR(40) NOT NULL, age INTEGER)",
      "INSERT INTO " + Pets + " (name, age) VALUES ('Rex', 3), ('Tom', 7), ('Kit', 1)",
      "CREATE VIEW " + OldPets + " AS SELECT name FROM " + Pets + " WHERE age > 2",
      "CREATE FUNCTION " + CountOlder + "(min_age integer) RETURNS integer AS 'SELECT count(*)::integer FROM " + Pets + " WHERE age > min_age' LANGUAGE sql",
    };

    static readonly string[] MySchema = {
      "DROP VIEW IF EXISTS " + OldPets, "DROP TABLE IF EXISTS " + Pets, "DROP PROCEDURE IF EXISTS " + CountOlder,
      "CREATE TABLE " + Pets + " (id INT AUTO_INCREMENT PRIMARY KEY, name VARCHAR(40) NOT NULL, age INT)",
      "INSERT INTO " + Pets + " (name, age) VALUES ('Rex', 3), ('Tom', 7), ('Kit', 1)",
      "CREATE VIEW " + OldPets + " AS SELECT name FROM " + Pets + " WHERE age > 2",
      "CREATE PROCEDURE " + CountOlder + "(IN min_age INT, OUT how_many INT) SELECT COUNT(*) INTO how_many FROM " + Pets + " WHERE age > min_age",
    };

    static RealDbDataAccess Open(RealDbDataAccess access, string provider, string connectionString)
    {
      var props = new ObjectHashtable();
      props.Put("providername", provider);
      props.Put("connectionstring", connectionString);
      access.SetConnection(new RealDbDataConnection(props, null));
      access.Connect();
      return access;
    }

    /// <summary>Connects and lays the test's own tables, view and routine down with plain commands.</summary>
    static RealDbDataAccess Fresh(RealDbDataAccess access, string provider, string connectionString, string[] schema)
    {
      Open(access, provider, connectionString);
      foreach (var sql in schema)
      {
        using (var cmd = access.GetDbConnection().CreateCommand())
        {
          cmd.CommandText = sql;
          cmd.ExecuteNonQuery();
        }
      }
      return access;
    }

    static RealDbDataAccess Postgres() { return Fresh(new PostGreSQLDataAccess(), "Npgsql", PgConn, PgSchema); }
    static RealDbDataAccess MariaDb() { return Fresh(new MySQLDataAccess(), "MySql.Data.MySqlClient", MyConn, MySchema); }

    static IResultSet Run(RealDbDataAccess access, string sql, params QueryParameter[] parameters)
    {
      var collection = new QueryParameterCollection();
      foreach (var p in parameters) collection.Add(p);
      return access.ExecuteQuery(new SQLQuery(SqlParser.Parse(sql), 1), collection, 0);
    }

    static string Column0(IResultSet rs)
    {
      var values = "";
      while (rs.Next()) values += (values.Length > 0 ? "," : "") + rs.GetValue(0);
      rs.Close();
      return values;
    }

    [Fact]
    public void PostgresQueryTakesAParameter()
    {
      var pg = Postgres();
      Assert.Equal("Rex,Tom", Column0(Run(pg, "SELECT name FROM " + Pets + " WHERE age > @age ORDER BY name", new QueryParameter("age", (int)System.Data.DbType.Int32, 2))));
      pg.Disconnect();
    }

    [Fact]
    public void MariaDbQueryTakesAParameter()
    {
      var my = MariaDb();
      Assert.Equal("Rex,Tom", Column0(Run(my, "SELECT name FROM " + Pets + " WHERE age > @age ORDER BY name", new QueryParameter("age", (int)System.Data.DbType.Int32, 2))));
      my.Disconnect();
    }

    [Fact]
    public void PostgresDeleteReportsRowsChanged()
    {
      var pg = Postgres();
      var rs = Run(pg, "DELETE FROM " + Pets + " WHERE name = @name", new QueryParameter("name", "Kit"));
      Assert.Equal(1, rs.GetRowsAffected());
      Assert.Equal("Rex,Tom", Column0(Run(pg, "SELECT name FROM " + Pets + " ORDER BY name")));
      pg.Disconnect();
    }

    [Fact]
    public void MariaDbInsertReturnsTheNewId()
    {
      var my = MariaDb();
      var rs = Run(my, "INSERT INTO " + Pets + " (name, age) VALUES (@name, @age)", new QueryParameter("name", "Bo"), new QueryParameter("age", (int)System.Data.DbType.Int32, 4));
      Assert.Equal("4", Column0(rs));
      my.Disconnect();
    }

    [Fact]
    public void PostgresInsertReturnsTheNewId()
    {
      var pg = Postgres();
      var rs = Run(pg, "INSERT INTO " + Pets + " (name, age) VALUES (@name, @age)", new QueryParameter("name", "Bo"), new QueryParameter("age", (int)System.Data.DbType.Int32, 4));
      Assert.Equal("4", Column0(rs));
      pg.Disconnect();
    }

    [Fact]
    public void PostgresListsTablesAndViews()
    {
      var pg = Postgres();
      Assert.Contains(Pets, pg.GetTables(null, "public", null).Select(t => t.GetTableName()));
      Assert.DoesNotContain(OldPets, pg.GetTables(null, "public", null).Select(t => t.GetTableName()));
      Assert.Contains(OldPets, pg.GetViews(null, "public", null).Select(t => t.GetTableName()));
      pg.Disconnect();
    }

    [Fact]
    public void MariaDbListsTablesAndViews()
    {
      var my = MariaDb();
      Assert.Contains(Pets, my.GetTables(null, "melmetro_test", null).Select(t => t.GetTableName()));
      Assert.DoesNotContain(OldPets, my.GetTables(null, "melmetro_test", null).Select(t => t.GetTableName()));
      Assert.Contains(OldPets, my.GetViews(null, "melmetro_test", null).Select(t => t.GetTableName()));
      my.Disconnect();
    }

    [Fact]
    public void PostgresColumnsCarryTheirTypesAndKeys()
    {
      var pg = Postgres();
      var columns = pg.GetColumns(null, "public", Pets);
      Assert.Equal(new[] { "id", "name", "age" }, columns.Select(c => c.GetColumnName()).ToArray());
      Assert.Equal(new[] { ColumnInfo.DATA_TYPE_INTEGER, ColumnInfo.DATA_TYPE_VARCHAR, ColumnInfo.DATA_TYPE_INTEGER }, columns.Select(c => c.GetDataType()).ToArray());
      Assert.True(columns[0].GetIsKey());
      Assert.True(columns[0].GetIsAutoIncrement());
      pg.Disconnect();
    }

    [Fact]
    public void PostgresMarksNoColumnOfATableWithoutSerialAsAutoIncrement()
    {
      var pg = Postgres();
      string plain = Pets + "_plain";
      foreach (var sql in new[] { "DROP TABLE IF EXISTS " + plain, "CREATE TABLE " + plain + " (code INTEGER PRIMARY KEY, name VARCHAR(40))" })
      {
        using (var cmd = pg.GetDbConnection().CreateCommand()) { cmd.CommandText = sql; cmd.ExecuteNonQuery(); }
      }
      Assert.DoesNotContain(pg.GetColumns(null, "public", plain), c => c.GetIsAutoIncrement());
      pg.Disconnect();
    }

    [Fact]
    public void MariaDbColumnsCarryTheirTypesAndKeys()
    {
      var my = MariaDb();
      var columns = my.GetColumns(null, "melmetro_test", Pets);
      Assert.Equal(new[] { "id", "name", "age" }, columns.Select(c => c.GetColumnName()).ToArray());
      Assert.Equal(new[] { ColumnInfo.DATA_TYPE_INTEGER, ColumnInfo.DATA_TYPE_VARCHAR, ColumnInfo.DATA_TYPE_INTEGER }, columns.Select(c => c.GetDataType()).ToArray());
      Assert.True(columns[0].GetIsKey());
      Assert.True(columns[0].GetIsAutoIncrement());
      my.Disconnect();
    }

    [Fact]
    public void PostgresListsProceduresAndParameters()
    {
      var pg = Postgres();
      Assert.Contains(CountOlder, pg.GetProcedures(null, "public", null).Select(p => p.GetProcedureName()));
      var parameters = pg.GetProcedureParameters(null, "public", CountOlder);
      Assert.Equal("min_age", Assert.Single(parameters).GetParameterName());
      pg.Disconnect();
    }

    [Fact]
    public void MariaDbListsProceduresAndParameters()
    {
      var my = MariaDb();
      Assert.Contains(CountOlder, my.GetProcedures(null, "melmetro_test", null).Select(p => p.GetProcedureName()));
      var parameters = my.GetProcedureParameters(null, "melmetro_test", CountOlder);
      Assert.Equal(new[] { "min_age", "how_many" }, parameters.Select(p => p.GetParameterName()).ToArray());
      Assert.Equal(new[] { 1, 4 }, parameters.Select(p => p.GetParamType()).ToArray());
      my.Disconnect();
    }

    [Fact]
    public void PostgresProcedureCallByNameTakesItsParameters()
    {
      var pg = Postgres();
      var parameters = new QueryParameterCollection();
      parameters.Add(new QueryParameter("min_age", (int)System.Data.DbType.Int32, 2));
      var rs = pg.ExecuteQuery(new SQLQuery(SqlParser.Parse(CountOlder), 4), parameters, 0);
      Assert.True(rs.Next());
      Assert.Equal(2, Convert.ToInt32(rs.GetValue(0)));
      rs.Close();
      pg.Disconnect();
    }

    [Fact]
    public void ContextFactoryPicksTheAccessByProviderAndPoolsIt()
    {
      var props = new ObjectHashtable();
      props.Put("providername", "Npgsql");
      props.Put("connectionstring", PgConn);
      var factory = new RealDbDataContextFactory(null);
      var pg = (RealDbDataAccess)factory.Acquire("Npgsql", props);
      Assert.IsType<PostGreSQLDataAccess>(pg);
      Assert.Same(pg, factory.Acquire("Npgsql", props));
      foreach (var sql in new[] { "DROP TABLE IF EXISTS dbaccess3_pets", "CREATE TABLE dbaccess3_pets (name VARCHAR(40), age INTEGER)", "INSERT INTO dbaccess3_pets VALUES ('Rex', 3), ('Kit', 1)" })
      {
        using (var cmd = pg.GetDbConnection().CreateCommand()) { cmd.CommandText = sql; cmd.ExecuteNonQuery(); }
      }
      Assert.Equal("Rex", Column0(Run(pg, "SELECT name FROM dbaccess3_pets WHERE age > @age", new QueryParameter("age", (int)System.Data.DbType.Int32, 2))));
      factory.Release();
    }

    [Fact]
    public void EmptyQueryIsRefusedBeforeTheDatabase()
    {
      var my = MariaDb();
      Assert.Throws<MIRORELException>(() => Run(my, ""));
      my.Disconnect();
    }

    [Fact]
    public void BadSqlReportsTheDatabasesError()
    {
      var pg = Postgres();
      var e = Assert.ThrowsAny<Exception>(() => Run(pg, "SELEC name FROM " + Pets));
      Assert.Contains("syntax", e.Message);
      pg.Disconnect();
    }

    [Fact]
    public void RefusedConnectionReportsTheProvidersError()
    {
      var e = Assert.Throws<MIRORELException>(() => Open(new PostGreSQLDataAccess(), "Npgsql", "Host=127.0.0.1;Port=1;Database=melmetro_test;UserName=melmetro;Password=melmetro-pw;"));
      Assert.Contains("Connection open failed", e.Message);
      e = Assert.Throws<MIRORELException>(() => Open(new MySQLDataAccess(), "MySql.Data.MySqlClient", "Server=127.0.0.1;Port=1;Database=melmetro_test;User ID=melmetro;Password=melmetro-pw;"));
      Assert.Contains("Connection open failed", e.Message);
    }

    [Fact]
    public void ConnectAfterARefusedConnectionTriesAgain()
    {
      var access = new PostGreSQLDataAccess();
      Assert.Throws<MIRORELException>(() => Open(access, "Npgsql", "Host=127.0.0.1;Port=1;Database=melmetro_test;UserName=melmetro;Password=melmetro-pw;"));
      var e = Assert.Throws<MIRORELException>(() => access.Connect());
      Assert.Contains("Connection open failed", e.Message);
    }
  }
}
