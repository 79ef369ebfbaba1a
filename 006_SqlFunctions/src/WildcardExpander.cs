/*
 * Rewrites SELECT statements so that bare `*` and qualified `t.*` entries become explicit column
 * lists, returning a new parser and leaving the original statement untouched. One path,
 * ExpandParser and ExpandParserQuery, works from table metadata, which is either passed in or
 * taken from the statement's table cache. ResolveQuery and ResolveTable recurse through nested
 * queries, nested joins, join chains, EXISTS and IN subqueries, and unions to collect each table's
 * columns under its lowercased alias. The other path, ExpandWildcardColumns, works from a result
 * set's column headers instead. There, BuildColumnMap matches each wildcard to a consecutive run
 * of headers from one table. The IsUnresolved checks decide whether any rewrite is needed; when
 * none is, the input parser is returned as is.
 */
using EvdeFen.Sql;
using System;

namespace SqlFunctions
{
  internal sealed class WildcardExpander
  {
    public static SqlParser ExpandParser(SqlParser _unresolvedParser, StatementBase _mdstate)
    {
      // Passing null metadata makes ResolveQuery and ResolveTable fall back to the table cache of
      // _mdstate.
      SqlParser _resolvedParser = WildcardExpander.ExpandParserQuery(_unresolvedParser, (TypedHashtable<string, ColumnInfoCollection>) null, _mdstate);
      return _resolvedParser;
    }

    public static SqlParser ExpandWildcardColumns(SqlParser _parser, IResultSet _resultsetState)
    {
      if (_parser.GetSelect() != null)
      {
        ExpressionList<SqlColumn> sqlColumnList = new ExpressionList<SqlColumn>();
        // BuildColumnMap fills sqlColumnList with the select list, where a bare `*` is replaced by
        // one qualified wildcard per table. It returns the lowercased table name mapped to that
        // table's result-set headers.
        TypedHashtable<string, ColumnInfoCollection> columnMetadata = WildcardExpander.BuildColumnMap(_parser.GetSelect(), _resultsetState, sqlColumnList);
        // Only a plain SELECT is rewritten here; a union or other query statement comes back
        // unchanged even if it contains a wildcard.
        if (_parser.GetSelect() != null && WildcardExpander.IsUnresolved(_parser.GetSelect()) && _parser.GetSelect() is SqlSelectStatement)
        {
          SqlSelectStatement select = (SqlSelectStatement) _parser.GetSelect();
          SqlCollection<SqlColumn> unresolvedColumns = select.GetColumns();
          SqlCollection<SqlColumn> resolvedColumns = new SqlCollection<SqlColumn>();
          for (int c = 0; c < unresolvedColumns.Size(); ++c)
          {
            SqlColumn column = unresolvedColumns.Get(c);
            if (column is SqlWildcardColumn)
            {
              SqlTable table = column.GetTable();
              if (table != null)
              {
                // A qualified wildcard whose lowercased table name has no entry in the map
                // contributes no columns and is dropped.
                string unresolvedTableName = Utilities.ToLowerInvariant(table.GetValidName());
                if (columnMetadata.ContainsKey(unresolvedTableName))
                {
                  ColumnInfoCollection resolvedColumnInfo = columnMetadata.Get(unresolvedTableName);
                  for (int ci = 0; ci < resolvedColumnInfo.Count(); ++ci)
                    resolvedColumns.Add((SqlColumn) new SqlGeneralColumn(table, resolvedColumnInfo.GetColumnNameAt(ci)));
                }
              }
              else
              {
                // A bare `*` expands through the qualified wildcards that BuildColumnMap put into
                // sqlColumnList. These follow the order of the main table and then each join, so
                // the columns come out table by table in that order.
                using (ItemEnumerator<SqlColumn> cursor = sqlColumnList.GetCursor())
                {
                  while (cursor.MoveNext())
                  {
                    SqlColumn wildcardColumn = cursor.Current;
                    if (wildcardColumn is SqlWildcardColumn && wildcardColumn.GetTable() != null)
                    {
                      string tableName = wildcardColumn.GetTable().GetValidName().ToLower();
                      // A qualified wildcard whose table has no map entry adds no columns.
                      ColumnInfoCollection infos = columnMetadata.Get(tableName);
                      if (infos == null)
                        continue;
                      if (infos.Count() > 0)
                      {
                        // The generated columns are qualified by a table rebuilt from the first
                        // header's catalog, schema, table name and alias, so they match the result
                        // set rather than the parsed text.
                        ColumnInfo info = ((SearchableList<ColumnInfo>) infos).GetAt(0);
                        table = new SqlTable(info.GetCatalogName(), info.GetSchemaName(), info.GetTableName(), info.GetTableAlias());
                      }
                      for (int ci = 0; ci < infos.Count(); ++ci)
                        resolvedColumns.Add((SqlColumn) new SqlGeneralColumn(table, infos.GetColumnNameAt(ci)));
                    }
                  }
                }
              }
            }
            else
              resolvedColumns.Add(column);
          }
          // Every clause except the column list is copied from the old select, and the original
          // SQL text and statement type are kept on the new parser.
          return new SqlParser(_parser.GetOriginal(), (SqlStatement) new SqlSelectStatement(resolvedColumns, select.GetHavingClause(), select.GetCriteria(), select.GetOrderBy(), select.GetGroupBy(), select.GetEachGroupBy(), select.GetTables(), select.GetParameterList(), select.GetFromLast(), select.GetLimitExpr(), select.GetOffsetExpr(), select.IsDistinct(), select.GetDialectProcessor()), _parser.GetStatementType());
        }
      }
      return _parser;
    }

