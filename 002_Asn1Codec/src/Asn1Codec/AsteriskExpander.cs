using System;
using EvdeFen.Sql;
using MelmeTro;

namespace Asn1Codec
{
	public sealed partial class AsteriskExpander
	{
		/// <summary>
		/// Rewrites using catalog metadata; passing null for the prepared map makes the data
		/// statement build it when needed.
		/// </summary>
		public static EvdeFen.Sql.SqlParser RewriteParser(EvdeFen.Sql.SqlParser statement, BaseDataStatement p_hashCatalog)
		{
			var sqlStatement = ExpandParser(statement, null, p_hashCatalog);
			return (EvdeFen.Sql.SqlParser) sqlStatement;
		}

		/// <summary>
		/// Rewrites using the column metadata of an already executed result set, so the expanded
		/// columns follow the order the result actually returned.
		/// </summary>
		public static EvdeFen.Sql.SqlParser ExpandWildcards(EvdeFen.Sql.SqlParser statement, EvdeFen.Sql.IResultSet resultSet)
		{
			if (statement.GetSelect() != null) {
				var wildcardColumns = new TypedList<EvdeFen.Sql.SqlColumn>();
				var tableColumnMap = CollectColumns(statement.GetSelect(), resultSet, wildcardColumns);
				if (statement.GetSelect() != null && CheckNormalizeRequired(statement.GetSelect()) && statement.GetSelect() is EvdeFen.Sql.SqlSelectStatement) {
					var select = (EvdeFen.Sql.SqlSelectStatement) (statement.GetSelect() as EvdeFen.Sql.SqlQueryStatement as EvdeFen.Sql.SqlSelectStatement);
					var normalizedColumns = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn>();
					for (var j = 0; j < ((EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn>)select.GetColumns()).Size(); j++) {
						var selectColumn = select.GetColumns().Get(j);
						if (selectColumn as EvdeFen.Sql.SqlColumn is EvdeFen.Sql.SqlWildcardColumn) {
							var table = ((EvdeFen.Sql.SqlColumn)selectColumn).GetTable();
							if (table as EvdeFen.Sql.SqlTable != null) {
								var tableKey = StringUtil.Rl(((EvdeFen.Sql.SqlTable)table).GetValidName());
								// A qualified wildcard whose table got no metadata run is dropped
								// from the select list rather than left as an asterisk.
								if (MelmeTro.includes.uiInputBox_rst.HasKey<System.Collections.Hashtable, object>((TypedHashtable<string, ColumnInfoCollection>)tableColumnMap, (string)(object)tableKey, 61, 2)) {
									var tableColumns = (tableColumnMap as TypedHashtable<string, ColumnInfoCollection>).Get2((string)(object)tableKey);
									for (var i = 0; i < ((ColumnInfoCollection) tableColumns).Count(); i++) {
										((EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn>) normalizedColumns).Add((EvdeFen.Sql.SqlColumn) new EvdeFen.Sql.SqlGeneralColumn((EvdeFen.Sql.SqlTable) table, ((ColumnInfoCollection) tableColumns).ColumnNameAt(i)));
									}
								}
							} else {
								// An unqualified asterisk is replaced by the columns of every
								// table collected from the wildcard list.
								var enumerator = ((TypedList<EvdeFen.Sql.SqlColumn>)wildcardColumns).GetTypedEnumerator();
								try {
									while (((TypedEnumerator<EvdeFen.Sql.SqlColumn>) enumerator).MoveNext()) {
										var wildcardColumn = ((TypedEnumerator<EvdeFen.Sql.SqlColumn>) enumerator).Current;
										if (wildcardColumn as EvdeFen.Sql.SqlColumn is EvdeFen.Sql.SqlWildcardColumn) {
											if (((EvdeFen.Sql.SqlColumn) wildcardColumn).GetTable() != null) {
												var wildcardKey = MelmeTro.includes.infoModal_rst.GetPathPart<string>(((EvdeFen.Sql.SqlColumn) wildcardColumn).GetTable().GetValidName(), 296, 287);
												var tableColumns = (tableColumnMap as TypedHashtable<string, ColumnInfoCollection>).Get2((object) wildcardKey as string);
												if (tableColumns == null) {
													continue;
												}
												// The qualifier is rebuilt from the first column's
												// catalog, schema, table and alias metadata, so a
												// table with no columns keeps the wildcard's own
												// qualifier.
												if (((ColumnInfoCollection) tableColumns).Count() > 0) {
													var firstColumn = (EvdeFen.Sql.ColumnInfo) ((ColumnInfoCollection) tableColumns).GetAt(0);
													table = new EvdeFen.Sql.SqlTable(firstColumn.GetCatalogName(), firstColumn.GetSchemaName(), firstColumn.GetTableName(), firstColumn.GetTableAlias());
												}
												for (var i = 0; i < ((ColumnInfoCollection) tableColumns).Count(); i++) {
													((EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn>) normalizedColumns).Add((EvdeFen.Sql.SqlColumn) new EvdeFen.Sql.SqlGeneralColumn((EvdeFen.Sql.SqlTable) table, ((ColumnInfoCollection) tableColumns).ColumnNameAt(i)));
												}
											}
										}
									}
								}
								finally {
									if (enumerator as TypedEnumerator<EvdeFen.Sql.SqlColumn> != null) {
										((System.IDisposable) (enumerator as TypedEnumerator<EvdeFen.Sql.SqlColumn>)).Dispose();
									}
								}
							}
						} else {
							((EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn>) normalizedColumns).Add(selectColumn as EvdeFen.Sql.SqlColumn);
						}
					}
					// All clauses other than the column list are carried over unchanged from the
					// original select.
					var parser = new EvdeFen.Sql.SqlParser(statement.GetOriginal(), (EvdeFen.Sql.SqlStatement) new EvdeFen.Sql.SqlSelectStatement((EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn>) normalizedColumns, ((EvdeFen.Sql.SqlSelectStatement) select).GetHavingClause(), ((EvdeFen.Sql.SqlSelectStatement) select).GetCriteria(), ((EvdeFen.Sql.SqlSelectStatement) select).GetOrderBy(), (select as EvdeFen.Sql.SqlSelectStatement).GetGroupBy(), (select as EvdeFen.Sql.SqlSelectStatement).GetEachGroupBy(), (select as EvdeFen.Sql.SqlSelectStatement).GetTables(), ((EvdeFen.Sql.SqlSelectStatement) select).GetParameterList(), (select as EvdeFen.Sql.SqlSelectStatement).GetFromLast(), ((EvdeFen.Sql.SqlSelectStatement) select).GetLimitExpr(), ((EvdeFen.Sql.SqlSelectStatement) select).GetOffsetExpr(), (select as EvdeFen.Sql.SqlSelectStatement).IsDistinct(), (select as EvdeFen.Sql.SqlSelectStatement).GetDialectProcessor()), statement.GetStatementType());
					return (EvdeFen.Sql.SqlParser) parser;
				}
			}
			return statement;
		}

