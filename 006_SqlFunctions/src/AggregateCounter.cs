namespace SqlFunctions
{
    /// <summary>
    /// The running state of VAR and STDEV: the sum of squared deviations as the value, and the
    /// running mean, which starts at decimal zero.
    /// </summary>
    internal sealed class AggregateCounter : RowCounter
    {
        private DynamicValue currentValue = new ValueWrapper(0m);

        public AggregateCounter(object value) : base(value)
        {
        }

        public DynamicValue GetCurrentValue()
        {
            return currentValue;
        }

        public void SetCurrentValue(DynamicValue value)
        {
            currentValue = value;
        }
    }
}
