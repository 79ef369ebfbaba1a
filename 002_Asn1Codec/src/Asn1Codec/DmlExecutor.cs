/*
 * Runs data-changing statements through the connection's data access layer and turns their outcome
 * into an in-memory result. PrepareParser applies the date format and provider rewrites before
 * execution. CreateResultSet refuses to run on a read-only connection unless the query is
 * passthrough. It then executes the prepared query or one freshly built from the parser, records
 * the rows affected in PendingCount and drops the table's cached schema. WrapResultSet may replace
 * an INSERT ... SELECT result with rows read from the "LastResultInfo" table, each annotated with
 * batch, operation and message, and always registers a ResultSetWrapper as the connection's active
 * session.
 */
using System;
using EvdeFen.Sql;
using MelmeTro;
namespace Asn1Codec
{
    internal class DmlExecutor : BaseDataStatement
    {

        public override bool ApplyProviderModifications()
        {
            // Passthrough queries are sent as written, so provider rewrites are skipped entirely
            // for them.
            bool passthrough = ConnectionContext.IsPassthroughQuery();
            if (!passthrough)
            {
                bool modified = new StatementModifier(ConnectionContext).Modify(Parser);
                if (modified)
                {
                    // The same parser object is handed back, so the base class works with whatever
                    // tree it holds after the modifier ran.
                    ReplaceParser(Parser);
                }
            }
            return base.ApplyProviderModifications();
        }

        protected internal override IResultSet CreateResultSet()
        {
            // Writes are allowed when the "readonly" connection setting is false, which is its
            // default, or when the query is passthrough. A read-only connection with an ordinary
            // statement ends in the exception below.
            bool allowed = !(ConnectionContext.GetConnectionBool("readonly", false)) || ConnectionContext.IsPassthroughQuery();
            if (!allowed)
            {
                throw (ErrorFactory2.Y("ExecuteException", "The read-only data source supports only SELECT queries.", new object[0]));
            }
            IDataNode dataNode = ConnectionContext.GetDataAccess();
            object result;
            bool prepared = PreparedQuery != null;
            if (prepared)
            {
                result = (dataNode as IDataAccess).ExecuteQuery(PreparedQuery, Parameters, Behavior);
            }
            else
            {
                // Table is refreshed from the current parser before a query is built from it, so
                // the cache entry dropped later belongs to this statement's table.
                Table = GetTable2();
                SQLQuery query = new SQLQuery(Parser, CommandType);
                result = (dataNode as IDataAccess).ExecuteQuery(query, Parameters, Behavior);
            }
            // A result that is not an IResultSet counts as zero rows affected.
            PendingCount = (((result as IResultSet) == null) ? 0 : ((result as IResultSet).GetRowsAffected()));
            // Removes the changed table from the connection's schema cache after the data change,
            // when a cache exists.
            InvalidateTableCache();
            IResultSet ret;

            try
            {
                // Rows are copied into items before the finally block closes the source result, so
                // the returned EmptyResultSet does not rely on the closed reader.
                ret = new EmptyResultSet(ToItems(result as IResultSet), PendingCount);
            }
            finally
            {
                // Errors from Close are swallowed so they cannot replace the returned result or an
                // exception already in flight.
                try
                {
                    (result as IResultSet).Close();
                }
                catch (Exception)
                {
                }
            }
            return (ret);
        }

        protected internal override void PrepareParser()
        {
            ApplyDateFormat();
            // When the provider rewrote the statement, Table is looked up again so it follows the
            // rewritten statement.
            bool modified = ApplyProviderModifications();
            if (modified)
            {
                Table = GetTable2();
            }
        }

        protected internal override void OnInitialize()
        {
            base.OnInitialize();
        }