    public static SqlParser ExpandParserQuery(SqlParser _parser, TypedHashtable<string, ColumnInfoCollection> _metadata, StatementBase _mdstate)
    {
      // Nothing is built when there is no select or nothing needs resolving; the same parser
      // instance is returned.
      if (_parser.GetSelect() != null && WildcardExpander.IsUnresolved(_parser.GetSelect()))
      {
        SqlQueryStatement select = WildcardExpander.ResolveQuery(_parser.GetSelect(), _metadata, _mdstate);
        return new SqlParser(_parser.GetOriginal(), (SqlStatement) select, _parser.GetStatementType());
      }
      return _parser;
    }

    private static bool IsUnresolved(SqlQueryStatement _query)
    {
      bool unresolved = false;
      // A query counts as unresolved if it contains an asterisk itself, or if its main table chain
      // or criteria holds an unresolved subquery. Only the root of the criteria is examined, so it
      // must itself be an EXISTS or IN (SELECT ...) node to be considered.
      if (_query.IsAsteriskQuery())
        unresolved = true;
      else if (!(unresolved = WildcardExpander.IsTableUnresolved(_query.GetTable())))
        unresolved = WildcardExpander.IsConditionUnresolved(_query.GetCriteria());
      return unresolved;
    }

    private static bool IsTableUnresolved(SqlTable _table)
    {
      bool unresolved = false;
      if (_table != null)
      {
        // A derived table is checked through its inner query; if that is already unresolved, the
        // join chain is not walked.
        if (_table.IsNestedQueryTable())
          unresolved = WildcardExpander.IsUnresolved(_table.GetQuery());
        if (!unresolved)
        {
          // Walks the join chain one link at a time, checking each joined table recursively and
          // stopping at the first unresolved one.
          while (_table.HasJoin())
          {
            SqlTable join = _table.GetJoin().GetTable();
            unresolved = WildcardExpander.IsTableUnresolved(join);
            if (unresolved)
              break;
            _table = join;
          }
        }
      }
      return unresolved;
    }

    private static bool IsConditionUnresolved(SqlConditionNode _node)
    {
      bool _bool = false;
      if (_node is SqlConditionExists)
      {
        SqlConditionExists exists = (SqlConditionExists) _node;
        _bool = WildcardExpander.IsUnresolved(exists.GetSubQuery());
      }
      else if (_node is SqlConditionInSelect)
      {
        SqlConditionInSelect inSel = (SqlConditionInSelect) _node;
        _bool = WildcardExpander.IsUnresolved(inSel.GetRightQuery());
      }
      return _bool;
    }

