/*
 * Builds a kind-u alter-table action over the given columns with every flag false.
 */
namespace kwo170n {
    public sealed class AlterColumnClause : AlterTableActionClause {
        public AlterColumnClause(CloneableList<ColumnDeclaration> defines) : base(AlterTableActionKind.u, defines, false, false, false) { }
    }
}
