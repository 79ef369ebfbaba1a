/*
 * Holds the rows of one join side in memory and replays the ones that match a probe row, and wraps
 * a compiled query as a forward-only result set. RowCache either keeps rows in a plain list or,
 * when scope evaluators are given, hands them to a hash cache. That cache buckets rows by key
 * values computed from each inserted row and finds a bucket with values computed from the probe
 * row. Callers fill it with AddRow, position it with GoTop, then read with NextRow until it
 * returns null. Rowset compiles and runs a statement in Execute, moves a row index through the
 * fetched data in Next, and converts cells to the requested type in GetValue.
 */
using Asn1Codec;
using EvdeFen.Sql;
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace execmodel
{

    public partial class RowCache : TypedList<IRow>
    {
        /// <summary>
        /// Position of the next list row NextRow returns; it is not read while rowCache is set.
        /// </summary>
        private int currentIndex;
        /// <summary>
        /// Row count at which AddRow starts returning false; it starts at 1 and changes only
        /// through SetMaxSize with a positive value.
        /// </summary>
        private int maxSize;
        /// <summary>
        /// Set only when scope evaluators were supplied; AddRow then stores rows here and never in
        /// the base list.
        /// </summary>
        private IRowCache rowCache;

        public RowCache(DefaultSortedMap<IPlugOperand, ScopeList> scopeEvaluators, ColumnInfo[] keyMetadata, ColumnInfo[] keyValueMetadata)
        {
            currentIndex = 0;
            maxSize = 1;
            rowCache = null;
            // A null or empty evaluator map leaves the cache in list mode.
            if (scopeEvaluators != null && scopeEvaluators.Size2() > 0)
            {
                rowCache = new HashedRowCache(scopeEvaluators, keyMetadata, keyValueMetadata);
            }
        }

        /// <summary>
        /// In hash mode this selects the bucket matching externalLeftRow; in list mode the row is
        /// ignored and reading restarts at the first stored row.
        /// </summary>
        public void GoTop(IRow externalLeftRow)
        {
            if (rowCache != null)
            {
                rowCache.SeekRow(externalLeftRow);
            }
            currentIndex = 0;
        }

        public IRow NextRow()
        {
            if (rowCache != null)
            {
                return rowCache.ReadNextRow();
            }
            // With 3 stored rows, indices 0, 1 and 2 are returned, and every call after that
            // returns null until GoTop resets currentIndex.
            if (currentIndex + 1 > GetCount())
            {
                return null;
            }
            return Get(currentIndex++);
        }

        /// <summary>
        /// Returns whether there is still room after storing the row, so with the default maxSize
        /// of 1 even the first row returns false; in hash mode the count covers rows in all
        /// buckets.
        /// </summary>
        public bool AddRow(IRow row)
        {
            if (row == null)
            {
                return false;
            }
            if (rowCache != null)
            {
                rowCache.InsertRow(row);
                return rowCache.GetRowCount() < maxSize;
            }
            Add(row);
            return GetCount() < maxSize;
        }

        public void SetMaxSize(int cacheSize)
        {
            // Zero or negative sizes are ignored, so the previous limit stays.
            if (cacheSize > 0)
            {
                maxSize = cacheSize;
            }
        }

        public int GetCurrentSize()
        {
            return rowCache != null ? rowCache.GetRowCount() : GetCount();
        }

        /// <summary>
        /// Empties both the hash buckets and the base list, so the cache can be refilled in the
        /// same mode.
        /// </summary>
        public override void Clear()
        {
            if (rowCache != null)
            {
                rowCache.ClearAll();
            }
            base.Clear();
        }

        private sealed class SortedRowKeyComparer : IComparer<ISortedRowKey>
        {
            public int Compare(ISortedRowKey x, ISortedRowKey y)
            {
                return x.CompareTo(y);
            }
        }

        /// <summary>
        /// One hash bucket: the key values are appended to the row itself, and rows holds every
        /// inserted row filed under the same hash code.
        /// </summary>
        private sealed class HashedRowBlock : BaseRow, IHashedRowBlock
        {
            private TypedList<IRow> rows;

            /// <summary>
            /// The index of the row GetNextRow gave last.
            /// </summary>
            private int Marker;

            public HashedRowBlock(int id) : base(id)
            {
                rows = new TypedList<IRow>();
            }

            /// <summary>
            /// Puts Marker one before the first row so the next GetNextRow returns rows[0].
            /// </summary>
            public void ResetEnumerator()
            {
                Marker = -1;
            }

            /// <summary>
            /// Advances before reading, so after a reset a two-row block yields rows 0 and 1, then
            /// null on every later call.
            /// </summary>
            public IRow GetNextRow()
            {
                Marker++;

                if (Marker < rows.GetCount())
                {
                    return rows.Get(Marker);
                }
                return null;
            }

            public void AppendNextRow(IRow r)
            {
                rows.Add(r);
            }

            public void AppendValue(IValue value)
            {
                Append(value);
            }

            public override int GetHashCode()
            {
                return base.GetHashCode();
            }
        }

        /// <summary>
        /// Key for the sorted cache: its values are a row's key columns, its id breaks ties, and
        /// SortKey holds the next larger key in a linked chain.
        /// </summary>
        private sealed class SortedRowKey : BaseRow, ISortedRowKey
        {
            private object SortKey;

            public SortedRowKey(int id) : base(id)
            {
            }

            /// <summary>
            /// Compares values in order and falls back to the id difference, so keys with equal
            /// values order by row id; for example ids 5 and 9 give -4. The other key must hold at
            /// least as many values as this one, and a null other sorts below this key.
            /// </summary>
            public int CompareTo(ISortedRowKey other)
            {
                if (other == null)
                {
                    return int.MaxValue;
                }
                if ((object)this == (object)other)
                {
                    return 0;
                }
                int index = 0;
                foreach (IValue value in this)
                {
                    int result = value.CompareTo(other.Get(index));
                    if (result != 0)
                    {
                        return result;
                    }
                    index++;
                }
                return Id() - other.Id();
            }

            public ISortedRowKey GetNext()
            {
                return SortKey as ISortedRowKey;
            }

            public void LinkNext(ISortedRowKey next)
            {
                SortKey = next;
            }
        }

        /// <summary>
        /// Files each inserted row under the hash code of a block built from the plug operands
        /// evaluated on that row. A lookup builds its block from the probe row using the first
        /// operator listed for each operand, so both sides must yield values that hash alike.
        /// </summary>
        private sealed class HashedRowCache : TypedHashtable<int, IHashedRowBlock>, IRowCache
        {
            private TypedList<IPlugOperand> keys;
            private DefaultSortedMap<IPlugOperand, ScopeList> scopeEvaluators;
            private IHashedRowBlock currentRowBlock;
            /// <summary>
            /// Types of the insert-side key values, applied by BuildSeekBlock to seek values.
            /// </summary>
            private int[] insertSystemTypes;
            private int[] insertEvdefenTypes;
            /// <summary>
            /// Types of the seek-side key values, applied by BuildInsertBlock to insert values.
            /// </summary>
            private int[] seekSystemTypes;
            private int[] seekEvdefenTypes;
            /// <summary>
            /// Total rows across all blocks, not the number of blocks.
            /// </summary>
            private int rowCount;

            public HashedRowCache(DefaultSortedMap<IPlugOperand, ScopeList> scopeEvaluators, ColumnInfo[] keyMetadata, ColumnInfo[] keyValueMetadata)
            {
                rowCount = 0;
                TypedList<IPlugOperand> operands = new TypedList<IPlugOperand>();
                foreach (IPlugOperand key in scopeEvaluators.Keys)
                {
                    operands.Add(key);
                }
                keys = operands;
                this.scopeEvaluators = scopeEvaluators;
                SetupOperators(keyMetadata, keyValueMetadata);
            }

            /// <summary>
            /// Runs both key builders once on probe rows made from column metadata while the type
            /// arrays are still null, so no normalization happens yet, and records each result's
            /// system and Evdefen type. Afterwards each builder converts its values to the other
            /// side's types, so the same key has matching types, and can hash alike, on both sides.
            /// </summary>
            private void SetupOperators(ColumnInfo[] keyMetadata, ColumnInfo[] keyValueMetadata)
            {
                // create probe template
                IRow probe = InitializeProbeRow(keyValueMetadata);
                IRow keyProbe = InitializeProbeRow(keyMetadata);
                IHashedRowBlock seekProbe = BuildSeekBlock(probe);
                IHashedRowBlock insertProbe = BuildInsertBlock(keyProbe);

                // The seek block skips an operand that has no operator in its scope list, so this
                // checks that every key produced a value on both sides; k is that key count.
                Debug.Assert(seekProbe.Count == insertProbe.Count);
                int k = seekProbe.Count;

                insertSystemTypes = new int[k];
                insertEvdefenTypes = new int[k];
                seekSystemTypes = new int[k];
                seekEvdefenTypes = new int[k];
                for (int i = 0; i < k; i++)
                {
                    IValue v = seekProbe.Get(i);
                    seekSystemTypes[i] = v.SystemType();
                    seekEvdefenTypes[i] = v.EvdefenType();
                    IValue t = insertProbe.Get(i);
                    insertSystemTypes[i] = t.SystemType();
                    insertEvdefenTypes[i] = t.EvdefenType();
                }
            }

            /// <summary>
            /// One probe value per column, made from the column's data type, lets the key operators
            /// run without real data.
            /// </summary>
            private IRow InitializeProbeRow(ColumnInfo[] keyValueMetadata)
            {
                IRow probe = new BaseRow(0);
                foreach (ColumnInfo m in keyValueMetadata)
                {
                    IValue probeElm = BaseValue.MakeProbe(m.GetDataType());
                    probe.Append(probeElm);
                }

                return probe;
            }

            private IHashedRowBlock BuildSeekBlock(IRow probe)
            {
                HashedRowBlock blk = new HashedRowBlock(0);
                int index = 0;
                foreach (IPlugOperand key in keys)
                {
                    // Only the first operator of each operand's scope list is evaluated, because
                    // the break leaves the loop after it; index advances once per appended value.
                    foreach (IOperator op in scopeEvaluators.Get3(key))
                    {
                        IValue res = op.Exec(probe);
                        if (insertSystemTypes != null)
                        {
                            res = BaseValue.Normalize(res, insertSystemTypes[index], insertEvdefenTypes[index]);
                            index++;
                        }
                        blk.AppendValue(res);
                        break;
                    }
                }
                return blk;
            }

            private IHashedRowBlock BuildInsertBlock(IRow probe)
            {
                HashedRowBlock blk = new HashedRowBlock(0);
                int index = 0;
                foreach (IPlugOperand key in keys)
                {
                    // Each plug operand is evaluated directly on the row, giving one value per key
                    // in the order of keys.
                    IValue res = key.Exec(probe);

                    if (seekSystemTypes != null)
                    {
                        res = BaseValue.Normalize(res, seekSystemTypes[index], seekEvdefenTypes[index]);
                        index++;
                    }
                    blk.AppendValue(res);
                }

                return blk;
            }

            /// <summary>
            /// The first row with a given code stores its freshly built block, and later rows
            /// append to the stored block instead. For example, rows with keys A, B, A give two
            /// blocks, the first holding two rows, and rowCount 3.
            /// </summary>
            public void InsertRow(IRow rightRow)
            {
                IHashedRowBlock blk = BuildInsertBlock(rightRow);
                int code_ = blk.GetHashCode();
                if (!ContainsKey(code_))
                {
                    Put(code_, blk);
                }
                else
                {
                    blk = Get2(code_);
                }
                blk.AppendNextRow(rightRow);
                rowCount++;
            }

            public void SeekRow(IRow leftRow)
            {
                // An empty cache selects no bucket, so ReadNextRow returns null.
                if (GetRowCount() == 0) { currentRowBlock = null; return; }

                // Built with the seek operators and converted to insert types, so its hash code
                // can equal that of a stored block with the same key.
                IHashedRowBlock plain = BuildSeekBlock(leftRow);

                int h = plain.GetHashCode();

                // A matching block is rewound, so every seek replays it from its first row.
                if (ContainsKey(h))
                {
                    currentRowBlock = Get2(h);
                    currentRowBlock.ResetEnumerator();
                }
                else
                {
                    // no partition exists for this key
                    currentRowBlock = null;
                }
            }

            public IRow ReadNextRow()
            {
                if (currentRowBlock == null)
                {
                    return null;
                }

                IRow row = currentRowBlock.GetNextRow();
                return row;
            }

            /// <summary>
            /// Empties each block before dropping them all, then resets rowCount so the caller's
            /// size limit counts from zero again.
            /// </summary>
            public void ClearAll()
            {
                foreach (IHashedRowBlock blk in Values)
                {
                    blk.Clear();
                }
                Clear();
                rowCount = 0;
            }

            public int GetRowCount()
            {
                return rowCount;
            }

            public bool IsHashed()
            {
                return true;
            }
        }

        /// <summary>
        /// Keeps rows in a sorted map keyed by key values and row id, with each key linked to the
        /// next larger one. A seek walks from the first key at or after the probe values up to the
        /// upper bound that has the same values.
        /// </summary>
        private sealed class SortedRowCache : SearchableSortedList<ISortedRowKey, IRow>, IRowCache
        {
            private ISortedRowKey firstKey;
            private ISortedRowKey lastKey;
            private TypedList<IPlugOperand> keys;
            private DefaultSortedMap<IPlugOperand, ScopeList> scopeEvaluators;
            private ISortedRowKey currentKey;

            public SortedRowCache(DefaultSortedMap<IPlugOperand, ScopeList> scopeEvaluators) : base(new SortedRowKeyComparer())
            {
                TypedList<IPlugOperand> operands = new TypedList<IPlugOperand>();
                foreach (IPlugOperand key in scopeEvaluators.Keys)
                {
                    operands.Add(key);
                }
                keys = operands;
                this.scopeEvaluators = scopeEvaluators;
            }

            /// <summary>
            /// Builds two bounds from the probe row's key values: id 0 for the lower bound and
            /// int.MaxValue for the upper one, so stored keys with the same values and ids between
            /// them fall between the bounds. An operand with no operator contributes null.
            /// </summary>
            private void InitSortedKeyMapping(IRow leftRow)
            {
                SortedRowKey key = new SortedRowKey(0);
                SortedRowKey maxKey = new SortedRowKey(int.MaxValue);
                foreach (IPlugOperand operand in keys)
                {
                    IValue value = null;
                    foreach (IOperator op in scopeEvaluators.Get3(operand))
                    {
                        value = op.Exec(leftRow);
                        break;
                    }
                    key.Append(value);
                    maxKey.Append(value);
                }
                firstKey = key;
                lastKey = maxKey;
            }

            private ISortedRowKey GetKey(IRow row)
            {
                SortedRowKey key = new SortedRowKey(row.Id());
                foreach (IPlugOperand operand in keys)
                {
                    key.Append(operand.Exec(row));
                }
                return key;
            }

            /// <summary>
            /// Splices the new key into the chain after its predecessor in sort order; for example,
            /// in a chain 1 to 3, inserting 2 gives 1 to 2 to 3. With no predecessor the key only
            /// links forward to its successor.
            /// </summary>
            public void InsertRow(IRow row)
            {
                ISortedRowKey key = GetKey(row);
                ISortedRowKey prev = LowerKey(key);
                ISortedRowKey next = null;
                if (prev != null)
                {
                    next = prev.GetNext();
                    prev.LinkNext(key);
                    key.LinkNext(next);
                }
                else
                {
                    key.LinkNext(HigherKey(key));
                }
                Add(key, row);
            }

            /// <summary>
            /// The lower bound is linked to the first stored key not below it, and reading starts
            /// at the bound itself, so the first ReadNextRow moves onto a real key.
            /// </summary>
            public void SeekRow(IRow leftRow)
            {
                if (Count == 0) { return; }

                InitSortedKeyMapping(leftRow);

                ISortedRowKey first = CeilingKey(firstKey);
                firstKey.LinkNext(first);
                lastKey.LinkNext(null);
                currentKey = firstKey;
            }

            /// <summary>
            /// Moves one link forward and returns that row while the key is still below the upper
            /// bound; the first key at or past the bound clears currentKey, so later calls return
            /// null.
            /// </summary>
            public IRow ReadNextRow()
            {
                if (currentKey == null)
                {
                    return null;
                }
                currentKey = currentKey.GetNext();
                if (currentKey == null)
                {
                    return null;
                }
                if (currentKey.CompareTo(lastKey) < 0)
                {
                    return this[currentKey];
                }
                currentKey = null;
                return null;
            }

            public void ClearAll()
            {
                // Unlinks every key before the map is cleared.
                foreach (ISortedRowKey key in Keys)
                {
                    key.LinkNext(null);
                }
                Clear();
            }

            public int GetRowCount()
            {
                return Count;
            }
        }
    }

    public class Rowset : IResultSet
    {
        /// <summary>
        /// Type codes compared with the dataType argument of GetValue.
        /// </summary>
        private const int TypeUnknown = -99;
        private const int TypeDate = 16;
        private const int TypeTime = 17;

        /// <summary>
        /// Returned KeyPointer when it is positioned
        /// at the BeforeFirst tuple.
        /// </summary>
        public static int RowPointerBeforeFirst = -1;

        private IQueriedRowset queriedRowset;
        private IDataConnection connection;
        private IDataAccessExt mirroredCommand;

        /// <summary>
        /// Query parameters handed to OnExecute when the statement runs.
        /// </summary>
        private QueryParameterCollection fieldGetter;
        /// <summary>
        /// Index into the fetched rows; after Execute it is RowPointerBeforeFirst until the first
        /// Next.
        /// </summary>
        private int _RowIndex;
        private bool isBeforeFirst;
        internal Rowset(IDataConnection connection, IDataAccessExt mirroredCommand, QueryParameterCollection parameters)
        {
            _RowIndex = 0;
            isBeforeFirst = true;
            this.connection = connection;
            this.mirroredCommand = mirroredCommand;

            fieldGetter = parameters;
        }

        private StatementCompiler CreateCompiler()
        {
            return new StatementCompiler(connection);
        }

        private StatementExecutor CreateExecutor(ICompilationResult result, bool isUnion)
        {
            return isUnion
                ? new UnionStatementExecutor(connection, mirroredCommand, result)
                : new StatementExecutor(connection, mirroredCommand, result);
        }

        private SelectStatement CreateSelectStatement(SqlQueryStatement query)
        {
            return new SelectStatement(connection, mirroredCommand, (SqlSelectStatement)query, null);
        }

        private UnionStatement CreateSelectUnionStatement(SqlQueryStatement query)
        {
            return new UnionStatement(connection, mirroredCommand, (SqlSelectUnionStatement)query, null);
        }

        /// <summary>
        /// Reads the column at the current row index, and returns null when no rowset has been
        /// produced.
        /// </summary>
        private object GetFromDataSet(int colIndex)
        {
            return queriedRowset == null
                ? null
                : queriedRowset.DataSet().Rows()[_RowIndex].Get(colIndex).GetValue();
        }

        private void OnInitialize()
        {
        }

        /// <summary>
        /// Dropping the reference afterwards makes later Size and GetFromDataSet calls see no data.
        /// </summary>
        private void CloseRowset()
        {
            if (queriedRowset != null)
            {
                queriedRowset.Close(true);
            }
            queriedRowset = null;
        }

        internal void Execute(SqlQueryStatement query, PushOptimizationContext pushOptimizationContext, CorrelationMap map)
        {
            try
            {
                queriedRowset = OnExecute(query, fieldGetter, pushOptimizationContext, map);
                // A successful run leaves the cursor before the first row, so the first Next moves
                // to row 0.
                this.BeforeFirst();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        protected virtual IQueriedRowset OnExecute(SqlQueryStatement query, QueryParameterCollection queryParams, PushOptimizationContext pushOptimizationContext, CorrelationMap correlationMap)
        {
            IQueriedRowset result = null;

            this.OnInitialize();

            // The order matters: the statement is compiled by visiting it with the compiler, and
            // the compiled result then receives the parameters, pushdown context and correlation
            // map. Only after that is an executor built from that result and visited, with union
            // queries getting the union executor.
            StatementCompiler compiler = CreateCompiler();
            Statement<IDataConnection> executableStatement = CreateExecutableStatement(query);

            executableStatement.Accept<ICompilationResult>(compiler);
            /* pass pushdown context to the compiler */
            compiler.Result().InitQueryContext(queryParams, pushOptimizationContext, correlationMap);

            StatementExecutor executor = CreateExecutor(compiler.Result(), query is SqlSelectUnionStatement);
            executableStatement.Accept<IQueriedRowset>(executor);
            result = executor.Result();

            return result;
        }

        private Statement<IDataConnection> CreateExecutableStatement(SqlQueryStatement query)
        {
            // Union queries become a UnionStatement, and every other query is cast to a select
            // statement.
            return query is SqlSelectUnionStatement
                ? CreateSelectUnionStatement(query)
                : (Statement<IDataConnection>)CreateSelectStatement(query);
        }

        /// <summary>
        /// Returns false without moving when nothing has been executed.
        /// </summary>
        private bool BeforeFirst()
        {
            if (queriedRowset == null)
            {
                return false;
            }

            _RowIndex = RowPointerBeforeFirst;
            this.isBeforeFirst = true;

            return true;
        }

        /// <summary>
        /// Counts the rows currently held in the data set, and is zero with no rowset or no data
        /// set.
        /// </summary>
        private int Size()
        {
            IRowSet dataSet = queriedRowset == null
                ? null
                : queriedRowset.DataSet();
            int result = (dataSet == null) ? 0 : dataSet.Rows().Count;
            return result;
        }

        /// <summary>
        /// Resets the index to row 0 and asks the rowset for more rows, passing whether this is the
        /// first move since BeforeFirst.
        /// </summary>
        private bool First()
        {
            _RowIndex = RowPointerBeforeFirst + 1;
            bool wasBeforeFirst = this.isBeforeFirst;
            this.isBeforeFirst = false;
            return queriedRowset.FetchNext(wasBeforeFirst);
        }


        #region IResultset Members

        public bool Next()
        {
            // Logs the index plus one before advancing, for example 0 while the cursor is before
            // the first row.
            if (QueryContext.IsLoggerAvailable())
            {
                int rowsRead = Size();
                QueryContext.Logout("ExecRS.Cursor: " + (_RowIndex + 1) + " of " + rowsRead);
            }

            if (queriedRowset == null)
            {
                return false;
            }

            int countOfRows = queriedRowset.DataSet().Rows().Count;
            // Succeeds while the index stays inside the fetched rows. Past the end, First resets
            // the index and FetchNext decides the result; for example, with 2 fetched rows, index
            // -1 moves to 0 and then 1, and the third call goes through First.
            this._RowIndex++;
            return _RowIndex < countOfRows || First();
        }

        /// <summary>
        /// Moving backward is not supported.
        /// </summary>
        public bool Previous()
        {
            return false;
        }
        public ColumnInfo[] GetMetadata()
        {
            return queriedRowset.MetaData();

        }

        public void Close()
        {
            CloseRowset();
        }

        public int GetRowsAffected()
        {
            return queriedRowset.AffectedRows();
        }

        /// <summary>
        /// Only the before-first position is accepted; any other row returns false without moving.
        /// </summary>
        public bool Absolute(int row)
        {
            return row == RowPointerBeforeFirst ? BeforeFirst() : false;
        }

        public int GetColumnCount()
        {
            return queriedRowset.GetColumnCount();
        }

        /// <summary>
        /// Passes the column's own type, so only the DateTime wrapping in the two-argument overload
        /// applies.
        /// </summary>
        public object GetValue(int columnIndex)
        {
            return GetValue(columnIndex, GetMetadata()[columnIndex].GetDataType());
        }

        /// <summary>
        /// A null cell returns null for every type. Otherwise, when the requested type matches the
        /// column type, only a DateTime is wrapped in FlexDate. TypeUnknown returns the raw value,
        /// and TypeDate formats the value as text.
        /// </summary>
        public object GetValue(int colIndex, int dataType)
        {
            object v = GetFromDataSet(colIndex);

            if (v == null)
                return v;

            ColumnInfo[] mdList = GetMetadata();
            int colMetadataType = mdList[colIndex].GetDataType();

            if (dataType == colMetadataType)
            {
                v = (v is DateTime) ? new FlexDate((DateTime)v) : v;
            }
            else if (dataType == TypeUnknown)
            {
                return v;
            }
            else if (dataType == TypeDate)
            {
                v = (v is DateTime) ? new FlexDate((DateTime)v) : v;

                if (colMetadataType == TypeTime)
                {
                    String format;
                    FlexDate vdate = (FlexDate)v;
                    // The time pattern includes milliseconds only when GetDayOfWeek returns more
                    // than zero.
                    format = vdate.GetDayOfWeek() > 0 ? "HH:mm:ss.fff" : "HH:mm:ss";
                    v = QueryContext.DataConverter(true).FormatValue(v, format);
                }
                else
                {
                    v = QueryContext.DataConverter(true).FormatAsString(v);
                }
            }
            else
            {
                // Other types go through the cell's string form in the converter's culture and are
                // parsed to dataType with the column's scale.
                int scale = mdList[colIndex].GetScale();
                string value = Convert.ToString(v, QueryContext.DataConverter(true).GetCulture());
                v = QueryContext.DataConverter(true).ConvertValue(value, dataType, scale);
            }
            return v;
        }

        public void AddNextPageWatcher(INextPageWatcher watcher)
        {
            queriedRowset.AddNextPageWatcher(watcher);
        }
        #endregion
    }
}
