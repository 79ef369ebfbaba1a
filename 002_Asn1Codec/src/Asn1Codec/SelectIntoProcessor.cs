using System;
using EvdeFen.Sql;
using MelmeTro;
namespace Asn1Codec
{
    internal sealed class SelectIntoProcessor : StandardStatement
    {
        /// <summary>
        /// Holds the INTO table (sourceTable), the URL scheme (aliasName) and the rest of the URL
        /// (columnName) for CreateResultSet.
        /// </summary>
        private ColumnRuleRewriter.RenameRule.PendingEntry target = new ColumnRuleRewriter.RenameRule.PendingEntry();
        private string selectIntoDatabase = null;
        protected internal override void PrepareParser()
        {
            SqlSelectIntoStatement selectInto = Parser.GetSelectInto();
            target.sourceTable = selectInto.GetSelectIntoTable();
            selectIntoDatabase = selectInto.GetSelectIntoDatabase();
            object location = selectIntoDatabase;
            object table = target.sourceTable;
            // The location is looked for in order: the INTO database, then the table's catalog,
            // schema and finally name, each taken only when the previous value is judged absent.
            bool found = !StringUtil.aR(location as string);
            if (!found)
            {
                location = ((SqlTable)table).GetCatalog();
            }
            found = !StringUtil.aR((string)location);
            if (!found)
            {
                location = ((SqlTable)table).GetSchema();
            }
            found = !StringUtil.aR(location as string);
            if (!found)
            {
                location = ((SqlTable)table).GetName();
            }
            // Anything that does not split into exactly two parts leaves the target unset, so the
            // statement runs as an ordinary query.
            object parts = SplitUrl(location as string);
            bool invalid = !(parts is string[]) || !(((parts as string[]).Length == 2));
            if (!invalid)
            {
                target.aliasName = (parts as string[])[0];
                target.columnName = (parts as string[])[1];
            }
            bool noTarget = StringUtil.aR(target.aliasName);
            if (!noTarget)
            {
                // The inner SELECT is rendered as SQL text in the configured dialect and parsed
                // again, so base preparation and execution see a plain query rather than the
                // SELECT INTO.
                object builder = SqlBuilder.CreateBuilder(ConfigReader.i.GetConfigAsString(DbOptions.Dialect));
                Parser = SqlParser.Parse((builder as SqlBuilder).Build(selectInto.GetSelectStatement()));
            }
            base.PrepareParser();
        }
        protected internal override IResultSet CreateResultSet()
        {
            object source = base.CreateResultSet();
            // Without a target the statement behaves as a plain query and the base result is
            // returned as it is.
            bool hasTarget = !StringUtil.aR(target.aliasName);
            if (!hasTarget)
            {
                return ((IResultSet)source);
            }
            // The target connection is opened per statement and closed after the last row or when
            // an exception ends the export.
            object access = CreateTargetDataAccess(target.aliasName, target.columnName);
            (access as IDataAccess).Connect();
            try
            {
            // The target table takes its column names, types, sizes, scales and key flags from the
            // source metadata, so the shape is read before any row is fetched.
            object columns = (source as IResultSet).GetMetadata();
            object createParser = SqlParser.Parse(BuildCreateTableSql(target.sourceTable, columns as ColumnInfo[]));
            (access as IDataAccess).ExecuteQuery(new SQLQuery(createParser as SqlParser, 1), null, 0);
            object insertParser = SqlParser.Parse(BuildInsertSql(target.sourceTable, columns as ColumnInfo[]));
            object insertQuery = new SQLQuery(insertParser as SqlParser, 1);
            (access as IDataAccess).PrepareQuery(insertQuery as SQLQuery);
            // Parameters are built in column order, so parameter i receives source column i on
            // each row.
            QueryParameterCollection parameters = BuildParameters(columns as ColumnInfo[]);
            int rowsAffected = 0;
            while ((source as IResultSet).Next())
            {
                int i;
                for (i = 0; i < parameters.Size(); i++)
                {
                    // The same parameter objects are overwritten for every row, and the prepared
                    // INSERT is reused.
                    parameters.Get(i).SetValue((source as IResultSet).GetValue(i));
                }
                object inserted = (access as IDataAccess).ExecuteQuery(insertQuery as SQLQuery, parameters, 0);
                rowsAffected += ((inserted as IResultSet).GetRowsAffected());
            }
            // Only a rows-affected count is returned; the copied rows themselves are not.
            return (new EmptyResultSet(rowsAffected));
            }
            finally
            {
                (access as IDataAccess).Disconnect();
            }
        }
        private static string BuildCreateTableSql(SqlTable table, ColumnInfo[] columns)
        {
            object builder = SqlBuilder.CreateBuilder();
            (builder as SqlBuilder).SetCreateStatement(new SqlCreateTableStatement(null));
            (builder as SqlBuilder).SetTable(table);
            object definitions = new SqlCollection<SqlColumnDefinition>();
            int i;
            for (i = 0; i < columns.Length; i++)
            {
                ColumnInfo column = columns[i];
                SqlColumnDefinition definition = new SqlColumnDefinition();
                // Column aliases name the new columns, matching the names BuildInsertSql and
                // BuildParameters use.
                definition.ColumnName = column.GetColumnAlias();
                // Size and scale are stored in the definition as text.
                definition.ColumnSize = ColumnVisitor.ConcatToString<object, object>("", (object)column.GetColumnSize(), 647, 715);
                definition.Scale = ColumnVisitor.ConcatToString<object, object>("", (object)column.GetScale(), 442, 502);
                definition.DataType = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("", column.GetDataTypeName(), 746, '˓');
                definition.IsKey = column.GetIsKey();
                ((definitions as SqlCollection<SqlColumnDefinition>)).Add(definition);
            }
            (builder as SqlBuilder).SetCreateColumns(definitions as SqlCollection<SqlColumnDefinition>);
            return (builder as SqlBuilder).Build();
        }
        private static string BuildInsertSql(SqlTable table, ColumnInfo[] columns)
        {
            object builder = SqlBuilder.CreateBuilder();
            (builder as SqlBuilder).SetStatement(new SqlInsertStatement(null));
            (builder as SqlBuilder).SetTable(table);
            // One collection serves as both the column list and the value list. Each entry pairs a
            // column alias with a "?" placeholder, giving one positional parameter per column.
            object values = new SqlCollection<SqlColumn>();
            int i;
            for (i = 0; i < columns.Length; i++)
            {
                object column = columns[i];
                ((values as SqlCollection<SqlColumn>)).Add(new SqlGeneralColumn((column as ColumnInfo).GetColumnAlias(), new SqlValueExpression("?")));
            }
            (builder as SqlBuilder).SetColumns(values as SqlCollection<SqlColumn>);
            (builder as SqlBuilder).SetValues(values as SqlCollection<SqlColumn>);
            return (builder as SqlBuilder).Build();
        }
        private static QueryParameterCollection BuildParameters(ColumnInfo[] columns)
        {
            // Each parameter is named by column alias and typed by the column's data type. It
            // starts with a null value that CreateResultSet fills for each row.
            object parameters = new QueryParameterCollection();
            int i;
            for (i = 0; i < columns.Length; i++)
            {
                object column = columns[i];
                ((parameters as QueryParameterCollection)).Add(new QueryParameter((column as ColumnInfo).GetColumnAlias(), (column as ColumnInfo).GetDataType(), null));
            }
            return (parameters as QueryParameterCollection);
        }
        private static IDataAccess CreateTargetDataAccess(string scheme, string connectionString)
        {
            object access;
            // Only the "csv" scheme, compared ordinally without regard to case, is accepted. Any
            // other scheme throws an "Invalid database URL" error that names it.
            bool unsupported = !ByteConverter.EqualsOrdinalIgnoreCase(scheme, "csv");
            if (!unsupported)
            {
                access = new DelimitedFileDataAccess(null);
            }
            else
            {
                throw new MelmeTro.MIRORELException("", (ErrorFactory2.a("Invalid database URL: '{0}'", (new object[] { scheme }))));
            }
            object connection = new PooledConnection("Data Export Provider");
            (connection as ApiServerConnectionBase).SetConnectionProperty("_connection", connectionString);
            object parser = new ConnectionStringParser(connectionString);
            // Entries are read until the parser returns null. An exception while reading or
            // applying an entry also ends the loop, keeping the properties set so far.
            while (true)
            {
                object entry;
                try
                {
                    entry = (parser as ConnectionStringParser).NextEntry();
                    bool hasEntry = !(entry as ConnectionStringEntry == null);
                    if (!hasEntry)
                    {
                        break;
                    }
                    (connection as ApiServerConnectionBase).SetConnectionProperty(((entry as ConnectionStringEntry).Key), ((entry as ConnectionStringEntry).Value));
                }
                catch (Exception)
                {
                    break;
                }
            }
            (access as IDataAccess).SetConnection(connection as ApiServerConnectionBase);
            return (access as IDataAccess);
        }
        private static string[] SplitUrl(string url)
        {
            // A null url returns null.
            if (!(url == null))
            {
                string path = MelmeTro.includes.infoModal_rst.GetPathPart<string>(url, 654, 697);
                int index = StringIndexer.N(path, "://", 210, 162);
                // The scheme is the text before the "://" index, and the second part starts three
                // characters after it, skipping the separator. No match returns null.
                if (index > -1)
                {
                    return (new string[] { ByteConverter.Substring(url, 0, index), ByteConverter.Substring(url, index + 3, url.Length) });
                }
            }
            return (null);
        }
    }
}
