/*
 * Rewrites parsed select statements so that joins are written as explicit join chains, and
 * rebuilds statements after their criteria are rewritten. MergeTableJoins walks a table's join
 * chain, uses ExtractJoinConditions to move non-equi-join terms out of the ON conditions into the
 * WHERE criteria, and relinks the rebuilt tables. NormalizeNestedQuery and FlattenInnerJoins turn
 * a list of FROM tables into a right-nested chain of AppendJoin calls, using BuildJoinCriteria to
 * take per-pair join conditions out of the WHERE clause. The remaining methods rebuild or update a
 * statement after remapping references or rewriting its criteria. Both single-element arrays and
 * returned statements carry results back to the caller.
 */
using System;
using System.Data.SqlTypes;
using EvdeFen.Sql;

namespace Asn1Codec {
	// processes the query to "normalize" all implicit joins into the form of explicit joins
	public sealed partial class SqlQueryRewriter {
		/// <summary>
		/// change the old-form nested join into the SqlJoin
		/// </summary>
		static void MergeTableJoins(SqlTable[] tables, SqlConditionNode[] criteria) {
			// tables and criteria are single-element arrays that act as in/out parameters, so
			// tables[0] receives the relinked chain and criteria[0] the combined WHERE condition.
			SqlTable table = tables[0];
			SqlTable lefttable = tables[0];
			SqlConditionNode originalCriteria = criteria[0];
			// criteria[0] is cleared so ExtractJoinConditions can collect only the terms moved out
			// of join conditions in it; the original WHERE condition is added back at the end.
			criteria[0] = null;
			// Holds each rebuilt table in walk order, from the head of the chain onward; the last
			// table, which has no join, is never pushed.
			TypedStack<SqlTable> nestedTables = new TypedStack<SqlTable>();
			SqlJoin join = table.GetJoin();
			while(join != null) {
				SqlConditionNode crit = join.GetCondition();
				// Only a condition that is not a plain column equi-join is split; its
				// non-equi-join terms go to criteria[0], and the rest stays as the ON condition.
				if(!Asn1Codec.QueryJoinAnalyzer.IsColumnEquiJoin(crit)){
					SqlConditionNode[] newcrit = new SqlConditionNode[1];
					newcrit[0] = crit;
					ExtractJoinConditions(newcrit, criteria);
					// newcrit[0] may now be null if every term was moved, and the join is rebuilt
					// with that null condition.
					join = new SqlJoin(((SqlJoin)join).GetJoinType(), ((SqlJoin)join).GetTable(), newcrit[0], ((SqlJoin)join).IsEach(), ((SqlJoin)join).HasOuter());
				}
				// Copies the current table with the possibly rewritten join, because the tables
				// are rebuilt rather than changed in place.
				table = new SqlTable(table.GetCatalog(), table.GetSchema(), table.GetName(), table.GetAlias(), join, table.GetNestedJoin(), table.GetQuery(), table.GetTableValueFunction());

				nestedTables.Add(table);
				table = join.GetTable();
				join = table.GetJoin();
			}
			if(nestedTables.GetCount() > 0) {
				lefttable = nestedTables.ReadAt(0);
				// Relinks from the end, because each rebuilt copy still points at the original
				// next table. For three pushed tables T0, T1, T2: i=2 gives T1' joined to T2, and
				// i=1 gives T0' joined to T1'.
				for(int i = nestedTables.GetCount() - 1; i >= 1; i--){
					// On the first pass, the right side is the last pushed table itself; after
					// that, it is the copy built on the previous pass.
					SqlTable righttable = (i == nestedTables.GetCount() - 1) ? (SqlTable)nestedTables.ReadAt(i) : lefttable;
					SqlTable leftnested1t = (SqlTable)nestedTables.ReadAt(i - 1);
					SqlJoin j = leftnested1t.GetJoin();
					leftnested1t = new SqlTable(leftnested1t.GetCatalog(), leftnested1t.GetSchema(), leftnested1t.GetName(), leftnested1t.GetAlias(), new SqlJoin(j.GetJoinType(), righttable, j.GetCondition(), j.IsEach(), j.HasOuter()), leftnested1t.GetNestedJoin(), leftnested1t.GetQuery(), leftnested1t.GetTableValueFunction());
					lefttable = leftnested1t;
				}
			}
			// With one pushed table, no relinking is needed and that table is returned as is. With
			// none, the original head is returned.
			tables[0] = lefttable;

			// combine the original criteria with the conditions moved out of the nested join conditions
			if(originalCriteria != null){
				// The original WHERE condition goes on the left of the AND and the moved terms on
				// the right.
				if(criteria[0] != null){
					criteria[0] = new SqlCondition(originalCriteria, SqlLogicalOperator.And, criteria[0]);
				}
				else{
					criteria[0] = originalCriteria;
				}
			}
		}

