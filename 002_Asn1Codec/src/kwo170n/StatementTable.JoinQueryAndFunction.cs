using EvdeFen.Sql;

namespace kwo170n
{
	public partial class StatementTable : ISqlVisitable, ICopyable
	{
		private readonly EFL join;
		private readonly StatementTable nestedJoin;
		private readonly EFC query;
		private readonly EFR function;

		public StatementTable(string catalog, string schema, string name, string alias, EFL join, StatementTable nestedJoin, EFC query, EFR function)
			: base(catalog, schema, name, alias, null, nestedJoin, null, null)
		{
			this.join = join;
			this.nestedJoin = nestedJoin;
			this.query = query;
			this.function = function;
		}

		public EFL S()
		{
			return join;
		}

		public StatementTable J()
		{
			return nestedJoin;
		}

		public EFC u()
		{
			return query;
		}

		public EFR Q()
		{
			return function;
		}

		public void WG(nSg visitor)
		{
			visitor.kt(this);
		}

		public object nY()
		{
			return new StatementTable(GetCatalog(), GetSchema(), GetName(), HasAlias() ? GetAlias() : null, join == null ? null : (EFL) join.nY(), nestedJoin == null ? null : (StatementTable) nestedJoin.nY(), query == null ? null : (EFC) query.nY(), function == null ? null : (EFR) function.nY());
		}
	}
}
