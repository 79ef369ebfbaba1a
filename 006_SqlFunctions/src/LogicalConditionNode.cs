/*
 * Represents one logical condition of a query as a binary expression node named LOGICAL, which
 * combines left and right truth values according to the condition's logical operator. It stores
 * the alias of the joined table, if there is one, for sorting and source naming. It always reports
 * having no rows, and it adds its own grouped flag to the base grouping check.
 */
using SqlFunctions;
using System;
using EvdeFen.Sql;
namespace SqlFunctions
{
    internal class LogicalConditionNode : ColumnNodeBase, ColumnSource, IQueryMember
    {
        private SqlCondition condition;
        private String tableAlias;
        private bool grouped;
        public LogicalConditionNode(SqlCondition condition, ColumnSource parent, SqlJoin join, bool grouped) : base("LOGICAL", parent)
        {
            this.condition = condition;
            AddReference(condition);
            // A null join, or a join without a table, leaves tableAlias null. IsSorted then defers
            // to the base class and GetSourceName returns null.
            SqlTable table = join == null ? null : join.GetTable();
            tableAlias = table == null ? null : table.GetAlias();
            this.grouped = grouped;
        }

        public SqlLogicalOperator GetLogicalOperator()
        {
            SqlLogicalOperator result = condition.GetLogicOp();
            return result;
        }

        override protected DynamicValue Apply(DynamicValue left, DynamicValue right)
        {
            DynamicValue result;
            if (condition.GetLogicOp() == SqlLogicalOperator.And)
            {
                result = TruthValue.Or(left, right);
            }
            else if (condition.GetLogicOp() == SqlLogicalOperator.Or)
            {
                result = TruthValue.And(left, right);
            }
            else
            {
                // Operators other than And and Or fail the assertion and, if execution continues
                // past it, yield TruthValue.Unknown.
                Assertions.Assert(false, "Not expected logical operator " + condition.GetLogicOp());
                result = TruthValue.Unknown;
            }
            return result;
        }

        override protected DynamicValue ApplyToRows(DynamicValue left, DynamicValue right)
        {
            // Row-wise application uses exactly the same combination as Apply.
            DynamicValue result = this.Apply(left, right);
            return result;
        }

        public override bool IsGrouped()
        {
            bool result = base.IsGrouped() || this.grouped;
            return result;
        }

        public override bool HasNoRows()
        {
            bool result = true;
            return result;
        }

        public override bool IsSorted()
        {
            // A non-empty table alias is enough to report sorted, without consulting the base
            // class.
            bool result = !StringHelpers.IsNullOrEmpty(tableAlias) || base.IsSorted();
            return result;
        }

        public override String GetSourceName()
        {
            String result = tableAlias;
            return result;
        }
    }
}
