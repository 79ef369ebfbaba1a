using System.Collections;

namespace SqlFunctions
{
    /// <summary>
    /// A row of values of the query engine, with the hash that groups and joins key it by
    /// (ValueList).
    /// </summary>
    internal interface DataRow2 : IEnumerable
    {
        int GetBaseHash();
        DataRow2 GetNested();
        void AddFlattened(DynamicValue value);
        void PushFront(DynamicValue value);
        int ComputeHash();
        void AppendAll(DataRow2 row);
        object GetHashValue();
        DynamicValue GetAt(int index);
        void RemoveAt(int index);
        int GetCount();
    }
}
