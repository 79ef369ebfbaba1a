using System;
using System.Data;
using EvdeFen.Sql;

namespace Asn1Codec
{
    /// <summary>
    /// The ParameterBinder helpers the statement/cache layer calls; the readable twin is 006's
    /// SchemaHelper (the 006 copies of the same callers call it), whose connection-free helpers
    /// are called as they are and whose logging helpers are written here on the 002 connection.
    /// </summary>
    public static partial class ParameterBinder
    {
        internal static CommandBehavior w(int behavior) { return SqlFunctions.SchemaHelper.ToCommandBehavior(behavior); }
        internal static Type U(string typeName) { return SqlFunctions.SchemaHelper.ResolveType(typeName); }
        internal static DbType M(Type type) { return SqlFunctions.SchemaHelper.ToDbType(type); }
        internal static string h(DbType type) { return SqlFunctions.SchemaHelper.ToTypeName(type); }
        internal static DbType ToDbType(int typeCode) { return SqlFunctions.SchemaHelper.ToDbTypeFromCode(typeCode); }
        internal static int UU(string text) { return SqlFunctions.SchemaHelper.ParseInt(text); }
        internal static ObjectHashtable Y(string settings) { return SqlFunctions.SchemaHelper.ParseParameters(settings); }
        internal static string Y() { return SqlFunctions.SchemaHelper.GetCacheFilePath(); }
        internal static int ParseInt(string text) { return SqlFunctions.SchemaHelper.ParseInt(text); }
        internal static SqlValueType ToValueType(int typeCode) { return SqlFunctions.SchemaHelper.ToSqlValueType(typeCode); }
        internal static QueryParameter GetParameter(QueryParameterCollection parameters, string name) { return SqlFunctions.SchemaHelper.FindParameterByName(parameters, name); }
        internal static QueryParameter FindParameter(QueryParameterCollection parameters, string name) { return SqlFunctions.SchemaHelper.FindParameterByName(parameters, name); }
        internal static SqlExpression RemoveCriteriaColumn(SqlConditionNode criteria, string columnName, bool likeOnly) { return SqlFunctions.SchemaHelper.FindMatchingExpression(criteria, columnName, likeOnly); }
        internal static ColumnInfoCollection GetColumns(IDataConnection connection, string catalog, string schema, string table) { return new ColumnInfoCollection(SqlFunctions.SchemaHelper.GetColumnsOrThrow(connection, catalog, schema, table)); }
        internal static ColumnInfoCollection GetTableColumns(IDataConnection connection, string catalog, string schema, string table) { return GetColumns(connection, catalog, schema, table); }

        /// <summary>
        /// The rows a result set stands for: a cached result set's current row, any other its
        /// affected rows.
        /// </summary>
        internal static long x(IResultSet results)
        {
            if (results is ResultSetBase)
            {
                return ((ResultSetBase)results).GetCurrentRow();
            }
            return results.GetRowsAffected();
        }

        internal static void LogPageResult(ApiServerConnectionBase connection, string nextPage, long count, long startMillis)
        {
            TextBuilder builder = new TextBuilder();
            builder.Append(TraceMessages.FormatMessage("Page successful: {0} results ({1} ms).", new object[] { count, Clock.CurrentMillis() - startMillis }));
            if (nextPage != null)
            {
                builder.Append(" ").Append(TraceMessages.FormatMessage("NextPage: [{0}].", new object[] { nextPage }));
            }
            connection.LogMessage(builder.ToString(), 2);
        }

        /// <summary>
        /// Logs the executed query, "Schema Only" for behavior bit 2, and its result count (when it
        /// is a SELECT and a count is given) and time.
        /// </summary>
        internal static void M(ApiServerConnectionBase connection, SqlParser parser, int behavior, long count, long startMillis)
        {
            TextBuilder builder = new TextBuilder();
            builder.Append(TraceMessages.FormatMessage("Executed query: [{0}].", new object[] { parser.GetOriginal() }));
            if ((behavior & 2) > 0)
            {
                builder.Append(" ").Append(TraceMessages.FormatMessage("Mode: [Schema Only].", new object[0]));
            }
            if (parser.GetSelect() != null && count >= 0L)
            {
                builder.Append(" ").Append(TraceMessages.FormatMessage("Success: {0} results ({1} ms).", new object[] { count, Clock.CurrentMillis() - startMillis }));
            }
            else
            {
                builder.Append(" ").Append(TraceMessages.FormatMessage("Success: ({0} ms).", new object[] { Clock.CurrentMillis() - startMillis }));
            }
            connection.LogMessage(builder.ToString(), 1);
        }

        internal static void LogQueryResult(ApiServerConnectionBase connection, SqlParser parser, int behavior, long count, long startMillis)
        {
            M(connection, parser, behavior, count, startMillis);
        }
    }
}
