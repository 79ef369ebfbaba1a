/*
 * Supplies a row source that opens pushed-down or table queries for a join and turns their rows
 * into values. It also supplies a DISTINCT operator that drops repeated values within each
 * aggregate group, and aggregate descriptors that work out their return data types.
 * DecoratingRowset opens a result set in OnAcceptSource and is positioned by OnGoSourceTop or a
 * page rewind. It then yields rows from OnNextSourceRow, and the canRead flag ties these calls
 * together. DistinctOperator keeps one map of already-seen values per aggregate context row. The
 * aggregate classes differ only in name, fixed type and how DetectReturnDataType maps the detected
 * type.
 */
namespace execmodel {
    public class DecoratingRowset : JoiningRowSet<EvdeFen.Sql.IResultSet> {
        internal Asn1Codec.TypedHashtable<string, EvdeFen.Sql.ColumnInfo> ColumnInfoCache;
        internal EvdeFen.Sql.IResultSet ResultSet;
        internal bool IsActive2;
        /// <summary>
        /// Set by OnGoSourceTop and by successful page rewinds, and cleared once OnNextSourceRow
        /// finds no further row. While it is false, OnNextSourceRow returns null without touching
        /// the result set.
        /// </summary>
        private bool canRead = false;
        internal Asn1Codec.TypedHashtable<int, object> ValueCache;
        private IDataAccessExt dataAccessExt;
        /// <summary>
        /// Holds the data access passed to the constructor. ExecuteTableQuery uses it for non-cache
        /// tables and for column lookups when only metadata is requested.
        /// </summary>
        private SourcePath.DataAccessHolder dataAccessHolder = new SourcePath.DataAccessHolder();

        internal DecoratingRowset(EvdeFen.Sql.IDataAccess dataAccess, IDataAccessExt dataAccessExt, EvdeFen.Sql.SqlTable joinTable, EvdeFen.Sql.JoinType joinType) : base(joinTable, joinType) {
            dataAccessHolder.dataAccess = dataAccess;
            this.dataAccessExt = dataAccessExt;
        }

        protected override EvdeFen.Sql.ColumnInfo[] OnAcceptSourceMetaData(EvdeFen.Sql.IResultSet sourceQueryResult, IQueryContext queryContext) {
            return sourceQueryResult.GetMetadata();
        }

        protected override void OnClose(EvdeFen.Sql.IResultSet table) {
            if (table != null) {
                table.Close();
            }
        }

        protected override EvdeFen.Sql.IResultSet OnAcceptSource(ICompilationResult compilation, EvdeFen.Sql.SqlTable sqlSourceTable, EvdeFen.Sql.ColumnInfo[] leftSourceMetaData, bool fullCaching) {
            object queryObj;
            // A nested join is rebuilt as a pushed query bound to the parent statement, and that
            // query's select is run instead of the table's own query.
            if (sqlSourceTable.GetNestedJoin() != null) {
                object clone = compilation.BuildPushedQuery(sqlSourceTable, true, dataAccessExt.ParentStatement());
                queryObj = ((EvdeFen.Sql.SqlParser)clone).GetSelect();
            } else {
                queryObj = sqlSourceTable.GetQuery();
            }

            // fullCaching selects a behaviour value of 16, otherwise 0. The value is passed
            // unchanged to whichever execution path runs.
            int behaviour = fullCaching ? 16 : 0;
            // Select and union statements carry their own parameter list and go through
            // ExecuteAssociatedQuery. Any other query object falls back to running the table as a
            // pushed query.
            object result = (queryObj is EvdeFen.Sql.SqlSelectStatement || queryObj is EvdeFen.Sql.SqlSelectUnionStatement) ? ExecuteAssociatedQuery((EvdeFen.Sql.SqlQueryStatement)queryObj, behaviour, compilation) : ExecuteTableQuery(sqlSourceTable, compilation, behaviour);

            return (EvdeFen.Sql.IResultSet)result;
        }

