/*
 * Lists the parameters of one named stored procedure, one output item per parameter. Exec asks
 * GetParameters for a parameterised query for the provider, and GetParameters also reports through
 * a one-element array whether that query takes a schema. When a query exists, DbConnection2 runs
 * it with the procedure name, and the schema where allowed, bound as parameters. Otherwise
 * ExecInternal reads the ProcedureParameters schema collection and copies every string column into
 * a db-prefixed output.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.Xml.XPath;
using System.Data.SqlClient;
using Asn1Codec;

namespace MelmeTro.DbOps
{
    public class ListSPsParameters : DatabaseTypeMapper, MIRORELOperation
    {
        /// <summary>
        /// Advertises the same outputs as the procedure listing, plus the required sp input naming
        /// the procedure.
        /// </summary>
        public string Info()
        {
            return "<mirorel:info desc='Lists the stored procedures in the database.'>" +
                BuildConnectionInputs("db", "") +
                "<input name=sp desc='The name of the stored procedure.' required=true/>" +
                BuildNamespaceInput("db", "DbOps", "") +
                BuildOutputInput("db", NameName, ProcedureNameText) +
                BuildOutputInput("db", SchemaName, ProcedureSchemaText) +
                BuildOutputInput("db", CatalogName, ProcedureCatalogText) +
                BuildOutputInput("db", TypeName, ProcedureTypeText) +
                InfoClosingTag;
        }

        public void Exec(MIRORELContext context)
        {
            string spName = GetProcedureName(context);
            string inputScema = GetSchemaName(context);
            // This one-element array works as an out flag: GetParameters sets it to false for
            // providers whose query has no schema placeholder.
            bool[] useInputSchema = new bool[] {true};
            string parameters = GetParameters(context, useInputSchema);

            if (!string.IsNullOrEmpty(parameters))
            {
                DbCrudBase p = new DbConnection2(DetectProviderCode(GetProvider(context)));
                p.SetConnectionInfo(GetProvider(context), GetConnectionInput(context), GetUser(context), GetPassword(context));

                // The schema is bound only when the query accepts it and the input is non-empty.
                // Otherwise only spname is supplied, which matches the name-only query text chosen
                // in those cases.
                if (!useInputSchema[0] || string.IsNullOrEmpty(inputScema))
                {
                    p.ExecuteWithOutputs(context, "Parameter", parameters, new string[] { "spname" }, new string[] { spName });
                }
                else
                {
                    p.ExecuteWithOutputs(context, "Parameter", parameters, new string[] { "spname", SchemaName }, new string[] { spName, inputScema });
                }
                return;
            }
            ExecInternal(context);
        }

        private string GetParameters(MIRORELContext context, bool[] useSchema)
        {
            string providerName = "" + GetProvider(context);
            string inputSchema = GetSchemaName(context);
            object sql = "";
            if (providerName == "System.Data.CData.MySQL")
            {
                sql = "select * from information_schema.PARAMETERS where SPECIFIC_NAME = @spname order by ORDINAL_POSITION";
                useSchema[0] = false;
            }
            if (providerName == "System.Data.SqlClient")
            {
                if (string.IsNullOrEmpty(inputSchema))
                    sql = "select * from information_schema.PARAMETERS where SPECIFIC_NAME = @spname order by ORDINAL_POSITION";
                else
                    sql = "select * from information_schema.PARAMETERS where SPECIFIC_NAME = @spname and SPECIFIC_SCHEMA = @schema order by ORDINAL_POSITION";
            }
            if (providerName == "Oracle.DataAccess.Client" || providerName == "System.Data.OracleClient")
            {
                if (string.IsNullOrEmpty(inputSchema))
                    sql = "select * from ALL_ARGUMENTS WHERE OBJECT_NAME = :spname ORDER BY POSITION";
                else
                    sql = "select * from ALL_ARGUMENTS WHERE OBJECT_NAME = :spname AND OWNER = :schema ORDER BY POSITION";
            }
            if (providerName == "Npgsql")
            {
                // Joins parameters to routines on specific_name so the filter can use the
                // routine's plain name.
                sql = "select information_schema.PARAMETERS.ordinal_position, information_schema.PARAMETERS.parameter_mode, information_schema.PARAMETERS.parameter_name, information_schema.PARAMETERS.data_type, information_schema.routines.routine_name from information_schema.PARAMETERS LEFT OUTER JOIN information_schema.routines ON information_schema.PARAMETERS.specific_name = information_schema.routines.specific_name Where information_schema.routines.routine_name = @spname";
                useSchema[0] = false;
            }

            return sql as string;
        }

        private void ExecInternal(MIRORELContext context)
        {
            string providerName = GetProvider(context);
            string procName = GetProcedureName(context);
            string inputCatalog = GetSchemaName(context);

            // Only Oracle and DB2 schema names pass through NormalizeIdentifier. Other providers
            // use the input as given.
            if (providerName == "Oracle.DataAccess.Client" || providerName == "System.Data.OracleClient" || providerName == "IBM.Data.DB2")
            {
                if (!string.IsNullOrEmpty(inputCatalog))
                {
                    inputCatalog = NormalizeIdentifier(inputCatalog, false);
                }
            }
            
            DbConnection conn = null;
            try
            {
                // Uses the same connection setup as the procedure listing, with OnOpened called
                // before the inner connection is taken.
                ConnectionManager manager = new ConnectionManager();
                manager.SetQueryText(providerName);
                manager.SetDescription(context.GetInput("conn"));
                manager.SetTitle(context.GetInput("user"));
                manager.SetSchemaName(context.GetInput("password"));
                manager.OnOpened();
                conn = (DbConnection)manager.GetInnerConnection();

                using (System.Data.DataTable procTable = conn.GetSchema("ProcedureParameters", GetProceduresRestrictions(context, providerName , inputCatalog , procName)))
                {
                    foreach (DataRow tableRow in procTable.Rows)
                    {
                        context.GetOutputItem().ClearAttrs("db");
                        // Every string cell becomes an output named db: followed by the column
                        // name, so the set of outputs depends on the provider's collection.
                        // Non-string and DBNull cells are omitted.
                        foreach (DataColumn col in procTable.Columns)
                        {
                            if (tableRow[col] is string)
                                context.SetOutput("db:" + col.ColumnName, (string)tableRow[col]);
                        }
                        context.PushItem();
                    }
                }
            }
            catch (Exception e)
            {
                // Errors are wrapped under the operation name, and the finally block still closes
                // an open connection.
                throw new MIRORELException("db:ListSPsParameters", "Error listing SPsParameters [" + OperationDispatcher.GetExceptionMessage(e) + "].");
            }
            finally
            {
                if (conn != null && conn.State != ConnectionState.Closed)
                    conn.Close();
            }
        }

        /// <summary>
        /// Oracle's restrictions are the owner and then the procedure name, while other providers
        /// get a leading null slot. For example, schema dbo and procedure GetUser give { null, dbo,
        /// GetUser }.
        /// </summary>
        private string[] GetProceduresRestrictions(MIRORELContext context, string providerName, string inputParams1, string inputParams2)
        {
            if (providerName == null) return null;
            if (providerName == "Oracle.DataAccess.Client" || providerName == "System.Data.OracleClient")
            {
                return new string[] { inputParams1, inputParams2 };
            }
            return new string[] { null, inputParams1, inputParams2 };
        }
    }
}
