/*
 * Rewrites SELECT statements so that * and table.* entries in the select list become explicit
 * column references. There are two routes. RewriteParser and ExpandParser work from a catalog map
 * of table key to ColumnInfoCollection, either passed in or built with
 * BaseDataStatement.BuildColumnMap, and recurse through NormalizeInternal and PopulateColumns into
 * derived tables, nested joins, join chains, EXISTS and IN subqueries, and both sides of a UNION.
 * ExpandWildcards instead works from a result set's metadata, which CollectColumns splits into
 * per-table runs of columns. CheckNormalizeRequired gates both routes; when it finds nothing to
 * expand, the caller's parser is returned as it is.
 */
using System;
using EvdeFen.Sql;
using MelmeTro;

namespace Asn1Codec
{
	public sealed partial class AsteriskExpander
	{
		/// <summary>
		/// Catalog route with no prebuilt column map, so NormalizeInternal builds the map from
		/// p_hashCatalog when it reaches that step.
		/// </summary>
		public static EvdeFen.Sql.SqlParser RewriteParser(EvdeFen.Sql.SqlParser statement, BaseDataStatement p_hashCatalog)
		{
			return ExpandParser(statement, null, p_hashCatalog);
		}

		/// <summary>
		/// Metadata route: expands wildcards using the columns the executed result set reports
		/// rather than a catalog. Every clause other than the select list is carried over unchanged
		/// into a new SqlParser.
		/// </summary>
		public static EvdeFen.Sql.SqlParser ExpandWildcards(EvdeFen.Sql.SqlParser statement, EvdeFen.Sql.IResultSet resultSet)
		{
			if (statement.GetSelect() != null) {
				var wildcardColumns = new TypedList<EvdeFen.Sql.SqlColumn>();
				// Besides returning table key to metadata columns, this fills wildcardColumns with
				// the select list, where a bare * is already replaced by one table wildcard per
				// FROM and join table.
				var tableColumnMap = CollectColumns(statement.GetSelect(), resultSet, wildcardColumns);
				// The rewrite happens only for a plain SqlSelectStatement; a union or any
				// statement CheckNormalizeRequired rejects falls through to the unchanged return.
				if (statement.GetSelect() != null && CheckNormalizeRequired(statement.GetSelect()) && statement.GetSelect() is EvdeFen.Sql.SqlSelectStatement) {
					var select = (statement.GetSelect() as EvdeFen.Sql.SqlSelectStatement);
					var normalizedColumns = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn>();
					for (var j = 0; j < select.GetColumns().Size(); j++) {
						var selectColumn = select.GetColumns().Get(j);
						if (selectColumn is EvdeFen.Sql.SqlWildcardColumn) {
							var table = selectColumn.GetTable();
							if (table != null) {
								var tableKey = StringUtil.Rl(table.GetValidName());
								// A qualified wildcard whose key is not in the map adds no
								// columns, so it drops out of the rewritten select list.
								if (MelmeTro.includes.uiInputBox_rst.HasKey<System.Collections.Hashtable, object>((TypedHashtable<string, ColumnInfoCollection>)tableColumnMap, (string)(object)tableKey, 61, 2)) {
									var tableColumns = (tableColumnMap as TypedHashtable<string, ColumnInfoCollection>).Get2((string)(object)tableKey);
									for (var i = 0; i < ((ColumnInfoCollection) tableColumns).Count(); i++) {
										((EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn>) normalizedColumns).Add((EvdeFen.Sql.SqlColumn) new EvdeFen.Sql.SqlGeneralColumn((EvdeFen.Sql.SqlTable) table, ((ColumnInfoCollection) tableColumns).ColumnNameAt(i)));
									}
								}
							} else {
								// A bare * is expanded from the per-table wildcards CollectColumns
								// recorded, in select-list order, so the columns follow the order
								// of the FROM table and then its joins.
								var enumerator = wildcardColumns.GetTypedEnumerator();
								try {
									while (enumerator.MoveNext()) {
										var wildcardColumn = enumerator.Current;
										if (wildcardColumn is EvdeFen.Sql.SqlWildcardColumn) {
											if (wildcardColumn.GetTable() != null) {
												// Built with GetPathPart, the same call
												// CollectColumns uses for its map keys, so the
												// lookup on the next line matches those entries.
												var wildcardKey = MelmeTro.includes.infoModal_rst.GetPathPart<string>(wildcardColumn.GetTable().GetValidName(), 296, 287);
												var tableColumns = tableColumnMap.Get2((object) wildcardKey as string);
												if (tableColumns == null) {
													continue;
												}
												// The table is rebuilt from the first metadata
												// column so each generated column carries the
												// catalog, schema, table and alias the result set
												// reported; an empty collection leaves table
												// unchanged.
												if (tableColumns.Count() > 0) {
													var firstColumn = tableColumns.GetAt(0);
													table = new EvdeFen.Sql.SqlTable(firstColumn.GetCatalogName(), firstColumn.GetSchemaName(), firstColumn.GetTableName(), firstColumn.GetTableAlias());
												}
												for (var i = 0; i < tableColumns.Count(); i++) {
													normalizedColumns.Add((EvdeFen.Sql.SqlColumn) new EvdeFen.Sql.SqlGeneralColumn(table, tableColumns.ColumnNameAt(i)));
												}
											}
										}
									}
								}
								finally {
									if (enumerator != null) {
										((System.IDisposable) enumerator).Dispose();
									}
								}
							}
						} else {
							// Ordinary columns and expressions keep their place between the
							// expanded wildcards.
							normalizedColumns.Add(selectColumn);
						}
					}
					var parser = new EvdeFen.Sql.SqlParser(statement.GetOriginal(), (EvdeFen.Sql.SqlStatement) new EvdeFen.Sql.SqlSelectStatement(normalizedColumns, select.GetHavingClause(), select.GetCriteria(), select.GetOrderBy(), select.GetGroupBy(), select.GetEachGroupBy(), select.GetTables(), select.GetParameterList(), select.GetFromLast(), select.GetLimitExpr(), select.GetOffsetExpr(), select.IsDistinct(), select.GetDialectProcessor()), statement.GetStatementType());
					return parser;
				}
			}
			return statement;
		}