        private EvdeFen.Sql.IResultSet ExecuteTableQuery(EvdeFen.Sql.SqlTable sqlSourceTable, ICompilationResult compilationResult, int behaviour) {
            object psObj = dataAccessExt.ParentStatement();
            // The pushed query is built before the metadata check, so it is built even when only
            // column metadata is returned.
            object clone = compilationResult.BuildPushedQuery(sqlSourceTable, false, (psObj as EvdeFen.Sql.IDataStatement));
            // When the compilation only needs the table's columns, no query is executed. The
            // catalog, schema and name lookup is wrapped in a result set that has metadata but no
            // rows.
            if (compilationResult.IsPushedMetaDataQuerying(sqlSourceTable)) {
                return EmptyRowSet(dataAccessHolder.dataAccess.GetColumns(sqlSourceTable.GetCatalog(), sqlSourceTable.GetSchema(), sqlSourceTable.GetName()));
            }
            object queryObj = new EvdeFen.Sql.SQLQuery((EvdeFen.Sql.SqlParser)clone, 1);
            // Cache tables are read through a data context chain created from the parent statement
            // with the CacheQuery option. This needs the parent statement to be an IDataStatement;
            // otherwise the constructor's data access is used.
            object da = (psObj is EvdeFen.Sql.IDataStatement && EvdeFen.Sql.SqlUtilities.IsCacheTable(sqlSourceTable.GetName())) ? (psObj as EvdeFen.Sql.IDataStatement).CreateDataContextChain(EvdeFen.Sql.DataAccessOptions.CacheQuery) : dataAccessHolder.dataAccess;
            object queryParams = compilationResult.GetPushedParameters(sqlSourceTable);
            object result = ((EvdeFen.Sql.IDataAccess)da).ExecuteQuery((EvdeFen.Sql.SQLQuery)queryObj, (EvdeFen.Sql.QueryParameterCollection)queryParams, behaviour);
            return (EvdeFen.Sql.IResultSet)result;
        }

        /// <summary>
        /// Wraps column metadata in a MetadataResultSet, so callers get the column layout while
        /// every navigation call reports no row.
        /// </summary>
        private EvdeFen.Sql.IResultSet EmptyRowSet(EvdeFen.Sql.ColumnInfo[] metadata) {
            object rowsetObj = new MetadataResultSet(metadata);

            return (EvdeFen.Sql.IResultSet)rowsetObj;
        }

        /// <summary>
        /// Runs a select or union through dataAccessExt, passing the compilation's push
        /// optimization context and correlation map. The context must be a PushOptimizationContext,
        /// or the cast throws.
        /// </summary>
        protected EvdeFen.Sql.IResultSet ExecuteAssociatedQuery(EvdeFen.Sql.SqlQueryStatement query, int behaviour, ICompilationResult compilation) {
            object optimizationContext = compilation.GetQueryContext().GetPushOptimizationContext();
            object parameters = new EvdeFen.Sql.QueryParameterCollection();
            // Each parameter expression is copied into a QueryParameter with its name, data type
            // and value, in the statement's list order. An empty list gives an empty collection.
            EvdeFen.Sql.SqlCollectionEnum<EvdeFen.Sql.SqlValueExpression> paramsEnum = query.GetParameterList().GetEnumerator();
            try {
                while (paramsEnum.MoveNext()) {
                    object expr = paramsEnum.Current;
                    object param = new EvdeFen.Sql.QueryParameter(((EvdeFen.Sql.SqlValueExpression)expr).GetParameterName(), ((EvdeFen.Sql.SqlValueExpression)expr).GetParameterDataType(), ((EvdeFen.Sql.SqlValueExpression)expr).GetParameterValue());
                    ((EvdeFen.Sql.QueryParameterCollection)parameters).Add((EvdeFen.Sql.QueryParameter)param);
                }
            } finally {
                // The enumerator is disposed even if building a parameter throws.
                if (paramsEnum != null) {
                    ((System.IDisposable)paramsEnum).Dispose();
                }
            }

            object result = dataAccessExt.ExecuteQueryStatement(query, (EvdeFen.Sql.QueryParameterCollection)parameters, behaviour, ((PushOptimizationContext)optimizationContext), compilation.GetCorrelationMap());
            return (EvdeFen.Sql.IResultSet)result;
        }

