namespace EvdeFen.Sql
{
    /// <summary>
    /// The rewrites a query can be normalized with before it is built for a database.
    /// </summary>
    public enum NormalizationOptions
    {
        ImplicitCommaJoin,
        ImplicitNaturalJoin,
        ImplicitCrossJoin,
        ImplicitInnerJoin,
        AppendNestedQueryTableName,
        RightJoin,
        NestedJoin,
        EquiInnerJoin,
        TableExprWithQuery,
        ConstantColumn,
        Distinct,
        Count_Distinct,
        CriteriaInJoin,
        ResolveTableAlias,
        CriteriaWithSubQuery,
        CriteriaWithNot,
        Criteria,
        FixUniqueAlias,
        OperationExpression,
        MinimizeCriteria,
        FormulaAlias,
        PredictTrue
    }
}
