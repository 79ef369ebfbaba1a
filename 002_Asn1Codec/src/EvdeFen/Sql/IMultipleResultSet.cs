namespace EvdeFen.Sql
{
    /// <summary>
    /// A result set that holds more than one set of rows; NextResult moves to the next set and
    /// returns false when there is none.
    /// </summary>
    public interface IMultipleResultSet
    {
        bool NextResult();
    }
}
