/*
 * Serves the app_requests log through OData-style attributes read from the request's meta item. An
 * optional count query runs first and can end the call when only the count is wanted. Otherwise
 * the full select is parsed, its parameters are bound, and the rows are written out, limited by
 * the count. PrepareStatement adjusts both statements the same way, so the count and the rows
 * cover the same set. Connection is closed once in the outer finally.
 */
using System;
using MelmeTro;

using EvdeFen.Sql;


using Asn1Codec;

using Encoding = System.Text.Encoding;
using HashAlgorithm = System.Security.Cryptography.HashAlgorithm;
using ODataParser = EvdeFen.OData.ODataParser;

namespace MelmeTro.AppOps
{
    public partial class GetAPIRequestLogs 
        : OracleSchemaBuilder, 
            MIRORELOperation
    {
        /// <summary>
        /// Mutates the parsed statement before building SQL. It adds a time IS NOT NULL condition
        /// and replaces any column named table with a script column given table as its second
        /// argument, appended at the end of the list.
        /// </summary>
        private static string PrepareStatement(SqlStatement _statement) 
        {
            _statement.AddCondition(new SqlCriteria(new SqlGeneralColumn("time"), ComparisonType.IS_NOT, 
                new SqlValueExpression(SqlValueType.NULL, "NULL")));
            object _columns = _statement.GetColumns();
            // Columns are rewritten only when the column list is a non-empty SqlCollection of
            // SqlColumn.
            if ((_columns is SqlCollection<SqlColumn>) && ((_columns as SqlCollection<SqlColumn>).Size() > 0))
            {
                for (int _i = 0; _i < (_columns as SqlCollection<SqlColumn>).Size(); _i++)
                {
                    if (StringUtil.rP(((SqlCollection<SqlColumn>)_columns).Get(_i).GetColumnName(), "table"))
                    {
                        SqlExpression _exp = new SqlGeneralColumn("script", "table");
                        ((SqlCollection<SqlColumn>)_columns).RemoveAt(_i);
                        (_columns as SqlCollection<SqlColumn>).Add((object)_exp as SqlColumn);
                    }
                }
            }
            return DatabaseConnector.BuildSql(_statement);
        }

        public void Exec(MIRORELContext Context)
        {
            try
            {
                this.EnsureInitialized(Context);
                // Tells the parser the column types for timestamp, id and bytes, which affect how
                // their filter values are typed.
                TypedHashtable<string, string> _typemaps = new TypedHashtable<string, string>();
                _typemaps.Put("timestamp", "datetime");
                _typemaps.Put("id", "int");
                _typemaps.Put("bytes", "long");
                MIRORELItem _request = Context.GetMetaItem();
                // select, orderby and navigation go through StringUtil.rj with literal second
                // arguments. filter, top and skip are passed on as read.
                object _odataselect = StringUtil.rj(_request.GetAttr("odata:select"), "*");
                object _odatafilter = _request.GetAttr("odata:filter");
                object _odatatop = _request.GetAttr("odata:top");
                object _odataskip = _request.GetAttr("odata:skip");
                object _odataorderby = StringUtil.rj(_request.GetAttr("odata:orderby"), "timestamp desc");
                object _datasource = StringUtil.rj(_request.GetAttr("odata:navigation"), "app_requests");
                object _orderbylist = DatabaseConnector.GetKeys(_request as MIRORELItem);
                // Stays -1 when no count is requested, and is handed to WriteRowsLimited either
                // way.
                int _count = -1;
                if (DatabaseConnector.IsCountRequested(Context))
                {
                    try
                    {
                        // Only the filter is passed; select, top, skip and orderby are null. The
                        // count therefore covers every matching row, not only the requested page.
                        ODataParser _parser = ODataParser.ParseSelect("app_requests/$count", "app_requests", (string)null, (string)_odatafilter, (string)null, (string)null,
                                (string)null, (TypedStack<string>)null, _typemaps);
                        // Goes through PrepareStatement so the count carries the same time IS NOT
                        // NULL condition as the row query.
                        object _countsql = PrepareStatement(_parser.Statement);
                        _count = DatabaseConnector.ExecuteCount(Connection, (string)_countsql, _parser.ParameterNames,
                            _parser.ParameterValues, _parser.ParameterTypeMap);

                        // For a count-only request, a single item holding the count is pushed and
                        // the row query is skipped.
                        if (DatabaseConnector.IsCountOnly(Context))
                        {
                            Context.SetOutput("count", ColumnVisitor.ConcatToString<object, object>("", (object)_count, 274, 350));
                            Context.PushItem();
                            return;
                        }
                    }
                    catch (Exception e)
                    {
                        throw new MIRORELException("GetAPIRequestLogs", MimeCodecException.GetExceptionText(e));
                    }
                }

                try
                {
                    // The data source comes from the navigation attribute. Keys from GetKeys are
                    // passed as the order-by list.
                    ODataParser _parser = ODataParser.ParseSelect((string)_datasource, "app_requests", _odataselect as string, (string)_odatafilter,
                        (string)_odatatop, (string)_odataskip, (string)_odataorderby, (TypedStack<string>)_orderbylist, _typemaps);
                    object _selectsql = PrepareStatement(_parser.Statement);
                    // Parameters are bound before QueryRows so the parser's placeholders have
                    // values when the statement runs.
                    DatabaseConnector.BindParameters(Connection, _parser.ParameterNames, _parser.ParameterValues, _parser.ParameterTypeMap);
                    DatabaseConnector.WriteRowsLimited(Context, Connection.QueryRows((string)_selectsql), _count);
                }
                catch (Exception e)
                {
                    throw new MIRORELException("GetAPIRequestLogs", MimeCodecException.GetExceptionText(e));
                }
            }
            finally
            {
                Connection.Close();
            }
        }

        /// <summary>
        /// Lists the output fields. The table field is filled from the script column through the
        /// rewrite in PrepareStatement.
        /// </summary>
        public string Info()
        {
            return "<mirorel:info desc='Gets the API request log.'>" +
            "<output name='id' description='The Id of the request.'/>" +
            "<output name='url' description='The URL of the request.'/>" +
            "<output name='timestamp' description='The time when the request was handled.'/>" +
            "<output name='method' description='The HTTP method.'/>" +
            "<output name='user' description='The user.'/>" +
            "<output name='remoteip' description='The remote IP address from the request.'/>" +
            "<output name='table' description='The table of the request.'/>" +
            "<output name='status' description='The status of the request result.'/>" +
            "<output name='bytes' description='The size of the request.'/>" +
            "</mirorel:info>";
        }

    }
}
