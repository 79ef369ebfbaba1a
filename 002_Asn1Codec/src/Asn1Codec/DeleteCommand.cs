/*
 * Handles DELETE statements through the shared update pipeline of UpdateCommandBase. Preparation
 * applies the date format and provider modifications, then runs the key check on the where clause.
 * The two builders supply the SQL used when a select feeds the delete: in bulk mode, one statement
 * over a staged temporary table; otherwise, a bare DELETE FROM to which the row-by-row path
 * appends a WHERE clause for each selected row.
 */
using EvdeFen.Sql;

namespace Asn1Codec
{
    /// <summary>
    /// This class is responsible for processing and execution delete statements.
    /// </summary>
    internal sealed class DeleteCommand : UpdateCommandBase
    {
        /// <summary>
        /// Unlike the update preparation, no updated-column validation runs here, since a delete
        /// sets no columns.
        /// </summary>
        protected internal override void PrepareParser()
        {
            base.ApplyDateFormat();

            if (ApplyProviderModifications())
            {
                Table = GetTable2();
            }

            if (!ConnectionContext.IsPassthroughQuery())
            {
                ApplyWhereCheck();
            }
        }

        protected internal override bool HasInsertSelect()
        {
            return (Parser != null && Parser.GetDelete() != null && Parser.GetDelete().GetSelect() != null);
        }

        /// <summary>
        /// The columns argument is not read. For metadata names Id and Name, the result is "DELETE
        /// FROM target WHERE EXISTS (SELECT [Id], [Name] FROM temp)".
        /// </summary>
        protected internal override string BuildTempTableUpdate(SqlCollection<SqlColumn> columns, ColumnInfo[] metadata)
        {
            TextBuilder text = new TextBuilder();
            int count = 0;

            foreach (ColumnInfo column in metadata)
            {
                // count++ > 0 puts the separator before every name except the first.
                if (count++ > 0)
                {
                    text.Append(", ");
                }

                text.Append("[").Append(column.GetColumnName()).Append("]");
            }

            string columnStr = ValueHelper2.ConvertToString<object>(text, '\u0088', 171);
            text.SetLength(0);

            SqlBuilder builder = (SqlBuilder.CreateBuilder());
            var target = builder.BuildTable(Table);
            var tempTable = builder.BuildTable(new SqlTable(Table.GetCatalog(), Table.GetSchema(), MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(Table.GetName(), "#TEMP", 534, 'ȯ')));

            text.Append("DELETE FROM ").Append(target)
              .Append(" WHERE EXISTS")
              .Append(" (SELECT ").Append(columnStr)
              .Append(" FROM ").Append(tempTable)
              .Append(")");

            return text.ToString();
        }

        protected internal override string BuildUpdateSql(SqlCollection<SqlColumn> columns)
        {
            SqlBuilder builder = (SqlBuilder.CreateBuilder());
            var table = builder.BuildTable(Table);

            TextBuilder text = new TextBuilder();
            text.Append("DELETE FROM ").Append(table as string);
            return ValueHelper2.ConvertToString<object>(text, 'Ľ', 286);
        }

        public DeleteCommand()
        {
        }
    }
}
