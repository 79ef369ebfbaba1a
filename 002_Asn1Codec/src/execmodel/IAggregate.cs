namespace execmodel
{
    /// <summary>
    /// An aggregate call (COUNT, SUM, AVG, ...) of a grouped select: the group row holds its
    /// running state, bound by SetAccumulator before each group's rows are fed.
    /// </summary>
    public interface IAggregate : IOperator
    {
        void SetAccumulator(IRow row, int index, bool flag);

        IRow GetAggregateContext();

        bool IsCount();

        bool IsAvg();
    }
}