		/// <summary>
		/// move the criteria containing table joins from criteria to join condition
		/// </summary>
		static void ExtractJoinConditions(SqlConditionNode[] criteria, SqlConditionNode[] moveJoins) {
			// criteria[0] is rewritten in place to what remains, and each removed term is ANDed
			// onto moveJoins[0]. For (a.x = b.y AND a.z > 5), a.x = b.y stays and a.z > 5 is
			// moved.
			SqlConditionNode srcCriteria = criteria[0];

			if(srcCriteria is SqlCondition){
				SqlCondition condition = (SqlCondition)criteria[0];
				SqlConditionNode newLeft = (SqlConditionNode)condition.GetLeft();
				// Each side is wrapped in its own one-slot array so the recursive call can replace
				// or null it out.
				SqlConditionNode[] left = new SqlConditionNode[1];
				left[0] = newLeft;
				SqlConditionNode[] newLefts = left;
				bool leftModified = false;
				bool rightModified = false;

				// A side that is already a column equi-join is kept unchanged and not searched
				// further.
				if(!Asn1Codec.QueryJoinAnalyzer.IsColumnEquiJoin(newLeft)){
					ExtractJoinConditions(newLefts, moveJoins);
					leftModified = true;
				}

				SqlConditionNode newRight = (SqlConditionNode)condition.GetRight();
				SqlConditionNode[] right = new SqlConditionNode[1];
				right[0] = newRight;
				SqlConditionNode[] newRights = right;

				if(!Asn1Codec.QueryJoinAnalyzer.IsColumnEquiJoin(newRight)){
					ExtractJoinConditions(newRights, moveJoins);
					rightModified = true;
				}

				// The node is rebuilt only if a side was visited. A side emptied by the recursion
				// is dropped and the other side takes the node's place. The logic operator is kept
				// only when both sides remain.
				if(leftModified || rightModified){
					if(newLefts[0] != null && newRights[0] != null) {
						criteria[0] = new SqlCondition(newLefts[0], condition.GetLogicOp(), newRights[0]);
					} else if(newLefts[0] != null) {
						criteria[0] = newLefts[0];
					} else if(newRights[0] != null) {
						criteria[0] = newRights[0];
					} else{
						criteria[0] = null;
					}
				}
			}else if(srcCriteria is SqlCriteria){
				SqlCriteria criterion = (SqlCriteria) srcCriteria;
				// A leaf that is not a column equi-join is taken out of the condition entirely;
				// equi-join leaves stay where they are.
				if(!Asn1Codec.QueryJoinAnalyzer.IsColumnEquiJoin(criterion)){
					criteria[0] = null;
					// Moved terms build up as a left-deep AND chain in the order they are found.
					if(moveJoins[0] != null){
						moveJoins[0] = new SqlCondition(moveJoins[0], SqlLogicalOperator.And, criterion);
					}else{
						moveJoins[0] = criterion;
					}
				}
			}
		}

