/*
 * Serves as the base for expressions that wrap exactly one operand. Calls are forwarded to that
 * operand: values returned by Aggregate pass through ApplyDistinct, and values from GetResult pass
 * through PassThrough. A subclass therefore only decides what happens to each value. The operand
 * arrives through ReplaceOperand and must be set before any forwarding method runs.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
    internal abstract class ExpressionWrapper : ValueExpressionBase
    {
        private Expression operand;

        private ExpressionList<Expression> operands;

        /// <summary>
        /// Resets the cached list so GetOperands rebuilds it around the new operand.
        /// </summary>
        public override void ReplaceOperand(Expression parent, Expression data)
        {
            this.operand = data;
            this.operands = null;
        }

        /// <summary>
        /// Builds the one-item list lazily and reuses it; while no operand is set it returns null.
        /// </summary>
        public override ExpressionList<Expression> GetOperands()
        {
            ExpressionList<Expression> result;
            if (this.operands != null)
            {
                result = this.operands;
            }
            else
            {
                if (this.operand != null)
                {
                    this.operands = new ExpressionList<Expression>();
                    this.operands.Add(this.operand);
                }
                result = this.operands;
            }
            return result;
        }

        public override bool HasAggregate()
        {
            return this.operand.HasAggregate();
        }

        public override string GetSourceName()
        {
            return this.operand.GetSourceName();
        }

        public override void Prepare(IBindingSource request)
        {
            this.operand.Prepare(request);
        }

        public override DynamicValue Aggregate(DataRow2 rowData)
        {
            return this.ApplyDistinct(this.operand.Aggregate(rowData));
        }

        public override DynamicValue GetResult(DataRow2 rowData)
        {
            return this.PassThrough(this.operand.GetResult(rowData));
        }

        protected ExpressionWrapper(string name, ColumnSource dataNode) : base(name, dataNode)
        {
        }

        protected abstract DynamicValue ApplyDistinct(DynamicValue value);

        protected abstract DynamicValue PassThrough(DynamicValue value);
    }
}