        protected override void OnGoSourceTop(EvdeFen.Sql.IResultSet table) {
            // Moving before the first row lets the Next call in the following OnNextSourceRow land
            // on the first row.
            table.Absolute(Rowset.RowPointerBeforeFirst);
            canRead = true;
        }

        protected override IRow OnNextSourceRow(EvdeFen.Sql.IResultSet table, IRow newRowInstance) {
            // A null table, a cleared canRead or an exhausted cursor all end the scan. Clearing
            // canRead makes later calls return null until the source is repositioned.
            if (table == null || !canRead || !table.Next()) {
                canRead = false;
                return null;
            }

            // Metadata is read again for every row. Its length decides how many values are
            // appended, and each value keeps its column's data type, in column-index order.
            object columns = table.GetMetadata();
            for (int i = 0; i < ((EvdeFen.Sql.ColumnInfo[])columns).Length; i++) {
                newRowInstance.Append(new Value(table.GetValue(i), ((EvdeFen.Sql.ColumnInfo[])columns)[i].GetDataType()));
            }

            return newRowInstance;
        }

        /// <summary>
        /// An index of -1 puts the cursor before the first row of the page. The row count of the
        /// page is returned, or -1 if positioning fails. Like the next-page path, a successful
        /// rewind sets canRead.
        /// </summary>
        protected override int OnRewindToFirstSourcePage(EvdeFen.Sql.IResultSet sourceTable) {
            if (((EvdeFen.Sql.IPageResult)sourceTable).SetIndexWithinPage(-1)) {
                canRead = true;
                return ((EvdeFen.Sql.IPageResult)sourceTable).GetRowsInPage();
            }

            return -1;
        }

        protected override int OnRewindToNextSourcePage(EvdeFen.Sql.IResultSet sourceTable) {
            // NextPage is checked first, so positioning is only attempted on a new page. On
            // failure -1 is returned and canRead is left as it was.
            if (((EvdeFen.Sql.IPageResult)sourceTable).NextPage() && ((EvdeFen.Sql.IPageResult)sourceTable).SetIndexWithinPage(-1)) {
                canRead = true;
                return ((EvdeFen.Sql.IPageResult)sourceTable).GetRowsInPage();
            }

            return -1;
        }

        protected override void OnAddNextPageWatcher(EvdeFen.Sql.IResultSet table, EvdeFen.Sql.INextPageWatcher watcher) {
            table.AddNextPageWatcher(watcher);
        }

        /// <summary>
        /// A result set with column metadata and no rows: navigation always returns false, values
        /// are always null, and Close does nothing.
        /// </summary>
        private sealed class MetadataResultSet : EvdeFen.Sql.IResultSet {
            private ColumnInfoHolder holder = new ColumnInfoHolder();

            private sealed class ColumnInfoHolder {
                internal EvdeFen.Sql.ColumnInfo[] Columns;
            }

            public MetadataResultSet(EvdeFen.Sql.ColumnInfo[] columns) {
                holder.Columns = columns;
            }

            public bool Previous() { return false; }
            public bool Next() { return false; }
            public bool Absolute(int rowIndex) { return false; }
            public void Close() { }
            public EvdeFen.Sql.ColumnInfo[] GetMetadata() { return holder.Columns; }
            public object GetValue(int columnIndex) { return null; }
            public object GetValue(int rowIndex, int columnIndex) { return null; }
            public int GetColumnCount() { return holder.Columns.Length; }
            public int GetRowsAffected() { return 0; }
            public void AddNextPageWatcher(EvdeFen.Sql.INextPageWatcher watcher) { }
        }
    }

    /// <summary>
    /// Drops repeated argument values within each aggregate group, so the parent aggregate sees
    /// each distinct non-null value once per group.
    /// </summary>
    public class DistinctOperator : UnaryFunc {
        private DistinctState distinctState;

