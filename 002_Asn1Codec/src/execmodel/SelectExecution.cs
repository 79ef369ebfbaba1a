/*
 * Declares the contracts for compiling and running a select query. ICompilationResult exposes the
 * compiled state: joined tables per level, target, having and ordering projections, limit, offset,
 * pushed queries and per-table optimization executors. IOperator trees, with IOperand and
 * IPlugOperand leaves, are prepared against that result and evaluated against IRow instances.
 * IQueriedRowset fetches those rows, IValue holds each cell, and IVisitor with IElement forms a
 * generic visitor pair.
 */
using System;
using System.Collections.Generic;
using System.Collections;

using EvdeFen.Sql;

namespace execmodel
{
    /// <summary>
    /// Several values come as setter/getter pairs: SetCompiled with Compiled, SetLimit with
    /// GetLimit, SetOffset with GetOffset. SetLevelSources and JoinedTables take the same int
    /// level.
    /// </summary>
    public interface ICompilationResult
    {
        bool Compiled();

        Asn1Codec.TypedList<SqlTable> JoinedTables(int level);

        Asn1Codec.TypedList<IOperator> TargetOperators();

        Asn1Codec.TypedList<IOperator> HavingProjection();

        Asn1Codec.TypedList<IOperator> OrderingProjection();

        int ProjectionLength();

        /* Query Rels/Conditions/Ordering Plan Compile + Optimize phase */

        execmodel.IQueryContext GetQueryContext();

        /// <summary>
        /// Receives a limit and an offset of its own, separate from SetLimit and SetOffset.
        /// </summary>
        void ActivateOptimization(int queriedLimit, int queriedOffset);

        /// <summary>
        /// Same parameter and return types as IOptimizationStack.GetScopeEvaluators: a SqlTable and
        /// an int mapped to a sorted IPlugOperand-to-ScopeList map.
        /// </summary>
        Asn1Codec.DefaultSortedMap<IPlugOperand, ScopeList> GetOptimizationExecutors(SqlTable table, int sourceOffset);

        SqlParser BuildPushedQuery(SqlTable table, bool forNestedJoins, IDataStatement parentStatement);

        QueryParameterCollection GetPushedParameters(SqlTable table);

        /* Query Fetch + Result Channel phase */

        void SetLevelSources(int level, Asn1Codec.TypedList<SqlTable> tables);

        void SetCompiled(bool compiled);

        void InitQueryContext(QueryParameterCollection queryParams, PushOptimizationContext pushOptimizationContext, CorrelationMap correlationMap);

        void AssignFeeding(Asn1Codec.DefaultSortedMap<string, ISourceList> feedingMap, bool postponedOrdering);

        void ActivateSourceAccess(bool isFedBySubQuery, bool isFedByNestedJoin, Asn1Codec.TypedList<SqlTable> sqlSourceTables, Asn1Codec.TypedHashtable<string, ColumnInfo> metaDataMap, ColumnInfo[] orderedMetadata, int sourceBufferOffset);

        void SetLimit(int limit);

        int GetLimit();

        void SetOffset(int offset);

        int GetOffset();

        bool IsPushedMetaDataQuerying(SqlTable table);

        CorrelationMap GetCorrelationMap();
    }

    public interface IDataAccessExt : IDataAccess
    {
        IQueriedRowset InstantiateQueriedRowset(SqlStatement parentSqlStatement, SqlTable sqlSourceTable, JoinType type);

        IResultSet ExecuteQueryStatement(SqlQueryStatement query, QueryParameterCollection commandParameters, int behavior, PushOptimizationContext pushOptimizationContext, CorrelationMap correlationMap);

        IDataStatement ParentStatement();
    }

    /// <summary>
    /// Re-declaring GetHashCode adds no obligation in practice, since object's public GetHashCode
    /// already satisfies it for any class.
    /// </summary>
    public interface IHashedRowBlock : IRow, IList<IValue>
    {
        void ResetEnumerator();

        IRow GetNextRow();

        void AppendNextRow(IRow row);

        int GetHashCode();
    }

    /// <summary>
    /// An operand is at once an operator and an IValue, so a leaf can be evaluated and also read as
    /// a cell.
    /// </summary>
    public interface IOperand : IOperator, IProjectedSqlCollection, IValue
    {
        bool IsPseudoSrc();

        bool IsServerFunc();
    }

    public interface IOperator : IProjectedSqlCollection
    {
        string Name();

        IOperator Parent();

        /// <summary>
        /// Children returns IOperand items, so ReplaceChild swaps one operand for another within
        /// that list's owner.
        /// </summary>
        void ReplaceChild(IOperand oldChild, IOperand newChild);

        Asn1Codec.TypedList<IOperand> Children();

        /* operator and source analize phase:
           apply criteria access and source constraints,
           check for dependancies and corellations,
           optimize evaluation execution zones (scopes) */

        bool IsStaticValue();

        bool IsCriteria();

        bool IsHavingCriteria();

        bool IsJoinCriteria();

        bool IsAggregatable();

        bool IsGroupBy();

        bool IsOrderBy();

        string TargetName();

        string TargetRecordset();

        int GetTargetPosition();

        void SetTargetPosition(int index);

        int GetTargetRank();

        void SetTargetRank(int rank);

        ColumnInfo GetTargetMetaData(int expectedOrdinal);

        /* operator execution phase:
           evaluate operator and fetch evaluated value from bound target plug */

