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
    public void DeleteHandsTheScriptTheKey()
    {
      Assert.Equal("7 none", Run("DELETE", "DELETE FROM people WHERE id = 7"));
    }
  }
}
