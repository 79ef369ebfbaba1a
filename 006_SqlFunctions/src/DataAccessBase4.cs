using EvdeFen.Sql;

namespace SqlFunctions
{
    /// <summary>
    /// The client-side query engine as a data access (ExecutionModel): it builds the result node of
    /// one source table, runs a sub-query through the provider with the planner's parameter values,
    /// and names the statement it runs under.
    /// </summary>
    internal interface DataAccessBase4 : IDataAccess
    {
        QueryNode2 CreateResultNode(SqlStatement stmt, SqlTable table, JoinType joinType);

        IResultSet ExecuteWithProvider(SqlQueryStatement statement, QueryParameterCollection parameters, int maxRows, QueryPlanner planner, SqlValueCache cache);

        IDataStatement GetRootStatement();
    }
}
