namespace SqlFunctions
{
    /// <summary>
    /// The rows of one group that share a key: the key's column values (read back by position and
    /// counted), the rows added under it, and a cursor over those rows.
    /// </summary>
    internal interface djk
    {
        int Count { get; }

        DynamicValue GetAt(int index);

        void AddValue(DynamicValue value);

        void AddRow(DataRow2 row);

        void ResetCursor();

        DataRow2 NextItem();

        void Clear();
    }
}