    /// <summary>
    /// Returns a rebuilt table and, as side effects, adds lowercased alias to column list entries
    /// to _columnMap and records those aliases in encounter order in _aliases. ResolveQuery later
    /// reads both maps to expand wildcards.
    /// </summary>
    private static SqlTable ResolveTable(SqlTable _table, TypedHashtable<string, ColumnInfoCollection> _metadata, StatementBase _mdstate, TypedHashtable<string, SqlCollection<SqlColumn>> _columnMap, ExpressionList<string> _aliases)
    {
      SqlTable _resultTable = _table;
      if (_table.IsNestedQueryTable())
      {
        SqlQueryStatement _nestedQuery = _table.GetQuery();
        SqlQueryStatement _resolvedNestedQuery = WildcardExpander.ResolveQuery(_nestedQuery, _metadata, _mdstate);
        // A derived table exposes its inner query's columns under the derived table's alias, each
        // named by the inner column's alias. For example, (SELECT a AS x FROM s) t yields the
        // column t.x.
        string _resolvedNestedQueryTableName = Utilities.ToLowerInvariant(_table.GetAlias());
        SqlCollection<SqlColumn> _nestedTableColumns = new SqlCollection<SqlColumn>();
        foreach (SqlColumn _nestedQueryColumn in _resolvedNestedQuery.GetColumns())
        {
          SqlTable _nqNestedTable = new SqlTable(_resultTable.GetAlias());
          _nestedTableColumns.Add((SqlColumn) new SqlGeneralColumn(_nqNestedTable, _nestedQueryColumn.GetAlias()));
        }
        _aliases.Add(_resolvedNestedQueryTableName);
        _columnMap.Replace(_resolvedNestedQueryTableName, _nestedTableColumns);
        _resultTable = new SqlTable(_table.GetCatalog(), _table.GetSchema(), _table.GetName(), _table.GetAlias(), _table.GetJoin(), _table.GetNestedJoin(), _resolvedNestedQuery, _table.GetTableValueFunction());
      }
      else if (_table.IsNestedJoinTable())
        _resultTable = new SqlTable(_table.GetCatalog(), _table.GetSchema(), _table.GetName(), _table.GetAlias(), _table.GetJoin(), WildcardExpander.ResolveTable(_table.GetNestedJoin(), _metadata, _mdstate, _columnMap, _aliases), _table.GetQuery(), _table.GetTableValueFunction());
      else
      {
        string _normalizedTableName = Utilities.ToLowerInvariant(_table.GetName());
        // This is the same fallback to the table cache that ResolveQuery makes, so ResolveTable
        // also works when it is called with null metadata.
        if (null == _metadata && _mdstate != null)
          _metadata = _mdstate.GetTableCache();
        if (_metadata != null && _metadata.ContainsKey(_normalizedTableName))
        {
          ColumnInfoCollection _tableMetadata = _metadata.Get(_normalizedTableName);
          SqlCollection<SqlColumn> _tableColumns = new SqlCollection<SqlColumn>();
          // Each column's qualifier ends up as the table alias if there is one. Otherwise it is
          // the metadata table name when that equals the queried name ignoring case, or else the
          // lowercased queried name.
          for (int c = 0; c < _tableMetadata.Count(); ++c)
          {
            string _columnTableName = _tableMetadata.GetColumnName3(c, "InternalTableName");
            // Pseudo columns flagged in the metadata are never produced by wildcard expansion.
            if (Utilities.EqualsIgnoreCase(_tableMetadata.GetColumnName3(c, "IsPseudoColumn"), "true"))
              continue;
            if (Utilities.IsNullOrEmpty(_columnTableName))
              _columnTableName = _tableMetadata.GetTableNameAt(c);
            if (!Utilities.EqualsIgnoreCase(_columnTableName, _normalizedTableName))
              _columnTableName = _normalizedTableName;
            if (_table.HasAlias())
              _columnTableName = _table.GetAlias();
            SqlTable _columnTable = new SqlTable(_columnTableName);
            SqlGeneralColumn column = new SqlGeneralColumn(_columnTable, _tableMetadata.GetColumnNameAt(c));
            _tableColumns.Add((SqlColumn) column);
          }
          // The table's columns are keyed by its lowercased alias, which is the name that
          // qualified wildcards are looked up by in ResolveQuery.
          _aliases.Add(Utilities.ToLowerInvariant(_table.GetAlias()));
          _columnMap.Replace(Utilities.ToLowerInvariant(_table.GetAlias()), _tableColumns);
        }
      }
      // The joined table is resolved into its own fresh map. Its aliases are then merged into the
      // caller's map only when not already present, so the first table seen with a given alias
      // keeps it and the order runs from left to right.
      if (_table.HasJoin())
      {
        SqlJoin join1 = _table.GetJoin();
        SqlTable _joinTable = join1.GetTable();
        TypedHashtable<string, SqlCollection<SqlColumn>> _joinTableColumnMap = new TypedHashtable<string, SqlCollection<SqlColumn>>();
        ExpressionList<string> _joinTableAliases = new ExpressionList<string>();
        SqlTable _joinResolvedTable = WildcardExpander.ResolveTable(_joinTable, _metadata, _mdstate, _joinTableColumnMap, _joinTableAliases);
        SqlJoin join2 = new SqlJoin(join1.GetJoinType(), _joinResolvedTable, join1.GetCondition(), join1.IsEach(), join1.HasOuter());
        // Rebuilt from _resultTable rather than _table, so the resolved nested query or nested
        // join produced above is kept alongside the new join.
        _resultTable = new SqlTable(_resultTable.GetCatalog(), _resultTable.GetSchema(), _resultTable.GetName(), _resultTable.GetAlias(), join2, _resultTable.GetNestedJoin(), _resultTable.GetQuery(), _resultTable.GetTableValueFunction());
        if (_joinTableColumnMap.Size() > 0)
        {
          using (ItemEnumerator<string> cursor = _joinTableAliases.GetCursor())
          {
            while (cursor.MoveNext())
            {
              string _joinTableAlias = cursor.Current;
              SqlCollection<SqlColumn> _joinTableAliasColumns = _joinTableColumnMap.Get(_joinTableAlias);
              if (!_columnMap.ContainsKey(_joinTableAlias))
              {
                _columnMap.Replace(_joinTableAlias, _joinTableAliasColumns);
                _aliases.Add(_joinTableAlias);
              }
            }
          }
        }
      }
      return _resultTable;
    }

