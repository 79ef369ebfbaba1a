/*
 * Supplies the value and expression bases shared by the SQL column classes. ValueWrapper adds a
 * stored type code to ValueBase. ColumnExpressionBase layers on a name, a parent source, a
 * reference list, cached column info and name-plus-operand equivalence, leaving evaluation to
 * subclasses; ValueExpressionBase and BinaryExpression add defaults and two-operand wiring.
 * ValueList is the row type: it flattens nested rows on insert and mixes a base hash in when rows
 * are appended. ConstantValue ignores SetValue so that shared constants stay fixed, and TruthValue
 * builds three-valued AND and OR on three shared instances.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace SqlFunctions
{
    internal class ValueWrapper : ValueBase, DynamicValue
    {
        /// <summary>
        /// Returned by GetTypeCode; it is -99 when not given, the same value AggregateColumn's
        /// accumulators use as unknown.
        /// </summary>
        private int precision;

        public ValueWrapper(object value) : this(value, -99)
        {
        }

        public ValueWrapper(object value, int precision) : base(value)
        {
            this.precision = precision;
        }

        public override int GetTypeCode()
        {
            // Returns the number passed as precision, not a code derived from the wrapped value.
            int returnValue = this.precision;
            return returnValue;
        }
    }

    #region Predicate Class Hierarchy
    /// <summary>
    /// Represents a predicate that participates in the SQL language.
    /// </summary>
    internal abstract class ColumnExpressionBase : ValueWrapper, ColumnSource, IQueryMember
    {
        /// <summary>
        /// The parent predicate of this predicate.
        /// </summary>
        private ColumnSource parent;
        /// <summary>
        /// The name of this column.
        /// </summary>
        private string columnId;
        /// <summary>
        /// Filled on the first GetColumnInfo call from BuildColumnInfo and reused afterwards.
        /// </summary>
        private EvdeFen.Sql.ColumnInfo columnInfo;
        #region Abstract Methods

        protected abstract EvdeFen.Sql.ColumnInfo BuildColumnInfo();
        public abstract void ReplaceOperand(Expression operand1, Expression operand2);
        public abstract ExpressionList<Expression> GetOperands();
        public abstract bool HasAggregate();
        public abstract string GetSourceName();
        public abstract void Prepare(IBindingSource columns);
        /// <summary>
        /// Aggregate folds one row into running state, and GetResult reads the final value;
        /// BinaryExpression and AggregateColumn both follow this split.
        /// </summary>
        public abstract DynamicValue Aggregate(DataRow2 valueList);
        public abstract DynamicValue GetResult(DataRow2 valueList);
        public abstract ColumnSource[] GetSourceColumns();
        public abstract int GetWidth();
        public abstract int GetLimit();

        #endregion

        /// <summary>
        /// Objects registered through AddReference; ContainsReference compares against them by
        /// identity.
        /// </summary>
        private ExpressionList<object> references = new ExpressionList<object>();

        /// <summary>
        /// The wrapped value starts null; subclasses keep their data in their own fields.
        /// </summary>
        protected ColumnExpressionBase(string columnId, ColumnSource parent) : base((object)null)
        {
            this.parent = parent;
            this.columnId = columnId;
        }

        #region Structural Equivalence
        /// <summary>
        /// Determines if the operand lists of the given predicates are
        /// structurally equivalent to each other, and returns true if so
        /// and false otherwise.
        /// </summary>
        /// 
        /// <param name="predL">The left predicate; never null.</param>
        /// <param name="predR">The right predicate; never null.</param>
        public static bool AreEquivalent(ColumnSource predL, ColumnSource predR)
        {
            // Example: operand lists [a, b] and [c, d] are equivalent only if a matches c and b
            // matches d, in that order. Two nodes that both have no operand list are equivalent.
            ExpressionList<Expression> leftL = predL.GetOperands();
            ExpressionList<Expression> leftR = predR.GetOperands();
            bool returnValue;

            // XOR is true when exactly one side has no operand list.
            if ((leftL == null) ^ (leftR == null))
                returnValue = false;
            else if (leftL == null && leftR == null)
                returnValue = true;
            else if (leftL.GetCount() != leftR.GetCount())
                returnValue = false;
            else
            {
                int i;
                for (i = 0; i < leftL.GetCount(); i++)
                {
                    Expression left = leftL.GetAt(i);
                    Expression right = leftR.GetAt(i);
                    if (!left.IsEquivalentTo(right))
                    {
                        // Returns on the first pair that does not match.
                        return false;
                    }
                }

                returnValue = true;
            }

            return returnValue;
        }
        #endregion
        #region Overridden Methods
        /// <summary>
        /// Builds column info once, then returns a new ColumnInfo made from the cached one and pos
        /// on every call.
        /// </summary>
        public EvdeFen.Sql.ColumnInfo GetColumnInfo(int pos)
        {
            EvdeFen.Sql.ColumnInfo returnValue;
            if (columnInfo == null)
                columnInfo = this.BuildColumnInfo();
            returnValue = new EvdeFen.Sql.ColumnInfo(pos, columnInfo);
            return returnValue;
        }

        public string GetName()
        {
            string columnId = this.columnId;
            return columnId;
        }

        public ColumnSource GetSource()
        {
            ColumnSource parent = this.parent;
            return parent;
        }

        public void AddReference(object comparedAgainst)
        {
            references.Add(comparedAgainst);
        }

        public void RemoveReference(object comparedAgainst)
        {
            references.Remove(comparedAgainst);
        }

        public bool ContainsReference(object value)
        {
            bool returnValue;
            if (value == null)
                returnValue = false;
            else
            {
                foreach (object compared in references)
                {
                    // == on object compares identity, so only the same instance matches, not an
                    // equal value.
                    if (value == compared)
                    {
                        return true;
                    }
                }
                returnValue = false;
            }
            return returnValue;
        }

        public bool ContainsReference(ExpressionList<object> comparedAgainst)
        {
            bool returnValue;
            // A null list gives false. Otherwise the result is true as soon as any element is a
            // registered reference.
            if (comparedAgainst == null)
                returnValue = false;
            else
            {
                foreach (object value in comparedAgainst)
                {
                    {
                        if (ContainsReference(value))
                        {
                            return true;
                        }
                    }
                }
                returnValue = false;
            }
            return returnValue;
        }

        /// <summary>
        /// Returns true if all of the following conditions hold, and false otherwise.
        /// <list type="number">
        /// <item>The names of both predicates are equal, ignoring case.</item>
        /// <item>The left predicate and the right predicate are structurally equivalent.</item>
        /// </list>
        /// </summary>
        /// <param name="other">
        /// The other predicate; never null.
        /// </param>
        public bool IsEquivalentTo(ColumnSource other)
        {
            bool returnValue;
            // Names are compared first, ignoring case, so differently named nodes are never
            // equivalent even with equal operands. The operand check then recurses through each
            // pair's IsEquivalentTo.
            if (!Utilities.EqualsIgnoreCase(GetName(), other.GetName()))
                returnValue = false;
            else
                returnValue = ColumnExpressionBase.AreEquivalent(this, other);
            return returnValue;
        }

        /// <summary>
        /// No-op by default; AggregateColumn overrides both setters to store the values.
        /// </summary>
        public virtual void SetWidth(int precision)
        {
        }

        public virtual void SetLimit(int scale)
        {
        }

        public virtual string GetAlias()
        {
            // The default alias is the column name.
            string columnId = GetName();
            return columnId;
        }

        public virtual bool HasNoRows()
        {
            // These flags delegate to the parent source and give false when there is none.
            return GetSource() != null && GetSource().HasNoRows();
        }

        public virtual bool IsGrouped()
        {
            return GetSource() != null && GetSource().IsGrouped();
        }

        public virtual bool IsSorted()
        {
            return GetSource() != null && GetSource().IsSorted();
        }

        public virtual bool IsAggregateColumn()
        {
            return GetSource() != null && GetSource().IsAggregateColumn();
        }

        public virtual bool IsComputed()
        {
            return GetSource() != null && GetSource().IsComputed();
        }

        public virtual bool IsSimple()
        {
            return GetSource() != null && GetSource().IsSimple();
        }

        #endregion
    }

    internal abstract class ValueExpressionBase : ColumnExpressionBase, Expression, ColumnSource, IQueryMember, DynamicValue
    {
        protected ValueExpressionBase(string columnId, ColumnSource parent)
            : base(columnId, parent)
        {
        }

        /// <summary>
        /// Defaults for value nodes: no source name, width and limit of int.MaxValue, and the node
        /// itself as its only source column.
        /// </summary>
        public override string GetSourceName()
        {
            String returnValue = null;
            return returnValue;
        }

        public override int GetWidth()
        {
            int returnValue = int.MaxValue;
            return returnValue;
        }

        public override int GetLimit()
        {
            int returnValue = int.MaxValue;
            return returnValue;
        }

        public override ColumnSource[] GetSourceColumns()
        {
            ColumnSource[] references = { this };
            return references;
        }

        public bool IsWindowed()
        {
            bool returnValue = false;
            return returnValue;
        }

        public bool IsDistinctAggregate()
        {
            bool returnValue = false;
            return returnValue;
        }
    }
    #endregion

    /// <summary>
    /// A list of values that flattens nested rows as they are added.
    /// </summary>
    internal class ValueList : ExpressionList<DynamicValue>, DataRow2
    {
        #region Constructors and Variables

        /// <summary>
        /// Creates an empty list with the given base hash and depth; the public constructor fixes
        /// the depth at 1.
        /// </summary>
        private ValueList(int baseHash, int depth)
        {
            this.baseHash = baseHash;
            this.depth = depth;
        }

        /// <summary>
        /// Constructs an empty ValueList instance.
        /// </summary>
        public ValueList(int baseHash)
            : this(baseHash, 1)
        {
        }

        /// <summary>
        /// Constructs a ValueList holding the values of the given row.
        /// </summary>
        /// <param name="values">The row whose values are copied.</param>
        protected ValueList(DataRow2 values, int depth)
        {
            // Adds the row's values, flattening any nested row, then takes over the row's base
            // hash.
            foreach (object value in values)
            {
                AddFlattened((DynamicValue)value);
            }
            baseHash = values.GetBaseHash();
            this.depth = depth;
        }

        private int baseHash;
        /// <summary>
        /// The initializer runs before every constructor body, and each constructor then sets the
        /// depth explicitly.
        /// </summary>
        private int depth = 1;
        #endregion

        #region Class helpers

        public int GetBaseHash()
        {
            int returnValue = baseHash;
            return returnValue;
        }

        public int GetDepth()
        {
            int returnValue = this.depth;
            return returnValue;
        }

        protected virtual ValueList CreateNested()
        {
            // Builds a new list from this one's values and base hash, one level deeper.
            ValueList returnValue = new ValueList((DataRow2)this, this.depth + 1);
            return returnValue;
        }
        #endregion

        #region Nesting Members

        public DataRow2 GetNested()
        {
            DataRow2 returnValue = this.CreateNested();
            return returnValue;
        }

        // Adds a value to the list; the values of a nested row are added one by one.
        public void AddFlattened(DynamicValue value)
        {
            // Only one level is flattened: items of the nested row go through Add, so a row inside
            // that row stays a single element.
            if (value is DataRow2)
            {
                foreach (DynamicValue item in ((DataRow2)value))
                {
                    this.Add(item);
                }
            }
            else
            {
                this.Add(value);
            }
        }

        public void PushFront(DynamicValue expr)
        {
            // Inserts at position 0, shifting the existing values right.
            this.InsertAt(0, expr);
        }
        #endregion

        #region Overridden Methods

        public override int GetHashCode()
        {
            // Order-sensitive hash over the elements, with null counting as 0; base hash and depth
            // are ignored. Example: [a, b] gives 31*(31*1 + h(a)) + h(b), wrapping on overflow in
            // an unchecked context.
            int hashCode = 1;
            foreach (var i in this)
                hashCode = 31 * hashCode + (i == null ? 0 : i.GetHashCode());

            return hashCode;
        }

        private long FoldModulo(long value)
        {
            long returnValue;
            // Values at or above CPRIME are returned unchanged. Smaller values are squared modulo
            // CPRIME, and for values above CPRIME/2 the result is CPRIME minus that square.
            if (value >= CPRIME)
            {
                returnValue = value;
            }
            else
            {
                // Example: 3 gives 9, and 1000000 gives 10^12 mod CPRIME, which is 3567588488.
                long computed = (value * value) % CPRIME;
                returnValue = value <= CPRIME / 2 ?
                     computed : CPRIME - computed;
            }
            return returnValue;
        }

        public int ComputeHash()
        {
            // Same scheme as GetHashCode but seeded with 1 + baseHash, so lists with equal values
            // but different base hashes can hash differently.
            int hashCode = 1 + this.baseHash;
            foreach (var i in this)
                hashCode = 31 * hashCode + (i == null ? 0 : i.GetHashCode());

            return hashCode;
        }

        public void AppendAll(DataRow2 row)
        {
            foreach (DynamicValue value in row)
            {
                AddFlattened(value);
            }
            // Mixes the appended row's base hash into this one. Example: a row base hash of 0
            // folds to 0; adding 1000000 then folds to 3567588488, whose (int) cast keeps the low
            // 32 bits in an unchecked context, giving -727378808 to add to baseHash.
            baseHash += (int)this.FoldModulo(this.FoldModulo(row.GetBaseHash()) + 1000000);
        }

        public object GetHashValue()
        {
            // Boxes GetHashCode, which ignores the base hash; ComputeHash includes it.
            object returnValue = this.GetHashCode();
            return returnValue;
        }
        #endregion

        /// <summary>
        /// Modulus used by FoldModulo.
        /// </summary>
        const long CPRIME = 4294967291;
    }

    /// <summary>
    /// Holds left and right operands and caches their list. Subclasses supply Apply for per-row
    /// aggregation and ApplyToRows for final results.
    /// </summary>
    internal abstract class BinaryExpression : ValueExpressionBase
    {
        #region Variables

        private Expression left;
        private Expression right;
        // Cached operand list, cleared whenever an operand changes.
        private ExpressionList<Expression> operands;
        #endregion

        protected BinaryExpression(string columnId, ColumnSource parent) : base(columnId, parent)
        {
        }

        internal void SetLeft(Expression leftPred)
        {
            this.left = leftPred;
            // Clearing the cache makes the next GetOperands rebuild from the current operands.
            this.operands = null;
        }

        internal void SetRight(Expression eqpred)
        {
            this.right = eqpred;
            this.operands = null;
        }

        internal Expression GetLeft()
        {
            Expression returnValue = this.left;
            return returnValue;
        }

        internal Expression GetRight()
        {
            Expression returnValue = this.right;
            return returnValue;
        }
        #region IPredicate Members

        public override void ReplaceOperand(Expression operand1, Expression operand2)
        {
            // Both sides are checked by identity, so an operand used on both sides is replaced on
            // both.
            if (this.left == operand1)
                this.SetLeft(operand2);
            if (this.right == operand1)
                this.SetRight(operand2);
        }

        public override bool HasAggregate()
        {
            // A missing side passes the test, so with no operands the result is true. Otherwise
            // every present side must contain an aggregate.
            bool returnValue = (this.left == null || this.left.HasAggregate()) &&
                                (this.right == null || this.right.HasAggregate());
            return returnValue;
        }

        public override void Prepare(IBindingSource columns)
        {
            if (this.left != null)
                left.Prepare(columns);
            if (this.right != null)
                right.Prepare(columns);
        }

        public override ExpressionList<Expression> GetOperands()
        {
            ExpressionList<Expression> returnValue;

            if (this.operands != null)
            {
                returnValue = this.operands;
                return returnValue;
            }

            // With both operands null, nothing is cached and null is returned, so each call checks
            // again.
            if (this.left != null || this.right != null)
            {
                this.operands = new ExpressionList<Expression>();
                if (this.left != null)
                    this.operands.Add(left);
                if (this.right != null)
                    this.operands.Add(right);
            }
            returnValue = this.operands;
            return returnValue;
        }

        public override DynamicValue Aggregate(DataRow2 valueList)
        {
            // Both operands must be set before aggregating.
            Assertions.W(left != null && right != null);
            // Each side is aggregated on the same row before Apply combines the two results.
            DynamicValue returnValue =
                this.Apply(left.Aggregate(valueList), right.Aggregate(valueList));
            return returnValue;
        }

        public override DynamicValue GetResult(DataRow2 valueList)
        {
            Assertions.W(left != null && right != null);
            // Each side's final result is read from the same row before ApplyToRows combines them.
            DynamicValue returnValue = ApplyToRows(
                left.GetResult(valueList),
                right.GetResult(valueList));
            return returnValue;
        }
        #endregion

        #region Predicate Anchor Methods
        protected abstract DynamicValue Apply(DynamicValue left, DynamicValue right);
        protected abstract DynamicValue ApplyToRows(DynamicValue left, DynamicValue right);
        #endregion
    }

    /// <summary>
    /// Represents a value that cannot be changed.
    /// </summary>
    internal class ConstantValue : ValueWrapper
    {
        #region Constructors

        /// <summary>
        /// Text that ToString returns.
        /// </summary>
        private string signature;

        /// <summary>
        /// Constructs a new ConstantValue object.
        /// </summary>
        /// 
        /// <param name="value">
        /// A value that cannot be changed.
        /// </param>
        public ConstantValue(object value, string signature)
            : this(value, signature, -99)
        {
        }

        /// <summary>
        /// Constructs a new ConstantValue object.
        /// </summary>
        /// 
        /// <param name="value">
        /// A value that cannot be changed.
        /// </param>
        public ConstantValue(object value, string signature, int prec)
            : base(value, prec)
        {
            this.signature = signature;
        }
        #endregion

        #region Value Members
        public virtual DynamicValue CloneValue()
        {
            // Creates a new constant with the same value, signature and type code.
            DynamicValue copy = new ConstantValue(this.GetValue(), this.signature, this.GetTypeCode());
            return copy;
        }

        /// <summary>
        /// Ignored, so code that calls SetValue on a shared constant such as One, which
        /// AggregateColumn feeds into accumulators, cannot change it.
        /// </summary>
        public override void SetValue(object item)
        {
        }

        public override void WriteBack(object item)
        {
            // Changes the value by going around the ignored SetValue override.
            base.SetValue(item);
        }
        #endregion

        public override string ToString()
        {
            // A null signature falls back to the text of Null, "<null>".
            string returnValue = this.signature == null ?
                Null.ToString() : this.signature;
            return returnValue;
        }

        /// <summary>
        /// Shared instances; AggregateColumn passes One for a '*' argument.
        /// </summary>
        public static ConstantValue One = new ConstantValue(1, "1");
        public static ConstantValue MinusOne = new ConstantValue(-1, "-1");
        public static ConstantValue Zero = new ConstantValue(0, "0");
        public static ConstantValue Null = new ConstantValue(null, "<null>");
    }

    /// <summary>
    /// Represents a three-valued truth value.
    /// </summary>
    internal class TruthValue : ConstantValue
    {
        #region Accessors

        public static TruthValue And(DynamicValue expr1, DynamicValue expr2)
        {
            TruthValue returnValue;
            // False on either side wins, even over Unknown. True needs both sides True. Anything
            // else, such as And(True, Unknown), is Unknown.
            if (expr1.Equals(False) || expr2.Equals(False))
                returnValue = False;
            else if (expr1.Equals(True) && expr2.Equals(True))
                returnValue = True;
            else
                returnValue = Unknown;
            return returnValue;
        }

        public static TruthValue Or(DynamicValue expr1, DynamicValue expr2)
        {
            TruthValue returnValue;
            // True on either side wins, and False needs both sides False. Or(False, Unknown) is
            // Unknown.
            if (expr1.Equals(True) || expr2.Equals(True))
                returnValue = True;
            else if (expr1.Equals(False) && expr2.Equals(False))
                returnValue = False;
            else
                returnValue = Unknown;
            return returnValue;
        }
        #endregion

        #region Constructors

        /// <summary>
        /// Unknown carries a null value and a null signature.
        /// </summary>
        private TruthValue()
            : base(null, null)
        {
        }

        /// <summary>
        /// Constructs a new TruthValue instance.
        /// </summary>
        /// 
        /// <param name="truth">The truth value.</param>
        private TruthValue(bool truth)
            : base(truth, (truth ? "true" : "false"))
        {
        }
        #endregion

        #region Overridden Methods

        public override string ToString()
        {
            object truth = this.GetValue();
            // Unknown prints as Null's text, while True and False print their signatures "true"
            // and "false".
            String str = truth == null ? ConstantValue.Null.ToString() : base.ToString();
            return str;
        }

        public override DynamicValue CloneValue()
        {
            object truth = this.GetValue();
            // The clone keeps the kind: Unknown clones to a new Unknown, and otherwise a new
            // instance holds the same bool.
            DynamicValue copy = truth == null ? new TruthValue() : new TruthValue((bool)truth);
            return copy;
        }

        public override int GetHashCode()
        {
            object truth = this.GetValue();
            // Three fixed codes: -2147483647 for Unknown, int.MaxValue for True and 0 for False,
            // so the three never collide.
            int hashCode = truth == null ? -2147483647 :
                                                ((bool)truth ?
                                                int.MaxValue : 0);
            return hashCode;
        }
        #endregion

        // TRUE value.
        public static TruthValue True = new TruthValue(true);

        // FALSE value.
        public static TruthValue False = new TruthValue(false);

        // UNKNOWN value.
        public static TruthValue Unknown = new TruthValue();
    }
}