        void Prepare(ICompilationResult queryCompilationResult);

        IValue Exec(IRow source);

        IValue Finalize(IRow target);

        IOperator[] GetResultDimensions();

        bool EqualsToGroup(IOperator g);
    }

    public interface IOptimizationStack
    {
        void PutScopeEvaluators(SqlTable table, IPlugOperand sourceColumn, execmodel.ScopeList scopeEvaluators, bool onCriteria);

        Asn1Codec.DefaultSortedMap<IPlugOperand, execmodel.ScopeList> GetScopeEvaluators(SqlTable table, int executionOffset);

        void Clear();
    }

    public interface IPlugOperand : IOperand, IOperator, IProjectedSqlCollection, IValue
    {
        SqlTable SourceTable();

        void SetSourceTable(SqlTable srcTable);

        string SourcColumn();

        Asn1Codec.TextBuilder AppendIdentifier(Asn1Codec.TextBuilder collector);

        SqlExpression ValueExpression();

        SqlExpression GetSqlPrimitive();

        bool IsParameterValue();

        void SetSourcePosition(int position);

        int GetSourcePosition();

        void SetSourceMetaData(int ordinal, ColumnInfo meta);

        void SetParentOperator(IOperator parent);

        void FeedBy(IPlugOperand originPlug);

        /// <summary>
        /// MakeCopy takes a new nested level and source node, the two values NestedLevel and
        /// AssociatedNode later report.
        /// </summary>
        IPlugOperand MakeCopy(int newNestedLevel, SelectStatement.SourceMap.SourceNode associatedNode);

        int NestedLevel();

        SelectStatement.SourceMap.SourceNode AssociatedNode();
    }

    public interface IProjectedSqlCollection
    {
        void AddSqlElement(object sqlObject);

        bool ContainsNonPushableSqlElement(object sqlObject);

        bool ContainsNonPushableSqlElement(Asn1Codec.TypedList<object> sqlObject);
    }

    public interface IQueriedRowset
    {
        void Initialize(int limit, int offset, int fetchSize, int optimizationCacheSize);

        /* destructive methods */
        void Prepare(ICompilationResult compilation, int sourceBufferOffset, ColumnInfo[] leftSourceMetaData);
        void Close(bool closeNext);
        /* consecutive presence methods */

        IRowSet DataSet();

        int AffectedRows();

        void JoinRowset(IQueriedRowset join);

        /// <summary>
        /// The bool overload reports a result flag. The list overload takes rows from the left side
        /// of a join and returns a new list; GetMissed returns another list of rows.
        /// </summary>
        bool FetchNext(bool fromBeginning);

        Asn1Codec.TypedList<IRow> FetchNext(Asn1Codec.TypedList<IRow> leftJoinedRows);

        Asn1Codec.TypedList<IRow> GetMissed();

        int GetColumnCount();

        ColumnInfo[] MetaData();

        bool CacheNextSourceBlock(bool topCaching);

        bool IsBlockOptimizationPossible();

        void AddNextPageWatcher(EvdeFen.Sql.INextPageWatcher watcher);
        IRow CreateEmptySource(IRow pseudoRow);
    }

    public interface IQueryContext
    {
        QueryParameterCollection GetQueryParameters();

        Asn1Codec.TypedList<IPlugOperand> GetPushedSelectPlugs(string tableAlias);

        PushOptimizationContext GetPushOptimizationContext();
    }

    public interface IRow : IList<IValue>
    {
        /* Instance identifier, by which original rows may be recognizable */
        int Id();

        /* Derivation version, which recognize wideness in row improvement */
        int Version();

        int InstanceId();

        IValue Get(int columnIndex);

        void Append(IValue value);

        void AppendHead(IValue value);

        IRow Copy();

        int JoinedHashCode();

        /// <summary>
        /// Join returns nothing, so joining changes a row in place rather than producing a new one.
        /// JoinedHashCode is a hash separate from GetHashCode.
        /// </summary>
        void Join(IRow row);
    }

    public interface IRowSet
    {
        Asn1Codec.TypedList<IRow> Rows();
    }

    /// <summary>
    /// GetNext and LinkNext chain keys one after another. CompareTo is typed to ISortedRowKey, not
    /// to IComparable.
    /// </summary>
    public interface ISortedRowKey : IRow, IList<IValue>
    {
        int CompareTo(ISortedRowKey row);

        ISortedRowKey GetNext();

        void LinkNext(ISortedRowKey row);
    }

    public interface ISourceList
    {
        int ExternalLength();

        void SetExternalLength(int count);

        void AddSource(IPlugOperand column);

        Asn1Codec.TypedList<IPlugOperand> ActiveSources();
    }

    /// <summary>
    /// One cell value. The integer type codes from SystemType and EvdefenType are two separate
    /// type systems.
    /// </summary>
    public interface IValue
    {
        object GetValue();

        void SetValue(object value);

        void FixConstant(object value);

        bool GetIsNull();

        int CompareTo(IValue value);

        int SystemType();

        int EvdefenType();
    }

    public interface IVisitor<R, P>
    {
        R Visit(IElement<P> element, P parameter);
    }

    public interface IElement<P>
    {
        /// <summary>
        /// Accept returns void, so the R that Visit produces is not handed back to Accept's caller
        /// through this signature.
        /// </summary>
        void Accept<R>(IVisitor<R, P> visitor);

        IElement<P> Parent();
    }
}
