using EvdeFen.Sql;

namespace kwo170n
{
	/// <summary>
	/// A table of a statement: EvdeFen.Sql.SqlTable under the short names kwo170n's statement model calls.
	/// StatementTable.JoinQueryAndFunction.cs adds that model's join (EFL), query (EFC) and table-valued function (EFR).
	/// </summary>
	public partial class StatementTable : SqlTable
	{
		public StatementTable(string name) : this(null, null, name, null)
		{
		}

		public StatementTable(string name, string alias) : this(null, null, name, alias)
		{
		}

		public StatementTable(string catalog, string schema, string name) : this(catalog, schema, name, null)
		{
		}

		public StatementTable(string catalog, string schema, string name, string alias) : base(catalog, schema, name, alias)
		{
		}

		public string y()
		{
			return GetCatalog();
		}

		public string v()
		{
			return GetSchema();
		}

		public string f()
		{
			return GetName();
		}

		public string N()
		{
			return GetAlias();
		}

		public string L()
		{
			return GetFullName();
		}
	}
}