        private sealed class DistinctState {
            /// <summary>
            /// Maps an aggregate context row's InstanceId to the table of values already seen in
            /// that context.
            /// </summary>
            internal Asn1Codec.TypedHashtable<int, Asn1Codec.TypedHashtable<object, object>> s;
        }
        private static IValue NullResult = Constant.NullValue;
        /// <summary>
        /// Context used when there is no aggregatable parent. All such calls share its InstanceId,
        /// and so they share one seen-value table per operator instance.
        /// </summary>
        private static IRow DefaultContext = new BaseRow(0);

        public DistinctOperator(EvdeFen.Sql.SqlFormulaColumn sqlFormula, IOperator parent) : base("DISTINCT", parent) {
            distinctState = new DistinctState() {
                s = new Asn1Codec.TypedHashtable<int, Asn1Codec.TypedHashtable<object, object>>()
            };

            AddSqlElement(sqlFormula);
        }

        public override void ReplaceChild(IOperand oldChild, IOperand newChild) {
            // A plug operand whose source column is "*" is rejected with a syntax error naming
            // this function, and the comparison ignores case. Any other child replaces the old one
            // through the base class.
            if (newChild != null && newChild is IPlugOperand && Utilities.EqualsIgnoreCase__(((IPlugOperand)newChild).SourcColumn(), "*")) {
                throw new System.Exception(MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("Incorrect syntax near '*': ", Name(), 173, (char)148));
            }

            base.ReplaceChild(oldChild, newChild);
        }

        public override void Prepare(ICompilationResult queryCompilationResult) {
            base.Prepare(queryCompilationResult);

            // After base preparation, each per-context table taken from distinctState.s is passed
            // to ResetTable. The outer map and its keys are not touched here.
            object c = (object)(MelmeTro.help.odata.pg_serveriisconfigmft_rst.GetHashtableValues<System.Collections.Hashtable>(distinctState.s, (char)493, 483)).GetEnumerator();
            while ((c as System.Collections.IEnumerator).MoveNext()) {
                object b = (Asn1Codec.TypedHashtable<object, object>)(c as System.Collections.IEnumerator).Current;
                Asn1Codec.ConnectionObserver.ResetTable<System.Collections.Hashtable>((b as Asn1Codec.TypedHashtable<object, object>), 388, 472);
            }
        }

        /// <summary>
        /// Forwards the rank to the parent rather than keeping one. Without a parent the call does
        /// nothing.
        /// </summary>
        public override void SetTargetRank(int index) {
            if (Parent() != null) {
                Parent().SetTargetRank(index);
            }
        }

        protected override IValue CalcFunction(IValue arg) {
            // Null arguments are never recorded and always yield the null constant.
            if (arg == null || arg.GetIsNull()) {
                return NullResult;
            }

            // Under an aggregatable parent, values are grouped by that parent's current aggregate
            // context; otherwise the shared DefaultContext row is used. The first call for a
            // context creates its empty table.
            object aggregateContext = Parent() != null && Parent().IsAggregatable() ? ((IAggregate)Parent()).GetAggregateContext() : DefaultContext;
            if (!MelmeTro.includes.uiInputBox_rst.HasKey<System.Collections.Hashtable, object>(distinctState.s, (aggregateContext as IRow).InstanceId(), 502, 457)) {
                distinctState.s.Put(((IRow)aggregateContext).InstanceId(), new Asn1Codec.TypedHashtable<object, object>());
            }

            object aggregateMap = distinctState.s.Get2(((IRow)aggregateContext).InstanceId());
            // A value already seen in this context yields null, so the duplicate is not passed on.
            // Example: 5, 5, 7 in one group returns 5, null, 7.
            if (MelmeTro.includes.uiInputBox_rst.HasKey<System.Collections.Hashtable, object>((aggregateMap as Asn1Codec.TypedHashtable<object, object>), arg.GetValue(), 465, 494)) {
                return NullResult;
            }

            ((Asn1Codec.TypedHashtable<object, object>)aggregateMap).Put(arg.GetValue(), NullResult);
            // On first sighting the value has just been recorded, with NullResult stored only as a
            // marker, so the argument itself is passed through.
            return arg;
        }