		/// <summary>
		/// preTableCols takes precedence; p_hashCatalog is used only when no map is given. The new
		/// parser keeps the original text and statement type.
		/// </summary>
		public static EvdeFen.Sql.SqlParser ExpandParser(EvdeFen.Sql.SqlParser statement, TypedHashtable<string, ColumnInfoCollection> preTableCols, BaseDataStatement p_hashCatalog) {
			if (statement.GetSelect() != null && CheckNormalizeRequired(statement.GetSelect()))
			{
				var sqlStatement = NormalizeInternal(statement.GetSelect(), preTableCols, p_hashCatalog);
				return new EvdeFen.Sql.SqlParser(statement.GetOriginal(), sqlStatement, statement.GetStatementType());
			}
			return statement;
		}

		/// <summary>
		/// True when this query uses *, or when its table chain or its criteria hold a subquery
		/// that does. The recursion ends at queries with no nested tables or subquery conditions.
		/// </summary>
		static bool CheckNormalizeRequired(EvdeFen.Sql.SqlQueryStatement queryStatement)
		{
			var asteriskQuery = false;
			if (queryStatement.IsAsteriskQuery())
			{
				asteriskQuery = true;
			}
			else
			{       
				asteriskQuery = IsNormalizeRequired(queryStatement.GetTable());
				if (!asteriskQuery)
					asteriskQuery = IsNormalizeRequired(queryStatement.GetCriteria());
			}
			return asteriskQuery;
		}

