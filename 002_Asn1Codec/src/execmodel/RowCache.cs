/*
 * Buffers rows so they can be replayed once per external left row. Without scope evaluators the
 * cache is a plain list read front to back by an index. With them, AddRow sends each row to a
 * RowBlocker that groups rows in hash buckets by their key-column values. GoTop then selects the
 * bucket matching the values computed from the current left row, and NextRow walks that bucket.
 * AddRow's result tells the caller whether room remains under the size set by SetMaxSize.
 * KeyedList and SortedRowKey form a separate sorted, linked blocker over key ranges.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;

namespace execmodel
{
    public partial class RowCache : TypedList<IRow>
    {
        /// <summary>
        /// Capacity starts at one row. A RowBlocker is built only when at least one column has
        /// scope evaluators; null or empty evaluators leave the cache in list mode.
        /// </summary>
        public RowCache(
            KeySortedList<IPlugOperand, ScopeList> scopeEvaluators,
            ECol[] keyMetadata, ECol[] keyValueMetadata)
        {
            this.__index = 0;
            this.__maxCount = 1;
            this.__state.rowBlocker = null;
            if ((scopeEvaluators != null) && (scopeEvaluators.Count > 0))
                this.__state.rowBlocker = new RowBlocker(scopeEvaluators, keyMetadata, keyValueMetadata);
        }

        /// <summary>
        /// Starts a new pass for NextRow: it rewinds the list index and, in blocker mode, selects
        /// the bucket for the given left row.
        /// </summary>
        public void GoTop(IRow externalLeftRow)
        {
            if (this.__state.rowBlocker != null)
                this.__state.rowBlocker.ResetEnumerator(externalLeftRow);
            this.__index = 0;
        }

        public IRow NextRow()
        {
            ICollection<IValue> row;
            if (this.__state.rowBlocker != null)
                row = this.__state.rowBlocker.GetNextBlockRow() as ICollection<IValue>;
            else
            {
                // List mode returns rows in insertion order and null once all Count rows were
                // read; with 2 rows, the third call yields null.
                if ((__index + 1) <= base.Count)
                    row = base.Get(this.__index++) as ICollection<IValue>;
                else
                    row = null;
            }
            return row as IRow;
        }

        /// <summary>
        /// Null rows are ignored and reported as false. Otherwise the result is true while the
        /// stored row count is below the maximum; with the default maximum of 1, the first added
        /// row already returns false.
        /// </summary>
        public bool AddRow(IRow row)
        {
          if (row == null)
            return false;
          if (this.__state.rowBlocker != null)
          {
            this.__state.rowBlocker.AddNextBlockRow(row);
            // In blocker mode the limit is checked against the blocker's total row count across
            // all buckets.
            return (this.__state.rowBlocker.Count() < this.__maxCount);
          }
          else
          {
            this.Add(row);
            return (this.Count < this.__maxCount);
          }
        }

        public void SetMaxSize(int cacheSize)
        {
            // Zero or negative sizes are ignored, keeping the previous maximum.
            if (cacheSize <= 0)
                return;
            this.__maxCount = cacheSize;
        }

        public int GetCurrentSize()
        {
            int size = (this.__state.rowBlocker != null) ? this.__state.rowBlocker.Count() : this.Count;
            return size;
        }

        /// <summary>
        /// The blocker is cleared too, since rows added in blocker mode are held only there and not
        /// in the base list.
        /// </summary>
        public override void Clear()
        {
            if (this.__state.rowBlocker != null)
                (this.__state.rowBlocker as IRowBlocker).Clear();
            base.Clear();
        }

        private sealed partial class RowBlocker : TypedHashtable<int, IHashedRowBlock>, IRowBlocker
        {
            /// <summary>
            /// Each bucket is a HashedRow holding a row's key values plus the rows that produced
            /// them. The key columns are the scope-evaluator keys in the dictionary's order.
            /// InitBCompare then fixes one value type per key column.
            /// </summary>
            public RowBlocker(KeySortedList<IPlugOperand, ScopeList> scopeEvaluators,
                ECol[] keyMetadata, ECol[] keyValueMetadata)
            {
                this.__blockerState = new vStruct.blockerStateStruct();
                this.__rowCount = 0;
                TypedList<IPlugOperand> keyS = new TypedList<IPlugOperand>();
                foreach (IPlugOperand key in scopeEvaluators.Keys)
                    keyS.Add(key);
                this.__cacheColumns = keyS;
                this.__blockerState.scopeEvaluators = scopeEvaluators;
                InitBCompare(keyMetadata, keyValueMetadata);
            }

            /// <summary>
            /// Runs both key builders once on probe rows made from the metadata, while the type
            /// arrays are still null, so no normalization happens then. Evaluator-side types go
            /// into iTypes and iEvdefenTypes, and column-side types go into sTypes and
            /// sEvdefenTypes. Afterwards GenerateRow normalizes evaluator values to the column-side
            /// types, and GenerateBRow normalizes column values to the evaluator-side types.
            /// </summary>
            private void InitBCompare(ECol[] keyMetadata, ECol[] keyValueMetadata)
            {
                IRow y = GenerateRowForMetadata(keyValueMetadata);
                IHashedRowBlock sortRow = GenerateRow((IRow)y) as IHashedRowBlock;
                IRow z = GenerateRowForMetadata(keyMetadata);
                IHashedRowBlock valRow = GenerateBRow((IRow)z) as IHashedRowBlock;
                // Both probe keys must have one value per column, because the loop indexes all
                // four arrays with the same position.
                Debug.Assert(sortRow.Count == valRow.Count);
                int numCols = sortRow.Count;
                this.sTypes = new int[numCols];
                this.sEvdefenTypes = new int[numCols];
                this.iTypes = new int[numCols];
                this.iEvdefenTypes = new int[numCols];
                for (int x = 0; x < numCols; x++)
                {
                    IValue value1 = sortRow.Get(x) as IValue;
                    this.iTypes[x] = value1.SystemType();
                    this.iEvdefenTypes[x] = value1.EvdefenType();
                    IValue value2 = valRow.Get(x) as IValue;
                    this.sTypes[x] = value2.SystemType();
                    this.sEvdefenTypes[x] = value2.EvdefenType();
                }
            }

            private IRow GenerateRowForMetadata(ECol[] metadata)
            {
                // One MakeProbe value per metadata column, in metadata order.
                ICollection<IValue> row = new BaseRow(0);
                foreach (ECol key in metadata)
                {
                    IValue pv = BaseValue.MakeProbe(key.ExternalType()) as IValue;
                    (row as IRow).Append(pv);
                }
                return row as IRow;
            }

            /// <summary>
            /// Builds the lookup key for a left row by executing only the first evaluator of each
            /// key column's ScopeList. A column whose list is empty contributes no value and does
            /// not advance pos, so later values fall into earlier type slots.
            /// </summary>
            private IHashedRowBlock GenerateRow(IRow sourceRow)
            {
                IHashedRowBlock rowToReturn = new HashedRow((int)0);
                int pos = 0;
                foreach (IPlugOperand plugOp in this.__cacheColumns)
                {
                    object s1 = this.__blockerState.scopeEvaluators.GetValue(plugOp) as ScopeList;
                    IValue value1 = null;
                    foreach (IOperator op1 in (s1 as ScopeList))
                    {
                        value1 = op1.Exec(sourceRow) as IValue;

                        if (this.sTypes != null)
                        {
                            value1 = BaseValue.Normalize(value1 as IValue, this.sTypes[pos],
                                this.sEvdefenTypes[pos]);
                            pos++;
                        }

                        (rowToReturn as HashedRow).AppendValue(value1 as IValue);
                        break;
                    }
                }
                return rowToReturn as IHashedRowBlock;
            }

            /// <summary>
            /// Builds the stored key for a cached row by executing each key column's operand as an
            /// operator, giving one value per column in __cacheColumns order.
            /// </summary>
            private IHashedRowBlock GenerateBRow(IRow sourceRowB)
            {
                IRow rowToReturn = new HashedRow(0);
                int pos = 0;
                foreach (IPlugOperand plugOp in this.__cacheColumns)
                {
                    IValue value1 = ((IOperator)plugOp).Exec(sourceRowB) as IValue;

                    if (this.iTypes != null)
                    {
                        value1 = BaseValue.Normalize(value1 as IValue, this.iTypes[pos],
                            iEvdefenTypes[pos]);
                        pos++;
                    }
                    (rowToReturn as HashedRow).AppendValue(value1 as IValue);
                }
                return rowToReturn as IHashedRowBlock;
            }

            /// <summary>
            /// Rows whose key rows give the same hash code share one bucket: the first such row
            /// creates the bucket, and later rows are appended in arrival order.
            /// </summary>
            public void AddNextBlockRow(IRow row)
            {
                // generate a new IRow that has only key columns of this one
                IHashedRowBlock keyedRow = GenerateBRow(row);

                int bcode = keyedRow.GetHashCode();

                if (!this.ContainsKey(bcode))
                    Store(bcode, keyedRow);
                else
                    keyedRow = Lookup(bcode) as IHashedRowBlock;

                keyedRow.AppendNextRow(row);
                // __rowCount counts rows, not buckets; Count and the RowCache size limit read it.
                this.__rowCount++;
            }

            /// <summary>
            /// The selected bucket is rewound so each left row replays it from its first row.
            /// </summary>
            public void ResetEnumerator(IRow externalLeftRow)
            {
                // An empty cache selects no bucket, so GetNextBlockRow returns null.
                if (this.Count() == 0)
                {
                    this.__blockerState.keySortedRows = null;
                    return;
                }
                IHashedRowBlock bKeyRow = GenerateRow(externalLeftRow) as IHashedRowBlock;
                // find the key, if it exists
                int keyCode = bKeyRow.GetHashCode();
                if (this.ContainsKey(keyCode))
                {
                    this.__blockerState.keySortedRows = Lookup(keyCode) as IHashedRowBlock;
                    this.__blockerState.keySortedRows.ResetEnumerator();
                }
                else
                    this.__blockerState.keySortedRows = null;
            }

            public IRow GetNextBlockRow()
            {
                if (this.__blockerState.keySortedRows == null)
                    return null;
                ICollection<IValue> row = this.__blockerState.keySortedRows.GetNextRow() as ICollection<IValue>;
                return row as IRow;
            }

            public void Clear()
            {
                // Each bucket's own row list is cleared before the table is emptied and the row
                // count reset.
                foreach (IRow hashedRow in base.Values)
                    (hashedRow as IHashedRowBlock).Clear();
                base.Clear();
                this.__rowCount = 0;
            }

            public int Count()
            {
                int retVal = this.__rowCount;
                return retVal;
            }

            public bool Blocking()
            {
                bool retVal = true;
                return retVal;
            }
        }

        private sealed partial class HashedRow :
            BaseRow, IHashedRowBlock, IRow, IList<IValue>, ICollection<IValue>, IEnumerable<IValue>, IEnumerable
        {
            /// <summary>
            /// Key values live in the base row, and the cached rows sharing this key's hash live in
            /// __rowBlock.
            /// </summary>
            public HashedRow(int id) : base(id)
            {
                this.__rowBlock = new TypedList<IRow>();
            }

            /// <summary>
            /// -1 because GetNextRow increments before reading, so its first call returns element
            /// 0.
            /// </summary>
            public void ResetEnumerator()
            {
                this.__index = -1;
            }

            public IRow GetNextRow()
            {
                this.__index++;
                ICollection<IValue> row;
                // Past the end it returns null, and later calls keep returning null because the
                // index only grows.
                if (this.__index < this.__rowBlock.Count)
                    row = this.__rowBlock.Get(__index) as ICollection<IValue>;
                else
                    row = null;
                return row as IRow;
            }

            public void AppendNextRow(IRow row)
            {
                this.__rowBlock.Add(row);
            }

            public void AppendValue(IValue value)
            {
                this.Append(value);
            }

            public override int GetHashCode()
            {
                int c = base.GetHashCode();
                return c;
            }
        }

        #region linked list implementation
        private sealed class KeyComparer : IComparer<ISortedRowKey>
        {
            public int Compare(ISortedRowKey key1, ISortedRowKey key2)
            {
                int comparisonResult = key1.CompareTo (key2);
                return comparisonResult;
            }

        }

        private sealed partial class KeyedList : SortedKeyList<ISortedRowKey, IRow>, IRowBlocker
        {
            #region utility functions

            /// <summary>
            /// Builds range bounds for one left row: a start key with id 0 and a sentinel with id
            /// int.MaxValue, each holding the first evaluator's value for every key column. When
            /// values are equal, CompareTo falls back to the id difference, so a cached key with an
            /// id between the two sorts after the start and before the sentinel.
            /// </summary>
            private void GenerateRow(IRow row)
            {
                ISortedRowKey startKey = new SortedRowKey(0);
                // The maxValueKey is used to determine where not to enumerate past
                ISortedRowKey maxValueKey = new SortedRowKey( int.MaxValue);
                foreach (IPlugOperand blockOp in this.__columns)
                {
                    object val = null; object val2 = null;
                    foreach (IOperator op in this.__state.scopeEvaluators.GetValue(blockOp))
                    {
                        val = op.Exec(row);
                        val2 = (IValue)val;
                        break;
                    }
                    startKey.Append(val as IValue);
                    maxValueKey.Append(val2 as IValue);
                }
                this.__start = startKey;
                this.__state.sentinel = maxValueKey;
            }

            /// <summary>
            /// The key carries the row's id, so two rows with equal column values still compare
            /// unequal when their ids differ.
            /// </summary>
            private ISortedRowKey GenerateKeyRow(IRow row)
            {
                //for the key row, will only include the depended upon rows from B

                ISortedRowKey d = new SortedRowKey(row.Id());
                foreach (IPlugOperand val in this.__columns)
                {
                    d.Append((val as IOperator).Exec(row));
                }

                IRow e = d as IRow;
                return e as ISortedRowKey;
            }

            #endregion

            #region essential stuff

            /// <summary>
            /// Splices the new key into the chain after the key FindMostRecent returns, keeping
            /// that key's old successor behind it. With no such key, the new key points at
            /// FindFirst's result. The row is then stored under the key.
            /// </summary>
            public void AddNextBlockRow(IRow row)
            {
                ISortedRowKey keyedRow = GenerateKeyRow(row);
                ISortedRowKey dd = FindMostRecent(keyedRow) as ISortedRowKey;
                if (dd != null)
                {
                    //keyedRow is new, add it to the linked list
                    ISortedRowKey tempKey = dd.GetNext() as ISortedRowKey;
                    dd.LinkNext(keyedRow as ISortedRowKey);
                    (keyedRow as ISortedRowKey).LinkNext(tempKey as ISortedRowKey);
                }
                else
                {
                    //this is the first entry.
                    (keyedRow as ISortedRowKey).LinkNext(FindFirst(keyedRow as ISortedRowKey));
                }
                this.Add(keyedRow as ISortedRowKey, row);
            }

            public void ResetEnumerator(IRow externalLeftRow)
            {
                // An empty list returns at once and leaves the previous cursor in place.
                if (base.Count == 0)
                    return;

                GenerateRow(externalLeftRow); // to generate the parameterized conditions
                // The start key is not stored in the list; it only links to the stored key
                // FindStart returns, so the walk begins there.
                ISortedRowKey newKey = FindStart(this.__start);
                this.__start.LinkNext(newKey);  // create a link between the start key and newKey
                this.__state.sentinel.LinkNext(null);    // end the list at the end of Rows
                this.__ctr = this.__start;       // reset iteration to beginning
            }

            /// <summary>
            /// Advances before reading, so the start key itself is never returned. The walk ends
            /// and clears the cursor at the end of the chain, or at the first key not below the
            /// sentinel, such as one with greater values.
            /// </summary>
            public IRow GetNextBlockRow()
            {
                ICollection<IValue> row;
                if (this.__ctr == null)
                    return null;
                this.__ctr = this.__ctr.GetNext() as ISortedRowKey;
                if (this.__ctr == null)
                    return null;
                if (this.__ctr.CompareTo(this.__state.sentinel) >= 0)
                {
                    this.__ctr = null;
                    return null;
                }

                row = base[this.__ctr] as ICollection<IValue>;
                return row as IRow;
            }

            public void Clear()
            {
                // Every key's next link is cut before the list is emptied.
                foreach (IRow row in this.Keys)
                    (row as ISortedRowKey).LinkNext(null);
                base.Clear();
            }

            public int Count()
            {
                int retVal = base.Count;
                return retVal;
            }


            #endregion
        }

        private sealed partial class SortedRowKey :
            BaseRow, ISortedRowKey, IRow, IList<IValue>, ICollection<IValue>, IEnumerable<IValue>, IEnumerable
        {
            public SortedRowKey(int id) : base(id)
            {
            }

            /// <summary>
            /// Compares value by value over this key's length against the other key's value at the
            /// same position, and the first difference decides. If all values are equal the id
            /// difference decides; for example, ids 3 and 7 give -4. A null other key yields
            /// int.MaxValue.
            /// </summary>
            public int CompareTo(ISortedRowKey other)
            {
                int retVal;
                if (other == null)
                    return int.MaxValue;
                if (this == other)
                    return 0;
                int i = 0;
                foreach (object val in this)
                {
                    object val2 = other.Get(i);
                    int test = (val as IValue).CompareTo(val2 as IValue);
                    if (test != 0)
                    {
                        retVal = test;
                        return retVal;
                    }
                    i++;
                }
                retVal = this.Id() - other.Id();
                return retVal;
            }

            public ISortedRowKey GetNext()
            {
                object col = __next;
                return col as ISortedRowKey;
            }

            public void LinkNext(ISortedRowKey next)
            {
                this.__next = next;
            }
        }

        #endregion
    }
}
