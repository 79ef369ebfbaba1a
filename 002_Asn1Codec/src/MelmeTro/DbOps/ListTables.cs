/*
 * Lists a database's tables as output items. Info describes the inputs and the four outputs. Exec
 * reads the provider, the schema and the system-table flag, then opens a connection through
 * ConnectionManager. It asks ADO.NET GetSchema for the Tables collection, using restrictions built
 * by GetTableArray, and pushes one item per kept row. Once a connection was obtained, it is closed
 * whether or not listing succeeded.
 */
using MelmeTro;
using Asn1Codec;
using EvdeFen.Sql;
using System;
using System.Web;
using System.Data;
using System.Data.Common;

namespace MelmeTro.DbOps {
  public partial class ListTables : DatabaseTypeMapper, MIRORELOperation {

    /// <summary>
    /// The descriptor is built from the connection inputs, the IncludeSystemTables (default False)
    /// and Schema inputs, the namespace, and one output each for name, type, schema and catalog.
    /// </summary>
    public string Info() {
      return ListTablesInfo + BuildConnectionInputs("db", "") + 
        "<input name='IncludeSystemTables' desc='Whether to include system tables or not.' values='True,False' def='False'/>" +
        "<input name='Schema' desc='The table schema.'/>" +
        BuildNamespaceInput("db", "DbOps", "") + 
        BuildOutputInput("db", NameName, TableNameText) + 
        BuildOutputInput("db", TypeName, TableTypeText) + 
        BuildOutputInput("db", SchemaName, TableSchemaText) + 
        BuildOutputInput("db", CatalogName, TableCatalogText) +
        InfoClosingTag;
    }

    public void Exec(MIRORELContext context) {
      string provider = GetProvider(context);
      bool IncludeSystemTables = StringUtil.rg(context.GetInput("IncludeSystemTables"), false);
      string Schema = GetSchemaName(context);
      // Provider names are lower-cased here, so any casing of the Oracle or DB2 names reaches
      // NormalizeIdentifier, but only when the aR check on Schema is false.
      if (provider != null && (provider.ToLower().Equals("oracle.dataaccess.client") || provider.ToLower().Equals("system.data.oracleclient") || provider.ToLower().Equals("ibm.data.db2")) && !StringUtil.aR(Schema)) {
        Schema = NormalizeIdentifier(Schema, IncludeSystemTables);
      }
      DbConnection conn = null;
      try {
        ConnectionManager conBuilder = new ConnectionManager();
        // Provider, connection input, user and password go to the builder through these setters
        // before OnOpened; only after that is the inner connection taken and cast to DbConnection.
        conBuilder.SetQueryText(provider);
        conBuilder.SetDescription(context.GetInput("conn"));
        conBuilder.SetTitle(context.GetInput("user"));
        conBuilder.SetSchemaName(context.GetInput("password"));
        conBuilder.OnOpened();
        conn = (DbConnection)conBuilder.GetInnerConnection();
        DataTable tables = conn.GetSchema("Tables", GetTableArray(context, IncludeSystemTables, provider, Schema));
        foreach (DataRow dr in tables.Rows) {
          // Each row first clears the db attributes so the previous row's values do not carry
          // over, and type starts as Table until a string TABLE_TYPE replaces it.
          context.GetOutputItem().ClearAttrs("db");
          context.SetOutput(TypeName, "Table");
          // Rows whose TABLE_TYPE passes the rP check against VIEW are skipped before an item is
          // pushed.
          if (tables.Columns.Contains("TABLE_TYPE") && StringUtil.rP("" + dr["TABLE_TYPE"], "VIEW")) continue;
          // Providers name columns differently, so each alias is matched upper-cased: TBL_NAME for
          // the name, TABLE_SCHEM or OWNER for the schema, TABLE_CAT for the catalog. Non-string
          // values such as DBNull are ignored, and a later matching column overwrites an earlier
          // one.
          foreach (DataColumn col in tables.Columns) {
            if (col.ColumnName.ToUpper().Equals("TABLE_NAME") && dr["TABLE_NAME"] is string) {
              context.SetOutput(NameName, (string)dr["TABLE_NAME"]);
            } else if (col.ColumnName.ToUpper().Equals("TBL_NAME") && dr["TBL_NAME"] is string) {
              context.SetOutput(NameName, (string)dr["TBL_NAME"]);
            } else if (col.ColumnName.ToUpper().Equals("TABLE_TYPE") && dr["TABLE_TYPE"] is string) {
              context.SetOutput(TypeName, (string)dr["TABLE_TYPE"]);
            } else if (col.ColumnName.ToUpper().Equals("TABLE_SCHEMA") && dr["TABLE_SCHEMA"] is string){
              context.SetOutput(SchemaName, (string)dr["TABLE_SCHEMA"]);
            } else if (col.ColumnName.ToUpper().Equals("TABLE_SCHEM") && dr["TABLE_SCHEM"] is string){
              context.SetOutput(SchemaName, (string)dr["TABLE_SCHEM"]);
            } else if (col.ColumnName.ToUpper().Equals("OWNER") && dr["OWNER"] is string){
              context.SetOutput(SchemaName, (string)dr[col]);
            } else if (col.ColumnName.ToUpper().Equals("TABLE_CATALOG") && dr["TABLE_CATALOG"] is string) {
              context.SetOutput(CatalogName, (string)dr[col]);
            } else if (col.ColumnName.ToUpper().Equals("TABLE_CAT") && dr["TABLE_CAT"] is string){
              context.SetOutput(CatalogName, (string)dr[col]);
            }
          }
          context.PushItem();
        }
      } catch(Exception ex) {
        // Any failure, including while opening, is rethrown keeping only the original message
        // text.
        throw new MIRORELException("db:ListTables", "Error listing tables [" + ex.Message + "].");
      } finally {
        if(conn != null && conn.State != ConnectionState.Closed)
          conn.Close();
      }
    }
    /// <summary>
    /// Provider names are matched exactly here. For SqlClient with includeSystemTables false and
    /// Schema dbo, the result is {null, dbo, null, BASE TABLE}: any catalog, owner dbo, any name,
    /// base tables only. SQLite uses TABLE as the type, and Oracle gets a one-element owner array.
    /// Other or null providers get null, so the flag does not affect them.
    /// </summary>
    private string[] GetTableArray(MIRORELContext context, bool includeSystemTables, string provider, String Schema) {
      string[] tableArray;
      if (provider == null) {
        tableArray = null;
      }else if(provider.Equals("System.Data.CData.MySQL") || provider.Equals("System.Data.SqlClient")) {
        tableArray = new string[] {null, Schema, null, !includeSystemTables ? "BASE TABLE" : null };
      } else if(provider.Equals("Npgsql")) {
        tableArray = new string[] { null, Schema, null, !includeSystemTables ? "BASE TABLE" : null };
      } else if(provider.Equals("System.Data.SQLite")) {
        tableArray = new string[] {null, Schema, null, !includeSystemTables ? "TABLE" : null};
      } else if(provider.Equals("Oracle.DataAccess.Client") || provider.Equals("System.Data.OracleClient")) {
        tableArray = new string[] { Schema };
      } else {
        tableArray = null;
      }
      return tableArray;
    } 

  }
}