    /// <summary>
    /// For a SELECT, all FROM tables are resolved first so that the column map is complete, and
    /// then each select-list wildcard is replaced in place. Non-wildcard columns keep their
    /// position.
    /// </summary>
    private static SqlQueryStatement ResolveQuery(SqlQueryStatement _query, TypedHashtable<string, ColumnInfoCollection> _metadata, StatementBase _mdstate)
    {
      if (_query is SqlSelectStatement && WildcardExpander.IsUnresolved(_query))
      {
        SqlSelectStatement _select = (SqlSelectStatement) _query;
        SqlCollection<SqlColumn> _columns = _select.GetColumns();
        SqlConditionNode _having = _select.GetHavingClause();
        SqlConditionNode _condition = _select.GetCriteria();
        SqlCollection<SqlOrderSpec> _orderBy = _select.GetOrderBy();
        SqlCollection<SqlExpression> _groupBy = _select.GetGroupBy();
        SqlCollection<SqlTable> _tables = _select.GetTables();
        SqlCollection<SqlValueExpression> _parameters = _select.GetParameterList();
        bool _fromLast = _select.GetFromLast();
        SqlExpression _limit = _select.GetLimitExpr();
        SqlExpression _offset = _select.GetOffsetExpr();
        SqlCollection<SqlColumn> _resolvedColumns = new SqlCollection<SqlColumn>();
        SqlCollection<SqlTable> _resolvedTables = new SqlCollection<SqlTable>();
        TypedHashtable<string, SqlCollection<SqlColumn>> _columnMap = new TypedHashtable<string, SqlCollection<SqlColumn>>();
        ExpressionList<string> _aliases = new ExpressionList<string>();
        if (_metadata == null && _mdstate != null)
          _metadata = _mdstate.GetTableCache();
        // Without usable metadata the query is returned unchanged. This also applies to recursive
        // calls on subqueries and union sides.
        if (_metadata == null || _metadata.Size() <= 0)
          return _query;
        foreach (SqlTable _subTable in _tables)
        {
          SqlTable _resolvedTable = WildcardExpander.ResolveTable(_subTable, _metadata, _mdstate, _columnMap, _aliases);
          _resolvedTables.Add(_resolvedTable);
        }
        for (int c = 0; c < _columns.Size(); ++c)
        {
          SqlColumn _column = _columns.Get(c);
          if (_column is SqlWildcardColumn)
          {
            SqlTable _wildcardTable = _column.GetTable();
            if (_wildcardTable != null)
            {
              string _wildcardTableName = Utilities.ToLowerInvariant(_wildcardTable.GetAlias());
              // If the wildcard's alias is not a key, the query's resolved table for that name
              // supplies the alias to try instead.
              if (!_columnMap.ContainsKey(_wildcardTableName))
                _wildcardTableName = Utilities.ToLowerInvariant(_query.GetResolvedTable(_wildcardTableName).GetAlias());
              // A qualified wildcard whose table never made it into the map produces no columns.
              if (_columnMap.ContainsKey(_wildcardTableName))
              {
                SqlCollection<SqlColumn> _wildcardTableColumns = _columnMap.Get(_wildcardTableName);
                foreach (SqlColumn _wildcardTableColumn in _wildcardTableColumns)
                  _resolvedColumns.Add(_wildcardTableColumn);
              }
            }
            else if (_columnMap.Size() > 0)
            {
              // A bare `*` expands to every collected table's columns in _aliases order: main
              // tables first, then joined tables. If no table was collected, the `*` is dropped.
              using (ItemEnumerator<string> cursor = _aliases.GetCursor())
              {
                while (cursor.MoveNext())
                {
                  string _alias = cursor.Current;
                  string _wildcardTableName = _alias;
                  SqlCollection<SqlColumn> _wildcardTableColumns = _columnMap.Get(_wildcardTableName);
                  foreach (SqlColumn _wildcardTableColumn in _wildcardTableColumns)
                    _resolvedColumns.Add(_wildcardTableColumn);
                }
              }
            }
          }
          else
            _resolvedColumns.Add(_column);
        }
        // Only a root EXISTS or IN-subquery condition gets its subquery resolved; any other
        // criteria tree is carried over as is.
        if (_condition is SqlConditionExists)
        {
          SqlConditionExists exists = (SqlConditionExists) _condition;
          _condition = (SqlConditionNode) new SqlConditionExists(WildcardExpander.ResolveQuery(exists.GetSubQuery(), _metadata, _mdstate));
        }
        else if (_condition is SqlConditionInSelect)
        {
          SqlConditionInSelect inSel = (SqlConditionInSelect) _condition;
          _condition = (SqlConditionNode) new SqlConditionInSelect(inSel.GetLeft(), WildcardExpander.ResolveQuery(inSel.GetRightQuery(), _metadata, _mdstate), inSel.IsAll(), inSel.GetOperator());
        }
        // Having, grouping, ordering, parameters, limit, offset and the distinct flag are copied
        // unchanged into the new statement.
        return (SqlQueryStatement) new SqlSelectStatement(_resolvedColumns, _having, _condition, _orderBy, _groupBy, _select.GetEachGroupBy(), _resolvedTables, _parameters, _fromLast, _limit, _offset, _query.IsDistinct(), _query.GetDialectProcessor());
      }
      // Both sides of a union are resolved independently, and the result is reassembled with the
      // original union type.
      if (_query is SqlSelectUnionStatement && WildcardExpander.IsUnresolved(_query))
      {
        SqlSelectUnionStatement union = (SqlSelectUnionStatement) _query;
        SqlQueryStatement left = WildcardExpander.ResolveQuery(union.GetLeft(), _metadata, _mdstate);
        SqlQueryStatement right = WildcardExpander.ResolveQuery(union.GetRight(), _metadata, _mdstate);
        SqlSelectUnionStatement resolvedUnion = new SqlSelectUnionStatement(left, union.GetDialectProcessor());
        resolvedUnion.SetUnionType(union.GetUnionType());
        resolvedUnion.SetRight(right);
        return (SqlQueryStatement) resolvedUnion;
      }
      return _query;
    }