		static bool IsNormalizeRequired(EvdeFen.Sql.SqlTable stable)
		{
			bool normalizeRequired = false;
			if (stable != null) {
				// A derived table needs expanding if its inner query does, even when the outer
				// select list has no wildcard.
				if (stable.IsNestedQueryTable()) {
					normalizeRequired = CheckNormalizeRequired(stable.GetQuery());
				}
				if (!normalizeRequired) {
					var temp = stable;
					// Walks the join chain one table at a time and stops at the first joined table
					// that needs expanding.
					while (temp.HasJoin()) {
						var nextTable = temp.GetJoin().GetTable();
						normalizeRequired = IsNormalizeRequired(nextTable);
						if (normalizeRequired)
							break;
						temp = nextTable;
					}
				}
			}
			return normalizeRequired;
		}

		static bool IsNormalizeRequired(EvdeFen.Sql.SqlConditionNode sqlCriteria)
		{
			var normalizeRequired = false;
			// Only a criteria root that is itself EXISTS or IN (SELECT ...) is inspected; other
			// condition node types return false.
			if (sqlCriteria is EvdeFen.Sql.SqlConditionExists) {
				var conditionExists = (EvdeFen.Sql.SqlConditionExists) sqlCriteria;
				normalizeRequired = CheckNormalizeRequired(conditionExists.GetSubQuery());
			} else if (sqlCriteria is EvdeFen.Sql.SqlConditionInSelect) {
				var conditionInSelect = (EvdeFen.Sql.SqlConditionInSelect) sqlCriteria;
				normalizeRequired = CheckNormalizeRequired(conditionInSelect.GetRightQuery());
			}
			return normalizeRequired;
		}

