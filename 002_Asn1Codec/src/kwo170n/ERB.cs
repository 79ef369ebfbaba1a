/*
 * Represents a binary boolean node that joins two operands with a BooleanOperator and decides
 * whether the pair folds to a constant. np reports whether folding is possible. That is true when
 * both sides are constant, or when one constant side settles the result alone: FALSE under t, TRUE
 * under M. nn first consults np and then picks the folded literal. WG walks nested ERB children
 * recursively and passes other ERQ children to the visitor. nY deep-copies ERQ operands and reuses
 * any others.
 */
using System;
using System.Runtime.InteropServices;

namespace kwo170n
{
    public sealed class ERB: ERQ
    {
        /// <summary>
        /// Set once by the constructor, together with left and right.
        /// </summary>
        private readonly BooleanOperator operation;
        private readonly SqlExpressionNode left;
        private readonly SqlExpressionNode right;

        public ERB(SqlExpressionNode leftNode, BooleanOperator with, SqlExpressionNode rightNode)
        {
            this.left = leftNode;
            this.operation = with;
            this.right = rightNode;
        }

        public override bool np()
        {
            bool result = false;
            // A null on either side means the node never folds.
            if (this.left != null && this.right != null)
            {
                // With both sides constant the node counts as foldable under any operator. Even
                // so, nn can still return SqlLiteral.L() under t when neither side is FALSE and
                // they are not both TRUE.
                if (this.right.np() && this.left.np())
                {
                    result = true;
                }
                else if (this.right.np())
                {
                    // Only the right side is constant. Under t a FALSE right settles the whole
                    // expression, and under M a TRUE right does. Any other operator leaves the
                    // result false.
                    if (operation == BooleanOperator.t)
                    {
                        result = IsConstantFalse(this.right);
                    }
                    else if (operation == BooleanOperator.M)
                    {
                        result = IsConstantTrue(this.right);
                    }
                }                
                else if (this.left.np())
                {
                    // Mirrors the right-only case for a constant left side.
                    if (operation == BooleanOperator.t)
                    {
                        result = IsConstantFalse(this.left);
                    }
                    else if (operation == BooleanOperator.M)
                    {
                        result = IsConstantTrue(this.left);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Folds to TRUE or FALSE only when np holds; otherwise returns SqlLiteral.L(). Example: t with
        /// left FALSE and a non-constant right folds to FALSE.
        /// </summary>
        public override SqlLiteral nn()
        {
            SqlLiteral trueValue;
            SqlLiteral falseValue;
            if(this.np() == false)
            {
                return SqlLiteral.L();
            }
            
            trueValue = new SqlLiteral(SqlLiteralKind.F, "TRUE");
            falseValue = new SqlLiteral(SqlLiteralKind.F, "FALSE");
            if (operation == BooleanOperator.t)
            {
                if(this.left.np() && IsConstantFalse(this.left) == true ||
                    this.right.np() && IsConstantFalse(this.right) == true)
                {
                    return falseValue;
                }
                if(this.left.np() && IsConstantTrue(this.left) == true &&
                    this.right.np() && IsConstantTrue(this.right) == true)
                {
                    return trueValue;
                }
                return SqlLiteral.L();
            }
            else if (operation == BooleanOperator.M)
            {
                // Under M, when np holds but no constant side is TRUE, the result is FALSE. For
                // example, two constant FALSE sides give FALSE.
                if(this.left.np() && IsConstantTrue(this.left) == true ||
                    this.right.np() && IsConstantTrue(this.right) == true)
                {
                    return trueValue;
                }
                return falseValue;
            }
            // Reached only for an operator other than t or M, which np allows only when both sides
            // are constant.
            return falseValue;
        }

        public override bool ns()
        {
            // A boolean join always reports false here.
            bool result = false;
            return result;
        }

        public override void nh()
        {
            // nh is forwarded to each operand that is an ERQ. Other node kinds and null operands
            // are skipped.
            if (this.left is ERQ)
            {
                ((ERQ)this.left).nh();
            }
            if (this.right is ERQ)
            {
                ((ERQ)this.right).nh();
            }
        }

        public SqlExpressionNode v()
        {
            return this.left as SqlExpressionNode;
        }

        public SqlExpressionNode X()
        {
            return this.right as SqlExpressionNode;
        }

        public BooleanOperator T()
        {
            BooleanOperator result = operation;
            return result;
        }

        public override void WG(nSg visitor)
        {
            
            var leftChild = this.v();
            var rightChild = this.X();
            // A nested ERB is walked through its own WG, so the visitor receives the leaves of a
            // boolean tree and never the ERB nodes themselves. Children that are not ERQ are not
            // visited.
            if (leftChild is ERQ && leftChild is ERB)
            {
                ((ERB)leftChild).WG(visitor);
            }
            else if (leftChild is ERQ)
            {
                visitor.kt(leftChild as ERQ);
            }

            if (rightChild is ERQ && rightChild is ERB)
            {
                ((ERB)rightChild).WG(visitor);
            }
            else if (rightChild is ERQ)
            {
                visitor.kt(rightChild as ERQ);
            }
        }

        public override object nY()
        {
            var newJoin1 = this.v();
            var newJoin2 = this.X();
            // Only ERQ operands are copied through nY. Other operands, including nulls, are shared
            // with the new node.
            if (newJoin1 is SqlExpressionNode && newJoin1 is ERQ)
            {
                newJoin1 = (newJoin1 as SqlExpressionNode).nY() as SqlExpressionNode;
            }
            if (newJoin2 is SqlExpressionNode && newJoin2 is ERQ)
            {
                newJoin2 = (newJoin2 as SqlExpressionNode).nY() as SqlExpressionNode;
            }
            var join = new ERB(newJoin1 as SqlExpressionNode, this.T(), newJoin2 as SqlExpressionNode);
            return join as object;
        }

        /// <summary>
        /// Any exception thrown by nn is swallowed and counts as not constant FALSE. Only results
        /// whose J() is SqlLiteralKind.F are tested.
        /// </summary>
        private static bool IsConstantFalse(SqlExpressionNode node)
        {
            var rez = false;
            try
            {
                var result = node.nn();
                if (result != null)
                {
                    if (SqlLiteralKind.F == (result as SqlLiteral).J())
                    {
                        // The literal counts as FALSE when S(true) returns false.
                        rez = !(result as SqlLiteral).S(true);
                    }
                }
            }
            catch (Exception ignore)
            { }

            return rez;
        }

        /// <summary>
        /// Like IsConstantFalse: exceptions count as not constant TRUE, and only SqlLiteralKind.F results are
        /// tested.
        /// </summary>
        private static bool IsConstantTrue(SqlExpressionNode node)
        {
            var rez = false;
            try
            {
                var result = node.nn();
                if (result != null)
                {
                    if (SqlLiteralKind.F == (result as SqlLiteral).J())
                    {
                        // The literal counts as TRUE when S(false) returns true.
                        rez = (result as SqlLiteral).S(false);
                    }
                }
            }
            catch (Exception ignore)
            { }

            return rez;
        }

        /// <summary>
        /// Auto layout lets the runtime choose the order of Q and W in memory.
        /// </summary>
        [StructLayout(LayoutKind.Auto)]
        internal struct t
        {
            internal nFn Q;
            internal nEE W;
        }
    }
}
