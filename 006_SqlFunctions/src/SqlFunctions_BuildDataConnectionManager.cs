/*
 * Plans SQL-function queries against a data connection and returns their rows through a
 * forward-only cursor. QueryPlanner sorts a parsed query's criteria, formula, join and order
 * objects into buckets by kind. QueryCommand pairs a planner with parameters, de-duplicates output
 * columns, and keeps process-wide value converters and log settings in static fields.
 * ResultSetReader makes two visitor passes over a page processor, one with DirectResultProducer
 * and one with JoinQueryProducer, then walks the resulting buffers page by page. RowBuffer batches
 * rows as a flat list or in hash-keyed groups, and the subquery nodes turn a one-column result
 * into an IN list or a single value. QueryCommand.Initialize must run before any GetConverter
 * call, because the converters stay null until then.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Globalization;

using EvdeFen.Sql;

namespace SqlFunctions {
    using dbnull = System.DBNull;

    internal partial class QueryPlanner
    {
        /// <summary>
        /// Both fields start as the same object. Configure may later replace only the working
        /// statement, so origStatement keeps the one passed here.
        /// </summary>
        public QueryPlanner(SqlStatement origStatement) 
        {
            this.origStatement = origStatement;
            
            this.statement = origStatement;
        }

        /// <summary>
        /// Groups the metadata in result first, then stores resultInfo. Only when query is non-null
        /// is the working statement replaced by the one reached through
        /// query.GetQuery().GetStatement(); a null result skips the grouping.
        /// </summary>
        internal void Configure(
            ExpressionList<object> result, 
            SQLQuery query, 
            ResultInfo resultInfo)
        {
            ProcessMetaData(result);

            this.resultInfo = resultInfo;

            if (query != null)
            {
                this.statement = query.GetQuery().GetStatement();
            }
        }

        /// <summary>
        /// Puts each object of result into the bucket for its kind, creating the bucket the first
        /// time that kind is seen, so objects of one kind keep their input order. Example:
        /// [condition, join, criteria] gives Criteria -&gt; [condition, criteria] and Join -&gt;
        /// [join]. Unrecognised objects are kept under Unknown rather than dropped.
        /// </summary>
        private void ProcessMetaData(ExpressionList<object> result)
        {
            if (result == null) 
                return; 

            foreach(object schemaObj in result)
            {
                WartyMetadataType mdType = GetMetadataType(schemaObj);
                // GetGroup returns null for a kind with no bucket yet, which is the signal to
                // create one here.
                ExpressionList<object> subList = GetGroup(mdType);
                if (subList == null)
                {
                    subList = new ExpressionList<object>();
                    // The new bucket is stored before the object is added, so the stored list is
                    // the same one that receives it.
                    metadataResults.Replace(mdType, subList);
                }

                subList.Add(schemaObj);

                // The stored kind changes only when it compares greater than mdType, so after the
                // loop it holds the lowest-ordered kind seen, with Unknown as the start.
                if (maxMetadataType.CompareTo(mdType) > 0)
                {
                    maxMetadataType = mdType;
                }

            } // foreach(object schemaObj in result)            
        }

        /// <summary>
        /// Chooses the kind by runtime type, testing in order, so the first match wins. SqlCriteria
        /// and SqlCondition both count as Criteria, and anything unmatched is Unknown.
        /// </summary>
        private WartyMetadataType GetMetadataType(object obj)
        {
            if (obj is SqlCriteria || obj is SqlCondition)
            {
                return WartyMetadataType.Criteria;
            }
            else if (obj is SqlFormulaColumn)
            {
                return WartyMetadataType.Formula;
            }
            else if (obj is SqlJoin)
            {
                return WartyMetadataType.Join;
            }
            else if (obj is SqlOrderSpec)
            {
                return WartyMetadataType.Orders;
            }
            else
            {
                return WartyMetadataType.Unknown;
            }
        }

        /// <summary>
        /// True until ProcessMetaData has put at least one object into a bucket, for example when
        /// Configure got a null or empty list.
        /// </summary>
        public bool IsEmpty() 
        {
            return (metadataResults.Size() == 0);
        }

        /// <summary>
        /// Returns null rather than an empty list for a kind with no objects, so callers must check
        /// for null.
        /// </summary>
        public ExpressionList<object> GetGroup(WartyMetadataType type)
        {
            return (metadataResults.ContainsKey(type)) ? 
                metadataResults.Get(type) : null;
        }

        public ResultInfo GetResultInfo()
        {
            return resultInfo;
        }


        /// <summary>
        /// Kept as given to the constructor; Configure never reassigns it.
        /// </summary>
        private SqlStatement origStatement;
        private SqlStatement statement;
        /// <summary>
        /// Starts at Unknown and moves only to kinds that compare lower.
        /// </summary>
        private WartyMetadataType maxMetadataType = WartyMetadataType.Unknown;
        /// <summary>
        /// Holds one bucket per kind; a key exists only for kinds with at least one object.
        /// </summary>
        private TypedHashtable<WartyMetadataType, ExpressionList<object>> metadataResults =
            new TypedHashtable<WartyMetadataType, ExpressionList<object>>();
        /// <summary>
        /// Stays ResultInfo.None until Configure supplies a value.
        /// </summary>
        private ResultInfo resultInfo = ResultInfo.None;
    }

    /// <summary>
    /// Each instance holds the planner and parameters for one query as a ParameterSource. The
    /// static members hold the converters and log settings that all instances share.
    /// </summary>
    internal class QueryCommand : ParameterSource
    {
    // --------------------- Common connection related functions ---------------------
        static ValueConverter2 factory;
        /// <summary>
        /// Returned by GetConverter(false). Outside a CacheDataConnection it is configured with the
        /// invariant culture.
        /// </summary>
        static ValueConverter2 nodatetimeConversionFactory;
        /// <summary>
        /// Non-null only when LoadLogSettings found a non-empty path and enough verbosity. Its null
        /// state is what turns logging off.
        /// </summary>
        private static string logFile;
        /// <summary>
        /// Returns null until Initialize has set the converters.
        /// </summary>
        public static ValueConverter2 GetConverter(bool withDatetimeConversions)
        {
            return 
                withDatetimeConversions ? 
                factory : nodatetimeConversionFactory;
        }
        /// <summary>
        /// Runs once per process. Once factory is set, later calls return at once, whatever
        /// connection they pass. A CacheDataConnection supplies both converters itself; otherwise
        /// both are cloned from ValueConverter2.Instance and set from the connection's properties.
        /// </summary>
        public static void Initialize(IDataConnection connection)
        {
            if (factory != null)
            {
                return;
            }

            if (connection is CacheDataConnection)
            {
                // For a CacheDataConnection, neither converter gets the culture or GMT settings
                // applied further down.
                factory = ((CacheDataConnection) connection).GetIdentifierFormatter();
                nodatetimeConversionFactory = ((CacheDataConnection) connection).GetValueFormatter();
                return;
            }


            var defaultCulture = CultureInfo.CurrentCulture;
            // The first converter formats with the current culture, the second with the invariant culture.
            CultureInfo InvariantCulture = CultureInfo.InvariantCulture;
            // Cloning lets each converter take its own culture and flags without changing the
            // shared Instance.
            factory = ValueConverter2.Instance.Clone();
            factory.SetGmtOnRead(false);
            nodatetimeConversionFactory = ValueConverter2.Instance.Clone();
            nodatetimeConversionFactory.SetGmtOnRead(false);

            factory.SetCulture(defaultCulture);
            // Both converters read the same two properties, so they differ only in culture.
            // Example: replaceinvaliddateswithnull=true sets that flag on both, while factory
            // formats with CurrentCulture and the other with InvariantCulture.
            factory.SetReplaceInvalidDatesWithNull(GetConnectionProperty(connection, 
                "replaceinvaliddateswithnull"));
            factory.SetGmtOnWrite(GetConnectionProperty(connection, 
                "convertdatetimetogmt"));

            nodatetimeConversionFactory.SetCulture(InvariantCulture);
            nodatetimeConversionFactory.SetReplaceInvalidDatesWithNull(
                GetConnectionProperty(connection,
                "replaceinvaliddateswithnull"));

            nodatetimeConversionFactory.SetGmtOnWrite(
                GetConnectionProperty(connection, 
                "convertdatetimetogmt"));
        }

        /// <summary>
        /// A missing or non-integer verbosity makes int.Parse throw, which counts as 0. An empty
        /// logfile becomes null. With TraceLevelNone at 5, verbosity 5 plus a path turns logging
        /// on, but verbosity 4 leaves logFile null even when a path is given.
        /// </summary>
        public static void LoadLogSettings(IDataConnection connection)
        {
            int traceLevel;
            try
            {
                traceLevel = int.Parse(
                    connection.GetConnectionProperty("verbosity"));
            }
            catch (Exception)
            {
                traceLevel = 0;
            }

            string tracefile = 
                connection.GetConnectionProperty("logfile");
            tracefile = String.IsNullOrEmpty(tracefile) ? null : tracefile;

            // don't specify the trace file unless we're also at the trace level
            logFile = traceLevel >= TraceLevelNone ? tracefile : null;
        }

        public static bool IsLoggingEnabled()
        {
            return (logFile != null);
        }

        /// <summary>
        /// Does nothing while logging is off. Otherwise it looks up the channel for logFile on
        /// every call and passes the level through unchanged.
        /// </summary>
        public static void WriteLog(string msg, int traceLevel)
        {
            if (!IsLoggingEnabled())
            {
                return;
            }

            LogChannel tracer = LogChannel.Find(logFile);
            tracer.LogMessage(traceLevel, msg);
        }

        public static void WriteInfoLog(string msg)
        {
            // Info messages always go out at level 6.
            WriteLog(msg, 6);
        }
        // Helper to get connection property
        // returns false if the value cannot be read or is not a true value
        private static bool 
            GetConnectionProperty(IDataConnection connection, string p)
        {
            try
            {
                // Only NamedException is caught. Any other exception raised while reading or
                // parsing the property reaches the caller of Initialize.
                return Utilities.ParseBool(connection.GetConnectionProperty(p), false);
            }
            catch (NamedException)
            {
                return false;
            }
        }
        /// <summary>
        /// Keeps both references as given. BuildColumnList also needs SetColumns to be called
        /// before it runs.
        /// </summary>
        public QueryCommand(QueryParameterCollection parameters, QueryPlanner dbResource)
        {
            this.dbResource = dbResource;
            this.parameters = parameters;
        }
        public override QueryPlanner GetPlanner()
        {
            return dbResource;
        }
        public override QueryParameterCollection GetParameters()
        {
            return parameters;
        }
        /// <summary>
        /// Filters the list given to SetColumns down to the columns for alias, then removes
        /// duplicates by an upper-cased key built from the column name, table alias and derived
        /// alias. The first column with a given key wins, and order is kept.
        /// </summary>
        public override ExpressionList<BaseQueryNode> BuildColumnList(string alias)
        {
            // keep track of unique column names as we iterate
            object nullValue = new object();
            // One shared object is every map value, because only the keys matter.
            TypedHashtable<string, object> map = new TypedHashtable<string, object>();
            ExpressionList<BaseQueryNode> outputColumns = new ExpressionList<BaseQueryNode>();

            foreach (BaseQueryNode column in outputColumns0)
            {
                Assertions.W(
                    column.GetTable() != null);

                // ignore columns that do not have this alias
                if ((alias != null || column is ConstantNode)
                    && !StringHelpers.AreEqualIgnoreCase(
                        column.GetTable().GetAlias(), alias))
                {
                    // With alias null, only ConstantNode columns are compared with the alias;
                    // every other column passes. With a non-null alias, any column whose table
                    // alias differs, ignoring case, is skipped.
                    continue;
                }

                // A pseudo-column with no rows and no grouping is dropped quietly. Any other
                // pseudo-column that is sorted, aggregate, simple, computed or grouped stops the
                // whole build with an exception, so a grouped pseudo-column always throws. The
                // rest are keyed like normal columns.
                if (column.IsPseudoColumn())
                {
                    if (column.HasNoRows() && !column.IsGrouped())
                    {
                        continue;
                    }

                    if (column.IsSorted() || column.IsAggregateColumn() || 
                        column.IsSimple() || column.IsComputed() || column.IsGrouped())
                    {
                        throw new Exception("Query cannot be executed "
                            + "since there are no results for server function"
                            + " or pseudo-column value: " + column.GetName());
                    }
                } // if (column.IsPseudoColumn())

                string name = column.GetName2();

                if (name != null)
                {
                    string tableAlias = column.GetTable().GetAlias();
                    // Example: name "price" on table alias "t" gives the key "PRICE->T" when alias
                    // is null, but stays "PRICE" when alias is given, because that alias already
                    // limits the table.
                    if (alias == null && tableAlias != null)
                    {
                        name = name + "->" + tableAlias;
                    }
                    name = name.ToUpper();
                }
                // column name
                if (column.IsDerived())
                {
                    // For a derived column with alias "total", the key becomes "PRICE->T->TOTAL",
                    // or just "TOTAL" when there is no name. Two derived columns over the same
                    // source with different aliases are therefore both kept.
                    string colAlias = column.GetAlias();
                    if (colAlias != null)
                    {
                        colAlias = colAlias.ToUpper();
                        // table.columnname or columnname
                        if (name != null)
                        {
                            name = name + "->" + colAlias;
                        }
                        else
                        {
                            name = colAlias;
                        }
                    }
                    
                }

                // check if we already have this
                if (!map.ContainsKey(name))
                {
                    // The map holds every key already emitted, so a column listed twice for the
                    // same table reaches outputColumns only once, at its first position.
                    map.Replace(name, nullValue);
                    outputColumns.Add(column);
                }
            } // foreach column in columns

            return outputColumns;
        }

        /// <summary>
        /// Stores the list reference. Each later BuildColumnList call reads it again.
        /// </summary>
        public void SetColumns(ExpressionList<BaseQueryNode> value)
        {
            outputColumns0 = value;
        }

        private QueryParameterCollection parameters;
        /// <summary>
        /// Source list for BuildColumnList; null until SetColumns is called.
        /// </summary>
        private ExpressionList<BaseQueryNode> outputColumns0;
        private QueryPlanner dbResource;

    // --------------------- Common results processing functions ---------------------
        /// <summary>
        /// Verbosity and logging
        /// </summary>
        private static int TraceLevelNone = 5;
//
// --------------------- End Common results processing functions ---------------------
//
    }
    // Hold current row collection
    internal class RowBuffer : ExpressionList<DataRow2>
    {
        /// <summary>
        /// Grouping is switched on only when outputColumnMap is non-null and its S() is positive.
        /// In that case rows go into a GroupMap; otherwise the buffer uses its own base list.
        /// </summary>
        internal RowBuffer(ComparerStore<BaseQueryNode, FlaggedColumns> outputColumnMap,
            ColumnInfo[] columnInfo,
            ColumnInfo[] identityInfo)
        {
            if (outputColumnMap != null && outputColumnMap.S() > 0)
            {
                updateCounter = new GroupMap(
                    outputColumnMap, 
                    columnInfo, identityInfo);
            }
        }
        /// <summary>
        /// In grouped mode, selects the group that matches current, so NextRow walks only that
        /// group's rows. In list mode it rewinds to the first row. offset is reset in both modes,
        /// but only list mode reads it.
        /// </summary>
        public void Reset(DataRow2 current)
        {
            if (updateCounter != null)
            {
                updateCounter.SelectGroup(current);
            }
            offset = 0;
        }

        /// <summary>
        /// Returns null once the rows run out. Example in list mode with 2 rows: offset 0 gives row
        /// 0, offset 1 gives row 1, then 1+2 &gt; 2 gives null.
        /// </summary>
        public DataRow2 NextRow()
        {
            DataRow2 value;
            if (updateCounter != null)
            {
                value = updateCounter.NextGroupItem();
            }
            else
            {
                // increment
                if (offset + 1 > GetCount())
                {
                    value = null;
                }
                else
                {
                    value = GetAt(offset++);
                }
            }
            return value;
        }

        /// <summary>
        /// Reports whether there is room for more rows, but the row that reaches maxRows is still
        /// stored. Example with maxRows 3: the third add stores its row and returns false, because
        /// 3 &lt; 3 fails. A null row returns false and stores nothing.
        /// </summary>
        public bool TryAddRow(DataRow2 current)
        {
            bool value;
            if (current == null)
            {
                value = false;
            }
            else if (updateCounter != null)
            {
                updateCounter.AddRecord(current);
               
                value = 
                    updateCounter.GetRowCount() < 
                        maxRows;
            }
            else
            {
                Add(current);
                value = GetCount() < maxRows;
            }
        
            return value;
        }
        
        /// <summary>
        /// Zero or negative sizes are ignored, so maxRows keeps its previous value, which is at
        /// least 1.
        /// </summary>
        public void SetBatchSize(int value)
        {
            if (value > 0)
            {
                maxRows = value;
            }
        }

        /// <summary>
        /// Counts rows in either mode. In grouped mode the rows never enter the base list, so
        /// GetCount alone would give 0.
        /// </summary>
        public int GetCount2()
        {
            return 
                updateCounter != null ?
                    updateCounter.GetRowCount() :
                    GetCount();
        }

        /// <summary>
        /// Empties the groups and their row counter as well as the base list, so both modes restart
        /// from nothing.
        /// </summary>
        public override void Clear()
        {
            if (updateCounter != null)
            {
                updateCounter.ClearAll();
            }
            base.Clear();
        }

        /// <summary>
        /// Index of the next row in list mode.
        /// </summary>
        private int offset = 0;
        /// <summary>
        /// The default of 1 makes TryAddRow report full on the first add until SetBatchSize raises
        /// it.
        /// </summary>
        private int maxRows = 1;
        /// <summary>
        /// A non-null value puts the buffer in grouped mode for its whole lifetime.
        /// </summary>
        private dUM updateCounter = null;

        /// <summary>
        /// One group: its key values are held through the ValueList base, and the rows that share
        /// the key sit in a separate list read through a cursor.
        /// </summary>
        private sealed class RowList : ValueList, djk
        {
            public RowList(int value)
                : base(value)
            {
            }

            /// <summary>
            /// Set to -1 so the first NextItem moves to index 0.
            /// </summary>
            public void ResetCursor()
            {
                this.offset = -1;
            }

            /// <summary>
            /// Increments before the bounds check. After ResetCursor with 2 rows, it returns row 0,
            /// then row 1, then null. offset starts at 0, so calling NextItem before ResetCursor
            /// skips row 0.
            /// </summary>
            public DataRow2 NextItem()
            {
                // check for next row to retrieve
                // if none, return null
                offset++;
                return (offset < rows.GetCount()) ?
                    rows.GetAt(offset) : null;
            }

            public void AddRow(DataRow2 rowToIgnore)
            {
                rows.Add(rowToIgnore);
            }

            public void AddValue(DynamicValue col)
            {
                AddFlattened(col);
            }

            /// <summary>
            /// Uses the ValueList hash of the added key values. The rows list plays no part, so a
            /// group's hash does not change as rows are added.
            /// </summary>
            public override int GetHashCode()
            {
                return base.GetHashCode();
            }

            private int offset = 0;

            private ExpressionList<DataRow2> rows = new ExpressionList<DataRow2>();
        }

        /// <summary>
        /// Groups buffered rows by the hash of a key row built from the output columns. AddRecord
        /// builds keys from incoming rows with DNA, and SelectGroup builds them from the update row
        /// with Generate, so a match needs both to give equal hashes.
        /// </summary>
        private sealed class GroupMap : TypedHashtable<int, djk>,
            dUM
        {
            public GroupMap(ComparerStore<BaseQueryNode, FlaggedColumns> outputColumnMap,
                ColumnInfo[] columnInfo,
                ColumnInfo[] identityInfo)
            {
                // columns in exact same order as the
                // keys in outputColumnMap
                ExpressionList<BaseQueryNode> columns = new ExpressionList<BaseQueryNode>();

                // Copies the keys into a list so Generate and DNA walk the columns in one fixed
                // order, which lines up with the conversion arrays.
                foreach (BaseQueryNode p in outputColumnMap.Keys)
                {
                    columns.Add(p);
                }

                this.orderedCols = columns;

                this.outputColumnMap = outputColumnMap;

                InitMappings(columnInfo, identityInfo);

            }

            // all below information is cached to optimize mass inserts
            private void InitMappings(ColumnInfo[] columnInfo,
                ColumnInfo[] identityInfo)
            {
                // Builds rows of default values from each ColumnInfo array and runs them through
                // Generate and DNA. The conversion arrays are still null at that point, so no
                // conversion happens. The kind and type code of each resulting value are then
                // recorded.
                DataRow2 map1 = 
                        PopulateDescriptor(identityInfo);
                DataRow2 map2 = 
                        PopulateDescriptor(columnInfo);

                djk m1 = this.Generate(map1);
                djk m2 = this.DNA(map2);

                Assertions.W(
                    m1.Count == m2.Count);

                int cols = m1.Count;

                identityDataInfo1 = new int[cols];
                identityDataInfo2 = new int[cols];

                columnInfo1 = new int[cols];
                columnInfo2 = new int[cols];

                // The arrays are cross-wired: kinds from Generate's output (m1) fill
                // columnInfo1/2, which DNA applies, and kinds from DNA's output (m2) fill
                // identityDataInfo1/2, which Generate applies.
                for (int i = 0; i < cols; ++i)
                {
                    DynamicValue v1 = m1.GetAt(i);

                    columnInfo1[i] = v1.GetKindIndex();
                    columnInfo2[i] = v1.GetTypeCode();

                    DynamicValue v2 = m2.GetAt(i);

                    identityDataInfo1[i] = v2.GetKindIndex();
                    identityDataInfo2[i] = v2.GetTypeCode();
                }
            }
            
            /// <summary>
            /// Gives one default value per ColumnInfo, in array order; an empty array gives an
            /// empty row.
            /// </summary>
            private DataRow2
                PopulateDescriptor(ColumnInfo[] info)
            {
                DataRow2 descriptor = new ValueList(0);

                foreach (ColumnInfo i in info)
                {
                    DynamicValue t = 
                        ValueBase.DefaultValueFor(i.GetDataType());

                    descriptor.AddFlattened(t);
                }

                return descriptor;
            }

            /// <summary>
            /// Only the first ColumnSource in each column's mapped list is evaluated, because of
            /// the break. A column with an empty list adds no value and does not advance
            /// InfoOffset.
            /// </summary>
            private djk Generate(DataRow2 map)
            {
                djk _out = new RowList(0);
                int InfoOffset = 0;

                foreach (BaseQueryNode i in orderedCols)
                {
                    ExpressionList<ColumnSource> outMap = outputColumnMap.k(i);
                    foreach (ColumnSource r in outMap)
                    {
                        DynamicValue v = r.GetResult(map);

                        if (identityDataInfo1 != null)
                        {
                            v = ValueBase.ConvertTo(
                                v,
                                identityDataInfo1[InfoOffset],
                                identityDataInfo2[InfoOffset++]);
                        }
                        _out.AddValue(v);
                        break;
                    } // foreach r in map
                } // foreach i in manifest
                return _out;
            }

            /// <summary>
            /// Evaluates each ordered column directly against the row, unlike Generate, which goes
            /// through the mapped sources.
            /// </summary>
            private djk DNA(DataRow2 map)
            {
                djk _out = new RowList(0);
                int InfoOffset = 0;
                
                foreach (BaseQueryNode i in orderedCols)
                {
                    ColumnSource f = i;
 
                    DynamicValue v = 
                        f.GetResult(map);

                    if (columnInfo1 != null)
                    {
                        v = ValueBase.ConvertTo(v,
                            columnInfo1[InfoOffset],
                            columnInfo2[InfoOffset++]);
                    }

                    _out.AddValue(v);

                }// foreach i in manifest
                return _out;
            }

            /// <summary>
            /// Groups by hash code alone. The first row with hash h stores its freshly built key as
            /// the group. A later row with the same hash reuses that stored group and drops its own
            /// key, so keys that hash alike share one group. rowCount counts rows across all
            /// groups.
            /// </summary>
            public void AddRecord(DataRow2 current)
            {
                djk key = DNA(current);
                int hashCode = key.GetHashCode();
   
                if (!ContainsKey(hashCode))
                {
                    Replace(hashCode, key);
                }
                else
                {
                    key = 
                        Get(hashCode);
                }

                key.AddRow(current);
                rowCount++;
            }

            /// <summary>
            /// When the update row's key hash has no group, currentUpdate becomes null, so
            /// NextGroupItem returns null at once.
            /// </summary>
            public void SelectGroup(DataRow2 updateRow)
            {
                // With no rows buffered there is nothing to select, so no group is current.
                if (GetRowCount() == 0)
                {
                    currentUpdate = null;
                    return;
                }
                
                djk key = Generate(updateRow);
                int hashCode = key.GetHashCode();

                if (ContainsKey(hashCode)) 
                {
                    currentUpdate = Get(hashCode);
                    currentUpdate.ResetCursor();
                }
                else
                {
                    currentUpdate = null;
                }
            }

            /// <summary>
            /// Returns null when no group is selected, as after an empty buffer or a key with no
            /// match.
            /// </summary>
            public DataRow2 NextGroupItem()
            {
                return (currentUpdate != null) ? 
                    currentUpdate.NextItem() :
                    null;
            }

            /// <summary>
            /// Clears every group, then the table, and sets rowCount to zero, so TryAddRow's
            /// capacity check starts again from the beginning.
            /// </summary>
            public void ClearAll()
            {
                foreach (djk rowList in Values)
                {
                    rowList.Clear();
                }
                Clear();
                rowCount = 0;
            }
        
            public int GetRowCount()
            {
                return rowCount;
            }

            /// <summary>
            /// Total of rows added since the last ClearAll; TryAddRow compares it with maxRows.
            /// </summary>
            private int rowCount = 0;

            private ExpressionList<BaseQueryNode> orderedCols;
            private ComparerStore<BaseQueryNode, FlaggedColumns> outputColumnMap;
            /// <summary>
            /// Group chosen by SelectGroup and read by NextGroupItem.
            /// </summary>
            private djk currentUpdate;
            /// <summary>
            /// These four arrays stay null until InitMappings fills them, and that null state is
            /// what lets its own Generate and DNA calls skip conversion.
            /// </summary>
            private int[] identityDataInfo1;
            private int[] identityDataInfo2;
            private int[] columnInfo1;
            private int[] columnInfo2;
        }
    }
    /// <summary>
    /// A forward-only IResultSet over the buffers that Execute builds. cursor indexes rows within
    /// the current page, and moving past the page's end fetches more.
    /// </summary>
    internal class ResultSetReader : IResultSet
    {
        internal ResultSetReader(IDataConnection connection,
            DataAccessBase4 provider,
            QueryParameterCollection parameters)
        {
            this.connection = connection;
            this.mdManager = provider;
            this.parameters = parameters;
        }

        private DirectResultProducer buildMetaDataManager()
        {
            DirectResultProducer manager = new DirectResultProducer(connection);

            return manager;
        }

        /// <summary>
        /// Union statements get a UnionJoinQueryProducer, and all others a JoinQueryProducer. Both
        /// are built from the binding source made by the metadata pass.
        /// </summary>
        private JoinQueryProducer buildAttrProcessor(
            IBindingSource mf,
            bool saveScrollCount)
        {
            JoinQueryProducer pr = 
                saveScrollCount ? 
                    new UnionJoinQueryProducer(connection, 
                        mdManager, 
                        mf) 
                        : 
                    new JoinQueryProducer(connection, 
                        mdManager, 
                        mf);
            return pr;
        }

        /// <summary>
        /// Casts to SqlSelectStatement; SetupPageProcessor routes only non-union statements here.
        /// </summary>
        private SelectResolver NewSelectPageProc(SqlQueryStatement statement)
        {
            SelectResolver state = new SelectResolver(
                    connection,
                    mdManager,
                    (SqlSelectStatement) statement
                    , null);

            return state;
        }

        private UnionSelectBuilder NewSelectUnionPageProc(SqlQueryStatement statement)
        {
            UnionSelectBuilder state = new UnionSelectBuilder(
                    connection,
                    mdManager,
                    (SqlSelectUnionStatement) statement,
                    null);

            return state;
        }
        
        
        /// <summary>
        /// Reads one column from the row at index cursor of buffers.AsBase().UZ(). Returns null
        /// when no buffers exist, as after Close.
        /// </summary>
        private object GetAttrValue(int column)
        {
            object value =  
                (buffers == null) ? null :
                buffers.AsBase().UZ()[cursor].GetAt(column).GetValue();

            return value;
        }
        
        private void CursorDestroy()
        {
            
        }

        /// <summary>
        /// Closes the current buffers and drops them. After that Next returns false, and the
        /// members that use buffers directly need Execute to run again.
        /// </summary>
        private void AlertEnd()
        {
            if (buffers != null)
            {
                buffers.CloseCurrent(true);
            }
            buffers = null;
        }

        /// <summary>
        /// Builds the buffers, then places the cursor before the first row.
        /// </summary>
        internal void Execute(SqlQueryStatement statement, QueryPlanner dbResource,
            SqlValueCache trackers)
        {
            try
            {
                buffers = CreateResultSet(statement, this.parameters,
                    dbResource, trackers);
                // Sets cursor to -1 and marks the next fetch as the first of a page, so the first
                // Next lands on row 0.
                isNextPage();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Makes two visitor passes over the same page processor. The DirectResultProducer pass
        /// builds a binding source, which then receives parameters, planner and trackers. The
        /// JoinQueryProducer pass then builds the buffers from that source, so the order of the two
        /// passes matters.
        /// </summary>
        protected virtual QueryNode2 CreateResultSet(SqlQueryStatement query, 
            QueryParameterCollection parameters, 
            QueryPlanner dbResource,
            SqlValueCache trackers)
        {
            QueryNode2 buf = null;
            this.CursorDestroy();

            // metadata manager
            DirectResultProducer manager = 
                buildMetaDataManager();

            QueryNode<IDataConnection> proc = SetupPageProcessor(query);

            proc.Accept<IBindingSource>(manager);
            
            manager.GetResult().Z(parameters, dbResource, 
                trackers);

            JoinQueryProducer attrProcessor = 
                buildAttrProcessor(
                manager.GetResult(), 
                query is SqlSelectUnionStatement);
            proc.Accept<QueryNode2>(attrProcessor);
            buf = attrProcessor.GetResult();
            return buf;
        }

        private QueryNode<IDataConnection> SetupPageProcessor(SqlQueryStatement query)
        {
            QueryNode<IDataConnection> proc;
            if (query is SqlSelectUnionStatement)
            {
                proc = NewSelectUnionPageProc(query);
            }
            else
            {
                proc = NewSelectPageProc(query);
            }

            return proc;

        }

        /// <summary>
        /// Returns false without moving anything when no buffers exist.
        /// </summary>
        private bool isNextPage()
        {
            bool value;
            if (buffers == null)
            {
                value = false;
            }
            else
            {
                cursor = noPosition;
                nextPage = true;
                value = true;
            }
            return value;
        }

        /// <summary>
        /// Current page row count; Next uses it only for its log message.
        /// </summary>
        private int nVisibleColumnRows()
        {
            QueryBase frame = (buffers == null) ? null : buffers.AsBase();
            int _out = (frame == null) ? 0 : frame.UZ().Count;
            return _out;
        }

        /// <summary>
        /// Sets cursor to 0 so a newly fetched page is read from its first row. nextPage is passed
        /// once and then cleared, so only the first fetch after positioning sees true. The result
        /// is whatever FetchAllRows reports.
        /// </summary>
        private bool isNextRow()
        {
            cursor = noPosition + 1;
            Boolean v = nextPage;
            nextPage = false;
            bool _out = buffers.FetchAllRows(v);
            return _out;
        }

    // from IResultSet
        public bool Next()
        {
            // Logs before moving, so the first call after Execute writes "ExecRS.Cursor: 0 of N".
            if (QueryCommand.IsLoggingEnabled())
            {
                int rows = nVisibleColumnRows();
                QueryCommand.WriteInfoLog("ExecRS.Cursor: "
                    + (cursor + 1) +
                    " of " + rows);
            }
            bool isNextRow;
            if (buffers == null)
            {
                isNextRow = false;
            }
            else
            {
                int rows = 
                    buffers.AsBase().UZ().Count;

                // Example with a 3-row page: cursor becomes 0, 1 and 2, and each call returns
                // true. On the fourth call cursor 3 is not below 3, so isNextRow fetches, resets
                // cursor to 0 and returns its result.
                cursor++;

                isNextRow =
                    cursor < rows ?
                    true :
                    this.isNextRow();
            }

            return isNextRow;
        }

        /// <summary>
        /// Backward movement is not supported, so this always returns false.
        /// </summary>
        public bool Previous()
        {
            bool _out = false;
            return _out;
        }

        /// <summary>
        /// Rebuilt from the buffers on every call, including each GetValue(int, int).
        /// </summary>
        public ColumnInfo[] GetMetadata()
        {
            ColumnInfo[] columns = buffers.BuildColumnInfos();
            return columns;
        }

        public void Close()
        {
            AlertEnd();
        }

        public int GetRowsAffected()
        {
            int rows = buffers.GetResultCount();
            return rows;
        }

        /// <summary>
        /// Only noPosition (-1) is accepted: it moves back before the first row of the current
        /// buffers without fetching. Any other row returns false and leaves the cursor where it is.
        /// </summary>
        public bool Absolute(int row)
        {
            bool result;
            if (row == noPosition)
            {
                result = isNextPage();
            }
            else
            {
                result = false;
            }
            return result;
        }

        public int GetColumnCount()
        {
            int _out = buffers.GetColumnCount2();
            return _out;
        }

        /// <summary>
        /// Asks for the column's own declared type, so the value takes the matching-type branch.
        /// </summary>
        public object GetValue(int column)
        {
            object value =
                GetValue(column, GetMetadata()[column].GetDataType());

            return value;
        }

        /// <summary>
        /// A null value is returned as null for any requested type. When the requested type matches
        /// the column's type, a DateTime comes back wrapped in a DateValue. A request of -99
        /// returns the raw value. A request of 16 returns text from the culture-aware converter.
        /// Any other request formats the value as text in that converter's culture and converts it
        /// to the requested type using the column's scale.
        /// </summary>
        public object GetValue(int column, int dataType)
        {
            object value = 
                GetAttrValue(column);

            if (value == null)
            {
                return value;
            }

            ColumnInfo[] columns = GetMetadata();
            int dType = columns[column].GetDataType();

            if (dataType == dType)
            {
                if (value is DateTime)
                {
                    return new DateValue((DateTime) value);
                }
                else
                {
                    return value;
                }
            }
            else if (dataType == -99)
            {
                return value;
            }
            else if (dataType == 16)
            {
                if (value is DateTime)
                {
                    value = new DateValue((DateTime)value);
                }

                if (dType == 17)
                {
                    DateValue v =
                    (DateValue)value;

                    string pattern;
                    // Milliseconds appear only when non-zero: 14:05:09.250 gives "14:05:09.250",
                    // and 14:05:09.000 gives "14:05:09".
                    if (v.Millisecond() > 0)
                    {
                        pattern = "HH:mm:ss.fff";
                    }
                    else
                    {
                        pattern = "HH:mm:ss";
                    }

                    return QueryCommand.GetConverter(true).FormatValueWithFormat(value, pattern);
                }
                else
                {
                    return
                        QueryCommand.GetConverter(true).FormatValue(value);
                }
            }
            else
            {
                int scale = columns[column].GetScale();
                string str =
                    Convert.ToString(value, QueryCommand.GetConverter(true).GetCulture());
                return
                    QueryCommand.GetConverter(true).ConvertValue(str, dataType, scale);
            }

        }

        /// <summary>
        /// Passes the watcher to the buffers, so Execute must have run first.
        /// </summary>
        public void AddNextPageWatcher(INextPageWatcher npw)
        {
            buffers.SetPageWatcher(npw);
        }

    // comparison for bounds checking
        public static int noPosition = -1;

        private QueryNode2 buffers;
        private IDataConnection connection;
        private DataAccessBase4 mdManager;
        private QueryParameterCollection parameters;

        // cursor pos NOT the sql offset
        private int cursor = 0;
        /// <summary>
        /// True until the first fetch after positioning; isNextPage sets it again.
        /// </summary>
        private bool nextPage = true;
    }


    /// <summary>
    /// Runs a subquery and turns its distinct non-null values into an SQL "IN (...)" fragment.
    /// </summary>
    internal class ScalarSubquery : SubQueryNode
    {
        internal ScalarSubquery(SqlSubQueryExpression subquery,
            string alias,
            ColumnSource attr,
            DataAccessBase4 metaData,
            IDataConnection context) 
            :
            base(subquery, alias, attr,
            metaData, context, true)
        {
        
        }
        /// <summary>
        /// Nested subqueries get this same class, so they also produce IN lists.
        /// </summary>
        protected override QueryNode3 CreateSubNode(SqlSubQueryExpression subquery, 
            string alias, ColumnSource attr,
            DataAccessBase4 metaData, IDataConnection context)
        {

            QueryNode3 _out = new ScalarSubquery(subquery, alias,
                attr, metaData, context);

            return _out;
        }

        /// <summary>
        /// Accepts only single-column results; the row count is not checked here.
        /// </summary>
        protected override bool HasRows(IResultSet rs)
        {
            bool isQueryValue =
                rs.GetColumnCount() == 1;
            return isQueryValue;
        }

        /// <summary>
        /// Reads every row and skips nulls. The column-0 type code sets the date flag when it
        /// equals 16, and ValueSet drops duplicates.
        /// </summary>
        protected override DynamicValue ReadValue(IResultSet rs)
        {
            ColumnInfo[] info = rs.GetMetadata();
            int type = info[0].GetDataType();

            bool QueryValueIsDate = 
                type == 16;

            ValueSet _out =
                    new ValueSet(QueryValueIsDate);

            while (rs.Next())
            {
                object val = rs.GetValue(0);
                if(val != null)
                {
                    _out.AddValue(new ValueWrapper(val, type));
                }
            }

            return _out;
        }

        /// <summary>
        /// Every value is quoted as text, with single quotes doubled. Example: 5 and O'Neil give IN
        /// ('5', 'O''Neil'). An empty set, or one holding only nulls, returns null instead of "IN
        /// ()".
        /// </summary>
        protected override string
            BuildSql(QueryPlanner context)
        {
            ValueSet QueryValues =
                (ValueSet) ExecuteSubQuery(context);
            if (QueryValues.S() == 0)
            {
                return null;
            }

            TextBuilder SQL = new TextBuilder();
            SQL.TO("IN (");
            bool notFirst = false;
            foreach (DynamicValue valueWrapper in QueryValues.Keys)
            {
                if (valueWrapper.IsNull())
                {
                    // attribute values cannot be an empty 
                    // set (null)
                    continue;
                }

                if (notFirst)
                {
                    SQL.TO(", ");
                }

                // Uses GetConverter(false), which outside a CacheDataConnection formats with the
                // invariant culture.
                string text = QueryCommand.GetConverter(false).FormatValue(
                    valueWrapper.GetValue());
                SQL.TO("'").TO(
                    text == null ? null : text.Replace("'", "''"))
                  .TO("'");

                notFirst = true;
            }

            // notFirst stays false when every value was skipped, so no empty list is emitted.
            if (!notFirst)
            {
                return null;
            }

            SQL.TO(")");
            return SQL.ToString();
        }
    }
    /// <summary>
    /// A sorted set of DynamicValues stored as keys, each mapped to one shared marker. The set also
    /// acts as a DynamicValue itself: it counts as null while empty and reports a null kind and
    /// type code -99.
    /// </summary>
    internal sealed class ValueSet : ComparerStore<DynamicValue, object>,
        DynamicValue
    {
        static object Marker = new object();

        /// <summary>
        /// Nulls sort first and two nulls compare equal. The ±2147483647 results carry only their
        /// sign, marking a null side as lowest.
        /// </summary>
        public sealed class ValueComparer : System.Collections.Generic.IComparer<DynamicValue>
        {
            public int Compare(DynamicValue x, DynamicValue y)
            {
                return x.IsNull() ? 
                    (y.IsNull() ? 0 : -2147483647) : (y.IsNull()
                        ? 2147483647 : x.Compare(y));
            }
        }

        private bool QueryAttrValueIsDate;

        public ValueSet(bool QueryValueIsDate) :
            base(new ValueComparer())
        {
            QueryAttrValueIsDate = QueryValueIsDate;
        }
        /// <summary>
        /// Does nothing for a value that ContainsValue already finds.
        /// </summary>
        public void AddValue(DynamicValue value)
        {
            if (ContainsValue(value))
            {
                return;
            }
            R(value, Marker);
        }

        /// <summary>
        /// For a date set, a non-null value is replaced by its formatted text, wrapped, before the
        /// key lookup.
        /// </summary>
        public bool ContainsValue(DynamicValue value)
        {
            if (QueryAttrValueIsDate &&
                !value.IsNull())
            {
                value = new ValueWrapper(QueryCommand.GetConverter(false)
                    .FormatValue(value.GetValue()));
            }
            bool _out = ContainsKey(value);
            return _out;
        }

        public object GetValue()
        {
            object value = null;
            return value;
        }
        public void SetValue(object size)
        {
        }

        public void WriteBack(object o)
        {
        }
        /// <summary>
        /// Counts as null while it holds no values.
        /// </summary>
        public bool IsNull()
        {
            bool isNull =
                S() == 0;

            return isNull;
        }
        /// <summary>
        /// Reports every set as equal to any other value.
        /// </summary>
        public int Compare(DynamicValue o)
        {
            int value = 0;
             return value;
        }

        public int GetKindIndex()
        {
            int value =
                ValueBase.ValueKind.Null.GetOrdinal();
            return value;
        }

        public int GetTypeCode()
        {
            int value = -99;

            return value;
        }
    }

    /// <summary>
    /// Reads one value from a subquery that must have a single column and at most one affected row.
    /// </summary>
    internal class SingleValueSubquery : SubQueryNode
    {
        internal SingleValueSubquery(SqlSubQueryExpression subquery,
            string alias,
            ColumnSource attr,
            DataAccessBase4 metaData,
            IDataConnection context) 
            :

            base(subquery, alias, attr,
            metaData, context, true)
        {
        
        }
        protected override QueryNode3 CreateSubNode(SqlSubQueryExpression subquery, 
            string alias, ColumnSource attr,
            DataAccessBase4 metaData, IDataConnection context)
        {
            QueryNode3 _out = new SingleValueSubquery(subquery, alias,
                attr, metaData, context);
            return _out;
        }

        /// <summary>
        /// Also requires GetRowsAffected to be 0 or 1.
        /// </summary>
        protected override bool HasRows(IResultSet rs)
        {
            bool isQueryValue = (rs.GetColumnCount() == 1
                && rs.GetRowsAffected() <= 1);

            return isQueryValue;
        }

        /// <summary>
        /// Only the first row is read, converted to the column's declared type. With no row, the
        /// result is ConstantValue.Null.
        /// </summary>
        protected override DynamicValue ReadValue(IResultSet rs)
        {
            DynamicValue value = (rs.Next()) ?
                new ValueWrapper(rs.GetValue(0, rs.GetMetadata()[0]
                    .GetDataType()))
                :
                ConstantValue.Null;

            return value;
        }
    }
    /// <summary>
    /// A list of column sources with a flag that is set at construction and can afterwards only be
    /// cleared.
    /// </summary>
    internal class FlaggedColumns : ExpressionList<ColumnSource>
    {
         public FlaggedColumns(bool toAdd)
        {
            this.toAdd = toAdd;
        }
        public bool GetFlag()
        {
            return toAdd;
        }
        public void ClearFlag()
        {
            toAdd = false;
        }

        private bool toAdd;
    }
    /// <summary>
    /// Base node for query trees. VisitCore visits all children before producing this node, so a
    /// producer sees subqueries first. Build registers tables, then applies levels from the deepest
    /// children upward.
    /// </summary>
    internal abstract class QueryNode<TContext> :
        VisitorBase<TContext>
    {
        protected abstract void ApplyLevel(int level, IBindingSource mf);
        protected QueryNode(TContext info, 
            SqlStatement query,
            INode<TContext> qState) 
            : 
            base(qState)
        {
            // Starts with no children; subclasses add them to the list returned by GetChildren.
            subqueries = new ExpressionList<INode<TContext>>();
            this.query = query;
            dbStructure = info;
            
        }

        /// <summary>
        /// Root table of this node's own statement, found through the overridable
        /// GetTableFromStatement.
        /// </summary>
        private SqlTable origT()
        {
            SqlTable value =
                GetTableFromStatement(GetStatement());

            return value;
        }

        protected TContext GetContext()
        {
            return dbStructure;
        }

        public ExpressionList<INode<TContext>> GetChildren()
        {
            return subqueries;
        }

        public SqlStatement GetStatement()
        {
            return query;
        }

        /// <summary>
        /// Counts links along the GetInner chain. Example: inner A, whose inner is B, which has
        /// none, gives 2.
        /// </summary>
        protected int CountDepth()
        {
            int _out = 0;
            INode<TContext> cursor = GetInner();
            while (cursor != null) 
            {
                cursor = cursor.GetInner();
                _out++;
            }
            return _out;
        }

        /// <summary>
        /// Any exception from ResetChildren is rethrown unchanged.
        /// </summary>
        protected void ClearChildren()
        {
            try 
            {
                // Errors while clearing children are passed on to the caller.
                ResetChildren(subqueries);
            }
            catch (Exception) { throw; }
        }

        /// <summary>
        /// Overridable, so subclasses can reset children in their own way before or instead of
        /// clearing the list.
        /// </summary>
        protected virtual void ResetChildren(
            ExpressionList<INode<TContext>> queries)
        {
               queries.Clear();
        }
        /// <summary>
        /// Post-order: each child is accepted before the visitor produces this node with its
        /// context.
        /// </summary>
        protected override void VisitCore<T>(IVisitor<T, TContext> knob)
        {
            foreach (INode<TContext> state in 
                GetChildren())
            {
                state.Accept<T>(knob);
            }
            knob.Produce(this, this.GetContext());
        }

        /// <summary>
        /// Order matters: tables are registered first, then levels are applied, then mf.rK(true) is
        /// called.
        /// </summary>
        public void Build(IBindingSource mf)
        {
            this.BuildTables(mf);
            ApplyLevels(0, mf);
            mf.rK(true);
        }

        /// <summary>
        /// Passes this node's depth from CountDepth together with its collected tables to mf.jQ.
        /// </summary>
        public void BuildTables(IBindingSource mf)
        {
            ExpressionList<SqlTable> tables = 
                CollectTables(mf, GetStatement());

           mf.jQ(CountDepth(), tables);
        }

        /// <summary>
        /// Children receive level + 1 before this node applies its own level, so the deepest nodes
        /// apply first. Children that are not QueryNodes are skipped, along with their descendants.
        /// </summary>
        private void ApplyLevels(int level, 
            IBindingSource mf)
        {
            foreach (INode<TContext> state in 
                GetChildren())
            {
                if(state is QueryNode<TContext>)
                {
                    ((QueryNode<TContext>) state).ApplyLevels(
                        level + 1, mf);
                } // if instanceof
            } // foreach

            ApplyLevel(level, mf);
        }

        /// <summary>
        /// Collects the tables for this query
        /// </summary>
        /// <param name="query"></param>
        /// <returns></returns>
        protected virtual ExpressionList<SqlTable> 
            CollectTables(IBindingSource pq, SqlStatement query)
        {
            // variables
            ExpressionList<SqlTable> result = 
                new ExpressionList<SqlTable>();

            // process root table
            SqlTable rootT = origT();
            // Only the root table is collected, and a null root is left out, so the list may be
            // empty.
            if (rootT != null)
            {
                result.Add(rootT);
            }

            return result;
        }

        /// <summary>
        /// Overridable, so subclasses can decide which table counts as the root of a statement.
        /// </summary>
        protected virtual SqlTable GetTableFromStatement(SqlStatement query)
        {
            return query.GetTable();
        }
        private ExpressionList<INode<TContext>> subqueries;
        private SqlStatement query;
        private TContext dbStructure;
    }


}
