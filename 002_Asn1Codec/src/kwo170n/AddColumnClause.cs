/*
 * Builds a kind-y alter-table action over the given columns, with the distinct-row flag always
 * false.
 */
namespace kwo170n {
	public sealed class AddColumnClause : AlterTableActionClause {
		public AddColumnClause(CloneableList<ColumnDeclaration> defines, bool distinct, bool all) : base(AlterTableActionKind.y, defines, all, distinct, false) { }
    }
}
