/*
 * Declares a public contract with getter and setter pairs for query text, description, title,
 * schema name and an int nesting level. It also has a read-only database name, an open
 * notification, close, CreateCommand returning DbCommandBase, and a getter returning a
 * System.Data.IDbConnection.
 */
using System.Data;
using System.Data.Common;

namespace Asn1Codec
{
  public interface DbConnectionWrapper
  {
    string GetQueryText();

    void SetQueryText(string text);

    string GetDescription();

    void SetDescription(string description);

    string GetTitle();

    void SetTitle(string title);

    string GetSchemaName();

    void SetSchemaName(string name);

    int GetNestingLevel();

    void SetNestingLevel(int level);

    string GetDatabaseName();

    void OnOpened();

    void CloseConnection();

    DbCommandBase CreateCommand();

    System.Data.IDbConnection GetInnerConnection();
  }
}
