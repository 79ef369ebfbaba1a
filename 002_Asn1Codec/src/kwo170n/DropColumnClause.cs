/*
 * Builds a kind-B action over the given columns with all set true, distinct false and distinct-row
 * as passed.
 */
namespace kwo170n {
    public sealed class DropColumnClause : AlterTableActionClause {
        public DropColumnClause(CloneableList<ColumnDeclaration> defines, bool distinctRow) : base(AlterTableActionKind.B, defines, false, true, distinctRow) {}
    }
}
