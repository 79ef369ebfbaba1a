/*
 * An abstract operator built on a binary function that holds a SQL condition, criteria and an
 * enabled flag, none set here, and reports no target column metadata.
 */
using System;

using EvdeFen.Sql;
using EvdeFen;

namespace execmodel
{
	public abstract partial class LogicalOperator : BinaryFunc, IOperator, IProjectedSqlCollection
    {
        internal SqlCondition Condition = null;
        internal SqlCriteria Criteria = null;
        internal bool IsEnabled = false;

        public LogicalOperator(String name, IOperator parentOperator)
            : base(name, parentOperator)
        {
        }

        /// <summary>
        /// Always returns null, so this operator supplies no column information for its target.
        /// </summary>
        protected override ColumnInfo CollectTargetMetaData()
        {
            return null as ColumnInfo;

        }
    }
}
