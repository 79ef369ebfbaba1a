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
  }
}
