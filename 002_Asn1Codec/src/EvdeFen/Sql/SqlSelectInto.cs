namespace EvdeFen.Sql
{
	/// <summary>
	/// SELECT ... INTO table [IN 'database'] FROM ...: a query whose rows make a new table.
	/// </summary>
	public class SqlSelectIntoStatement : SqlSelectStatement
	{
		private readonly SqlTable _into;
		private readonly string _database;

		public SqlSelectIntoStatement(SqlSelectStatement select, SqlTable into, string database) : base(select)
		{
			_into = into;
			_database = database;
		}

		/// <summary>
		/// The query without its INTO part.
		/// </summary>
		public SqlSelectStatement GetSelectStatement()
		{
			return new SqlSelectStatement(GetColumns(), GetHavingClause(), GetCriteria(), GetOrderBy(), GetGroupBy(), GetEachGroupBy(), GetTables(), GetParameterList(), GetFromLast(), GetLimitExpr(), GetOffsetExpr(), IsDistinct(), GetDialectProcessor());
		}

		public SqlTable GetSelectIntoTable()
		{
			return _into;
		}

		/// <summary>
		/// The database of IN 'database'; null where none is named.
		/// </summary>
		public string GetSelectIntoDatabase()
		{
			return _database;
		}

		internal override string IntoSql(SqlBuilder b)
		{
			string sql = " INTO " + _into.ToSql(b);
			return _database == null ? sql : sql + " IN " + SqlExpression.Quote(_database);
		}
	}
}