		public static EvdeFen.Sql.SqlParser ExpandParser(EvdeFen.Sql.SqlParser statement, TypedHashtable<string, ColumnInfoCollection> preTableCols, BaseDataStatement p_hashCatalog) {
			if (statement.GetSelect() != null && CheckNormalizeRequired(statement.GetSelect()))
			{
				var sqlStatement = NormalizeInternal(statement.GetSelect(), preTableCols, p_hashCatalog);
				return new EvdeFen.Sql.SqlParser(statement.GetOriginal(), (EvdeFen.Sql.SqlQueryStatement) sqlStatement, statement.GetStatementType());
			}
			return statement;
		}

		static bool CheckNormalizeRequired(EvdeFen.Sql.SqlQueryStatement queryStatement)
		{
			var asteriskQuery = false;
			if (queryStatement.IsAsteriskQuery())
			{
				asteriskQuery = true;
			}
			else
			{       
				// A query that has no asterisk of its own may still need rewriting when a nested
				// table, a joined table, or an EXISTS or IN subquery in its criteria uses one.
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
				if (stable.IsNestedQueryTable()) {
					normalizeRequired = CheckNormalizeRequired(stable.GetQuery());
				}
				if (!normalizeRequired) {
					var temp = stable;
					// Walks the whole join chain; the first table that needs rewriting ends the
					// search.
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
			// Only a top-level EXISTS or IN-select condition is inspected; subqueries inside other
			// condition shapes are not searched.
			if (sqlCriteria is EvdeFen.Sql.SqlConditionExists) {
				var conditionExists = (EvdeFen.Sql.SqlConditionExists) sqlCriteria;
				normalizeRequired = CheckNormalizeRequired(((EvdeFen.Sql.SqlConditionExists) conditionExists).GetSubQuery());
			} else if (sqlCriteria is EvdeFen.Sql.SqlConditionInSelect) {
				var conditionInSelect = (EvdeFen.Sql.SqlConditionInSelect) sqlCriteria;
				normalizeRequired = CheckNormalizeRequired(((EvdeFen.Sql.SqlConditionInSelect) conditionInSelect).GetRightQuery());
			}
			return normalizeRequired;
		}

		static EvdeFen.Sql.SqlTable PopulateColumns(EvdeFen.Sql.SqlTable table, TypedHashtable<string, ColumnInfoCollection> p_hashCatalog, BaseDataStatement dataStatement, TypedHashtable<string, EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn>> tables, TypedList<string> schema) {
			var temp = table;
			if (table.IsNestedQueryTable()) {
				var nestedSqlQuery = table.GetQuery();
				nestedSqlQuery = NormalizeInternal((EvdeFen.Sql.SqlQueryStatement) nestedSqlQuery, p_hashCatalog, dataStatement);
				var nestedTableName = StringUtil.Rl(table.GetAlias());
				var nestedColumns = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn>();
				foreach(var sqlColumn in ((EvdeFen.Sql.SqlQueryStatement) nestedSqlQuery).GetColumns()) {
					// Columns of a derived table are re-qualified with the derived table's alias
					// and named by each inner column's alias, because the inner table names are
					// not visible outside the subquery.
					var columnTable = new EvdeFen.Sql.SqlTable(((EvdeFen.Sql.SqlTable) temp).GetAlias());
					nestedColumns.Add((EvdeFen.Sql.SqlColumn) new EvdeFen.Sql.SqlGeneralColumn((EvdeFen.Sql.SqlTable) columnTable, ((EvdeFen.Sql.SqlColumn) sqlColumn).GetAlias()));
				}
				schema.Add((string)nestedTableName);
				tables.Put((string)nestedTableName, nestedColumns);
				temp = new EvdeFen.Sql.SqlTable(table.GetCatalog(), table.GetSchema(), table.GetName(), table.GetAlias(), table.GetJoin(), table.GetNestedJoin(), (EvdeFen.Sql.SqlQueryStatement) nestedSqlQuery, ((EvdeFen.Sql.SqlTable) table).GetTableValueFunction());
			}
			else if (table.IsNestedJoinTable())
			{
				var nestedJoin = PopulateColumns(table.GetNestedJoin(), p_hashCatalog, dataStatement, tables, schema);
				temp = new EvdeFen.Sql.SqlTable(table.GetCatalog(), table.GetSchema(), table.GetName(), table.GetAlias(), table.GetJoin(), nestedJoin, table.GetQuery(), ((EvdeFen.Sql.SqlTable) table).GetTableValueFunction());
			}
			else {
				var tableName = StringUtil.Rl(table.GetName());
				// The catalog map is built lazily, at most once per call; a rebuilt map is passed
				// on into the join recursion below.
				if (null == p_hashCatalog) {
					if (dataStatement != null) {
						p_hashCatalog = dataStatement.BuildColumnMap();  
					}
				}
				if (p_hashCatalog != null && MelmeTro.includes.uiInputBox_rst.HasKey<System.Collections.Hashtable, object>(p_hashCatalog, (string)tableName, 756, 715)) {
					var tableColumns = p_hashCatalog.Get2((string)tableName);
					var normalizedColumns = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn>();
					for (var i = 0; i < ((ColumnInfoCollection) tableColumns).Count(); i++) {
						// Pseudo columns never appear in the expansion of an asterisk.
						var isPseudo = ((ColumnInfoCollection) tableColumns).GetKeyName(i, "IsPseudoColumn");
						if (StringUtil.ru(isPseudo, "true")) {
							continue;
						}
						var actualTableName = ((ColumnInfoCollection) tableColumns).GetKeyName(i, "InternalTableName");
						if (StringUtil.aR(actualTableName as string)) {
							actualTableName = ((ColumnInfoCollection) tableColumns).TableNameAt(i);
						}
						// Unless the per-column table name equals the table being expanded, the
						// name as written in the query is used.
						if (!StringUtil.ru((string)actualTableName, (string)tableName)) {
							actualTableName = tableName;
						}
						// An alias always takes precedence, so the expanded columns use the same
						// qualifier the rest of the query uses.
						if (table.HasAlias()) {
							actualTableName = table.GetAlias();
						}
						var columnTable = new EvdeFen.Sql.SqlTable((string)actualTableName);
						normalizedColumns.Add((EvdeFen.Sql.SqlColumn) new EvdeFen.Sql.SqlGeneralColumn((EvdeFen.Sql.SqlTable) columnTable, ((ColumnInfoCollection)tableColumns).ColumnNameAt(i)));
					}
					// schema records the order in which tables were added, so that an unqualified
					// asterisk expands tables in FROM and join order; the hashtable alone would
					// not keep that order.
					schema.Add((string) StringUtil.Rl(table.GetAlias()));
					tables.Put((string) StringUtil.Rl(table.GetAlias()), normalizedColumns);
				}
			}
			if (table.HasJoin()) {
				var jointable = table.GetJoin();
				var nextTable = ((EvdeFen.Sql.SqlJoin) jointable).GetTable();
				// The joined table is filled into fresh collections and merged afterwards, so an
				// entry already present for a key is never overwritten by a later join.
				var nextTables = new TypedHashtable<string, EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn>>();
				var nextSchema = new TypedList<string>();
				var updatedNextTable = (EvdeFen.Sql.SqlTable) PopulateColumns((EvdeFen.Sql.SqlTable) nextTable, p_hashCatalog, dataStatement, (TypedHashtable<string, EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn>>) nextTables, nextSchema as TypedList<string>);
				jointable = new EvdeFen.Sql.SqlJoin(((EvdeFen.Sql.SqlJoin) jointable).GetJoinType(), (EvdeFen.Sql.SqlTable) updatedNextTable, ((EvdeFen.Sql.SqlJoin) jointable).GetCondition(), ((EvdeFen.Sql.SqlJoin) jointable).IsEach(), ((EvdeFen.Sql.SqlJoin) jointable).HasOuter());
				temp = new EvdeFen.Sql.SqlTable(((EvdeFen.Sql.SqlTable) temp).GetCatalog(), temp.GetSchema(), ((EvdeFen.Sql.SqlTable) temp).GetName(), temp.GetAlias(), (EvdeFen.Sql.SqlJoin) jointable, temp.GetNestedJoin(), temp.GetQuery(), ((EvdeFen.Sql.SqlTable) temp).GetTableValueFunction());
				if (nextTables.GetCount() > 0) {
					var keys = (nextSchema as TypedList<string>).GetTypedEnumerator();
					try {
						while (((TypedEnumerator<string>) keys).MoveNext()) {
							var key = ((TypedEnumerator<string>) keys).Current;
							var value = ((TypedHashtable<string, EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn>>) nextTables).Get2((string)(object) key);
							if (!MelmeTro.includes.uiInputBox_rst.HasKey<System.Collections.Hashtable, object>(tables, (string)(object) key, 484, 475)) {
								tables.Put((object) key as string, value as EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn>);
								schema.Add((object) key as string);
							}
						}
					}
					finally {
						if (keys as TypedEnumerator<string> != null) {
							((System.IDisposable) (keys as TypedEnumerator<string>)).Dispose();
						}
					}
				}
			}
			return temp as EvdeFen.Sql.SqlTable;
		}

		static EvdeFen.Sql.SqlQueryStatement NormalizeInternal(EvdeFen.Sql.SqlQueryStatement baseStatement, TypedHashtable<string, ColumnInfoCollection> p_hashCatalog, BaseDataStatement p_hashCatalog2) {
			if (baseStatement as EvdeFen.Sql.SqlSelectStatement != null && CheckNormalizeRequired(baseStatement)) {
				var sqlSelectStatement = (EvdeFen.Sql.SqlSelectStatement) baseStatement;
				var columns = ((EvdeFen.Sql.SqlSelectStatement) sqlSelectStatement).GetColumns();
				var havingClause = ((EvdeFen.Sql.SqlSelectStatement) sqlSelectStatement).GetHavingClause();
				var sqlCriteria = ((EvdeFen.Sql.SqlSelectStatement) sqlSelectStatement).GetCriteria();
				var orderBy = ((EvdeFen.Sql.SqlSelectStatement) sqlSelectStatement).GetOrderBy();
				var groupBy = ((EvdeFen.Sql.SqlSelectStatement) sqlSelectStatement).GetGroupBy();
				var tables = ((EvdeFen.Sql.SqlSelectStatement) sqlSelectStatement).GetTables();
				var parameterList = ((EvdeFen.Sql.SqlSelectStatement) sqlSelectStatement).GetParameterList();
				var fromLast = ((EvdeFen.Sql.SqlSelectStatement) sqlSelectStatement).GetFromLast();
				var limitExpr = ((EvdeFen.Sql.SqlSelectStatement) sqlSelectStatement).GetLimitExpr();
				var offsetExpr = ((EvdeFen.Sql.SqlSelectStatement) sqlSelectStatement).GetOffsetExpr();
				var normalizedColumns = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn>();
				var normalizedTables = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlTable>();
				var tableColumns = new TypedHashtable<string, EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn>>();
				var schema = new TypedList<string>();
				// When no column map is passed, one is built from the data statement; with
				// neither, or with an empty map, the statement is returned unchanged.
				if (p_hashCatalog == null && p_hashCatalog2 != null) {
					p_hashCatalog = p_hashCatalog2.BuildColumnMap();  
				}
				if (p_hashCatalog == null || p_hashCatalog.GetCount() == 0) {
					return baseStatement;
				}
				foreach (var table in tables as EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlTable>) {
					var result = PopulateColumns(table as EvdeFen.Sql.SqlTable, p_hashCatalog, p_hashCatalog2, tableColumns, schema as TypedList<string>);
					normalizedTables.Add(result as EvdeFen.Sql.SqlTable);
				}
				for (var i = 0; i < columns.Size(); i++) {
					var column = columns.Get(i);
					if (column as EvdeFen.Sql.SqlColumn is EvdeFen.Sql.SqlWildcardColumn) {
						var table = ((EvdeFen.Sql.SqlColumn) column).GetTable();
						if (table as EvdeFen.Sql.SqlTable != null) {
							var tableName = StringUtil.Rl(((EvdeFen.Sql.SqlTable) table).GetAlias());
							if (!MelmeTro.includes.uiInputBox_rst.HasKey<System.Collections.Hashtable, object>(tableColumns, (string)tableName, 906, 949)) {
								// A qualifier that is not a known alias is resolved through the
								// statement, for example a table name used where an alias was
								// declared.
								tableName = StringUtil.Rl(baseStatement.GetResolvedTable((string)tableName).GetAlias());
							}
							if (MelmeTro.includes.uiInputBox_rst.HasKey<System.Collections.Hashtable, object>(tableColumns, (string)tableName, 197, 250)) {
								foreach (var remainColumn in (EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn>) tableColumns.Get2((string)tableName)) {
									normalizedColumns.Add((EvdeFen.Sql.SqlColumn) remainColumn);
								}
							}
						} else {
							// An unqualified asterisk expands every known table in schema order.
							if (tableColumns.GetCount() > 0) {
								var keys = ((TypedList<string>) schema).GetTypedEnumerator();
								try {
									while (((TypedEnumerator<string>) keys).MoveNext()) {
										var key = ((TypedEnumerator<string>) keys).Current as string;
										var value = ((TypedHashtable<string, EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn>>) tableColumns).Get2((string)(object) key);
										foreach (var remainColumn in (EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn>) value) {
											((EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn>) normalizedColumns).Add((EvdeFen.Sql.SqlColumn) remainColumn);
										}
									}
								}
								finally {
									if (keys as TypedEnumerator<string> != null) {
										((System.IDisposable) (keys as TypedEnumerator<string>)).Dispose();
									}
								}
							}
						}
					} else {
						normalizedColumns.Add(column as EvdeFen.Sql.SqlColumn);
					}
				}
				// Only a top-level EXISTS or IN-select criterion is rewritten recursively,
				// matching what IsNormalizeRequired checks.
				if (sqlCriteria as EvdeFen.Sql.SqlConditionExists != null) {
					var exists = (EvdeFen.Sql.SqlConditionExists) sqlCriteria as EvdeFen.Sql.SqlConditionExists;
					sqlCriteria = new EvdeFen.Sql.SqlConditionExists(NormalizeInternal(((EvdeFen.Sql.SqlConditionExists) exists).GetSubQuery(), (TypedHashtable<string, ColumnInfoCollection>) p_hashCatalog, p_hashCatalog2));
				} else if (sqlCriteria as EvdeFen.Sql.SqlConditionInSelect != null) {
					var inSelect = (EvdeFen.Sql.SqlConditionInSelect) sqlCriteria;
					sqlCriteria = new EvdeFen.Sql.SqlConditionInSelect(((EvdeFen.Sql.SqlConditionInSelect) inSelect).GetLeft(), NormalizeInternal(((EvdeFen.Sql.SqlConditionInSelect) inSelect).GetRightQuery(), (TypedHashtable<string, ColumnInfoCollection>) p_hashCatalog, p_hashCatalog2), ((EvdeFen.Sql.SqlConditionInSelect) inSelect).IsAll(), ((EvdeFen.Sql.SqlConditionInSelect) inSelect).GetOperator());
				}
				EvdeFen.Sql.SqlStatement normalizedStatement = new EvdeFen.Sql.SqlSelectStatement((EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn>) normalizedColumns, (EvdeFen.Sql.SqlConditionNode) havingClause, (EvdeFen.Sql.SqlConditionNode) sqlCriteria, (EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlOrderSpec>) orderBy, (EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlExpression>) groupBy, (sqlSelectStatement as EvdeFen.Sql.SqlSelectStatement).GetEachGroupBy(), (EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlTable>) normalizedTables, (EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlValueExpression>) parameterList, fromLast, limitExpr as EvdeFen.Sql.SqlExpression, offsetExpr as EvdeFen.Sql.SqlExpression, baseStatement.IsDistinct(), baseStatement.GetDialectProcessor());
				return (EvdeFen.Sql.SqlQueryStatement) normalizedStatement;
			} else if (baseStatement as EvdeFen.Sql.SqlSelectUnionStatement != null && CheckNormalizeRequired(baseStatement)) {
				var unionStatement = (EvdeFen.Sql.SqlSelectUnionStatement) baseStatement;
				var leftformalized = NormalizeInternal(((EvdeFen.Sql.SqlSelectUnionStatement) unionStatement).GetLeft(), p_hashCatalog, p_hashCatalog2);
				var rightformalized = NormalizeInternal(((EvdeFen.Sql.SqlSelectUnionStatement) unionStatement).GetRight(), p_hashCatalog, p_hashCatalog2);
				// Both sides of a union are rewritten independently with the same catalog; the
				// union type is copied onto the new node.
				var updatePair = new EvdeFen.Sql.SqlSelectUnionStatement((EvdeFen.Sql.SqlQueryStatement) leftformalized, ((EvdeFen.Sql.SqlSelectUnionStatement) unionStatement).GetDialectProcessor());
				((EvdeFen.Sql.SqlSelectUnionStatement) updatePair).SetUnionType(((EvdeFen.Sql.SqlSelectUnionStatement) unionStatement).GetUnionType());
				((EvdeFen.Sql.SqlSelectUnionStatement) updatePair).SetRight((EvdeFen.Sql.SqlQueryStatement) (EvdeFen.Sql.SqlStatement) rightformalized);
				return (EvdeFen.Sql.SqlQueryStatement) updatePair;
			}
			return baseStatement;
		}

		public static TypedHashtable<string, ColumnInfoCollection> CollectColumns(EvdeFen.Sql.SqlQueryStatement statement, EvdeFen.Sql.IResultSet resultSet, TypedList<EvdeFen.Sql.SqlColumn> wildcardColumns) {
			var columns = new TypedHashtable<string, ColumnInfoCollection>();
			if (statement == null)
				return (TypedHashtable<string, ColumnInfoCollection>) columns;
			if (statement.IsAsteriskQuery()) {
				foreach (var column in statement.GetColumns()) {
					if (column as EvdeFen.Sql.SqlColumn is EvdeFen.Sql.SqlWildcardColumn) {
						var wildcardColumn = (EvdeFen.Sql.SqlWildcardColumn) column;
						var table = ((EvdeFen.Sql.SqlWildcardColumn) wildcardColumn).GetTable();
						if (table as EvdeFen.Sql.SqlTable == null) {
							// An unqualified asterisk is turned into one qualified wildcard for
							// the main table, plus one per joined table when there are joins, so
							// that each table's columns are looked up on their own.
							wildcardColumns.Add(new EvdeFen.Sql.SqlWildcardColumn((EvdeFen.Sql.SqlTable) statement.GetTable().Clone()));
							if (statement.IsJoinQuery()) {
								foreach (var join in statement.GetJoins()) {
									wildcardColumns.Add(new EvdeFen.Sql.SqlWildcardColumn((EvdeFen.Sql.SqlTable) ((EvdeFen.Sql.SqlJoin) join).GetTable().Clone()));
								}
							}
						} else {
							wildcardColumns.Add(column as EvdeFen.Sql.SqlColumn);
						}
					} else {
						wildcardColumns.Add(column as EvdeFen.Sql.SqlColumn);
					}
				}
				// Each entry of wildcardColumns is matched against the metadata in order, so
				// wildcardColumns must list one item per select-list position, with a bare
				// asterisk already split into one wildcard per table.
				var resultSetSchema = resultSet.GetMetadata();
				var index = 0;
				var enumerator = wildcardColumns.GetTypedEnumerator();
				try {
					while (((TypedEnumerator<EvdeFen.Sql.SqlColumn>) enumerator).MoveNext()) {
						var column = ((TypedEnumerator<EvdeFen.Sql.SqlColumn>) enumerator).Current;
						if (column as EvdeFen.Sql.SqlColumn is EvdeFen.Sql.SqlWildcardColumn) {
							var columns2 = new ColumnInfoCollection();
							var table = (string) null;
							var useInternalTableName = false;
							int i;
							// Scanning resumes at index, where the previous wildcard's run
							// stopped, so consecutive wildcards claim consecutive slices of the
							// result-set metadata in select-list order.
							for (i = index; i < ((EvdeFen.Sql.ColumnInfo[]) resultSetSchema).Length; i++) {
								var resultSetColumn = ((EvdeFen.Sql.ColumnInfo[]) resultSetSchema)[i];
								var tableName = ((EvdeFen.Sql.ColumnInfo) resultSetColumn).GetTableName();
								Object internalTableName = ((EvdeFen.Sql.ColumnInfo) resultSetColumn).GetExtraInfo("InternalTableName");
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
								// The first attributable column of a run fixes the table name that
								// every later column in the run must match.
								if (index == i) {
									if (((EvdeFen.Sql.SqlColumn) column).GetTable() != null) {
										useInternalTableName = MatchTableName(((EvdeFen.Sql.SqlColumn) column).GetTable().GetName(), (string) internalTableName);
										// A qualified wildcard whose table matches neither the
										// reported name nor the internal name ends the run at
										// once, leaving columns2 empty and index unchanged for the
										// next wildcard.
										if (!StringUtil.ru(((EvdeFen.Sql.SqlColumn) column).GetTable().GetName(), (string)(object) tableName) && !useInternalTableName) {
											break;
										}
									}
									table = (useInternalTableName == true ? internalTableName as string : tableName as string);
								} else {
									if (useInternalTableName) {
										tableName = (string) internalTableName;
									}
									// A change of table name ends the run; the column that ends it
									// is left for the next wildcard.
									if (!MatchTableName((string) table, tableName as string)) {
										break;
									}
									columns2.ClearIndex();
									// A column name already in the run also ends it, which
									// separates two adjacent copies of the same table, such as a
									// self-join with no differing table names.
									if (columns2.ContainsKey(((EvdeFen.Sql.ColumnInfo) resultSetColumn).GetColumnName()))
									{
										break;
									}
								}
								columns2.Add2(resultSetColumn as EvdeFen.Sql.ColumnInfo);
							}
							var resolveTable = statement.GetResolvedTable((string)table);
							if (resolveTable != null)
								table = ((EvdeFen.Sql.SqlTable) resolveTable).GetValidName();
							if (!StringUtil.aR(table as string)) {
								var tableKey = MelmeTro.includes.infoModal_rst.GetPathPart<string>((string)table, 210, 229); 
								// Only the first run found for a table key is kept; later runs for
								// the same key are dropped.
								if (!MelmeTro.includes.uiInputBox_rst.HasKey<System.Collections.Hashtable, object>((TypedHashtable<string, ColumnInfoCollection>) columns, (object) tableKey as string, 391, 440))
									columns.Put((string)(object) tableKey, columns2);
							}
							// Stop position of this run; with no break it equals the metadata
							// length, so later wildcards find nothing.
							index = i;
						} else { 
							// Explicit columns occupy one metadata slot each, so the cursor moves
							// past exactly one.
							index += 1;
						}
					}
				}
				finally {
					if (enumerator as TypedEnumerator<EvdeFen.Sql.SqlColumn> != null) {
						((System.IDisposable) (enumerator as TypedEnumerator<EvdeFen.Sql.SqlColumn>)).Dispose();
					}
				}
			}
			return columns as TypedHashtable<string, ColumnInfoCollection>;
		}

		/// <summary>
		/// A null name is compared with the two-argument equality helper; otherwise names match
		/// ordinally, ignoring case.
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
