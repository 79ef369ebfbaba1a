/*
 * Holds a list of operands that acts both as an expression node and as a comparable key. Prepare
 * pads the ascending mask and prepares each child. Exec and GetTargetKey then build a fresh list
 * with the same name and mask, filled with each child's result for a row, and CompareToList orders
 * such lists value by value. In that comparison the mask entries scale each position's result, and
 * the id breaks ties unless the list is unique. Most structural questions are answered by walking
 * the children, and the SQL pushdown checks ask each child in turn.
 */
namespace execmodel {
    using System;

    public partial class ColumnList : BaseRow, IOperand, IOperator, IProjectedSqlCollection, IValue {
        #region Constructors

        private ColumnList(string name, bool unique, int[] ascendingMask) : this(name, (IOperator)null, unique, ascendingMask) { }

        public ColumnList(string name, IOperator parentOperator)
            : this(name, parentOperator, false, (int[])null) {
        }
        #endregion

        #region IProjectedSqlCollection Methods


        public void AddSqlElement(object sqlObject) {
        }

        /// <summary>
        /// A null element is never reported. Otherwise each child, cast to IProjectedSqlCollection,
        /// is asked in order, and the first positive answer ends the search; an empty list gives
        /// false.
        /// </summary>
        public bool ContainsNonPushableSqlElement(object sqlObject) {
            if (sqlObject == null) {
                return false;
            }

            kwo170n.nS<IOperand> children = ChildOperands().x();

            try {
                while (children.MoveNext()) {
                    IOperand child = children.i;

                    if (((IProjectedSqlCollection)child).ContainsNonPushableSqlElement(sqlObject)) {
                        return true;
                    }
                }
            }
            finally {
                if (children != null) {
                    ((IDisposable)children).Dispose();
                }
            }

            return false;
        }

        /// <summary>
        /// Returns true as soon as any single item is reported by the single-object overload; a
        /// null or empty collection gives false.
        /// </summary>
        public bool ContainsNonPushableSqlElement(Asn1Codec.TypedList<object> sqlObjects) {
            if (sqlObjects == null) {
                return false;
            }

            kwo170n.nS<object> items = new kwo170n.ng<object>(sqlObjects).x();

            try {
                while (items.MoveNext()) {
                    object item = items.i;

                    if (ContainsNonPushableSqlElement(item)) {
                        return true;
                    }
                }
            }
            finally {
                if (items != null) {
                    ((IDisposable)items).Dispose();
                }
            }

            return false;
        }
        #endregion

        #region IOperand Members

        public bool IsUnique() {
            return m;
        }

        public void Append(IOperand operand) {
            base.Append(operand);
        }

        public IOperator Parent() {
            return a;
        }

        /// <summary>
        /// With no old child, the new one is simply added. Otherwise children are matched by
        /// reference, not by Equals, and a list that lacks the old child is left unchanged.
        /// </summary>
        public void ReplaceChild(IOperand oldChild, IOperand newChild) {
            if (oldChild == null) {
                Add(newChild);
                return;
            }

            int index = 0;
            kwo170n.nS<IValue> values = x();

            try {
                while (values.MoveNext()) {
                    if ((object)values.i == (object)oldChild) {
                        // The method returns straight after removing the old child and placing the
                        // new one, so the walk never continues over the changed list.
                        Remove(oldChild);
                        K(index, (IValue)newChild);
                        return;
                    }

                    index++;
                }
            }
            finally {
                if (values != null) {
                    ((IDisposable)values).Dispose();
                }
            }
        }

        /// <summary>
        /// Every value must be an IOperator that reports itself static; an empty list counts as
        /// static.
        /// </summary>
        public bool IsStaticValue() {
            kwo170n.nS<IValue> values = x();

            try {
                while (values.MoveNext()) {
                    if (!((IOperator)values.i).IsStaticValue()) {
                        return false;
                    }
                }
            }
            finally {
                if (values != null) {
                    ((IDisposable)values).Dispose();
                }
            }

            return true;
        }

        public bool IsCriteria() {
            return false;
        }

