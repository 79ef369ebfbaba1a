namespace SqlFunctions
{
    /// <summary>
    /// An aggregate column of a query (AggregateColumn): the join reader points it at the group's
    /// cell before it folds a row in; COUNT lets "*" through, and AVG-like aggregates keep a running
    /// value.
    /// </summary>
    internal interface IAggregate : ColumnSource
    {
        bool IsCountFunction();

        void SetRow(DataRow2 row, int index, bool passThrough);

        bool UsesRunningAccumulator();
    }
}
