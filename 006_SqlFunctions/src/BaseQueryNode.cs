namespace SqlFunctions
{
    /// <summary>
    /// A column of a query as the planner resolves it (QueryNode3 and its column, constant and
    /// sub-query nodes): the source table and column name, the value expression, the positions in
    /// the source and result rows, and the group of same-named columns it belongs to.
    /// </summary>
    internal interface BaseQueryNode : Expression
    {
        EvdeFen.Sql.SqlTable GetTable();

        void SetTable(EvdeFen.Sql.SqlTable table);

        string GetName2();

        TextBuilder AppendSql(TextBuilder builder);

        EvdeFen.Sql.SqlExpression GetValueExpr();

        EvdeFen.Sql.SqlExpression GetColumnExpr();

        bool IsConstant();

        bool HasExpression();

        bool IsPseudoColumn();

        bool IsDerived();

        void SetColumnIndex(int index);

        int GetColumnIndex();

        void ApplyColumnInfo(int index, EvdeFen.Sql.ColumnInfo info);

        void SetParent(ColumnSource parent);

        void CopyFrom(BaseQueryNode source);

        BaseQueryNode CloneWithScope(int position, SelectResolver.ColumnNodeMap.NodeGroup scope);

        int GetPosition();

        SelectResolver.ColumnNodeMap.NodeGroup GetScope();
    }
}