        public bool IsHavingCriteria() {
            return false;
        }

        public bool IsJoinCriteria() {
            return false;
        }

        public bool IsAggregatable() {
            return false;
        }

        /// <summary>
        /// Group-by and order-by membership both come from the parent; a list without a parent is
        /// in neither.
        /// </summary>
        public bool IsGroupBy() {
            bool result = Parent() != null && Parent().IsGroupBy();

            return result;
        }

        public bool IsOrderBy() {
            bool result = Parent() != null && Parent().IsOrderBy();

            return result;
        }

        public void Prepare(ICompilationResult queryCompilationResult) {
            // Pads the ascending mask Q to length h(), keeping existing entries and filling the
            // rest with 1; a mask already long enough is kept as it is. With Q = {-1} and h() of
            // 3, the mask becomes {-1, 1, 1}. CompareToList reads Q at each index it compares.
            if (Q == null || Q.Length < h()) {
                int[] mask = new int[h()];
                int position = 0;

                if (Q != null) {
                    for (; position < Q.Length; position++) {
                        mask[position] = Q[position];
                    }
                }

                for (; position < mask.Length; position++) {
                    mask[position] = 1;
                }

                Q = mask;
            }

            kwo170n.nS<IValue> values = x();

            try {
                while (values.MoveNext()) {
                    ((IOperand)values.i).Prepare(queryCompilationResult);
                }
            }
            finally {
                if (values != null) {
                    ((IDisposable)values).Dispose();
                }
            }
        }

        /// <summary>
        /// Evaluates each child on the source row into a new list with the same name, uniqueness
        /// flag and mask. Results go through BaseRow.Append, so a child result that is itself a row
        /// is spliced in item by item.
        /// </summary>
        public IValue Exec(IRow source) {
            ColumnList result = new ColumnList(N, m, Q);

            kwo170n.nS<IValue> values = x();

            try {
                while (values.MoveNext()) {
                    result.Append(((IOperand)values.i).Exec(source));
                }
            }
            finally {
                if (values != null) {
                    ((IDisposable)values).Dispose();
                }
            }

            return result;
        }

        /// <summary>
        /// The list itself is its final value; its children are finalized only through
        /// GetTargetKey.
        /// </summary>
        public IValue Finalize(IRow target) {
            return this;
        }

        /// <summary>
        /// Works like Exec but finalizes each child against the target row, and it passes distinct
        /// where Exec passes this list's own uniqueness flag.
        /// </summary>
        public IValue GetTargetKey(IRow target, bool distinct) {
            ColumnList result = new ColumnList(N, distinct, Q);

            kwo170n.nS<IValue> values = x();

            try {
                while (values.MoveNext()) {
                    result.Append(((IOperator)values.i).Finalize(target));
                }
            }
            finally {
                if (values != null) {
                    ((IDisposable)values).Dispose();
                }
            }

            return result;
        }

        public void SetValue(object value) {
        }

        public void FixConstant(object value) {
        }

        /// <summary>
        /// Returns true only when every value reports null; an empty list also counts as null.
        /// </summary>
        public bool GetIsNull() {
            kwo170n.nS<IValue> values = x();

            try {
                while (values.MoveNext()) {
                    if (!values.i.GetIsNull()) {
                        return false;
                    }
                }
            }
            finally {
                if (values != null) {
                    ((IDisposable)values).Dispose();
                }
            }

            return true;
        }

        public int CompareTo(IValue value) {
            // A null argument sorts this list last. Another column list is compared by its values;
            // any other value is ordered by its hash value.
            int result = value == null ? int.MaxValue : value is ColumnList ? CompareToList((ColumnList)value) : kwo170n.HashCodeProxy.K<object>(this, 'ͪ', 817).CompareTo(kwo170n.HashCodeProxy.K<object>(value, 'Ǹ', 419));

            return result;
        }

