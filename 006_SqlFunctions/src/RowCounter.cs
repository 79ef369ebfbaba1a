namespace SqlFunctions
{
    /// <summary>
    /// The running value of an aggregate in a group's row, with the number of values folded into
    /// it (COUNT reads the number; SUM, MIN, MAX keep the value).
    /// </summary>
    internal class RowCounter : ValueWrapper
    {
        private long count;

        public RowCounter(object value) : base(value)
        {
        }

        public void Increment()
        {
            count++;
        }

        public long GetCount()
        {
            return count;
        }
    }
}