        protected internal override IResultSet WrapResultSet(IResultSet rs)
        {
            IResultSet wrapped = base.WrapResultSet(rs);
            ResultSetWrapper session = new ResultSetWrapper(ConnectionContext, Table, Parser);
            // The LastResultInfo path runs only for an INSERT with a SELECT source whose
            // base-wrapped result is an EmptyResultSet. Every other statement keeps the base
            // wrapper's result.
            bool skip = !HasInsertSelect() || !(wrapped is EmptyResultSet);
            if (!skip)
            {
                BulkRowsStore store = ConnectionContext.GetQueryBuilder();
                // If no "LastResultInfo" table exists, wrapped is left as it is.
                skip = !store.TableExists("LastResultInfo");
                if (!skip)
                {
                    TypedList<MelmeTro.MIRORELItem> items = new TypedList<MelmeTro.MIRORELItem>();
                    System.Array rows = ConnectionContext.GetQueryBuilder().SelectRows("LastResultInfo");
                    // A null row array leaves items empty, but wrapped is still replaced below by
                    // an empty list carrying the original rows-affected count.
                    skip = rows == null;
                    if (!skip)
                    {
                        foreach (MelmeTro.MIRORELItem item in rows)
                        {
                            object batchId = GetVariable("batchid");
                            bool noBatch = batchId == null;
                            if (!noBatch)
                            {
                                // Batch is set only when a "batchid" variable exists.
                                item.SetAttr("Batch", ValueHelper2.ConvertToString<object>(batchId, 'ǎ', 493));
                            }
                            item.SetAttr("Operation", GetOperationName());
                            item.SetAttr("Message", BuildMessage(item));
                            items.Add(item);
                        }
                    }
                    wrapped = new EmptyResultSet(items, wrapped.GetRowsAffected());
                }
            }
            skip = !(wrapped is EmptyResultSet);
            if (!skip)
            {
                // The session receives a new EmptyResultSet constructed from wrapped, a separate
                // object from the one returned to the caller.
                session.SetResultSet(((IResultSet)(new EmptyResultSet((EmptyResultSet)wrapped))));
            }

            // Runs for every statement, so the active session is replaced even when no result was
            // attached to it.
            ConnectionContext.SetActiveSession(session);

            return wrapped;
        }

        protected internal virtual bool HasInsertSelect()
        {
            // True only for an INSERT that carries a SELECT. A null parser or a missing insert
            // also gives false.
            return ((Parser != null) && (Parser.GetInsert() != null) && (Parser.GetInsert().GetSelect() != null));
        }

        private TypedList<MelmeTro.MIRORELItem> ToItems(IResultSet rs)
        {
            object items = null;
            // A PagedResultSet already holds its rows, so they are taken directly instead of being
            // read row by row.
            bool paged = rs is PagedResultSet;
            if (paged)
            {
                items = (rs as PagedResultSet).GetRows();
            }
            else
            {
                TypedList<MelmeTro.MIRORELItem> list = new TypedList<MelmeTro.MIRORELItem>();
                // A null rs yields an empty list.
                while (rs != null && rs.Next())
                {
                    object row = RowFactory.i();
                    foreach (ColumnInfo column in rs.GetMetadata())
                    {
                        object value = rs.GetValue(column.GetOrdinal());
                        object name = column.GetColumnName();
                        string text = null;
                        // Null column values stay null attributes; other values are converted to
                        // text.
                        bool isNull = value == null;
                        if (!isNull)
                        {
                            text = ValueHelper2.ConvertToString<object>(value, '͎', 877);
                        }
                        (row as MelmeTro.MIRORELItem).SetAttr(StringUtil.aF((name as string)), text);
                    }
                    list.Add(row as MelmeTro.MIRORELItem);
                }
                items = list;
            }
            return (items as TypedList<MelmeTro.MIRORELItem>);
        }

        private void InvalidateTableCache()
        {
            object cache = ConnectionContext.GetSchemaCache();
            bool noCache = ((cache as SqlCacheManager).schemaCache == null);
            if (!noCache)
            {
                (cache as SqlCacheManager).schemaCache.DropTableQuietly(Table.GetName());
            }
        }

        private string GetOperationName()
        {
            string operation = "INSERTED";
            // The first matching type test wins, and any other statement type is reported as
            // "INSERTED".
            if (this is UpdateCommandBase)
            {
                operation = "UPDATED";
            }
            else if (this is DeleteCommand)
            {
                operation = "DELETED";
            }
            else if (this is UpsertCommand)
            {
                operation = "UPSERTED";
            }
            return operation;
        }

        private string BuildMessage(MelmeTro.MIRORELItem item)
        {
            string message = "";
            object success = item.GetAttr("Success");
            object errorMessage = item.GetAttr("ErrorMessage");
            object statusCode = item.GetAttr("ErrorStatusCode");
            // Success is judged from the Success and ErrorMessage attributes together. Succeeded
            // rows get an empty message; others get "FAILED" or a text built from ErrorStatusCode,
            // ":" and ErrorMessage, chosen by a check on the status code.
            bool succeeded = !StringUtil.ru("false", (success as string)) && StringUtil.aR((errorMessage as string));
            if (!succeeded)
            {
                message = (StringUtil.aR(statusCode as string) ? "FAILED" : MessageFormatter.y<string, string, string>(statusCode as string, ":", errorMessage as string, 'Ð', 252));
            }
            return message;
        }

        public DmlExecutor()
        {
            PendingCount = 0;
        }
    }
}
