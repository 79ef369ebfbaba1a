using EvdeFen.Sql;

namespace SqlFunctions
{
    /// <summary>
    /// What a query's nodes are bound against (QueryCommand): the parameters of the statement, the
    /// planner sub-queries are run with, and the columns the query reads.
    /// </summary>
    internal abstract class ParameterSource
    {
        public abstract QueryParameterCollection GetParameters();

        public abstract QueryPlanner GetPlanner();

        /// <summary>
        /// The columns of the table with the alias given, or of every table where it is null.
        /// </summary>
        public abstract ExpressionList<BaseQueryNode> BuildColumnList(string alias);
    }
}
