namespace SqlFunctions
{
    /// <summary>
    /// The row groups of an update: rows are added under the key of their values, a group is
    /// selected by an update row's key, and its rows are then read one at a time.
    /// </summary>
    internal interface dUM
    {
        void AddRecord(DataRow2 row);

        void SelectGroup(DataRow2 updateRow);

        DataRow2 NextGroupItem();

        int GetRowCount();

        void ClearAll();
    }
}
