/*
 * Tracks the compiled form of one SQL query: its projected target operators, the having and
 * ordering roots with their members, per-level source tables, offset, limit and a query context.
 * TargetOperators builds the target list once and caches it by walking every active plug in the
 * sources map up to its root. It enumerates the map and hands plugs to the context, so
 * AssignFeeding and InitQueryContext must run before it. ActivateSourceAccess then binds each plug
 * to a column index in the ordered source buffer, expanding "*" plugs in place, and passes the
 * resulting plugs to the context. Once ActivateOptimization has created the analyzer,
 * BuildPushedQuery writes and parses a SELECT pushed down to one source.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Asn1Codec;
using EvdeFen.Sql;

namespace execmodel
{
  public class CompilationResult : ICompilationResult
  {
    /// <summary>
    /// Shared placeholder stored as every value in the dictionary in TargetOperators, which serves
    /// only as a set so that each root operator is kept once.
    /// </summary>
    private static object dummyValue = new object();

    // sources map
    private DefaultSortedMap<string, ISourceList> sourcesMap;

    // target columns
    private TypedList<IOperator> workingTarget;
    /// <summary>
    /// Number of projected columns. TargetOperators sets it by counting targets that are not
    /// group-by, order-by or criteria, and ActivateSourceAccess raises it by count minus one for
    /// each "*" expansion; ProjectionLength returns it.
    /// </summary>
    private int exposedColumnCount;

    // opt1 columns
    private TypedList<IOperator> havingColumns;

    // opt2 columns
    private TypedList<IOperator> orderColumns;

    // scope optimization wrt source tables
    private TypedHashtable<int, TypedList<SqlTable>> scopeOptimizationSources;

    // optimization analyzer
    private OptimizationAnalyzer optimizationAnalyzer;

    /// <summary>
    /// Stored by InitQueryContext and returned unchanged by GetCorrelationMap; nothing else here
    /// reads it.
    /// </summary>
    private CorrelationMap correlationMap;

    /// <summary>
    /// Row limit held for callers through GetLimit and SetLimit; zero after construction.
    /// </summary>
    private int limit;

    // compilation flag, postponed ordering, offset and query context
    private SinQueryState queryState;

    /// <summary>
    /// Holds the query state of the result.
    /// </summary>
    internal sealed class SinQueryState
    {
      /// <summary>
      /// Compiled flag, written by SetCompiled and read by Compiled.
      /// </summary>
      internal bool IsActive;
      /// <summary>
      /// Postponed-ordering flag from AssignFeeding; when true, TargetOperators moves order-by
      /// roots that are not group-by into the ordering projection instead of the target list.
      /// </summary>
      internal bool IsVisible;
      /// <summary>
      /// Created by InitQueryContext and null until then, yet AssignSourcePlugsToProjections and
      /// ActivateOptimization dereference it.
      /// </summary>
      internal execmodel.QueryContext Context;
      /// <summary>
      /// Query offset, exposed through GetOffset and SetOffset.
      /// </summary>
      internal int Width;
    }

    /// <summary>
    /// The source map, working target, context, analyzer and correlation map stay null here;
    /// AssignFeeding, TargetOperators, InitQueryContext and ActivateOptimization fill them later.
    /// </summary>
    public CompilationResult()
    {
      queryState = new SinQueryState();

      // the query is set to be not compiled by the time of its creation
      queryState.IsActive = false;

      exposedColumnCount = 0;
      havingColumns = new TypedList<IOperator>();
      orderColumns = new TypedList<IOperator>();
      queryState.IsVisible = false;
      scopeOptimizationSources = new TypedHashtable<int, TypedList<SqlTable>>();

      queryState.Width = 0;
      limit = 0;
    }

    /// <summary>
    /// Every target column is walked in full. From the having and ordering lists only the element
    /// at index 0 is walked, which is the root TargetOperators inserted, and its subtree reaches
    /// the members. Nothing is deduplicated here; the list goes straight to AssignSources.
    /// </summary>
    private void AssignSourcePlugsToProjections()
    {
      // the distinct source plugs of all the projection fields
      TypedList<IPlugOperand> distinctSources = new TypedList<IPlugOperand>();

      // iterate over target columns
      using (TypedEnumerator<IOperator> targetsEnum = workingTarget.GetTypedEnumerator())
      {
        while (targetsEnum.MoveNext())
        {
          distinctSources.AddRange(GetSourcePlugs(targetsEnum.Current));
        }
      }

      // the having and ordering roots hold the plugs of all their members
      using (TypedEnumerator<IOperator> targetEnum = havingColumns.GetTypedEnumerator())
      {
        // An empty list adds nothing, and a non-empty one adds only its first element's plugs.
        if (targetEnum.MoveNext())
          distinctSources.AddRange(GetSourcePlugs(targetEnum.Current));
      }

      using (TypedEnumerator<IOperator> opt2Enum = orderColumns.GetTypedEnumerator())
      {
        if (opt2Enum.MoveNext())
          distinctSources.AddRange(GetSourcePlugs(opt2Enum.Current));
      }

      // now assign the distinct sources to their relevant source lists
      queryState.Context.AssignSources(distinctSources);
    }

    /// <summary>
    /// Flattens an operand tree into the operators that stand for values. An aggregate is kept
    /// whole without descending into it, and a leaf with null or no children is kept. Any other
    /// operator is replaced by the flattened operands beneath it. Example: children [f(g(x),
    /// SUM(y)), z] yield [x, SUM(y), z]. Every child must be an IOperator, because the cast result
    /// is dereferenced.
    /// </summary>
    private TypedList<IOperator> GetNonGroupOperands(TypedList<IOperand> children)
    {
      TypedList<IOperator> result = new TypedList<IOperator>();

      using (TypedEnumerator<IOperand> childsEnum = children.GetTypedEnumerator())
      {
        while (childsEnum.MoveNext())
        {
          IOperator current = (childsEnum.Current as IOperator);

          if (current is IAggregate)
          {
            result.Add(current);
            continue;
          }

          TypedList<IOperand> childOperands = current.Children();
          if (childOperands == null || childOperands.Count == 0)
          {
            result.Add(current);
            continue;
          }

          result.AddRange(GetNonGroupOperands(childOperands));
        }
      }
      return result;
    }

    /// <summary>
    /// Binds the plugs under target to one source table. Children are connected first, and a child
    /// that expands to a list has ReplaceChild called with it once per expanded plug. A non-plug
    /// target always returns null. A plug whose table alias differs from the source alias returns
    /// null without error, so one target can be tried against each source in turn. Only a "*" plug
    /// returns a list: copies, one per matching metadata column.
    /// </summary>
    private TypedList<IPlugOperand> Connect(bool isFedBySubQuery, bool isFedByNestedJoin, TypedHashtable<string, ColumnInfo> aliasMap, ColumnInfo[] orderedMetadata, IOperator target, SqlTable source, int orderedSourceOffset)
    {
      // recursively get children if the target is a column
      TypedList<IOperand> children = target.Children();
      TypedList<IPlugOperand> result = null;
      if ((object)children != null)
      {
        using (TypedEnumerator<IOperand> childrenEnum = children.GetTypedEnumerator())
        {
          while (childrenEnum.MoveNext())
          {
            IOperand currentChild = childrenEnum.Current;
            result = Connect(isFedBySubQuery, isFedByNestedJoin, aliasMap, orderedMetadata, currentChild, source, orderedSourceOffset);

            if ((object)result != null)
            {
              // all the plugs of the sources replace the child
              // in its parent being the function of its functions
              using (TypedEnumerator<IPlugOperand> plugsEnum = result.GetTypedEnumerator())
              {
                while (plugsEnum.MoveNext())
                {
                  target.ReplaceChild(currentChild, plugsEnum.Current);
                }
              }
              // Cleared after each child so that a non-plug parent never passes a child's
              // expansion up as its own result.
              result = null;
            }
          }
        }
      }

      if ((target is IPlugOperand) == false)
        return result;

      IPlugOperand target_ = target as IPlugOperand;
      string targetName = target_.SourceTable().GetAlias();

      if (Utilities.EqualsIgnoreCase__(targetName, source.GetAlias()) == false)
        return null;

      bool found = false;
      if (Utilities.EqualsIgnoreCase__(target_.SourcColumn(), "*"))
      {
        result = new TypedList<IPlugOperand>();
        // Set even when the nested-join filter leaves no column, so an empty expansion raises no
        // error and returns an empty list.
        found = true;

        IEnumerator metadataEnum = orderedMetadata.GetEnumerator();
        while (metadataEnum.MoveNext())
        {

          ColumnInfo targetMetaData = metadataEnum.Current as ColumnInfo;

          // For nested joins the metadata spans several tables, so only columns whose table alias
          // matches this source are expanded.
          if (isFedByNestedJoin && (Utilities.EqualsIgnoreCase__(targetMetaData.GetTableAlias(), source.GetAlias()) == false))
            continue;

          IPlugOperand concreteOp = target_.MakeCopy(target_.NestedLevel(), target_.AssociatedNode());
          result.Add(concreteOp as IPlugOperand);

          // tag the plug with its index in the ordered buffer
          int columnIndex = (orderedSourceOffset + targetMetaData.GetOrdinal());
          // Example: with orderedSourceOffset 3 and a column of ordinal 2, the plug reads slot 5
          // of the ordered buffer.
          concreteOp.SetSourceMetaData(columnIndex, GetSubstituentMetadata(isFedBySubQuery, targetMetaData, source.GetAlias()));
        }
      }
      else
      {
        object columnMetaData = null;

        // search for the original column alias
        if (target_.IsServerFunc())
        {
          // A server function is matched against its target name by column alias first; the alias
          // map is consulted only if this finds nothing.
          IEnumerator metadataEnum = orderedMetadata.GetEnumerator();
          while (metadataEnum.MoveNext())
          {
            ColumnInfo targetMetaData = metadataEnum.Current as ColumnInfo;
            if (Utilities.EqualsIgnoreCase__(targetMetaData.GetColumnAlias(), target_.TargetName()))
            {
              columnMetaData = targetMetaData;
              break;
            }
          }
        }

        // search for the net-path
        if (columnMetaData == null)
        {
          // Nested joins key the map by column and table alias, so column id of alias t is looked
          // up as "id::t"; otherwise the bare column name is used.
          string searchPath = (isFedByNestedJoin ? target_.SourcColumn() + "::" + target_.SourceTable().GetAlias() : target_.SourcColumn());
          if (aliasMap.ContainsKey(searchPath) == true)
            columnMetaData = aliasMap.Get2(searchPath);
        }

        if (columnMetaData != null)
        {
          found = true;
          int columnIndex = (orderedSourceOffset + (columnMetaData as ColumnInfo).GetOrdinal());
          target_.SetSourceMetaData(columnIndex, GetSubstituentMetadata(isFedBySubQuery, (columnMetaData as ColumnInfo), source.GetAlias()));
        }
      }

      // Pseudo sources may stay unbound. Any other plug that matched this source's alias but found
      // no column stops compilation with an exception.
      if (found == false && target_.IsPseudoSrc() == false)
        throw new Exception("Column or function '" + target.Name() + "' is not recognized");

      return result;
    }

    /// <summary>
    /// Without a subquery the metadata is returned as is. For a subquery, a non-empty
    /// InternalTableName extra entry is overwritten with an empty string in the hashtable that
    /// GetExtraInfo returns. The column is then rebuilt under the consuming source's alias, keeping
    /// its ordinal, id and table name. When that entry is absent or empty, the copy gets null extra
    /// info.
    /// </summary>
    private ColumnInfo GetSubstituentMetadata(bool isFedBySubQuery, ColumnInfo targetMetaData, string sourceAlias)
    {
      if (isFedBySubQuery == false)
        return targetMetaData;

      object internalTableName = targetMetaData.GetExtraInfo("InternalTableName");
      Hashtable newExtraInfo = null;
      if (internalTableName is string && (internalTableName as string).Length > 0)
      {
        newExtraInfo = targetMetaData.GetExtraInfo();
        ((ObjectHashtable)newExtraInfo).Put("InternalTableName", "");
      }
      targetMetaData = new ColumnInfo(targetMetaData, newExtraInfo as ObjectHashtable);
      return new ColumnInfo(targetMetaData.GetOrdinal(), targetMetaData.GetId(), targetMetaData.GetTableName(), sourceAlias, targetMetaData);
    }

    /// <summary>
    /// Returns the pushed select plugs for src and records in scopedSources the tables they belong
    /// to. With scope optimization, every pushed plug is fetched and src is split into its nested
    /// sources, each of which is recorded. Only plugs whose target recordset matches one of those
    /// aliases, compared ordinally and ignoring case, are kept. Without it, src alone is recorded
    /// and plugs are fetched by its alias.
    /// </summary>
    private TypedList<IPlugOperand> GetOnlySrcPlugs(SqlTable src, TypedList<SqlTable> scopedSources, bool scopeOptimization)
    {
      TypedList<IPlugOperand> result;
      if (scopeOptimization == true)
      {
        IPlugOperand current;

        result = queryState.Context.GetPushedSelectPlugs(null);
        TypedList<SqlTable> subTables = SelectStatement.ExtractNestedSources(src);
        TypedList<IPlugOperand> extractedPlugs = new TypedList<IPlugOperand>();

        using (TypedEnumerator<SqlTable> subTablesEnumerator = subTables.GetTypedEnumerator())
        {
          while (subTablesEnumerator.MoveNext())
          {
            SqlTable subTable = subTablesEnumerator.Current;
            scopedSources.Add(subTable);
            string srcAlias = subTable.GetAlias();
            // The index advances only when nothing is removed, because RemoveAt shifts the next
            // plug into slot j.
            for (int j = 0; j < result.Count;)
            {
              current = result.Get(j);
              if (ByteConverter.EqualsOrdinalIgnoreCase(srcAlias, current.TargetRecordset()))
              {
                result.RemoveAt(j);
                extractedPlugs.Add(current as IPlugOperand);
              }
              else
                j++;
            }
          }
        }
        result = extractedPlugs;
      }
      else
      {
        scopedSources.Add(src);
        result = queryState.Context.GetPushedSelectPlugs(src.GetAlias());
      }

      return result;
    }

    public void SetCompiled(bool compiled)
    {
      // The constructor leaves this false until a caller sets it.
      this.queryState.IsActive = compiled;
    }

    public bool Compiled()
    {
      return queryState.IsActive;
    }

    /// <summary>
    /// Must run before TargetOperators, which enumerates this map; the flag decides whether
    /// order-by roots become the ordering projection.
    /// </summary>
    public void AssignFeeding(DefaultSortedMap<string, ISourceList> map, bool postponedOrdering)
    {
      this.sourcesMap = map;
      this.queryState.IsVisible = postponedOrdering;
    }

    /// <summary>
    /// Binds every target, having and ordering plug to its column index in the ordered source
    /// buffer, starting at sourceBufferOffset. The target list is the cached workingTarget itself,
    /// so it is restructured in place and later callers see the expanded columns.
    /// </summary>
    public void ActivateSourceAccess(bool isFedBySubQuery, bool isFedByNestedJoin, TypedList<SqlTable> srcTables, TypedHashtable<string, ColumnInfo> metaDataMap, ColumnInfo[] orderedMetadata, int sourceBufferOffset)
    {
      // ensure the target operators are generated
      TypedList<IOperator> target = TargetOperators();

      for (int i = 0; i < target.Count; i++)
      {
        IOperator currentTarget = target.Get(i);

        using (TypedEnumerator<SqlTable> srcEnumerator = srcTables.GetTypedEnumerator())
        {
          while (srcEnumerator.MoveNext())
          {
            SqlTable sq = srcEnumerator.Current;

            // check if the current target is a column of the current source table
            // if so, assign its plug
            object outcome = Connect(isFedBySubQuery, isFedByNestedJoin, metaDataMap, orderedMetadata, currentTarget, sq, sourceBufferOffset);
            // Only a non-empty "*" expansion changes the list; null or an empty list leaves the
            // target in place.
            if (outcome is TypedList<IPlugOperand> && (outcome as TypedList<IPlugOperand>).Count > 0)
            {
              // restructure the target collection for this source table
              target.RemoveAt(i);
              int offset = i;
              using (TypedEnumerator<IPlugOperand> converterEnum = ((TypedList<IPlugOperand>)outcome).GetTypedEnumerator())
              {
                while (converterEnum.MoveNext())
                {
                  target.InsertItem(offset++, converterEnum.Current);
                }
              }

              // decrement the target pointer by the count of the new columns less one
              // after the increment to not leave the target point unchanged
              int newLength = (outcome as TypedList<IPlugOperand>).Count - 1;

              // count of the columns is counting the projected fields only
              i += newLength;
              // Example: t.* over four columns at index 2 becomes indices 2 to 5. i moves to 5,
              // the loop increment resumes at 6, and three more columns are counted as exposed.
              exposedColumnCount += newLength;
            }
          }
        }
      }

      // For each source, only the root at index 0 of each clause list is connected; Connect
      // recurses into its members.
      using (TypedEnumerator<SqlTable> gate = srcTables.GetTypedEnumerator())
      {
        while (gate.MoveNext())
        {
          SqlTable sq = gate.Current;

          // connect the having and the orderby roots to their sources,
          // their members are connected recursively
          using (TypedEnumerator<IOperator> pushableClausesEnum = havingColumns.GetTypedEnumerator())
          {
            if (pushableClausesEnum.MoveNext())
            {
              IOperator currentTarget = pushableClausesEnum.Current;
              Connect(isFedBySubQuery, isFedByNestedJoin, metaDataMap, orderedMetadata, currentTarget, sq, sourceBufferOffset);
            }
          }

          using (TypedEnumerator<IOperator> pushableClausesEnum = orderColumns.GetTypedEnumerator())
          {
            if (pushableClausesEnum.MoveNext())
            {
              IOperator currentTarget = pushableClausesEnum.Current;
              Connect(isFedBySubQuery, isFedByNestedJoin, metaDataMap, orderedMetadata, currentTarget, sq, sourceBufferOffset);
            }
          }
        }
      }

      // reallocate the sources after restructuring the target columns
      AssignSourcePlugsToProjections();
    }

    public void InitQueryContext(QueryParameterCollection queryParams, PushOptimizationContext pushOptimizationContext, CorrelationMap correlationMap)
    {
      // Replaces any earlier context. It must run before TargetOperators and ActivateOptimization,
      // which both use the context.
      this.queryState.Context = new QueryContext(queryParams, pushOptimizationContext);
      this.correlationMap = correlationMap;
    }

    public IQueryContext GetQueryContext()
    {
      // confirm the target operators generation before returning the context
      TargetOperators();
      return queryState.Context as IQueryContext;
    }

    /// <summary>
    /// Depth-first: plugs of the children come first, then op itself if it is a plug. For example,
    /// f(a, g(b)) gives [a, b] when only a and b are plugs.
    /// </summary>
    private TypedList<IPlugOperand> GetSourcePlugs(IOperator op)
    {
      TypedList<IPlugOperand> result = new TypedList<IPlugOperand>();
      TypedList<IOperand> childOperands = op.Children();

      // the return value is a collection of plug operators

      // if the element is a function, consolidate its return value from its operators
      if (childOperands != null)
      {
        using (TypedEnumerator<IOperand> childsEnum = childOperands.GetTypedEnumerator())
        {
          while (childsEnum.MoveNext())
          {
            result.AddRange(GetSourcePlugs(childsEnum.Current));
          }
        }
      }

      if (op is IPlugOperand)
        result.Add(op as IPlugOperand);

      return result;
    }

    /// <summary>
    /// Writes catalog, schema and name, each through SourcePath.AppendSqlIdentifier, with a dot
    /// only between the parts that are present; compIgnored records that an earlier part was
    /// written. A non-empty alias adds " AS " and the alias. Example: a null catalog, schema dbo,
    /// name T and alias x give dbo.T AS x, with any quoting left to AppendSqlIdentifier.
    /// </summary>
    private TextBuilder AppendSource(TextBuilder path, SqlTable source)
    {
      bool compIgnored = false;
      if (source.GetCatalog() != null)
      {
        path = SourcePath.AppendSqlIdentifier(path, source.GetCatalog());
        compIgnored = true;
      }
      if (source.GetSchema() != null)
      {
        if (compIgnored)
          path.Append(".");
        path = SourcePath.AppendSqlIdentifier(path, source.GetSchema());
        compIgnored = true;
      }
      if (source.GetName() != null)
      {
        if (compIgnored)
          path.Append(".");
        path = SourcePath.AppendSqlIdentifier(path, source.GetName());
      }

      string alias = source.GetAlias();
      if (!Utilities.IsNullOrEmpty__(alias))
      {
        path.Append(" AS ");
        path = SourcePath.AppendSqlIdentifier(path, alias);
      }

      return path;
    }

    private string PrepareClausesForJoinedSource(TypedList<SqlTable> subSources)
    {
      // Needs the analyzer created by ActivateOptimization; the targets are built first if they
      // are not cached yet.
      return optimizationAnalyzer.GetPushedClauses(TargetOperators(), subSources);
    }

    /// <summary>
    /// Returns the cached list after the first call. Otherwise each active plug of each source is
    /// climbed to its root. A having root, or with postponed ordering a non-group-by order-by root,
    /// is kept aside, and the last one seen wins; other roots are gathered once each. The roots are
    /// then sorted by target rank, counted for the projection, and their plugs are given to the
    /// context.
    /// </summary>
    public TypedList<IOperator> TargetOperators()
    {
      if (workingTarget != null)
        return workingTarget;

      IOperator havingColumns = null;
      IOperator orderingColumns = null;

      Dictionary<IOperator, object> workingList = new Dictionary<IOperator, object>();

      // extract all source plugs from the sources map
      // for each source plug, the whole path could be traced
      foreach (ISourceList source in sourcesMap.Values)
      {
        TypedList<IPlugOperand> relativePlugs = source.ActiveSources();
        using (TypedEnumerator<IPlugOperand> senum = relativePlugs.GetTypedEnumerator())
        {
          while (senum.MoveNext())
          {
            IOperator plug_ = senum.Current;
            while (plug_.Parent() != null)
              plug_ = plug_.Parent();

            if (plug_.IsHavingCriteria())
            {
              havingColumns = plug_;
              continue;
            }

            if (queryState.IsVisible == true && (plug_.IsOrderBy()
              && !plug_.IsGroupBy()))
            {
              orderingColumns = plug_;
              continue;
            }

            if (workingList.ContainsKey(plug_))
              continue;
            workingList.Add(plug_, CompilationResult.dummyValue);
          }
        }
      }

      if (havingColumns != null)
      {
        // as extending nodes are always added, the target rank is always positive
        // as the having members are at the sql-tree, they are all siblings
        this.havingColumns = GetNonGroupOperands(havingColumns.Children());
        // The root sits at index 0 ahead of its flattened members; AssignSourcePlugsToProjections
        // and ActivateSourceAccess look for it there.
        this.havingColumns.Insert(0, havingColumns);
      }

      if (orderingColumns != null)
      {
        // as extending nodes are always added, the target rank is always positive
        // as the ordering members are at the sql-tree, they are all siblings
        this.orderColumns = GetNonGroupOperands(orderingColumns.Children());
        this.orderColumns.Insert(0, orderingColumns);
      }

      TypedList<IOperator> targetCollection = new TypedList<IOperator>();
      foreach (IOperator key in workingList.Keys)
      {
        targetCollection.Add(key);
      }

      IOperator[] sorted = targetCollection.ToArrayOf(typeof(IOperator));

      // sort to ensure ordinals
      Array.Sort(sorted, new TargetRankComparator());

      // Example: ranks [3, 1, 2], where rank 2 is a group-by column, sort to 1, 2, 3 and give an
      // exposed count of 2.
      exposedColumnCount = 0;
      for (int i = 0; i < sorted.Length; i++)
      {
        IOperator op = sorted[i];

        // no increase for the group by, order by and criteria plugs
        if (op.IsGroupBy() || op.IsOrderBy() || op.IsCriteria())
          continue;

        exposedColumnCount++;
      }

      targetCollection.Clear();
      targetCollection.AddRange(sorted);
      // Once cached, every later call returns this same list, and ActivateSourceAccess edits it in
      // place.
      workingTarget = targetCollection;

      // establish postponed ordering sources
      AssignSourcePlugsToProjections();

      return workingTarget;
    }

    public int ProjectionLength()
    {
      return exposedColumnCount;
    }

    public int GetOffset()
    {
      return queryState.Width;
    }

    public void SetOffset(int offset)
    {
      this.queryState.Width = offset;
    }

    public int GetLimit()
    {
      return limit;
    }

    public void SetLimit(int limit)
    {
      this.limit = limit;
    }

    public TypedList<IOperator> HavingProjection()
    {
      return havingColumns;
    }

    public TypedList<IOperator> OrderingProjection()
    {
      return orderColumns;
    }

    public TypedList<SqlTable> JoinedTables(int level)
    {
      // Returns the tables SetLevelSources recorded for a level; level 0 is the one
      // ActivateOptimization uses.
      return scopeOptimizationSources.Get2(level);
    }

    public void SetLevelSources(int level, TypedList<SqlTable> levelTables)
    {
      if (scopeOptimizationSources == null)
        scopeOptimizationSources = new TypedHashtable<int, TypedList<SqlTable>>();

      scopeOptimizationSources.Put(level, levelTables);
    }

    public void ActivateOptimization(int queriedLimit, int queriedOffset)
    {
      // Only the first call creates the analyzer, so later calls keep its original limit and
      // offset. It is built from the context's push optimization context, the target operators and
      // the level 0 sources.
      if (optimizationAnalyzer == null)
      {
        optimizationAnalyzer = new OptimizationAnalyzer(queriedLimit, queriedOffset, queryState.Context.GetPushOptimizationContext());
        optimizationAnalyzer.ActivateJoinExecutionOptimization(TargetOperators(), scopeOptimizationSources.Get2(0));
      }
    }

    public bool IsPushedMetaDataQuerying(SqlTable table)
    {
      // Like GetPushedParameters and GetOptimizationExecutors, this delegates to the analyzer,
      // which exists only after ActivateOptimization.
      return optimizationAnalyzer.IsPushedMetaDataQuerying(table);
    }

    public CorrelationMap GetCorrelationMap()
    {
      return this.correlationMap;
    }

    public QueryParameterCollection GetPushedParameters(SqlTable sourceTable)
    {
      return optimizationAnalyzer.GetParameters(sourceTable);
    }

    public DefaultSortedMap<IPlugOperand, ScopeList> GetOptimizationExecutors(SqlTable table, int sourceOffset)
    {
      return optimizationAnalyzer.GetCalcOptimizationExecutors(TargetOperators(), table, sourceOffset);
    }

    /// <summary>
    /// Builds the SQL text pushed to one source and parses it; a parent statement, when given, then
    /// normalizes the parsed result.
    /// </summary>
    public SqlParser BuildPushedQuery(SqlTable table, bool forNestedJoins, IDataStatement parentStatement)
    {
      // prepare the column collection to be queried
      TypedList<SqlTable> subSources = new TypedList<SqlTable>();
      TypedList<IPlugOperand> columns = GetOnlySrcPlugs(table, subSources, forNestedJoins);

      // build the select clause
      TextBuilder sqlCommand = new TextBuilder();
      sqlCommand.Append("SELECT ");

      // With no pushed columns, or with any plug targeting "*", the select list opens with [*].
      // Pseudo sources and server functions are still listed after it. Example: plugs a, * and a
      // server function f give SELECT [*], f, while plugs a and b give SELECT a, b, each written
      // by AppendIdentifier.
      bool selectAll = columns.Count == 0;
      bool foundPseudoSrc = false;
      using (TypedEnumerator<IPlugOperand> colsEnum = columns.GetTypedEnumerator())
      {
        while (colsEnum.MoveNext())
        {
          IPlugOperand current = colsEnum.Current;
          selectAll |= Utilities.EqualsIgnoreCase__(current.TargetName(), "*");
          foundPseudoSrc |= current.IsPseudoSrc() || current.IsServerFunc();
        }
      }

      bool separatorNeeded = false;
      if (selectAll == true)
      {
        sqlCommand.Append("[*]");
        separatorNeeded = true;
      }

      if (!selectAll || foundPseudoSrc)
      {
        using (TypedEnumerator<IPlugOperand> colsEnum = columns.GetTypedEnumerator())
        {
          while (colsEnum.MoveNext())
          {
            IPlugOperand current = colsEnum.Current;
            if (selectAll && !(current.IsPseudoSrc() || current.IsServerFunc()))
              continue;
            if (separatorNeeded)
              sqlCommand.Append(", ");
            sqlCommand = current.AppendIdentifier(sqlCommand);
            separatorNeeded = true;
          }
        }
      }

      sqlCommand.Append(" FROM ");

      if (forNestedJoins)
      {
        // Nested joins build the FROM part from the join tree; otherwise it is the table path with
        // its alias.
        sqlCommand.Append(SqlBuilder.CreateBuilder().BuildTable(table.GetNestedJoin()));
      }
      else
        sqlCommand = AppendSource(sqlCommand, table);

      // The pushed clauses for the subsources that GetOnlySrcPlugs recorded are appended after a
      // single space.
      string hwclauses = PrepareClausesForJoinedSource(subSources);
      sqlCommand.Append(" ").Append(hwclauses);
      ISqlCloneable result = SqlParser.Parse(sqlCommand.ToString());

      if (parentStatement != null)
        parentStatement.Normalize((SqlParser)result);

      return result as SqlParser;
    }

    /// <summary>
    /// Orders targets by ascending rank: ranks 2 and 5 compare as -3, so rank 2 comes first.
    /// </summary>
    public class TargetRankComparator : IComparer<IOperator>
    {
      public int Compare(IOperator s1, IOperator s2)
      {
        return (s1.GetTargetRank() - s2.GetTargetRank());
      }
    }
  }
}
