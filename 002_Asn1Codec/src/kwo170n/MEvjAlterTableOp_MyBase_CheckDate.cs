/*
 * Holds the query-execution pieces for sorting and grouping, function result sizing and value
 * bookkeeping. SortGroupOperator turns its order and group columns into SQL elements at
 * construction. It then routes preparation, execution and finalization through its column list K,
 * which ReplaceChild creates when it is null. The column map given to SetColumnMap lets
 * ReplaceChild and RemoveOrderColumn keep order columns in step with child changes.
 * FunctionAdapter forwards calls to a wrapped nvO, and VarcharFunctionAdapter takes a size from a
 * constant second argument. DistinctValueSet keeps unique values in nulls-first order, while
 * CountingValue and AccumulatingValue carry a running count and a decimal running total.
 */
namespace kwo170n {
    using System;
    using System.Collections;
    using System.Drawing.Drawing2D;

    using execmodel;

    /// <summary>
    /// Built from EvE.O; it adds nothing to its base.
    /// </summary>
    internal sealed class DescriptorO : EvE {
        public DescriptorO() : base(EvE.O) {
        }
    }

    /// <summary>
    /// Acts as a GROUP or ORDER BY node. w records whether group columns were given, and j, when
    /// not null, holds this operator's own copy of the order columns, so removing from j leaves the
    /// caller's list alone.
    /// </summary>
    internal sealed class SortGroupOperator : BaseOperator, IOperator, IProjectedSqlCollection {
        /// <summary>
        /// Its b member is set by SetColumnMap; ReplaceChild and RemoveOrderColumn skip their map
        /// work while it is null.
        /// </summary>
        private CertIdElement.ajg mapping;
        /// <summary>
        /// The name is "ORDER BY" only when groupColumns is null; an empty but non-null group list
        /// still gives "GROUP" while w stays false.
        /// </summary>
        public SortGroupOperator(CloneableList<SqlExpressionNode> groupColumns, CloneableList<EFB> orderColumns) : base((groupColumns == null) ? "ORDER BY" : "GROUP", null) {
            w = groupColumns != null && groupColumns.v() > 0;
            // A null or empty order list leaves j unassigned here, so order handling is skipped.
            var hasOrder = !(orderColumns == null) && orderColumns.v() > 0;

            if (hasOrder) {
                j = new CloneableList<EFB>();
                var items = (CloneableListEnumerator<EFB>)(object)orderColumns.g();
                // Disposing in finally releases the enumerator even when Add throws.
                try {
                    while (items.MoveNext()) {
                        j.Add((EFB)(object)items.i);
                    }
                }
                finally {
                    if (items != null) {
                        ((IDisposable)items).Dispose();
                    }
                }
            }

            // Order columns are added as SQL elements before group columns, which fixes the
            // element order.
            if (IsOrderBy()) {
                var items = (CloneableListEnumerator<EFB>)(object)j.g();
                try {
                    while (items.MoveNext()) {
                        var item = (object)items.i;
                        AddSqlElement(item as EFB);
                    }
                }
                finally {
                    if (items != null) {
                        ((IDisposable)items).Dispose();
                    }
                }
            }

            if (w) {
                var groups = (CloneableListEnumerator<SqlExpressionNode>)(object)groupColumns.g();
                try {
                    while (groups.MoveNext()) {
                        var group = (object)groups.i;
                        AddSqlElement((SqlExpressionNode)group);
                    }
                }
                finally {
                    if (groups != null) {
                        ((IDisposable)groups).Dispose();
                    }
                }
            }
        }
        public CloneableList<EFB> GetOrderColumns() {
            var columns = j;
            return (CloneableList<EFB>)columns;
        }
        public override ng<execmodel.IOperand> Children() {
            var children = K.Children();
            return (ng<IOperand>)children;
        }
        /// <summary>
        /// Always returns null metadata.
        /// </summary>
        protected override ColumnDescription CollectTargetMetaData() {
            var metaData = default(object);
            return (ColumnDescription)metaData;
        }
        /// <summary>
        /// K is created on first need from the operator name, this operator and the grouping flag
        /// w, with no index array, before the swap.
        /// </summary>
        public override void ReplaceChild(IOperand oldChild, IOperand newChild) {
            if (K == null) {
                K = new ColumnList(Name(), (IOperator)this, w, (int[])null);
            }

            K.ReplaceChild(oldChild, newChild);
            // The map is touched only when oldChild is non-null, a map is set and the
            // OrdinalKeyList.b check on oldChild passes; otherwise only K changes.
            var mapped = !(oldChild == null || mapping.b == null || !OrdinalKeyList.b<object, System.Collections.Hashtable>(mapping.b, oldChild, 553, 'ȭ'));

            if (mapped) {
                // The EFB obtained for oldChild is passed with newChild to mapping.b.t after
                // mapping.b.K is called with oldChild, so the order column follows the
                // replacement.
                var element = (object)mapping.b.e(oldChild);
                mapping.b.K((IOperator)oldChild);
                mapping.b.t(newChild, (EFB)element);
            }
        }
        /// <summary>
        /// The ascending mask is set on K before K.Prepare runs; without order columns K is
        /// prepared with no new mask.
        /// </summary>
        public override void Prepare(ICompilationResult result) {
            if (IsOrderBy()) {
                // One mask entry per order column: -1 when its direction matches OrderDirection.C, otherwise
                // 1. For example, two columns with only the first matching give {-1, 1}.
                var mask = new int[j.v()];
                var position = 0;
                var items = (CloneableListEnumerator<EFB>)(object)j.g();
                try {
                    while (items.MoveNext()) {
                        var item = (object)items.i;
                        mask[position++] = EwT.t<object, object>((object)(item as EFB).D(), (object)OrderDirection.C, 539, 550) ? -1 : 1;
                    }
                }
                finally {
                    if (items != null) {
                        ((IDisposable)items).Dispose();
                    }
                }

                // Mask positions follow the order of j, the same order the columns were copied in.
                K.SetAscendingMask(mask);
            }

            K.Prepare(result);
        }
        public override IValue Exec(IRow row) {
            var value = K.Exec(row);
            return (IValue)value;
        }
        public override IValue Finalize(IRow row) {
            var key = K.GetTargetKey(row, false);
            return (IValue)key;
        }
        public override bool IsStaticValue() {
            var isStatic = K.IsStaticValue();
            return isStatic;
        }
        public override bool IsGroupBy() {
            var grouped = w;
            return grouped;
        }
        public override bool IsOrderBy() {
            var ordered = !(j == null);
            return ordered;
        }
        /// <summary>
        /// Name and recordset are always null and position and rank always int.MaxValue, whatever
        /// the columns.
        /// </summary>
        public override string TargetName() {
            var name = (string)null;
            return name;
        }
        public override string TargetRecordset() {
            var recordset = (string)null;
            return recordset;
        }
        public override int GetTargetPosition() {
            var position = int.MaxValue;
            return position;
        }
        public override int GetTargetRank() {
            var rank = int.MaxValue;
            return rank;
        }
        /// <summary>
        /// Moves to index 0 the first column of K that is the operand itself or one of its
        /// ancestors; nothing happens when K is null.
        /// </summary>
        internal void MoveToFront(IOperand operand) {
            if (K == null) {
                return;
            }

            for (var index = 0; index < K.h(); index++) {
                var column = (object)K.Get(index);
                var current = (object)operand;

                // The walk stops at the first node whose Parent() is null, so that topmost node is
                // never compared and an operand with no parent moves nothing. For a under b under
                // root r, a column equal to a or b moves, one equal to r does not.
                while (((IOperator)current).Parent() != null) {
                    // Both sides are typed object, so this compares references.
                    if (column == current) {
                        var moved = (object)K.Get(index);
                        // Removing before inserting keeps the column count the same, and the
                        // return ends the scan after the first move.
                        K.RemoveAt(index);
                        K.K(0, moved as IValue);
                        return;
                    }

                    current = ((IOperator)current).Parent();
                }
            }
        }
        public override IOperator[] GetResultDimensions() {
            var dimensions = K.GetResultDimensions();
            return (IOperator[])(object)dimensions;
        }
        /// <summary>
        /// Drops an order column tied to operand from K, j and the SQL elements. When j empties it
        /// becomes null, so IsOrderBy turns false and Prepare builds no mask.
        /// </summary>
        public void RemoveOrderColumn(IOperand operand) {
            var canRemove = IsOrderBy() && mapping.b != null;

            if (canRemove && OrdinalKeyList.b<object, System.Collections.Hashtable>(mapping.b, operand, 705, '˅')) {
                var element = (object)mapping.b.e(operand);
                K.Remove(operand);
                j.Remove(element as EFB);

                if (j.v() == 0) {
                    j = null;
                }

                RemoveSqlElement((EFB)element);
            }
        }
        public void SetColumnMap(nn<execmodel.IOperator, EFB> map) {
            this.mapping.b = map;
        }
        /// <summary>
        /// Calls random.NextBytes on buffer from a state loop whose entry and exits come from array
        /// values.
        /// </summary>
        internal static void FillBytes<T0>(T0 random, byte[] buffer, char token, char seed) where T0 : System.Random {
            var counter = default(int);

            var chars = ndg.Dc;
            var extra = FYH.A;
            var bytes = MelmeTro.AppOps.GetUsers.DH;
            var more = npL.P;

            for (int state = 8;;) {
                switch (state) {
                    // token*token+token is token*(token+1), always even even after int wraparound,
                    // so bytes[92] is always chosen; for token 'a' (97) it is 9506.
                    case 0: random.NextBytes(buffer); counter++; state = ((token * token + token) % 2 == 0) ? bytes[92] : bytes[102]; break;
                    case 1:
                    case 3:
                    case 5: state = more[180] - 17979; break;
                    case 2:
                    // Holds when (token ^ seed) - 29 equals counter; for example token ^ seed = 30
                    // with counter 1.
                    case 6: state = (((token ^ seed) - 29 ^ counter) == 0) ? 0 : 7; break;
                    case 4: return;
                    case 7: state = extra[137] - 14420; break;
                    case 9: counter++; state = ((token * token + token) % 2 == 0) ? bytes[92] : bytes[102]; break;
                    default: counter = 0; state = chars[554] - 51141; break;
                }
            }
        }
        internal sealed class Holder {
            internal LQ item;
            internal Holder() {
            }
        }
    }