        protected override IValue CalcFinalizeFunction(IValue arg) {
            return arg;
        }

        /// <summary>
        /// Result metadata is the first child's, matching CalcFunction returning its argument
        /// unchanged.
        /// </summary>
        protected override EvdeFen.Sql.ColumnInfo CollectTargetMetaData() {
            return Children().Get(0).GetTargetMetaData(-1);
        }
    }
}

namespace EvdeFen.Functions {
    /// <summary>
    /// Describes an aggregate by name and result data type only. Evaluate returns null and
    /// IsEvaluatedOnServer reports true.
    /// </summary>
    public class DummyAggregate : DbFunction {
        public static string Avg = "AVG";
        public static string Stdev = "STDEV";
        public static string StdevP = "STDEVP";
        public static string Var = "VAR";
        public static string VarP = "VARP";
        public static string Sum = "SUM";
        public static string Max = "MAX";
        public static string Min = "MIN";
        public static string Count = "COUNT";
        public static string CountBig = "COUNT_BIG";

        protected DummyAggregate(string name, int type) : base(name, type, 1, 1) { }
        /// <summary>
        /// Without a fixed type, -99 is passed to the base. DetectReturnDataType treats -99 as no
        /// usable type.
        /// </summary>
        protected DummyAggregate(string name) : base(name, -99, 1, 1) { }

        public override bool IsPredictableReturnDataType() { return true; }
        public override object Evaluate(object[] parameters) { return null; }
        public override bool IsEvaluatedOnServer() { return true; }

        /// <summary>
        /// Tries sources in order: the formula's own metadata type unless it is -99, then a literal
        /// parameter's value type, then a plain column parameter's metadata type. If none applies,
        /// it returns the function's return type.
        /// </summary>
        public virtual int DetectReturnDataType(EvdeFen.Sql.SqlFormulaColumn formula, EvdeFen.Sql.SqlExpression paramExpr) {
            object metadata = formula.GetMetadata();
            if (metadata != null && ((EvdeFen.Sql.SqlColumnMeta)metadata).GetInfo() != null) {
                int dataType = (metadata as EvdeFen.Sql.SqlColumnMeta).GetInfo().GetDataType();
                if (dataType != -99) {
                    return dataType;
                }
            }

            if (paramExpr is EvdeFen.Sql.SqlValueExpression) {
                object val = ((EvdeFen.Sql.SqlValueExpression)paramExpr).Evaluate();
                return ((EvdeFen.Sql.SqlValue)val).GetDataType();
            } else if (paramExpr is EvdeFen.Sql.SqlGeneralColumn) {
                metadata = ((EvdeFen.Sql.SqlGeneralColumn)paramExpr).GetMetadata();
                if (metadata != null && ((EvdeFen.Sql.SqlColumnMeta)metadata).GetInfo() != null) {
                    return ((EvdeFen.Sql.SqlColumnMeta)metadata).GetInfo().GetDataType();
                }
            }

            return GetReturnDataType();
        }
    }
}

namespace Asn1Codec {
    internal sealed class CountAggregate : EvdeFen.Functions.DummyAggregate {
        /// <summary>
        /// COUNT passes a fixed type of 11 to the base; COUNT_BIG below passes 12.
        /// </summary>
        public CountAggregate() : base(EvdeFen.Functions.DummyAggregate.Count, 11) { }
    }

    internal sealed class CountBigAggregate : EvdeFen.Functions.DummyAggregate {
        public CountBigAggregate() : base(EvdeFen.Functions.DummyAggregate.CountBig, 12) { }

        /// <summary>
        /// Sets the request's Timeout to d.
        /// </summary>
        internal static void SetTimeout<T0>(T0 c, int d, char e, char f) where T0 : System.Net.WebRequest {
            c.Timeout = d;
        }
    }

    internal sealed class SumAggregate : EvdeFen.Functions.DummyAggregate {
        public SumAggregate() : base(EvdeFen.Functions.DummyAggregate.Sum) { }

