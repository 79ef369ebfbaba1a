/*
 * Runs a non-query SQL statement and reports how many rows it changed. Exec gives a DbConnection2
 * the provider, connection, user and password, and sets auto-commit from GetNormalizeQuery. It
 * then runs the query through ExecuteCount and pushes one item with result Success and the count
 * as rowseffected.
 */
using MelmeTro;
using Asn1Codec;
using EvdeFen.Sql;
using System.Web;
using System.Data.Common;

namespace MelmeTro.DbOps {
  public class NonQuery : DatabaseTypeMapper, MIRORELOperation {

    public string Info() {
      return ExecuteQueryInfo + BuildConnectionInputsFull("db", "", true, true, true) +
        "<input name=query desc='The SQL query string.' required=true/>" +
        "<input name=enforceparameterizedquery desc='Enforce the parameterized verification for the SQL statement.' source='enforce_paramaterized_query_global' />" +
        BuildNamespaceInput("db", "DbOps", "") + BuildWildcardOutputInput("db", QueryOutputText) + InfoClosingTag;
    }

    public void Exec(MIRORELContext context) {
      DbConnection2 pa = new DbConnection2(8);
      pa.SetConnectionInfo(GetProvider(context), GetConnectionInput(context), GetUser(context), GetPassword(context));
      pa.SetAutoCommit(GetNormalizeQuery(context));
      // There is no catch here, so an exception from ExecuteCount propagates and no item is
      // pushed.
      int changed = pa.ExecuteCount(context, GetQuery(context));
      context.SetOutput("result", "Success");
      context.SetOutput("rowseffected", ""+changed);
      context.PushItem();
    }
  }
}