		/// <summary>
		/// "normalizeImplicitJoin" subroutine for nested queries
		/// modify the outer-most statement of the nested query
		/// </summary>
		static SqlQueryStatement NormalizeNestedQuery(SqlQueryStatement query, JoinType type) {
			// Only multi-table selects are rewritten into join chains; a single-table select is
			// checked for a nested subquery in the branch below.
			if(Asn1Codec.QueryJoinAnalyzer.HasMultipleTables(query)){
				SqlSelectStatement form = (SqlSelectStatement)query;

				SqlCollection<SqlColumn> columns = form.GetColumns();
				SqlConditionNode having = form.GetHavingClause();
				SqlConditionNode criteria = form.GetCriteria();
				SqlCollection<SqlOrderSpec> orderBy = form.GetOrderBy();
				SqlCollection<SqlExpression> groupBy = form.GetGroupBy();
				SqlCollection<SqlTable> tables = form.GetTables();
				SqlCollection<SqlValueExpression> paraList = form.GetParameterList();
				bool fromLast = form.GetFromLast();
				SqlExpression limitExpr = form.GetLimitExpr();
				SqlExpression offsetExpr = form.GetOffsetExpr();

				SqlCollection<SqlTable> tableList = form.GetTables();
				// Subqueries used as FROM tables are normalized first, with the same join type,
				// and put back at the same index.
				for(int i = 0; i < tableList.Size(); i++){
					if(tableList.Get(i).IsNestedQueryTable()){
						SqlQueryStatement q = NormalizeNestedQuery(tableList.Get(i).GetQuery(), type);
						tableList.Set(i, new SqlTable(tableList.Get(i).GetCatalog(), tableList.Get(i).GetSchema(), tableList.Get(i).GetName(), tableList.Get(i).GetAlias(), tableList.Get(i).GetJoin(), null, q, tableList.Get(i).GetTableValueFunction()));
					}
				}

				bool hasCriterionJoin = false;
				if(type == JoinType.INNER){
					hasCriterionJoin = Asn1Codec.QueryJoinAnalyzer.ConditionMatchesAnyPair(criteria, tables);
				}
				// The throw happens only when type is INNER and no WHERE term relates any pair of
				// tables; other join types go on with hasCriterionJoin false.
				if(!((type == JoinType.INNER && hasCriterionJoin == true) || type != JoinType.INNER)){
					ThrowNormalizationNotSupported(ImplicitJoinName, query);
				}

				SqlCriteria[] moveJoin = null;
				if(hasCriterionJoin){
					SqlConditionNode[] left = new SqlConditionNode[1];
					left[0] = criteria;
					SqlConditionNode[] newLeft = left;
					// BuildJoinCriteria leaves the remaining WHERE condition in newLeft[0]. Its
					// result is read with index i-1 as the condition for joining table i-1 to the
					// chain built from table i onward.
					moveJoin = BuildJoinCriteria(newLeft, tables) as SqlCriteria[];
					criteria = newLeft[0];
				}

				// The chain is built from the right, starting with the last FROM table.
				SqlTable lastTable = ((SqlSelectStatement)form).GetTables().Get(((SqlSelectStatement)form).GetTables().Size() - 1);
				if(lastTable.IsNestedQueryTable()) {
					lastTable = new SqlTable(NormalizeNestedQuery(lastTable.GetQuery(), type), lastTable.GetName(), lastTable.GetAlias());
				}

				// For tables A, B, C: i=2 gives AppendJoin(B, C, moveJoin[1]), then i=1 gives
				// AppendJoin(A, that chain, moveJoin[0]).
				for(int i = tables.Size() - 1; i >= 1; i--){
					SqlTable rightTable = tables.Get(i - 1);
					if(rightTable.IsNestedQueryTable()){
						SqlQueryStatement q = NormalizeNestedQuery(rightTable.GetQuery(), type);
						rightTable = new SqlTable(q, rightTable.GetName(), rightTable.GetAlias());

					}

					bool preferToJoin = (type == JoinType.INNER) || (type == JoinType.RIGHT) || (type == JoinType.FULL);
					// For INNER, RIGHT and FULL joins, a right side that already carries a join is
					// wrapped in a new SqlTable before it is attached; LEFT and other types attach
					// it directly.
					if(lastTable.HasJoin() == true && preferToJoin == true){
						lastTable = new SqlTable(null, lastTable);
					}
					lastTable = Asn1Codec.SqlQueryRewriter.AppendJoin(rightTable, lastTable, type, (moveJoin == null) ? null : moveJoin[i - 1]);
				}

				// The rebuilt statement has the whole join chain as its single FROM element. The
				// reduced WHERE criteria replace the original ones, and the other clauses are
				// carried over.
				query = new SqlSelectStatement(columns, having, criteria, orderBy, groupBy, form.GetEachGroupBy(), lastTable, paraList, fromLast, limitExpr, offsetExpr, form.IsDistinct(), query.GetDialectProcessor());

				((SqlSelectStatement)query).SetWithClause(form.GetWithClause());
			}
			else if(query is SqlSelectStatement && HasNestedQueryTable(query.GetTable())) {
				// A single-table select whose table holds a nested query keeps its table but gets
				// a normalized copy of the subquery.
				SqlSelectStatement form = (SqlSelectStatement)query;
				ISqlElement table = form.GetTable();

				if(((SqlTable)table).IsNestedQueryTable()) {
					Object queryObject = ((SqlTable)table).GetQuery();
					SqlStatement joinQuery = NormalizeNestedQuery((SqlQueryStatement)queryObject, type);

					table = new SqlTable(null, null, ((SqlTable)table).GetName(), ((SqlTable)table).GetAlias(), ((SqlTable)table).GetJoin(), null, (SqlQueryStatement)joinQuery, null);
				}

				// Sets the table on the existing query object, so this branch returns the same
				// instance with its table replaced.
				query.SetTable((SqlTable)table);
			}

			return query;
		}

