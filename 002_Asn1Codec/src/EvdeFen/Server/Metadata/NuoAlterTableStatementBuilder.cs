/*
 * Renders and parses ALTER TABLE actions for this dialect, and the only column change it accepts
 * is adding a single column. An ADD column action is written as " ADD" plus one column definition,
 * and it is parsed back into an AddColumnsAction. ALTER and DROP column actions throw
 * DialectException in both directions, and every other action goes to the SqlDialect base.
 */
using System.Text;
using EvdeFen.Server;
using EvdeFen.Server.Metadata;

namespace EvdeFen.Server.Metadata
{
    internal class NuoAlterTableStatementBuilder : SqlDialect
    {
        /// <summary>
        /// Shared by all instances and used only when rendering the added column's definition
        /// through SqlSyntax.
        /// </summary>
        private static DBIdentifierPolicy identifierPolicy = DBIdentifierPolicy.Default;

        public NuoAlterTableStatementBuilder()
        {
        }

        public override string RenderAlterAction(AlterTableAction action)
        {
            if (action is AlterTableColumnAction)
            {
                AlterTableColumnAction columnAction = (AlterTableColumnAction)action;
                SqlNodeList<ColumnDefinition> columns = columnAction.GetColumns();

                if (columnAction.GetActionType() == AlterActionType.Add)
                {
                    StringBuilder sql = new StringBuilder();
                    sql.Append(" ADD");
                    // Exactly one definition is allowed, matching ParseAlterAction, which reads
                    // back only one column after ADD; zero or several columns throw.
                    if (columns.GetCount() != 1)
                        throw new DialectException("NativeSqliteDialect", "Add column action must have one column definition.");
                    sql.Append(SqlSyntax.RenderColumnDefinition(columns.GetItem(0), identifierPolicy));
                    return sql.ToString();
                }
                // Handle other alter action types
                if (columnAction.GetActionType() == AlterActionType.Alter)
                    throw new DialectException("NativeSqliteDialect", "The Sqlite does not support alter column action.");
                if (columnAction.GetActionType() == AlterActionType.Drop)
                    throw new DialectException("NativeSqliteDialect", "The Sqlite does not support drop column action.");
            }
            // Reached by non-column actions and by column actions whose type is none of Add, Alter
            // or Drop.
            return base.RenderAlterAction(action);
        }

        public override AlterTableAction ParseAlterAction(SqlScanner scanner)
        {
            // Peek leaves the token unread, so the base parser still sees it when the keyword is
            // not handled here.
            SqlToken token = scanner.Peek();
            if (token.IsKeyword("ADD"))
            {
                scanner.Next();
                SqlNodeList<ColumnDefinition> list = new SqlNodeList<ColumnDefinition>();
                // Only one column definition is read after ADD, through this dialect's
                // ParseColumnDefinition.
                list.Add(ParseColumnDefinition(scanner));
                return new AddColumnsAction(list, false, false);
            }
            if (token.IsKeyword("ALTER"))
                throw new DialectException("NativeSqliteDialect", "The Sqlite does not support alter column action.");
            if (token.IsKeyword("DROP"))
                throw new DialectException("NativeSqliteDialect", "The Sqlite does not support drop column action.");
            return base.ParseAlterAction(scanner);
        }
    }
}
