using System;
using System.IO;
using Xunit;

namespace MelmeTro.Tests
{
  /// <summary>
  /// UPDATE and DELETE on a table the API server's connection serves from a resource script: the
  /// statement cycle runs the script's MERGE or DELETE block with the statement's values in _input.
  /// (apiUpdate and apiDelete stop at the licence check; the connection behind it is run directly.)
  /// </summary>
  public class ScriptDmlTests : IDisposable
  {
    private readonly string dir;

    public ScriptDmlTests()
    {
      dir = Path.Combine(Path.GetTempPath(), "melmetro-dml-" + Guid.NewGuid().ToString("N"));
      Directory.CreateDirectory(dir);
      Func<string, string> block = method => "<mirorel:script method=\"" + method + "\">" +
        "<mirorel:set attr=\"file\" value=\"" + Path.Combine(dir, method + ".txt") + "\"/>" +
        "<mirorel:set attr=\"data\" value=\"[_input.id | def('none')] [_input.name | def('none')]\"/>" +
        "<mirorel:call op=\"fileWrite\"/></mirorel:script>\n";
      File.WriteAllText(Path.Combine(dir, "people.rsd"),
        "<mirorel:script xmlns:mirorel=\"http://www.melmetro.com/ns?BeldeVio/v2/\" xmlns:xs=\"http://www.w3.org/2001/XMLSchema\">\n" +
        "<mirorel:info title=\"people\"><attr name=\"id\" xs:type=\"int\" key=\"true\"/><attr name=\"name\" xs:type=\"string\"/></mirorel:info>\n" +
        "<mirorel:script method=\"GET\"><mirorel:push/></mirorel:script>\n" + block("MERGE") + block("DELETE") + "</mirorel:script>\n");
    }

    public void Dispose()
    {
      Directory.Delete(dir, true);
    }

    /// <summary>What the script's block for the method received, after the statement ran.</summary>
    private string Run(string method, string sql, params EvdeFen.Sql.QueryParameter[] parameters)
    {
      var connection = new Asn1Codec.PooledConnection("APIServer");
      connection.SetConnectionProperty("Location", dir);
      connection.OpenConnection();
      try
      {
        var collection = new EvdeFen.Sql.QueryParameterCollection();
        foreach (var parameter in parameters) collection.Add(parameter);
        connection.CreateDataContext().CreateStatement(connection, 1, sql).ExecuteQuery2(collection);
        return File.ReadAllText(Path.Combine(dir, method + ".txt"));
      }
      finally
      {
        connection.CloseConnection();
      }
    }

    [Fact]
    public void UpdateHandsTheScriptTheSetValueOfAPlaceholderAndTheKey()
    {
      // The n-th '?' takes the parameter named @n; the WHERE key is a literal.
      Assert.Equal("5 Bo", Run("MERGE", "UPDATE people SET name = ? WHERE id = 5", new EvdeFen.Sql.QueryParameter("@1", "Bo")));
    }

    [Fact]
    public void EditedRowIsUpdatedByEachKeyOfTheTableEvenWhenSelectedInAnotherOrder()
    {
      // The table's key is (a, b); the query selects b before a.
      File.WriteAllText(Path.Combine(dir, "pairs.rsd"),
        "<mirorel:script xmlns:mirorel=\"http://www.melmetro.com/ns?BeldeVio/v2/\" xmlns:xs=\"http://www.w3.org/2001/XMLSchema\">\n" +
        "<mirorel:info title=\"pairs\"><attr name=\"a\" xs:type=\"string\" key=\"true\"/><attr name=\"b\" xs:type=\"string\" key=\"true\"/><attr name=\"v\" xs:type=\"string\"/></mirorel:info>\n" +
        "<mirorel:script method=\"GET\"><mirorel:set attr=\"a\" value=\"1\"/><mirorel:set attr=\"b\" value=\"2\"/><mirorel:set attr=\"v\" value=\"x\"/><mirorel:push/></mirorel:script>\n" +
        "<mirorel:script method=\"MERGE\"><mirorel:set attr=\"file\" value=\"" + Path.Combine(dir, "pairs.txt") + "\"/>" +
        "<mirorel:set attr=\"data\" value=\"[_input.a | def('none')] [_input.b | def('none')] [_input.v | def('none')]\"/><mirorel:call op=\"fileWrite\"/></mirorel:script>\n</mirorel:script>\n");
      var connection = new Asn1Codec.PooledConnection("APIServer");
      connection.SetConnectionProperty("Location", dir);
      connection.OpenConnection();
      try
      {
        var rows = connection.CreateDataContext().CreateStatement(connection, 1, "SELECT b, a, v FROM pairs").ExecuteQuery2(new EvdeFen.Sql.QueryParameterCollection());
        Assert.True(rows.Next());
        var editable = new Asn1Codec.UpdatableResultSet(connection, rows);
        editable.MoveNext();
        editable.SetValue(2, "y");
        editable.UpdateRow(new EvdeFen.Sql.SqlTable("pairs"));
        Assert.Equal("1 2 y", File.ReadAllText(Path.Combine(dir, "pairs.txt")));
      }
      finally
      {
        connection.CloseConnection();
      }
    }

    [Fact]
    public void UpdategramDropsTheStagedRowsOfEachTablesGroup()
    {
      // Two people rows then one pets row make two groups; each group's rows are staged in its
      // table's #Temp table (held in the connection's metadata store under the table's name).
      File.Copy(Path.Combine(dir, "people.rsd"), Path.Combine(dir, "pets.rsd"));
      var connection = new Asn1Codec.PooledConnection("APIServer");
      connection.SetConnectionProperty("Location", dir);
      connection.SetConnectionProperty("allowupdategrams", "true");
      Asn1Codec.ConfigReader.i.Config(EvdeFen.Sql.DbOptions.IsBulkModeSupport, true);
      connection.OpenConnection();
      try
      {
        string gram = "<sync><after><people id='1'/></after><after><people id='2'/></after><after><pets id='3'/></after></sync>";
        connection.CreateDataContext().CreateStatement(connection, 1, gram).ExecuteQuery2(new EvdeFen.Sql.QueryParameterCollection());
        var staged = connection.GetSchemaCache().GetMetadataCache();
        Assert.Empty(staged.GetColumns(null, null, "people"));
        Assert.Empty(staged.GetColumns(null, null, "pets"));
      }
      finally
      {
        Asn1Codec.ConfigReader.i.Config(EvdeFen.Sql.DbOptions.IsBulkModeSupport, false);
        connection.CloseConnection();
      }
    }

    [Fact]
    public void DeleteHandsTheScriptTheKey()
    {
      Assert.Equal("7 none", Run("DELETE", "DELETE FROM people WHERE id = 7"));
    }
  }
}