        /// <summary>
        /// Differs from the base in three ways: metadata is checked with is tests, formula-column
        /// parameters are accepted too, and a column parameter's type goes through MapDataType.
        /// Literal types and the formula's own type are returned unmapped.
        /// </summary>
        public override int DetectReturnDataType(EvdeFen.Sql.SqlFormulaColumn c, EvdeFen.Sql.SqlExpression d) {
            object e = c.GetMetadata();
            if ((e is EvdeFen.Sql.SqlColumnMeta) && ((EvdeFen.Sql.SqlColumnMeta)e).GetInfo() != null) {
                int f = ((EvdeFen.Sql.SqlColumnMeta)e).GetInfo().GetDataType();
                if (f != -99) {
                    return f;
                }
            }

            if (d is EvdeFen.Sql.SqlValueExpression) {
                object h = ((EvdeFen.Sql.SqlValueExpression)d).Evaluate();
                return ((EvdeFen.Sql.SqlValue)h).GetDataType();
            } else if (d is EvdeFen.Sql.SqlGeneralColumn || d is EvdeFen.Sql.SqlFormulaColumn) {
                e = ((EvdeFen.Sql.SqlColumn)d).GetMetadata();
                if ((e is EvdeFen.Sql.SqlColumnMeta) && ((EvdeFen.Sql.SqlColumnMeta)e).GetInfo() != null) {
                    int dt = ((EvdeFen.Sql.SqlColumnMeta)e).GetInfo().GetDataType();
                    return MapDataType(dt);
                }
            }

            return GetReturnDataType();
        }

        /// <summary>
        /// Maps 2 to 11 and both 10 and 11 to 12, leaving other types as they are. Example: SUM
        /// over a column of type 10, with formula type -99, detects 12.
        /// </summary>
        private int MapDataType(int dataType) {
            switch (dataType) {
                case 2: return 11;
                case 10: case 11: return 12;
                default: return dataType;
            }
        }
    }

    internal class AverageAggregate : EvdeFen.Functions.DummyAggregate {
        public AverageAggregate() : base(EvdeFen.Functions.DummyAggregate.Avg) { }
        protected AverageAggregate(string name) : base(name) { }

        /// <summary>
        /// Takes the base detection and changes 7 to 8, keeping every other type; STDEV, STDEVP,
        /// VAR and VARP inherit this. Example: a base result of 7 gives 8, while 12 stays 12.
        /// </summary>
        public override int DetectReturnDataType(EvdeFen.Sql.SqlFormulaColumn c, EvdeFen.Sql.SqlExpression d) {
            int e = base.DetectReturnDataType(c, d);
            int f;
            switch (e) {
                case 7: f = 8; break;
                default: f = e; break;
            }

            return f;
        }
    }

    internal sealed class StdevAggregate : AverageAggregate {
        public StdevAggregate() : base(EvdeFen.Functions.DummyAggregate.Stdev) { }
    }

    internal sealed class StdevPAggregate : AverageAggregate {
        public StdevPAggregate() : base(EvdeFen.Functions.DummyAggregate.StdevP) { }
    }

    internal sealed partial class VarAggregate : AverageAggregate {
        public VarAggregate() : base(EvdeFen.Functions.DummyAggregate.Var) { }
    }

    internal sealed partial class VarPAggregate : AverageAggregate {
        public VarPAggregate() : base(EvdeFen.Functions.DummyAggregate.VarP) { }

        internal sealed class ParseState {
            internal ObjectStack2 Target;
            internal string Text;
            internal string Label;
            internal int Offset;
            internal int Length;
            internal ILogSource Source;
            internal bool IsResolved;
        }
    }

    internal sealed class MinAggregate : EvdeFen.Functions.DummyAggregate {
        public MinAggregate() : base(EvdeFen.Functions.DummyAggregate.Min) { }
    }

    internal sealed partial class MaxAggregate : EvdeFen.Functions.DummyAggregate {
        public MaxAggregate() : base(EvdeFen.Functions.DummyAggregate.Max) { }
    }
}
