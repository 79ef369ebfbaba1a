namespace SqlFunctions
{
    /// <summary>
    /// A column of the query engine: a named node with a parent, its column description and the
    /// values it gives for a row or a group (ColumnExpressionBase).
    /// </summary>
    internal interface ColumnSource : IQueryMember
    {
        string GetName();
        ColumnSource GetSource();
        EvdeFen.Sql.ColumnInfo GetColumnInfo(int position);
        string GetAlias();
        string GetSourceName();
        bool IsEquivalentTo(ColumnSource other);
        void AddReference(object value);
        void RemoveReference(object value);
        void Prepare(IBindingSource columns);
        DynamicValue GetResult(DataRow2 row);
        DynamicValue Aggregate(DataRow2 row);
        ColumnSource[] GetSourceColumns();
        int GetWidth();
        int GetLimit();
        void SetWidth(int width);
        void SetLimit(int limit);
        void ReplaceOperand(Expression oldOperand, Expression newOperand);
    }
}
