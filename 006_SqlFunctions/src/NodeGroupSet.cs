namespace SqlFunctions
{
    /// <summary>
    /// The selected column nodes of one table, in the order they were met (SelectResolver's
    /// TableNodeList); the resolver checks their grouping and finds the roots of their trees.
    /// </summary>
    internal interface NodeGroupSet
    {
        ExpressionList<BaseQueryNode> AsList();

        void Include(BaseQueryNode node);
    }
}