		/// <summary>
		/// "normalizeImplicitJoin" for nested query
		/// modify the inner-most statement of the nested query
		/// </summary>
		static SqlQueryStatement FlattenInnerJoins(SqlQueryStatement query) {
			// Non-select statements are returned unchanged.
			if(query is SqlSelectStatement){
				// Cleared as soon as a join is not INNER or joins a nested-join table, which
				// leaves the query as it is.
				bool flag = true;
				SqlCollection<SqlJoin> joins = query.GetJoins();
				SqlCollection<SqlTable> tables = new SqlCollection<SqlTable>();
				SqlTable table = query.GetTable();
				// The tables are copied with no join and no nested join, so the new chain is built
				// only from the conditions taken out of the WHERE clause.
				tables.Add(new SqlTable(table.GetCatalog(), table.GetSchema(), table.GetName(), table.GetAlias(), null, null, table.GetQuery(), table.GetTableValueFunction()));

				foreach(SqlJoin j in joins){
					if(j.GetJoinType() != JoinType.INNER || j.GetTable().IsNestedJoinTable() == true){
						flag = false;
						break;
					}
					SqlTable t = j.GetTable();
					tables.Add(new SqlTable(t.GetCatalog(), t.GetSchema(), t.GetName(), t.GetAlias(), null, null, t.GetQuery(), t.GetTableValueFunction()));
				}

				if(flag != false) {
					// Rewriting happens only when some WHERE term relates a pair of the collected
					// tables; otherwise the query is returned unchanged.
					bool hasCriterionJoin = Asn1Codec.QueryJoinAnalyzer.ConditionMatchesAnyPair(query.GetCriteria(), tables);

					if(hasCriterionJoin != false) {
						SqlSelectStatement source = (SqlSelectStatement)query;
						SqlConditionNode having = ((SqlSelectStatement)query).GetHavingClause();
						SqlCollection<SqlColumn> columns = ((SqlSelectStatement)query).GetColumns();
						ISqlElement criteria = ((SqlSelectStatement)query).GetCriteria();
						SqlCollection<SqlOrderSpec> orderBy = ((SqlSelectStatement)query).GetOrderBy();
						SqlCollection<SqlExpression> groupBy = ((SqlSelectStatement)query).GetGroupBy();
						SqlCollection<SqlValueExpression> paraList = ((SqlSelectStatement)query).GetParameterList();
						bool fromLast = ((SqlSelectStatement)query).GetFromLast();
						SqlExpression limitExpr = ((SqlSelectStatement)query).GetLimitExpr();
						SqlExpression offsetExpr = ((SqlSelectStatement)query).GetOffsetExpr();

						SqlCriteria[] moveJoin = null;
						if(hasCriterionJoin){
							SqlConditionNode[] left = new SqlConditionNode[1];
							left[0] = criteria as SqlConditionNode;
							SqlConditionNode[] newLeft = left;
							// As in NormalizeNestedQuery, moveJoin[i-1] is the condition joining
							// table i-1 to the chain on its right, and newLeft[0] is what remains
							// of the WHERE clause.
							moveJoin = BuildJoinCriteria(newLeft, tables);
							criteria = newLeft[0];
						}

						// Nested query tables at either end of each join are normalized as INNER
						// before they are attached.
						SqlTable t = ((SqlCollection<SqlTable>)tables).Get(((SqlCollection<SqlTable>)tables).Size() - 1);
						if(t.IsNestedQueryTable()) {
							t = new SqlTable(NormalizeNestedQuery(((SqlTable)t).GetQuery(), JoinType.INNER), ((SqlTable)t).GetName(), ((SqlTable)t).GetAlias());
						}
						for(int i = tables.Size() - 1; i >= 1; i--){
							SqlTable rightTable = tables.Get(i - 1);
							if(rightTable.IsNestedQueryTable()){
								rightTable = new SqlTable(NormalizeNestedQuery(rightTable.GetQuery(), JoinType.INNER), rightTable.GetName(), rightTable.GetAlias());
							}
							// Unlike NormalizeNestedQuery, a chain that already has a join is not
							// wrapped before the next table is added.
							t = Asn1Codec.SqlQueryRewriter.AppendJoin(rightTable, t, JoinType.INNER, (moveJoin == null) ? null : moveJoin[i - 1]);
						}

						// The rebuilt statement keeps every clause of the original except FROM and
						// WHERE, and its WITH clause is copied on the next line.
						query = new SqlSelectStatement(columns, having, criteria as SqlConditionNode, orderBy, groupBy, ((SqlSelectStatement)query).GetEachGroupBy(), t, paraList, fromLast, limitExpr, offsetExpr, ((SqlSelectStatement)query).IsDistinct(), query.GetDialectProcessor());

						((SqlSelectStatement)query).SetWithClause(source.GetWithClause());
					}
				}

				return query;
			}

			return query;
		}