    /// <summary>
    /// Pairs select-list entries with result-set headers by position. Each non-wildcard entry
    /// consumes one header, and each wildcard consumes a run of consecutive headers from one table.
    /// An empty map comes back for a null query or one without an asterisk.
    /// </summary>
    public static TypedHashtable<string, ColumnInfoCollection> BuildColumnMap(SqlQueryStatement _query, IResultSet _resultset, ExpressionList<SqlColumn> _resolvedColumnIn)
    {
      TypedHashtable<string, ColumnInfoCollection> unresolved = new TypedHashtable<string, ColumnInfoCollection>();
      if (_query == null)
        return unresolved;
      if (!_query.IsAsteriskQuery())
        return unresolved;
      // This is the index of the first header not yet taken by an earlier select-list entry.
      int iNextColumn = 0;
      ColumnInfo[] columnHeaders = _resultset.GetMetadata();
      foreach (SqlColumn column1 in _query.GetColumns())
      {
        if (column1 is SqlWildcardColumn)
        {
          SqlWildcardColumn wildcardColumn = (SqlWildcardColumn) column1;
          if (wildcardColumn.GetTable() == null)
          {
            // A bare `*` becomes one wildcard per table: a clone of the main table, then a clone
            // of each join's table in join order.
            _resolvedColumnIn.Add((SqlColumn) new SqlWildcardColumn((SqlTable) _query.GetTable().Clone()));
            if (_query.IsJoinQuery())
            {
              foreach (SqlJoin join in _query.GetJoins())
                _resolvedColumnIn.Add((SqlColumn) new SqlWildcardColumn((SqlTable) join.GetTable().Clone()));
            }
          }
          else
            _resolvedColumnIn.Add(column1);
        }
        else
          _resolvedColumnIn.Add(column1);
      }
      using (ItemEnumerator<SqlColumn> cursor = _resolvedColumnIn.GetCursor())
      {
        while (cursor.MoveNext())
        {
          SqlColumn column2 = cursor.Current;
          if (column2 is SqlWildcardColumn)
          {
            ColumnInfoCollection tableColumns = new ColumnInfoCollection();
            string currentTableName = (string) null;
            int colIdx = iNextColumn;
            bool isResolvedTableAlias = false;
            // Example with headers id(t1), name(t1), expr(no table), id(t2) and wildcards t1.*,
            // t2.*. The first run takes indexes 0 and 1 and stops at 2, leaving iNextColumn at 2.
            // The second run skips 2, moving iNextColumn to 3, and takes 3.
            while (colIdx < columnHeaders.Length)
            {
              ColumnInfo columnHeader = columnHeaders[colIdx];
              string columnTableName = columnHeader.GetTableName();
              string columnInternalTableName = columnHeader.GetExtraInfo("InternalTableName");
              // Headers without a table name, such as expressions, are skipped before a run starts
              // and end the run once it has started.
              if (columnTableName == null && columnInternalTableName == null)
              {
                if (colIdx > iNextColumn)
                  break;
                ++iNextColumn;
              }
              else
              {
                if (colIdx == iNextColumn)
                {
                  // The run's first header must belong to the wildcard's table by either its table
                  // name or its internal table name. Otherwise the run is empty and
                  // currentTableName stays null.
                  if (column2.GetTable() != null)
                  {
                    isResolvedTableAlias = WildcardExpander.NamesMatch(column2.GetTable().GetName(), columnInternalTableName);
                    if (!(Utilities.EqualsIgnoreCase(column2.GetTable().GetName(), columnTableName) || isResolvedTableAlias))
                      break;
                  }
                  currentTableName = isResolvedTableAlias ? columnInternalTableName : columnTableName;
                }
                else
                {
                  // Once the first header matched through its internal table name, later headers
                  // are compared by their internal name as well.
                  if (isResolvedTableAlias)
                    columnTableName = columnInternalTableName;
                  if (!WildcardExpander.NamesMatch(currentTableName, columnTableName))
                    break;
                  tableColumns.ClearIndex();
                  // A repeated column name ends the run, so two wildcards over the same table, as
                  // in a self-join, split the headers at the duplicate.
                  if (tableColumns.Contains(columnHeader.GetColumnName()))
                    break;
                }
                tableColumns.Add(columnHeader);
              }
              ++colIdx;
            }
            // The run's table name is replaced by the valid name of the matching query table, when
            // one is found, before being lowercased as the map key.
            SqlTable wildcardTable = _query.GetResolvedTable(currentTableName);
            if (wildcardTable != null)
              currentTableName = wildcardTable.GetValidName();
            if (!Utilities.IsNullOrEmpty(currentTableName))
            {
              string lowerCaseTableName = currentTableName.ToLower();
              // Only the first run for a given name is stored; a later run with the same name is
              // discarded but still advances iNextColumn.
              if (!unresolved.ContainsKey(lowerCaseTableName))
                unresolved.Replace(lowerCaseTableName, tableColumns);
            }
            iNextColumn = colIdx;
          }
          else
            ++iNextColumn;
        }
      }
      return unresolved;
    }

    private static bool NamesMatch(string c, string e)
    {
      // Compares case-insensitively when c is non-null. When c is null, the result is true only if
      // e is also null.
      bool _bool;
      if (c != null)
        _bool = StringUtil.EqualsIgnoreCase(c, e);
      else
        _bool = e == c;
      return _bool;
    }
  }
}
