/*
 * Wraps one formula column so that an aggregate sees each distinct non-null value only once. The
 * first occurrence passes through, while repeats and nulls are replaced by the shared null
 * constant. The record of seen values is kept per instance and emptied on every Prepare, so each
 * execution starts fresh.
 */
using System;
using EvdeFen.Sql;

namespace SqlFunctions
{
    internal class DistinctColumn : ExpressionWrapper
    {
        /// <summary>
        /// Keys are the raw values already passed on; the stored value is only a placeholder.
        /// </summary>
        private TypedHashtable<object, object> seenValues = new TypedHashtable<object, object>();

        private static DynamicValue nullValue = ConstantValue.Null;

        public DistinctColumn(SqlFormulaColumn column, ColumnSource treeNode) : base("DISTINCT", treeNode)
        {
            this.AddReference(column);
        }

        public override void ReplaceOperand(Expression parent, Expression data)
        {
            if (data != null && data is BaseQueryNode)
            {
                // Rejects a '*' operand with a syntax error that names this expression.
                if (StringHelpers.AreEqualIgnoreCase(((BaseQueryNode)data).GetName2(), "*"))
                {
                    throw new Exception("Incorrect syntax near '*': " + this.GetName());
                }
            }
            base.ReplaceOperand(parent, data);
        }

        public override void Prepare(IBindingSource request)
        {
            base.Prepare(request);
            // Cleared after the base prepares the operand, so values from an earlier run cannot
            // suppress rows in this one.
            this.seenValues.Clear();
        }

        protected override DynamicValue ApplyDistinct(DynamicValue value)
        {
            DynamicValue result;
            if (value == null || value.IsNull())
            {
                result = DistinctColumn.nullValue;
            }
            else
            {
                if (this.seenValues.ContainsKey(value.GetValue()))
                {
                    result = DistinctColumn.nullValue;
                }
                else
                {
                    this.seenValues.Replace(value.GetValue(), DistinctColumn.nullValue);
                    result = value;
                }
            }
            return result;
        }

        protected override DynamicValue PassThrough(DynamicValue value)
        {
            DynamicValue result = value;
            return result;
        }

        protected override ColumnInfo BuildColumnInfo()
        {
            return this.GetOperands().GetAt(0).GetColumnInfo(-1);
        }
    }
}