		/// <summary>
		/// resolves the table and column references of the query and of its nested queries
		/// </summary>
		static SqlQueryStatement ResolveQueryReferences(SqlQueryStatement query) {
			// Updates the statement in place through its setters and returns the same instance;
			// for a non-select, nothing is done.
			if(query is SqlSelectStatement){
				SqlSelectStatement select = (SqlSelectStatement)query;

				SqlCollection<SqlColumn> columns = select.GetColumns();
				SqlConditionNode having = select.GetHavingClause();
				SqlConditionNode criteria = select.GetCriteria();
				SqlCollection<SqlOrderSpec> orderBy = select.GetOrderBy();
				SqlCollection<SqlExpression> groupBy = select.GetGroupBy();
				SqlCollection<SqlTable> tables = select.GetTables();

				// The table list from GetQueryTables is the context against which every column,
				// condition and expression is remapped.
				SqlCollection<SqlTable> tableList = Asn1Codec.QueryJoinAnalyzer.GetQueryTables(query);

				columns = RemapColumns(columns, tableList);
				criteria = RemapCondition(criteria, tableList);
				having = RemapCondition(having, tableList);
				groupBy = RemapExpressions(groupBy, tableList);
				orderBy = RemapOrderSpecs(orderBy,tableList);
				for(int i = 0; i < tables.Size(); i++){
					Object item = tables.Get(i);
					if(item is SqlTable && ((SqlTable)item).IsNestedQueryTable()){
						// The result is not stored, because the recursion updates the subquery
						// object that the table already holds.
						ResolveQueryReferences(((SqlTable)item).GetQuery());
					}
					// Each FROM table's joins are rewritten against the same outer table list, and
					// the result is stored back at the same index.
					item = RewriteTableJoins(item as SqlTable, tableList);
					tables.Set(i, (SqlTable)item);
				}

				// All remapped clauses are written back, and the existing each-group-by setting is
				// kept.
				query.SetColumns(columns);
				query.SetCriteria((SqlConditionNode)criteria);
				((SqlSelectStatement)query).SetHavingClause((SqlConditionNode)having);
				((SqlSelectStatement)query).SetTables((SqlCollection<SqlTable>)tables);
				((SqlSelectStatement)query).SetGroupByClause(groupBy, ((SqlSelectStatement)query).GetEachGroupBy());
				query.SetOrderBy(orderBy);
			}
			return query;
		}

