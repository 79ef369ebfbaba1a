namespace SqlFunctions
{
    /// <summary>
    /// A value of the in-memory query engine: a constant, a column or an expression result
    /// (ValueBase and its subclasses).
    /// </summary>
    internal interface DynamicValue
    {
        int GetTypeCode();
        int GetKindIndex();
        object GetValue();
        void SetValue(object value);
        void WriteBack(object value);
        bool IsNull();
        int Compare(DynamicValue other);
    }
}
