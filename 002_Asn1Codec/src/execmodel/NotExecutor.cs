using System;



using System.Diagnostics;



using EvdeFen.Sql;

namespace execmodel
{
	public class NotExecutor : UnaryFunc, IOperator, IProjectedSqlCollection
	{
        private Debug.AssertState _havingState = new Debug.AssertState();

        /// <summary>
        /// The alias of the joined table this NOT belongs to; null when it is no join criterion.
        /// </summary>
        private string J;
        /// <summary>
		/// Instantiates a new instance of NotExecutor with a wrapped NOT sql element, its
		/// parent operator and join related join object
		/// </summary>
		/// <param name="wrappedSql"></param>
		/// <param name="parent"></param>
		/// <param name="join"> may be null for any not (join Criteria</param>
        public NotExecutor(SqlConditionNot wrappedSql, IOperator parent, SqlJoin join, bool having)
			: base("NOT", parent)
		{
			// Marks the predicate as HAVING criteria when the caller says it sits in a HAVING
			// clause.
			_havingState.IsEnabled = having;
			AddSqlElement(wrappedSql);
			ISqlElement tbl = join == null ? null : join.GetTable();
			// The join alias is kept only when the joined element is a table; a non-null alias
			// makes this a join criterion.
			this.J = !(tbl is SqlTable) ? null : ((SqlTable)tbl).GetAlias();
		}

		#region overrides of UnaryFunc

		protected override IValue CalcFunction(IValue arg)
		{
			// A true argument maps to false and a false one to true; null or any other value is passed through as unknown.
			return (BooleanValue.TrueValue.Equals(arg) ? BooleanValue.FalseValue : (BooleanValue.FalseValue.Equals(arg) ? BooleanValue.TrueValue : arg));
		}

		public override bool IsCriteria()
		{
			return true;
		}

		public override bool IsHavingCriteria()
		{
            return base.IsHavingCriteria() || _havingState.IsEnabled;
		}

		public override bool IsJoinCriteria()
		{
			return J != null || base.IsJoinCriteria();
		}

		public override string TargetRecordset()
		{
			return J;
		}

		protected override IValue CalcFinalizeFunction(IValue arg)
		{
			// Finalization applies the same negation as row evaluation.
			return CalcFunction(arg);
		}

		protected override EvdeFen.Sql.ColumnInfo CollectTargetMetaData()
		{
			return null;
		}

		#endregion
	}
}