		/// <summary>
		/// rebuilds the select statement with the negations eliminated from its criteria
		/// </summary>
		static SqlQueryStatement RebuildWithRewrittenCriteria(SqlQueryStatement query) {
			// Only a select's WHERE criteria are rewritten; HAVING and the other clauses are
			// passed through unchanged, and non-selects are returned as they are.
			if(query is SqlSelectStatement){
				SqlSelectStatement form = (SqlSelectStatement) query;

				SqlCollection<SqlColumn> columns = form.GetColumns();
				SqlConditionNode having = form.GetHavingClause();
				ISqlElement criteria =  form.GetCriteria();
				SqlCollection<SqlOrderSpec> orderBy = form.GetOrderBy();
				SqlCollection<SqlExpression> groupBy = form.GetGroupBy();
				SqlCollection<SqlTable> tables = form.GetTables();
				SqlCollection<SqlValueExpression> paraList = form.GetParameterList();
				bool fromLast = form.GetFromLast();
				ISqlElement limitExpr = form.GetLimitExpr();
				ISqlElement offsetExpr = form.GetOffsetExpr();

				criteria = EliminateNegations(criteria as SqlConditionNode);

				// A new statement object is returned rather than the input changed, so callers
				// must use the returned value.
				query = new SqlSelectStatement(columns, having, (SqlConditionNode)criteria, orderBy, groupBy, form.GetEachGroupBy(), tables, paraList, fromLast, (SqlExpression)limitExpr, (SqlExpression)offsetExpr, form.IsDistinct(), query.GetDialectProcessor());

				((SqlSelectStatement)query).SetWithClause(form.GetWithClause());
			}

			return query;
		}

		/// <summary>
		/// rebuilds the select statement with its criteria normalized
		/// </summary>
		static SqlQueryStatement RebuildWithSimplifiedCriteria(SqlQueryStatement query) {
			// Same rebuild pattern as RebuildWithRewrittenCriteria, but the WHERE criteria go
			// through NormalizeConditionNode instead.
			if(query is SqlSelectStatement){
				SqlSelectStatement select = (SqlSelectStatement) query;

				SqlCollection<SqlColumn> columns = select.GetColumns();
				SqlConditionNode having = select.GetHavingClause();
				ISqlElement criteria =  select.GetCriteria();
				SqlCollection<SqlOrderSpec> orderBy = select.GetOrderBy();
				SqlCollection<SqlExpression> groupBy = select.GetGroupBy();
				SqlCollection<SqlTable> tables = select.GetTables();
				SqlCollection<SqlValueExpression> paraList = select.GetParameterList();
				bool fromLast = select.GetFromLast();
				ISqlElement limitExpr = select.GetLimitExpr();
				ISqlElement offsetExpr = select.GetOffsetExpr();

				criteria = NormalizeConditionNode(criteria as SqlConditionNode);
				query = new SqlSelectStatement(columns, having as SqlConditionNode, (SqlConditionNode)criteria, orderBy, groupBy, ((SqlSelectStatement)query).GetEachGroupBy(), tables, paraList, fromLast, (SqlExpression)limitExpr, (SqlExpression)offsetExpr, ((SqlSelectStatement)query).IsDistinct(), query.GetDialectProcessor());

				((SqlSelectStatement)query).SetWithClause(select.GetWithClause());
			}

			// Non-select statements come back as the same instance; selects come back as a new
			// statement carrying the original WITH clause.
			return query;
		}
	}
}
