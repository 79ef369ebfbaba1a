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
  }
}
