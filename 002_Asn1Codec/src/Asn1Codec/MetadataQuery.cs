/*
 * Runs statements against the schema cache's metadata store instead of the connection's regular
 * data access. PrepareParser strips the statement's table name, creates the LastResultInfo table
 * on demand, rebuilds the SQL with a Sqlite builder, may swap in an asterisk-expanded parser, then
 * applies the date format. CreateResultSet executes the final parser on the metadata cache, and
 * BuildColumnMap supplies that table's columns keyed by a value derived from its name.
 */
using EvdeFen.Sql;
using MelmeTro;
using MelmeTro.includes;

namespace Asn1Codec
{
    internal sealed partial class MetadataQuery : BaseDataStatement
    {
        protected internal override IResultSet CreateResultSet()
        {
            var dataNode = ConnectionContext.GetSchemaCache();
            var dataStatement = dataNode.GetMetadataCache();
            return dataStatement.ExecuteQuery(new SQLQuery(Parser, CommandType), Parameters, Behavior);
        }

        /// <summary>
        /// get indicated metadata
        /// </summary>
        /// <returns></returns>
        protected internal override TypedHashtable<string, ColumnInfoCollection> BuildColumnMap()
        {
            // The map holds at most one entry and is empty when no table is set.
            var initTable = new TypedHashtable<string, ColumnInfoCollection>();

            if (Table != null)
            {
                var meta = ConnectionContext.GetSchemaCache().GetMetadataCache();
                string tableName = Table.GetName();

                initTable.Put(infoModal_rst.GetPathPart<string>(tableName, 877, 858),
                    new ColumnInfoCollection(((DelegatingDataAccess2) meta).GetColumns(null, null, Table.GetName())));
            }

            return initTable;
        }

        protected internal override void PrepareParser()
        {
            string parameterName = Parser.GetStatement().GetTableName();

            // Without a table name nothing is rewritten and ApplyDateFormat is not called.
            if (parameterName != null)
            {
                parameterName = SqlMetadataHelper.StripTableMarkers(parameterName);

                if (StringUtil.ru("LastResultInfo", parameterName))
                {
                    var store = ConnectionContext.GetQueryBuilder();

                    // The results table is created only when absent, so repeated queries reuse it.
                    if (!store.TableExists("LastResultInfo"))
                    {
                        store.CreateResultsTable();
                    }
                }

                // Table is replaced before building, since both SetTable and the asterisk rewrite
                // below read it.
                Table = new SqlTable(parameterName);

                var builder = SqlBuilder.CreateBuilder("Sqlite");
                builder.SetStatement(Parser.GetStatement());
                builder.SetTable(Table);

                Parser = SqlParser.Parse(builder.Build());

                if (Parser.GetSelect() != null && Table != null && !(StringUtil.aR(Table.GetName())))
                {
                    var parserNode = AsteriskExpander.RewriteParser(Parser, this);

                    // The rewritten parser is used only when MIRORELDataCollection.ValuesEqual
                    // reports it differs from the current one.
                    if (!MIRORELDataCollection.ValuesEqual<object, object>(parserNode, Parser, 118, 9))
                    {
                        Parser = parserNode;
                    }
                }

                ApplyDateFormat();
            }
        }
    }
}