		/// <summary>
		/// Returns a copy of table with any derived query and join chain rewritten. It also
		/// records, under a key made from each table's alias, the explicit columns a wildcard on
		/// that table expands to. tables holds the column lists, and schema keeps the keys in the
		/// order they were added.
		/// </summary>
		static EvdeFen.Sql.SqlTable PopulateColumns(EvdeFen.Sql.SqlTable table, TypedHashtable<string, ColumnInfoCollection> p_hashCatalog, BaseDataStatement dataStatement, TypedHashtable<string, EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn>> tables, TypedList<string> schema) {
			var temp = table;
			if (table.IsNestedQueryTable()) {
				var nestedSqlQuery = table.GetQuery();
				// The inner query is expanded first, so its column aliases are final before outer
				// columns are built from them.
				nestedSqlQuery = NormalizeInternal(nestedSqlQuery, p_hashCatalog, dataStatement);
				var nestedTableName = StringUtil.Rl(table.GetAlias());
				var nestedColumns = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn>();
				foreach(var sqlColumn in nestedSqlQuery.GetColumns()) {
					var columnTable = new EvdeFen.Sql.SqlTable(temp.GetAlias());
					// Each derived-table column is referenced as alias.columnAlias, the name the
					// outer query sees.
					nestedColumns.Add((EvdeFen.Sql.SqlColumn) new EvdeFen.Sql.SqlGeneralColumn(columnTable, sqlColumn.GetAlias()));
				}
				schema.Add(nestedTableName);
				tables.Put(nestedTableName, nestedColumns);
				temp = new EvdeFen.Sql.SqlTable(table.GetCatalog(), table.GetSchema(), table.GetName(), table.GetAlias(), table.GetJoin(), table.GetNestedJoin(), nestedSqlQuery, table.GetTableValueFunction());
			}
			else if (table.IsNestedJoinTable())
			{
				// The same tables and schema are passed down, so tables inside parentheses
				// register alongside the outer ones.
				var nestedJoin = PopulateColumns(table.GetNestedJoin(), p_hashCatalog, dataStatement, tables, schema);
				temp = new EvdeFen.Sql.SqlTable(table.GetCatalog(), table.GetSchema(), table.GetName(), table.GetAlias(), table.GetJoin(), nestedJoin, table.GetQuery(), table.GetTableValueFunction());
			}
			else {
				var tableName = StringUtil.Rl(table.GetName());
				// The map built here exists only in this call and the join recursion below; the
				// caller's p_hashCatalog stays null.
				if (null == p_hashCatalog) {
					if (dataStatement != null) {
						p_hashCatalog = dataStatement.BuildColumnMap();  
					}
				}
				if (p_hashCatalog != null && MelmeTro.includes.uiInputBox_rst.HasKey<System.Collections.Hashtable, object>(p_hashCatalog, tableName, 756, 715)) {
					var tableColumns = p_hashCatalog.Get2(tableName);
					var normalizedColumns = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn>();
					for (var i = 0; i < tableColumns.Count(); i++) {
						// Columns whose IsPseudoColumn extra info passes StringUtil.ru against
						// "true" are left out of the expansion.
						var isPseudo = tableColumns.GetKeyName(i, "IsPseudoColumn");
						if (StringUtil.ru(isPseudo, "true")) {
							continue;
						}
						// Qualifier choice: the InternalTableName extra info, or the collection's
						// table name when aR holds for it. It reverts to tableName unless ru
						// accepts it against tableName. A table alias overrides both.
						var actualTableName = tableColumns.GetKeyName(i, "InternalTableName");
						if (StringUtil.aR(actualTableName)) {
							actualTableName = tableColumns.TableNameAt(i);
						}
						if (!StringUtil.ru((string)actualTableName, (string)tableName)) {
							actualTableName = tableName;
						}
						if (table.HasAlias()) {
							actualTableName = table.GetAlias();
						}
						var columnTable = new EvdeFen.Sql.SqlTable(actualTableName);
						normalizedColumns.Add((EvdeFen.Sql.SqlColumn) new EvdeFen.Sql.SqlGeneralColumn(columnTable, tableColumns.ColumnNameAt(i)));
					}
					// Registered under the alias key, the same key NormalizeInternal looks up for
					// alias.*.
					schema.Add(StringUtil.Rl(table.GetAlias()));
					tables.Put(StringUtil.Rl(table.GetAlias()), normalizedColumns);
				}
			}
			if (table.HasJoin()) {
				var jointable = table.GetJoin();
				var nextTable = jointable.GetTable();
				// The joined table fills fresh maps so they can be merged below without replacing
				// keys this level already holds.
				var nextTables = new TypedHashtable<string, EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn>>();
				var nextSchema = new TypedList<string>();
				var updatedNextTable = PopulateColumns(nextTable, p_hashCatalog, dataStatement, nextTables, nextSchema);
				jointable = new EvdeFen.Sql.SqlJoin(jointable.GetJoinType(), updatedNextTable, jointable.GetCondition(), jointable.IsEach(), jointable.HasOuter());
				// Built from temp, not table, so a derived query or nested join rewritten above is
				// kept.
				temp = new EvdeFen.Sql.SqlTable(temp.GetCatalog(), temp.GetSchema(), temp.GetName(), temp.GetAlias(), jointable, temp.GetNestedJoin(), temp.GetQuery(), temp.GetTableValueFunction());
				if (nextTables.GetCount() > 0) {
					var keys = nextSchema.GetTypedEnumerator();
					try {
						while (keys.MoveNext()) {
							var key = keys.Current;
							var value = nextTables.Get2((string)(object) key);
							// Merged in nextSchema order; an existing key wins, so the first table
							// registered under a key supplies that wildcard's columns.
							if (!MelmeTro.includes.uiInputBox_rst.HasKey<System.Collections.Hashtable, object>(tables, (string)(object) key, 484, 475)) {
								tables.Put((object) key as string, value);
								schema.Add((object) key as string);
							}
						}
					}
					finally {
						if (keys != null) {
							((System.IDisposable) keys).Dispose();
						}
					}
				}
			}
			return temp;
		}

