namespace SqlFunctions
{
	/// <summary>
	/// Rewrites a SEARCH(...) condition as MATCH(...) with the connection's FullTextSearchMode
	/// appended as a trailing string argument; everything else goes to the base rewriter.
	/// </summary>
	internal sealed class FullTextSearchRewriter : global::Asn1Codec.DateLiteralModifier
	{
		protected internal override EvdeFen.Sql.SqlConditionNode RewriteDateLiteralCriteria(EvdeFen.Sql.SqlCriteria criteria)
		{
			if (criteria.GetLeft() is EvdeFen.Sql.SqlFormulaColumn)
			{
				EvdeFen.Sql.SqlFormulaColumn formula = (EvdeFen.Sql.SqlFormulaColumn) criteria.GetLeft();
				if (Utilities.EqualsIgnoreCase("SEARCH", formula.GetColumnName()))
				{
					EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlExpression> parameters = formula.GetParameters();
					// With fewer than two arguments the SEARCH formula is left to the base
					// rewriter.
					if (parameters.Size() >= 2)
					{
						// A missing property becomes an empty mode string, so MATCH always gets
						// one extra argument.
						string mode = Utilities.ValueOrDefault(this.DataContext.GetConnectionProperty("FullTextSearchMode"), "");
						EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlExpression> arguments = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlExpression>();
						arguments.AddAll(parameters);
						arguments.Add(new EvdeFen.Sql.SqlValueExpression(new EvdeFen.Sql.SqlValue(EvdeFen.Sql.SqlValueType.STRING, mode)));
						EvdeFen.Sql.SqlFormulaColumn match = new EvdeFen.Sql.SqlFormulaColumn("MATCH", arguments);
						// Operator, custom operator and right side are kept, so only the left side
						// changes.
						EvdeFen.Sql.SqlConditionNode result = new EvdeFen.Sql.SqlCriteria(match, criteria.GetOperator(), criteria.GetCustomOp(), criteria.GetRight());
						return result;
					}
				}
			}
			return base.RewriteDateLiteralCriteria(criteria);
		}
	}
}