    /// <summary>
    /// Invoke passes the argument array straight to function.kF, and the base GetResultSize returns
    /// function.tx() without looking at its arguments.
    /// </summary>
    internal class FunctionAdapter {
        private nvO function;
        public FunctionAdapter(nvO function) {
            this.function = function;
        }
        public object Invoke(object[] args) {
            var result = function.kF(args);
            return result;
        }
        public virtual int GetResultSize(ng<execmodel.IOperand> args) {
            var size = function.tx();
            return size;
        }
        /// <summary>
        /// Calls Rollback on the transaction from a state loop driven by array values, keeping a
        /// counter and a parity value.
        /// </summary>
        internal static void RollbackTransaction<T0>(T0 transaction, int token, short seed) where T0 : System.Data.Common.DbTransaction {
            var counter = default(int);
            var parity = default(int);

            var chars = nBY.o;
            var bytes = MelmeTro.AppOps.GetUsers.DH;
            var extra = nnu.DF;
            var table = wF.y;

            for (int state = 8;;) {
                switch (state) {
                    case 0: state = extra[328] - 53543; break;
                    case 1: return;
                    // parity ends as seed*(seed+1), which is always even (seed 3 gives 12), so
                    // state 5 always goes to state 1 and returns.
                    case 2: counter++; parity = seed * seed; parity = seed + parity; state = extra[328] - 53543; break;
                    case 3: state = (((token ^ seed) - 94 ^ counter) == 0) ? 4 : 6; break;
                    case 4:
                    case 7: transaction.Rollback(); counter++; parity = seed * seed; parity = seed + parity; state = extra[328] - 53543; break;
                    case 5: state = (parity % 2 != 0) ? table[24] - 166 : 1; break;
                    case 6: state = bytes[107] - bytes[81]; break;
                    default: counter = 0; state = chars[249] - 38776; break;
                }
            }
        }
    }