		/// <summary>
		/// Expands wildcards in a SELECT or UNION tree using the catalog map, recursing into
		/// tables, subquery criteria and union sides. p_hashCatalog2 is the fallback source used
		/// when no map is given.
		/// </summary>
		static EvdeFen.Sql.SqlQueryStatement NormalizeInternal(EvdeFen.Sql.SqlQueryStatement baseStatement, TypedHashtable<string, ColumnInfoCollection> p_hashCatalog, BaseDataStatement p_hashCatalog2) {
			if (baseStatement as EvdeFen.Sql.SqlSelectStatement != null && CheckNormalizeRequired(baseStatement)) {
				var sqlSelectStatement = (EvdeFen.Sql.SqlSelectStatement) baseStatement;
				var columns = sqlSelectStatement.GetColumns();
				var havingClause = sqlSelectStatement.GetHavingClause();
				var sqlCriteria = sqlSelectStatement.GetCriteria();
				var orderBy = sqlSelectStatement.GetOrderBy();
				var groupBy = sqlSelectStatement.GetGroupBy();
				var tables = sqlSelectStatement.GetTables();
				var parameterList = sqlSelectStatement.GetParameterList();
				var fromLast = sqlSelectStatement.GetFromLast();
				var limitExpr = sqlSelectStatement.GetLimitExpr();
				var offsetExpr = sqlSelectStatement.GetOffsetExpr();
				var normalizedColumns = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn>();
				var normalizedTables = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlTable>();
				var tableColumns = new TypedHashtable<string, EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn>>();
				var schema = new TypedList<string>();
				if (p_hashCatalog == null && p_hashCatalog2 != null) {
					p_hashCatalog = p_hashCatalog2.BuildColumnMap();  
				}
				// Without catalog data nothing can be expanded, so the statement is returned
				// unchanged rather than partly rewritten.
				if (p_hashCatalog == null || p_hashCatalog.GetCount() == 0) {
					return baseStatement;
				}
				// Populating every FROM table before reading the select list means tableColumns
				// and schema are complete when wildcards are resolved.
				foreach (var table in tables) {
					var result = PopulateColumns(table, p_hashCatalog, p_hashCatalog2, tableColumns, schema);
					normalizedTables.Add(result);
				}
				for (var i = 0; i < columns.Size(); i++) {
					var column = columns.Get(i);
					if (column is EvdeFen.Sql.SqlWildcardColumn) {
						var table = column.GetTable();
						if (table != null) {
							var tableName = StringUtil.Rl(table.GetAlias());
							if (!MelmeTro.includes.uiInputBox_rst.HasKey<System.Collections.Hashtable, object>(tableColumns, tableName, 906, 949)) {
								// When the written qualifier is not a registered key, the
								// statement resolves it to a table and that table's alias key is
								// tried instead.
								tableName = StringUtil.Rl(baseStatement.GetResolvedTable(tableName).GetAlias());
							}
							if (MelmeTro.includes.uiInputBox_rst.HasKey<System.Collections.Hashtable, object>(tableColumns, tableName, 197, 250)) {
								foreach (var remainColumn in tableColumns.Get2(tableName)) {
									normalizedColumns.Add(remainColumn);
								}
							}
						} else {
							// A bare * adds the columns of every registered table in schema order:
							// each FROM table, followed by its joins.
							if (tableColumns.GetCount() > 0) {
								var keys = schema.GetTypedEnumerator();
								try {
									while (keys.MoveNext()) {
										var key = keys.Current;
										var value = tableColumns.Get2((string)(object) key);
										foreach (var remainColumn in value) {
											normalizedColumns.Add(remainColumn);
										}
									}
								}
								finally {
									if (keys != null) {
										((System.IDisposable) keys).Dispose();
									}
								}
							}
						}
					} else {
						normalizedColumns.Add(column);
					}
				}
				// Only a root EXISTS or IN subquery is rewritten, matching what
				// IsNormalizeRequired checks.
				if (sqlCriteria as EvdeFen.Sql.SqlConditionExists != null) {
					var exists = (EvdeFen.Sql.SqlConditionExists) sqlCriteria;
					sqlCriteria = new EvdeFen.Sql.SqlConditionExists(NormalizeInternal(exists.GetSubQuery(), p_hashCatalog, p_hashCatalog2));
				} else if (sqlCriteria as EvdeFen.Sql.SqlConditionInSelect != null) {
					var inSelect = (EvdeFen.Sql.SqlConditionInSelect) sqlCriteria;
					sqlCriteria = new EvdeFen.Sql.SqlConditionInSelect(inSelect.GetLeft(), NormalizeInternal(inSelect.GetRightQuery(), p_hashCatalog, p_hashCatalog2), inSelect.IsAll(), inSelect.GetOperator());
				}
				EvdeFen.Sql.SqlStatement normalizedStatement = new EvdeFen.Sql.SqlSelectStatement(normalizedColumns, havingClause, sqlCriteria, orderBy, groupBy, sqlSelectStatement.GetEachGroupBy(), normalizedTables, parameterList, fromLast, limitExpr, offsetExpr, baseStatement.IsDistinct(), baseStatement.GetDialectProcessor());
				return (EvdeFen.Sql.SqlQueryStatement) normalizedStatement;
			} else if (baseStatement as EvdeFen.Sql.SqlSelectUnionStatement != null && CheckNormalizeRequired(baseStatement)) {
				var unionStatement = (EvdeFen.Sql.SqlSelectUnionStatement) baseStatement;
				var leftformalized = NormalizeInternal(unionStatement.GetLeft(), p_hashCatalog, p_hashCatalog2);
				var rightformalized = NormalizeInternal(unionStatement.GetRight(), p_hashCatalog, p_hashCatalog2);
				var updatePair = new EvdeFen.Sql.SqlSelectUnionStatement((EvdeFen.Sql.SqlQueryStatement) leftformalized, ((EvdeFen.Sql.SqlSelectUnionStatement) unionStatement).GetDialectProcessor());
				((EvdeFen.Sql.SqlSelectUnionStatement) updatePair).SetUnionType(((EvdeFen.Sql.SqlSelectUnionStatement) unionStatement).GetUnionType());
				((EvdeFen.Sql.SqlSelectUnionStatement) updatePair).SetRight((EvdeFen.Sql.SqlQueryStatement) (EvdeFen.Sql.SqlStatement) rightformalized);
				return (EvdeFen.Sql.SqlQueryStatement) updatePair;
			}
			return baseStatement;
		}

