namespace SqlFunctions
{
    /// <summary>
    /// An expression of the query engine: a column that is also a value.
    /// </summary>
    internal interface Expression : ColumnSource, DynamicValue
    {
    }
}