    /// <summary>
    /// Sizes its result from a constant second argument; any other argument gives -1.
    /// </summary>
    internal sealed class VarcharFunctionAdapter : FunctionAdapter {
        public VarcharFunctionAdapter(nvO function) : base((nvO)(object)(new njj())) {
        }
        private int ParseSize(string text) {
            var size = njj.y(text);
            return size;
        }
        public override int GetResultSize(ng<execmodel.IOperand> args) {
            // args needs at least two entries, since index 1 is read unconditionally.
            var argument = (object)args.Get(1);
            // The argument must be both static and an IPlugOperand before its value expression is
            // read.
            var isConstant = ((IOperator)argument).IsStaticValue() && (argument as IOperator) is IPlugOperand;

            if (isConstant) {
                var expression = (object)((IPlugOperand)(object)(argument as IOperator)).ValueExpression();

                if ((expression as SqlExpressionNode).np()) {
                    // The text from nn().T("varchar") is turned into the size by njj.y.
                    return ParseSize(((SqlExpressionNode)expression).nn().T("varchar"));
                }
            }

            return -1;
        }
    }

    /// <summary>
    /// Stores each distinct value once as a key of an nX ordered by NullsFirstComparer, with the
    /// shared Present object as every key's value. As an IValue it holds no value of its own:
    /// GetValue returns null and CompareTo returns 0.
    /// </summary>
    internal sealed class DistinctValueSet : nX<IValue, object>, IValue {
        private CH.w options = new CH.w();
        public DistinctValueSet(bool normalize) : base((System.Collections.Generic.IComparer<IValue>)(object)new DistinctValueSet.NullsFirstComparer()) {
            // When normalize is true, non-null values go through DataConverter(false).X on both
            // insert and lookup, so keys are compared in converted form.
            options.o = normalize;
        }
        public void AddValue(IValue value) {
            // Includes applies the same conversion, so a value whose converted form is already
            // stored is not added again.
            var present = Includes(value);

            if (!present) {
                // Null values are stored as given, unconverted.
                if (this.options.o && !value.GetIsNull()) {
                    value = (IValue)(object)new execmodel.Value((object)execmodel.QueryContext.DataConverter(false).X(value.GetValue()));
                }

                x(value, Present);
            }
        }
        public bool Includes(IValue value) {
            var skip = !this.options.o || value.GetIsNull();

            if (!skip) {
                var converted = (object)execmodel.QueryContext.DataConverter(false).X(value.GetValue());
                value = (IValue)(object)new execmodel.Value(converted);
            }

            var found = ContainsKey(value);
            return found;
        }
        public object GetValue() {
            var value = (object)null;
            return value;
        }
        public void SetValue(object value) {
        }
        public void FixConstant(object value) {
        }
        public bool GetIsNull() {
            var isNull = x() == 0;
            return isNull;
        }
        public int CompareTo(IValue other) {
            var result = 0;
            return result;
        }
        public int SystemType() {
            var type = (int)execmodel.BaseValue.InternalType.TUnknown.Rank();
            return type;
        }
        public int EvdefenType() {
            // -99 is the same number CountingValue passes to its base.
            var type = -99;
            return type;
        }
        /// <summary>
        /// One shared object stored under every key; only the presence of a key is used.
        /// </summary>
        private static object Present = new object();
        public sealed class NullsFirstComparer : System.Collections.Generic.IComparer<IValue> {
            public int Compare(IValue left, IValue right) {
                int result;

                // Nulls sort before all non-nulls and equal each other: null against 5 gives
                // -2147483647 (negated int.MaxValue), 5 against null gives int.MaxValue, and two
                // nulls give 0.
                if (left.GetIsNull()) {
                    result = right.GetIsNull() ? 0 : -2147483647;
                }
                else if (right.GetIsNull()) {
                    result = int.MaxValue;
                }
                else {
                    result = left.CompareTo(right);
                }

                return result;
            }
        }
    }

    /// <summary>
    /// Keeps a running count in the base field x, set to 0L by the constructor, raised by one in
    /// Increment and read by GetCount; current is set only by subclasses.
    /// </summary>
    internal class CountingValue : execmodel.Value {
        internal IValue current;
        public CountingValue(object value) : base(value, -99) {
            base.x = 0L;
        }
        public void Increment() {
            base.x++;
        }
        public long GetCount() {
            var count = base.x;
            return count;
        }
    }

    /// <summary>
    /// Adds a running total in current, which starts as a Value wrapping decimal 0. SetAccumulated
    /// replaces it with whatever the caller computed.
    /// </summary>
    internal sealed class AccumulatingValue : CountingValue {
        public AccumulatingValue(object value) : base(value) {
            this.current = new execmodel.Value((object)new decimal(0));
        }
        public IValue GetAccumulated() {
            var accumulated = current;
            return (IValue)accumulated;
        }
        public void SetAccumulated(IValue value) {
            current = value;
        }
    }
}
