using EvdeFen.Sql;

namespace SqlFunctions
{
    /// <summary>
    /// What a query's nodes are bound against (QueryCommand): the parameters of the statement and
    /// the planner sub-queries are run with.
    /// </summary>
    internal abstract class ParameterSource
    {
        public abstract QueryParameterCollection GetParameters();

        public abstract QueryPlanner GetPlanner();
    }
}
