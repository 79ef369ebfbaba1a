/*
 * Wraps two SQL columns as an alter-table action clause of kind E, passing the base an empty
 * column list and three false flags; the getters return the columns as given.
 */
using kwo170n;
using System.Runtime.CompilerServices;

namespace EvdeFen {
	public sealed class PairNode : AlterTableActionClause
	{
		private readonly EvdeFen.Sql.SqlColumn first;
		private EvdeFen.Sql.SqlColumn second;

		public PairNode(EvdeFen.Sql.SqlColumn first, EvdeFen.Sql.SqlColumn second)
			: base(AlterTableActionKind.E, new CloneableList<ColumnDeclaration>(), false, false, false)
		{
			this.first = first;
			this.second = second;
		}


		public EvdeFen.Sql.SqlColumn GetFirst()
		{
			return first;
		}

		public EvdeFen.Sql.SqlColumn GetSecond()
		{
			return second;
		}
	}
}
