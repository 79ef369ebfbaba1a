namespace SqlFunctions
{
    /// <summary>
    /// A request of the scripted data access that is prepared once and then hands over its rows
    /// (QueryRequestBase; Asn1Codec.RetryingOperation repeats both steps on a failed attempt, through IItemSource).
    /// </summary>
    internal interface IRowBatch
    {
        void Prepare();
        ExpressionList<Binding> GetRows();
    }
}
