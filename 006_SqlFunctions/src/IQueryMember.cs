namespace SqlFunctions
{
    /// <summary>
    /// What the query planner asks of each part of a query: its operands and how it takes part in
    /// grouping, sorting and aggregation.
    /// </summary>
    internal interface IQueryMember
    {
        ExpressionList<Expression> GetOperands();
        bool HasAggregate();
        bool HasNoRows();
        bool IsGrouped();
        bool IsSorted();
        bool IsAggregateColumn();
        bool IsComputed();
        bool IsSimple();
        bool ContainsReference(object value);
    }
}
