/*
 * Lists database views as output items, following the same connection and output pattern as
 * ListTables. Exec requests the ADO.NET Views collection with restrictions from GetViewArray. It
 * gathers name, type, schema and catalog from each row into locals and pushes an item only when a
 * name was found. Collecting into locals first lets VIEW columns take precedence over TABLE
 * aliases. It also lets MySQL rows from another database be dropped before anything is written.
 */
using MelmeTro;
using Asn1Codec;
using EvdeFen.Sql;
using System;
using System.Web;
using System.Data;
using System.Data.Common;

namespace MelmeTro.DbOps {
  public partial class ListViews : DatabaseTypeMapper, MIRORELOperation {

    /// <summary>
    /// Same descriptor layout as ListTables.Info, with IncludeSystemViews (default False) in place
    /// of the system-table flag.
    /// </summary>
    public string Info() {
      return ListViewsInfo + BuildConnectionInputs("db", "") + 
        "<input name='IncludeSystemViews' desc='Whether to include system views or not.' values='True,False' def='False'/>" +
        "<input name='Schema' desc='The view schema.'/>" +
        BuildNamespaceInput("db", "DbOps", "") + 
        BuildOutputInput("db", NameName, TableNameText) + 
        BuildOutputInput("db", TypeName, TableTypeText) + 
        BuildOutputInput("db", SchemaName, TableSchemaText) + 
        BuildOutputInput("db", CatalogName, TableCatalogText) +
        InfoClosingTag;
    }