        /// <summary>
        /// Compares position by position, walking this list's values and reading the other list at
        /// the same index; the first non-zero result is multiplied by the mask entry there, so an
        /// entry of -1 reverses it. For (5, "a") against (5, "b") with mask {1, -1}, position 0
        /// ties, and position 1 gives a negative result that becomes positive. When all positions
        /// tie, a unique list reports 0 and any other list returns the id difference, so rows with
        /// equal values stay apart.
        /// </summary>
        public int CompareToList(ColumnList list) {
            if (list == null) {
                return int.MaxValue;
            }

            if ((object)this == (object)list) {
                return 0;
            }

            int index = 0;
            kwo170n.nS<IValue> values = x();

            try {
                while (values.MoveNext()) {
                    int comparison = values.i.CompareTo((IValue)list.Get(index));

                    if (comparison != 0) {
                        return comparison * Q[index];
                    }

                    index++;
                }
            }
            finally {
                if (values != null) {
                    ((IDisposable)values).Dispose();
                }
            }

            return m ? 0 : Id() - list.Id();
        }

        public int SystemType() {
            return BaseValue.InternalType.TUnknown.Rank();
        }

        public int EvdefenType() {
            return -99;
        }

        public Asn1Codec.TypedList<IOperand> Children() {
            return ChildOperands();
        }

        /// <summary>
        /// Builds a new collection on each call by casting every value to IOperand, so a value that
        /// is not an operand makes the cast throw InvalidCastException.
        /// </summary>
        private kwo170n.ng<IOperand> ChildOperands() {
            kwo170n.ng<IOperand> children = new kwo170n.ng<IOperand>();

            kwo170n.nS<IValue> values = x();

            try {
                while (values.MoveNext()) {
                    children.Add((IOperand)values.i);
                }
            }
            finally {
                if (values != null) {
                    ((IDisposable)values).Dispose();
                }
            }

            return children;
        }

        public string TargetName() {
            return null;
        }

        public string TargetRecordset() {
            return null;
        }

        public int GetTargetRank() {
            return F;
        }

        public void SetTargetRank(int rank) {
            F = rank;
        }

        /// <summary>
        /// No position is stored: the setter ignores its argument, and the getter always reports
        /// int.MaxValue.
        /// </summary>
        public void SetTargetPosition(int index) {
        }

        public int GetTargetPosition() {
            return int.MaxValue;
        }

        public EvdeFen.Sql.ColumnInfo GetTargetMetaData(int expectedOrdinal) {
            return null;
        }

        public string Name() {
            return N;
        }

        #endregion

        #region IOperator Methods
        /// <summary>
        /// Concatenates the result dimensions of each child, in child order, into one array; a
        /// child with no dimensions adds nothing.
        /// </summary>
        public IOperator[] GetResultDimensions() {
            kwo170n.ng<IOperator> dimensions = new kwo170n.ng<IOperator>();

            kwo170n.nS<IOperand> children = ChildOperands().x();

            try {
                while (children.MoveNext()) {
                    IOperator[] childDimensions = ((IOperator)children.i).GetResultDimensions();

                    foreach (IOperator dimension in childDimensions) {
                        dimensions.Add(dimension);
                    }
                }
            }
            finally {
                if (children != null) {
                    ((IDisposable)children).Dispose();
                }
            }

            return (IOperator[])dimensions.p(typeof(IOperator));
        }

        /// <summary>
        /// Two operators match as a group only when their names pass StringTools.Fb and
        /// BaseOperator.IsSameStructure also holds; a name mismatch skips the structural check.
        /// </summary>
        public bool EqualsToGroup(IOperator g) {
            if (!kwo170n.StringTools.Fb(Name(), g.Name())) {
                return false;
            }

            return BaseOperator.IsSameStructure(this, g);
        }

        public bool IsPseudoSrc() {
            return false;
        }

        public bool IsServerFunc() {
            return false;
        }

        /// <summary>
        /// Replaces the mask wholesale; Prepare pads it again only if it is shorter than h().
        /// </summary>
        public void SetAscendingMask(int[] ascendingMask) {
            Q = ascendingMask;
        }
        #endregion

        static ColumnList() {
            R = 0;
        }
    }
}
