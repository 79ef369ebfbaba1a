/*
 * Wraps a StatementTable as an alter-table action clause of kind l, with an empty column list and
 * three false flags.
 */
using kwo170n;
using System.Web;

namespace EvdeFen {
	public sealed class ValueNode : AlterTableActionClause {
		private readonly StatementTable value;

		public ValueNode(StatementTable value) : base(AlterTableActionKind.l, new CloneableList<ColumnDeclaration>(), false, false, false) {
			this.value = value;
		}

		public StatementTable GetValue() {
			StatementTable result = this.value;
			return result;
		}
	}
}