    public void Exec(MIRORELContext context) {
      string provider = GetProvider(context);
      bool IncludeSystemViews = StringUtil.rg(context.GetInput("IncludeSystemViews"), false);
      string Schema = GetSchemaName(context);
      // Same Oracle and DB2 normalization as in ListTables, passing the system-views flag instead.
      if(provider != null && (provider.ToLower().Equals("oracle.dataaccess.client") || provider.ToLower().Equals("system.data.oracleclient") || provider.ToLower().Equals("ibm.data.db2")) && !StringUtil.aR(Schema)) {
        Schema = NormalizeIdentifier(Schema, IncludeSystemViews);
      }
      DbConnection conn = null;
      try {
        ConnectionManager conBuilder = new ConnectionManager();
        conBuilder.SetQueryText(provider);
        conBuilder.SetDescription(context.GetInput("conn"));
        conBuilder.SetTitle(context.GetInput("user"));
        conBuilder.SetSchemaName(context.GetInput("password"));
        conBuilder.OnOpened();
        conn = (DbConnection)conBuilder.GetInnerConnection();
        DataTable views = conn.GetSchema("Views", GetViewArray(context, IncludeSystemViews, provider, Schema));
        foreach(DataRow dr in views.Rows) {
          // Type defaults to View, and the locals below start null for each row so nothing leaks
          // from the previous row.
          context.GetOutputItem().ClearAttrs("db");
          context.SetOutput(TypeName, "View");
          string name = null;
          string type = null;
          string schema = null;
          string catalog = null;
          // VIEW columns always win: TABLE aliases fill a value only while it is still blank. If
          // TABLE_NAME comes before VIEW_NAME, the later VIEW_NAME overwrites it; if VIEW_NAME
          // comes first, TABLE_NAME is ignored. Non-string values such as DBNull are skipped.
          foreach(DataColumn col in views.Columns) {
            if(col.ColumnName.ToUpper().Equals("VIEW_NAME") && dr["VIEW_NAME"] is string) {
              name = (string)dr["VIEW_NAME"];
            } else if(col.ColumnName.ToUpper().Equals("VIEW_TYPE") && dr["VIEW_TYPE"] is string) {
              type = (string)dr["VIEW_TYPE"];
            } else if(col.ColumnName.ToUpper().Equals("VIEW_SCHEMA") && dr["VIEW_SCHEMA"] is string) {
              schema = (string)dr["VIEW_SCHEMA"];
            } else if(col.ColumnName.ToUpper().Equals("VIEW_CATALOG") && dr["VIEW_CATALOG"] is string) {
              catalog = (string)dr["VIEW_CATALOG"];
            } else if(col.ColumnName.ToUpper().Equals("TABLE_NAME") && dr["TABLE_NAME"] is string && String.IsNullOrWhiteSpace(name)) {
              name = (string)dr["TABLE_NAME"];
            } else if(col.ColumnName.ToUpper().Equals("TABLE_TYPE") && dr["TABLE_TYPE"] is string && String.IsNullOrWhiteSpace(type)) {
              type = (string)dr["TABLE_TYPE"];
            } else if(String.IsNullOrWhiteSpace(schema) && ((col.ColumnName.ToUpper().Equals("TABLE_SCHEMA") && dr["TABLE_SCHEMA"] is string) || (col.ColumnName.ToUpper().Equals("TABLE_SCHEM") && dr["TABLE_SCHEM"] is string))) {
              schema = (string)dr[col];
            } else if(String.IsNullOrWhiteSpace(catalog) && ((col.ColumnName.ToUpper().Equals("TABLE_CATALOG") && dr["TABLE_CATALOG"] is string) || (col.ColumnName.ToUpper().Equals("TABLE_CAT") && dr["TABLE_CAT"] is string))) {
              catalog = (string)dr[col];
            }
          }
          // For the MySQL provider, a row is dropped when its lower-cased schema differs from the
          // connection's Database; rows without a schema are kept. For example, schema Shop
          // against database shop is kept, but against sales it is dropped.
          if(provider.ToLower().Equals("mysql.data.mysqlclient")) {
            if(!String.IsNullOrEmpty(schema) && !schema.ToLower().Equals(conn.Database)) {
              continue;
            }
          }
          // Only values that were found overwrite the outputs set above.
          if(!String.IsNullOrEmpty(name)) {
            context.SetOutput(NameName, name);
          }
          if(!String.IsNullOrEmpty(type)) {
            context.SetOutput(TypeName, type);
          }
          if(!String.IsNullOrEmpty(schema)) {
            context.SetOutput(SchemaName, schema);
          }
          if(!String.IsNullOrEmpty(catalog)) {
            context.SetOutput(CatalogName, catalog);
          }
          // Rows without a name produce no item.
          if(!String.IsNullOrEmpty(name)) {
            context.PushItem();
          }
        }
      } catch(Exception ex) {
        // Errors carry the same db:ListTables label and message text that ListTables uses.
        throw new MIRORELException("db:ListTables", "Error listing tables [" + ex.Message + "].");
      } finally {
        if(conn != null && conn.State != ConnectionState.Closed)
          conn.Close();
      }
    }
    /// <summary>
    /// Only Npgsql and the two Oracle providers get restrictions, matched exactly. With Npgsql,
    /// includeSystemViews false and Schema public, the array is {null, public, null, VIEW}. Oracle
    /// gets {Schema} as owner. Any other provider gets null, which returns all views and ignores
    /// the flag.
    /// </summary>
    private string[] GetViewArray(MIRORELContext context, bool includeSystemViews, string provider, String Schema) {
      string[] viewArray;
      if (provider == null) {
        viewArray = null;
      }else if(provider.Equals("Npgsql")) {
        viewArray = new string[] { null, Schema, null, !includeSystemViews ? "VIEW" : null };
      } else if(provider.Equals("Oracle.DataAccess.Client") || provider.Equals("System.Data.OracleClient")) {
        viewArray = new string[] { Schema };
      } else {
        viewArray = null;
      }
      return viewArray;
    } 
    /// <summary>
    /// Assigns maxLength to the column's MaxLength; the generic constraint accepts any DataColumn
    /// subtype.
    /// </summary>
    internal static void SetColumnMaxLength<T0>(T0 column, int maxLength, int key1, int key2) where T0 : System.Data.DataColumn {
      column.MaxLength = maxLength;
    }

  }
}