		/// <summary>
		/// Splits result-set metadata into consecutive runs, one per wildcard, keyed by table. A
		/// null statement or a query without * yields an empty map. wildcardColumns must be empty
		/// on entry, because its order must match the metadata columns one to one.
		/// </summary>
		public static TypedHashtable<string, ColumnInfoCollection> CollectColumns(EvdeFen.Sql.SqlQueryStatement statement, EvdeFen.Sql.IResultSet resultSet, TypedList<EvdeFen.Sql.SqlColumn> wildcardColumns) {
			var columns = new TypedHashtable<string, ColumnInfoCollection>();
			if (statement == null)
				return columns;
			if (statement.IsAsteriskQuery()) {
				foreach (var column in statement.GetColumns()) {
					if (column is EvdeFen.Sql.SqlWildcardColumn) {
						var wildcardColumn = (EvdeFen.Sql.SqlWildcardColumn) column;
						var table = wildcardColumn.GetTable();
						if (table == null) {
							// A bare * becomes a cloned wildcard for the FROM table and one for
							// each join, so later steps can walk the metadata table by table.
							wildcardColumns.Add(new EvdeFen.Sql.SqlWildcardColumn((EvdeFen.Sql.SqlTable) statement.GetTable().Clone()));
							if (statement.IsJoinQuery()) {
								foreach (var join in statement.GetJoins()) {
									wildcardColumns.Add(new EvdeFen.Sql.SqlWildcardColumn((EvdeFen.Sql.SqlTable) join.GetTable().Clone()));
								}
							}
						} else {
							wildcardColumns.Add(column);
						}
					} else {
						wildcardColumns.Add(column);
					}
				}
				// Example: for SELECT * FROM A JOIN B with metadata A.id, A.name, B.id, B.val, the
				// first wildcard takes A.id and A.name and stops at B.id (i=2). index becomes 2,
				// and the second wildcard takes B.id and B.val.
				var resultSetSchema = resultSet.GetMetadata();
				var index = 0;
				var enumerator = wildcardColumns.GetTypedEnumerator();
				try {
					while (enumerator.MoveNext()) {
						var column = enumerator.Current;
						if (column is EvdeFen.Sql.SqlWildcardColumn) {
							var columns2 = new ColumnInfoCollection();
							var table = (string) null;
							var useInternalTableName = false;
							int i;
							for (i = index; i < ((EvdeFen.Sql.ColumnInfo[]) resultSetSchema).Length; i++) {
								var resultSetColumn = ((EvdeFen.Sql.ColumnInfo[]) resultSetSchema)[i];
								var tableName = resultSetColumn.GetTableName();
								Object internalTableName = resultSetColumn.GetExtraInfo("InternalTableName");
								// A metadata column with neither a table name nor an
								// InternalTableName cannot be attributed to any table, so before
								// a run starts it is skipped and the run's start moves past it,
								// and once a run has started it ends the run.
								if (tableName == null && !(internalTableName as string != null)) {
									if (i > index) {
										break;
									}
									index += 1;
									continue;
								}
								// At the start of a run, a qualified wildcard must match the
								// column's table name or its InternalTableName, or the run ends
								// empty. The matching form is then used for the rest of the run.
								if (index == i) {
									if (column.GetTable() != null) {
										useInternalTableName = MatchTableName(column.GetTable().GetName(), (string) internalTableName);
										if (!StringUtil.ru(column.GetTable().GetName(), (string)(object) tableName) && !useInternalTableName) {
											break;
										}
									}
									table = (useInternalTableName == true ? internalTableName as string : tableName);
								} else {
									if (useInternalTableName) {
										tableName = (string) internalTableName;
									}
									// A change of table ends the run, and so does a column name
									// already in the run. The latter separates two back-to-back
									// runs of the same table, such as in a self-join.
									if (!MatchTableName(table, tableName)) {
										break;
									}
									columns2.ClearIndex();
									if (columns2.ContainsKey(((EvdeFen.Sql.ColumnInfo) resultSetColumn).GetColumnName()))
									{
										break;
									}
								}
								columns2.Add2(resultSetColumn);
							}
							// The run's table name is mapped through the statement to its valid
							// name before it becomes a key.
							var resolveTable = statement.GetResolvedTable(table);
							if (resolveTable != null)
								table = resolveTable.GetValidName();
							if (!StringUtil.aR(table)) {
								var tableKey = MelmeTro.includes.infoModal_rst.GetPathPart<string>(table, 210, 229); 
								// When two runs produce the same key, only the first is kept.
								if (!MelmeTro.includes.uiInputBox_rst.HasKey<System.Collections.Hashtable, object>(columns, (object) tableKey as string, 391, 440))
									columns.Put((string)(object) tableKey, columns2);
							}
							// The next wildcard starts at the column that ended this run.
							index = i;
						} else { 
							// A non-wildcard select item is taken to occupy exactly one metadata
							// column.
							index += 1;
						}
					}
				}
				finally {
					if (enumerator != null) {
						((System.IDisposable) enumerator).Dispose();
					}
				}
			}
			return columns;
		}

		/// <summary>
		/// A null name is passed to StringsEqual; otherwise both names are compared with the
		/// EqualsOrdinalIgnoreCase helper.
		/// </summary>
		static bool MatchTableName(string name, string internalName) {
			if (name == null) {
				return MelmeTro.unauth_rst.StringsEqual<string, string>(internalName, name, 198, 184);
			}
			return ByteConverter.EqualsOrdinalIgnoreCase(name, internalName);
		}

		public AsteriskExpander() {
		}
	}
}
