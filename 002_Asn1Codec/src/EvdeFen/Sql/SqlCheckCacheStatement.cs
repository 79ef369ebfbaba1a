using System.Text;

namespace EvdeFen.Sql
{
	/// <summary>
	/// CHECKCACHE table: compares the cache table with its source (the table, or the source
	/// query), over the rows whose timestamp lies between the start and end dates; WITH REPAIR
	/// refreshes the rows found out of step, SKIP DELETED leaves the rows gone from the source.
	/// </summary>
	public class SqlCheckCacheStatement : SqlStatement
	{
		private SqlStatement _srcQueryStatement;
		private Asn1Codec.FlexDate _startDate;
		private Asn1Codec.FlexDate _endDate;
		private bool _withRepair;
		private bool _skipDeleted;

		public SqlCheckCacheStatement(Dialect dialect) : base(dialect)
		{
		}

		public SqlStatement GetSrcQueryStatement()
		{
			return _srcQueryStatement;
		}

		public void SetSrcQueryStatement(SqlStatement statement)
		{
			_srcQueryStatement = statement;
		}

		public Asn1Codec.FlexDate GetStartDate()
		{
			return _startDate;
		}

		public void SetStartDate(Asn1Codec.FlexDate date)
		{
			_startDate = date;
		}

		public Asn1Codec.FlexDate GetEndDate()
		{
			return _endDate;
		}

		public void SetEndDate(Asn1Codec.FlexDate date)
		{
			_endDate = date;
		}

		public bool IsWithRepair()
		{
			return _withRepair;
		}

		public void SetWithRepair(bool value)
		{
			_withRepair = value;
		}

		public bool IsSkipDeleted()
		{
			return _skipDeleted;
		}

		public void SetSkipDeleted(bool value)
		{
			_skipDeleted = value;
		}

		public override object Clone()
		{
			SqlCheckCacheStatement copy = (SqlCheckCacheStatement) base.Clone();
			copy._srcQueryStatement = _srcQueryStatement == null ? null : (SqlStatement) _srcQueryStatement.Clone();
			return copy;
		}

		internal override string ToSql(SqlBuilder b)
		{
			StringBuilder sql = new StringBuilder("CHECKCACHE");
			if (GetTable() != null)
			{
				sql.Append(' ').Append(GetTable().ToSql(b));
			}
			if (_withRepair)
			{
				sql.Append(" WITH REPAIR");
			}
			if (_skipDeleted)
			{
				sql.Append(" SKIP DELETED");
			}
			if (_srcQueryStatement != null)
			{
				sql.Append(' ').Append(_srcQueryStatement.ToSql(b));
			}
			return sql.ToString();
		}
	}
}
