/*
 * Simplifies and rewrites the condition trees of SQL select statements. SimplifySelectStatement
 * runs SimplifyExpression over WHERE and HAVING, where a null result means "no condition left".
 * NormalizeConditionNode moves a column to the left side of a value-versus-column comparison.
 * EliminateNegations and NegateCondition call each other to push NOT down the tree.
 * WrapInNestedQuery builds a select with a replaced first table and a rebound criteria, while
 * CollectQueryTables and FindTableForColumn walk table and join chains to locate subquery tables
 * and the table a column belongs to.
 */
using EvdeFen.Sql;

namespace Asn1Codec {
	public sealed partial class SqlQueryRewriter {

		/// <summary>
		/// Returns the input statement itself unless a condition changed. A changed condition
		/// yields a new select that keeps every other part and the WITH clause of the old one.
		/// </summary>
		private static SqlQueryStatement SimplifySelectStatement( SqlQueryStatement statement ) {
			SqlSelectStatement select = statement as SqlSelectStatement;
			if ( select != null ) {
				SqlCollection < SqlColumn > columns = select.GetColumns();
				SqlConditionNode having = select.GetHavingClause();
				SqlConditionNode criteria = select.GetCriteria();
				SqlCollection < SqlOrderSpec > orderBy = select.GetOrderBy();
				SqlCollection < SqlExpression > groupBy = select.GetGroupBy();
				SqlCollection < SqlTable > tables = select.GetTables();
				SqlCollection < SqlValueExpression > parameters = select.GetParameterList();
				bool fromLast = select.GetFromLast();
				SqlExpression limit = select.GetLimitExpr();
				SqlExpression offset = select.GetOffsetExpr();
				bool changed = false;
				// A null criteria matches none of the types in SimplifyExpression, so it comes
				// back as null and counts as unchanged.
				SqlConditionNode newCriteria = ( SqlConditionNode ) SimplifyExpression( criteria );
				if ( !object.ReferenceEquals( newCriteria, criteria ) ) {
					changed = true;
				}
				SqlConditionNode newHaving = ( SqlConditionNode ) SimplifyExpression( having );
				if ( !object.ReferenceEquals( newHaving, having ) ) {
					changed = true;
				}
				// Change is detected by reference, because SimplifyExpression returns the same
				// object when nothing is rewritten.
				if ( changed ) {
					SqlSelectStatement result = new SqlSelectStatement(
						columns, newHaving, newCriteria, orderBy, groupBy,
						select.GetEachGroupBy(), tables, parameters, fromLast,
						limit, offset, select.IsDistinct(),
						statement.GetDialectProcessor()
					);
					// The constructor takes no WITH clause, so it is copied across separately.
					result.SetWithClause( statement.GetWithClause() );
					return result;
				}
			}
			return statement;
		}

		/// <summary>
		/// Rewrites recursively and returns null where a condition reduces to "always true". For
		/// example, (1 = 1) AND a &gt; 2 keeps only a &gt; 2, and (1 = 1) OR a &gt; 2 drops the
		/// whole condition. Any other node type is returned unchanged.
		/// </summary>
		private static SqlExpression SimplifyExpression( SqlExpression expression ) {
			SqlExpression result = expression;
			if ( expression is SqlCondition ) {
				SqlCondition condition = ( SqlCondition ) expression;
				SqlExpression left = condition.GetLeft();
				SqlExpression right = condition.GetRight();
				if ( condition.GetLogicOp() == SqlLogicalOperator.And ) {
					// In an AND, an evaluatable true operand leaves only the other side. A false
					// one turns the whole AND into an explicit FALSE comparison.
					if ( left.IsEvaluatable() ) {
						SqlValue value = left.Evaluate();
						if ( value.GetValueAsBool( true ) ) {
							result = SimplifyExpression( right );
						} else {
							result = new SqlCriteria( ( SqlExpression ) null, ComparisonType.FALSE, ( SqlExpression ) null );
						}
					} else if ( right.IsEvaluatable() ) {
						SqlValue value = right.Evaluate();
						if ( value.GetValueAsBool( true ) ) {
							result = SimplifyExpression( left );
						} else {
							result = new SqlCriteria( ( SqlExpression ) null, ComparisonType.FALSE, ( SqlExpression ) null );
						}
					} else {
						// Neither side is constant, so both are simplified. A side that comes back
						// null was always true and is dropped, which leaves the AND equal to the
						// other side.
						SqlExpression simplifiedLeft = SimplifyExpression( left );
						SqlExpression simplifiedRight = SimplifyExpression( right );
						if ( simplifiedLeft != null && simplifiedRight != null ) {
							result = new SqlCondition( simplifiedLeft, SqlLogicalOperator.And, simplifiedRight );
						} else if ( simplifiedLeft != null ) {
							result = simplifiedLeft;
						} else if ( simplifiedRight != null ) {
							result = simplifiedRight;
						} else {
							result = null;
						}
					}
				} else if ( condition.GetLogicOp() == SqlLogicalOperator.Or ) {
					// In an OR, a true constant operand makes the whole OR true, so null is
					// returned. A false one leaves only the simplified other side.
					if ( left.IsEvaluatable() ) {
						SqlValue value = left.Evaluate();
						if ( value.GetValueAsBool( false ) ) {
							result = null;
						} else {
							result = SimplifyExpression( right );
						}
					} else if ( right.IsEvaluatable() ) {
						SqlValue value = right.Evaluate();
						if ( value.GetValueAsBool( false ) ) {
							result = null;
						} else {
							result = SimplifyExpression( left );
						}
					} else {
						// A side that simplifies to null is always true, yet here the OR keeps
						// only the non-null side.
						SqlExpression simplifiedLeft = SimplifyExpression( left );
						SqlExpression simplifiedRight = SimplifyExpression( right );
						if ( simplifiedLeft != null && simplifiedRight != null ) {
							result = new SqlCondition( simplifiedLeft, SqlLogicalOperator.Or, simplifiedRight );
						} else if ( simplifiedLeft != null ) {
							result = simplifiedLeft;
						} else if ( simplifiedRight != null ) {
							result = simplifiedRight;
						} else {
							result = null;
						}
					}
				}
			} else if ( expression is SqlConditionNot ) {
				SqlConditionNot not = ( SqlConditionNot ) expression;
				SqlExpression inner = not.GetCondition();
				// A constant inner condition is folded. NOT of true becomes an explicit FALSE
				// comparison, and NOT of false becomes null, meaning no condition.
				if ( inner.IsEvaluatable() ) {
					SqlValue value = inner.Evaluate();
					if ( value.GetValueAsBool( true ) ) {
						result = new SqlCriteria( ( SqlExpression ) null, ComparisonType.FALSE, ( SqlExpression ) null );
					} else {
						result = null;
					}
				} else {
					// A new NOT is built only when the inner condition was rewritten into a
					// non-null node. Otherwise the original NOT object is returned.
					SqlExpression simplifiedInner = SimplifyExpression( inner );
					if ( !object.ReferenceEquals( simplifiedInner, inner ) ) {
						if ( simplifiedInner != null ) {
							result = new SqlConditionNot( simplifiedInner );
						}
					}
				}
			} else if ( expression is SqlCriteria ) {
				SqlCriteria criteria = ( SqlCriteria ) expression;
				// A comparison that can be evaluated up front and is true is removed outright,
				// so it reads as no condition to the caller. A false one is kept.
				if ( criteria.IsEvaluatable() ) {
					SqlValue value = criteria.Evaluate() as SqlValue;
					if ( value.GetValueAsBool( true ) ) {
						result = null;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Rewrites value-versus-column comparisons so that the column comes first, flipping the
		/// operator to match. For example, 5 &gt; a becomes a &lt; 5, and 3 &lt;= b becomes b &gt;=
		/// 3. Operators outside the switch leave the comparison as it is.
		/// </summary>
		private static SqlConditionNode NormalizeConditionNode( SqlConditionNode node ) {
			ISqlElement result = node;
			if ( node is SqlCondition ) {
				SqlCondition condition = ( SqlCondition ) node;
				SqlExpression left = condition.GetLeft();
				SqlExpression right = condition.GetRight();
				if ( left is SqlConditionNode ) {
					left = NormalizeConditionNode( ( SqlConditionNode ) left );
				}
				if ( right is SqlConditionNode ) {
					right = NormalizeConditionNode( ( SqlConditionNode ) right );
				}
				// AND/OR nodes are always rebuilt, even when neither child changed, so callers get
				// a new reference.
				result = new SqlCondition( left, condition.GetLogicOp(), right );
			} else if ( node is SqlCriteria ) {
				SqlCriteria criteria = ( SqlCriteria ) node;
				// The swap applies only when the right side is a column and the left side is a
				// value expression.
				if ( criteria.GetRight() is SqlGeneralColumn && criteria.GetLeft() is SqlValueExpression ) {
					switch ( criteria.GetOperator() ) {
						case ComparisonType.EQUAL: {
							result = new SqlCriteria( criteria.GetRight(), ComparisonType.EQUAL, criteria.GetLeft() );
							break;
						}
						case ComparisonType.BIGGER_EQUAL: {
							result = new SqlCriteria( criteria.GetRight(), ComparisonType.SMALLER_EQUAL, criteria.GetLeft() );
							break;
						}
						case ComparisonType.BIGGER: {
							result = new SqlCriteria( criteria.GetRight(), ComparisonType.SMALLER, criteria.GetLeft() );
							break;
						}
						case ComparisonType.SMALLER_EQUAL: {
							result = new SqlCriteria( criteria.GetRight(), ComparisonType.BIGGER_EQUAL, criteria.GetLeft() );
							break;
						}
						case ComparisonType.SMALLER: {
							result = new SqlCriteria( criteria.GetRight(), ComparisonType.BIGGER, criteria.GetLeft() );
							break;
						}
						case ComparisonType.NOT_EQUAL: {
							result = new SqlCriteria( criteria.GetRight(), ComparisonType.NOT_EQUAL, criteria.GetLeft() );
							break;
						}
					}
				}
			}
			return result as SqlConditionNode;
		}

		/// <summary>
		/// Rebuilds AND/OR nodes recursively and replaces each NOT with the negation of its
		/// operand. Other node kinds are returned unchanged.
		/// </summary>
		private static SqlConditionNode EliminateNegations( SqlConditionNode node ) {
			ISqlElement result = node;
			if ( node is SqlCondition ) {
				SqlCondition condition = ( SqlCondition ) node;
				SqlExpression left = condition.GetLeft();
				SqlExpression right = condition.GetRight();
				if ( left is SqlConditionNode ) {
					left = EliminateNegations( ( SqlConditionNode ) left );
				}
				if ( right is SqlConditionNode ) {
					right = EliminateNegations( ( SqlConditionNode ) right );
				}
				result = new SqlCondition( left, condition.GetLogicOp(), right );
			} else if ( node is SqlConditionNot ) {
				// The NOT operand is cast to a condition node, so it must be one.
				SqlConditionNode inner = ( SqlConditionNode ) ( ( SqlConditionNot ) node ).GetCondition();
				result = NegateCondition( inner );
			}
			return ( SqlConditionNode ) result;
		}

		/// <summary>
		/// Returns the logical negation of a node, pushing NOT inward wherever a direct inverse
		/// exists.
		/// </summary>
		private static SqlConditionNode NegateCondition( SqlConditionNode node ) {
			ISqlElement result = node;
			// IN-subquery and EXISTS conditions have no inverse form here, so they stay wrapped in
			// NOT. These checks run before the general AND/OR check.
			if ( node is SqlConditionInSelect ) {
				result = new SqlConditionNot( node );
			} else if ( node is SqlConditionExists ) {
				result = new SqlConditionNot( node );
			} else if ( node is SqlCondition ) {
				SqlCondition condition = ( SqlCondition ) node;
				SqlExpression left = condition.GetLeft();
				SqlExpression right = condition.GetRight();
				SqlLogicalOperator logicOp;
				if ( condition.GetLogicOp() == SqlLogicalOperator.And ) {
					logicOp = SqlLogicalOperator.Or;
				} else {
					logicOp = SqlLogicalOperator.And;
				}
				// De Morgan's rule turns NOT(a AND b) into NOT a OR NOT b. Passing that through
				// EliminateNegations negates each side in turn.
				result = EliminateNegations( new SqlCondition( new SqlConditionNot( left ),
				  logicOp, new SqlConditionNot( right ) ) );
			} else if ( node is SqlConditionNot ) {
				// A double negation cancels, so the inner condition is cleaned on its own.
				result = EliminateNegations( ( SqlConditionNode ) ( ( SqlConditionNot ) node ).GetCondition() );
			} else if ( node is SqlCriteria ) {
				// Comparison operators are replaced by their complements. For example, a >= 5
				// becomes a < 5 and x IS NULL becomes x IS NOT NULL.
				SqlCriteria criteria = ( SqlCriteria ) node;
				switch ( criteria.GetOperator() ) {
					case ComparisonType.EQUAL: {
						result = new SqlCriteria( criteria.GetLeft(), ComparisonType.NOT_EQUAL, criteria.GetRight() );
						break;
					}
					case ComparisonType.BIGGER_EQUAL: {
						result = new SqlCriteria( criteria.GetLeft(), ComparisonType.SMALLER, criteria.GetRight() );
						break;
					}
					case ComparisonType.BIGGER: {
						result = new SqlCriteria( criteria.GetLeft(), ComparisonType.SMALLER_EQUAL, criteria.GetRight() );
						break;
					}
					case ComparisonType.SMALLER_EQUAL: {
						result = new SqlCriteria( criteria.GetLeft(), ComparisonType.BIGGER, criteria.GetRight() );
						break;
					}
					case ComparisonType.SMALLER: {
						result = new SqlCriteria( criteria.GetLeft(), ComparisonType.BIGGER_EQUAL, criteria.GetRight() );
						break;
					}
					case ComparisonType.NOT_EQUAL: {
						result = new SqlCriteria( criteria.GetLeft(), ComparisonType.EQUAL, criteria.GetRight() );
						break;
					}
					case ComparisonType.IS_NOT: {
						result = new SqlCriteria( criteria.GetLeft(), ComparisonType.IS, criteria.GetRight() );
						break;
					}
					case ComparisonType.IS: {
						result = new SqlCriteria( criteria.GetLeft(), ComparisonType.IS_NOT, criteria.GetRight() );
						break;
					}
					// FALSE, LIKE and IN comparisons get no inverted operator, so they are kept
					// under a NOT.
					case ComparisonType.FALSE:
					case ComparisonType.LIKE:
					case ComparisonType.IN: {
						result = new SqlConditionNot( criteria );
						break;
					}
					case ComparisonType.CUSTOM: {
						result = new SqlCriteria( criteria.GetLeft(), criteria.GetCustomOp(), criteria.GetRight() );
						break;
					}
				}
			}
			return result as SqlConditionNode;
		}

		/// <summary>
		/// Only selects are handled; any other statement is returned as is. The first table and the
		/// criteria go through one-element arrays so that the NormalizeConditionNode overload can
		/// replace them.
		/// </summary>
		private static SqlQueryStatement WrapInNestedQuery( SqlQueryStatement statement ) {
			SqlSelectStatement select = statement as SqlSelectStatement;
			if ( select != null ) {
				SqlCollection < SqlColumn > columns = select.GetColumns();
				SqlConditionNode having = select.GetHavingClause();
				SqlConditionNode criteria = select.GetCriteria();
				SqlCollection < SqlOrderSpec > orderBy = select.GetOrderBy();
				SqlCollection < SqlExpression > groupBy = select.GetGroupBy();
				SqlTable table = select.GetTable();
				SqlCollection < SqlTable > tables = select.GetTables();
				SqlCollection < SqlValueExpression > parameters = select.GetParameterList();
				bool fromLast = select.GetFromLast();
				SqlExpression limit = select.GetLimitExpr();
				SqlExpression offset = select.GetOffsetExpr();
				SqlTable[] tableHolder = new SqlTable[] { table };
				SqlConditionNode[] criteriaHolder = new SqlConditionNode[] { criteria };
				NormalizeConditionNode( columns, tableHolder, criteriaHolder );
				table = tableHolder[0];
				criteria = criteriaHolder[0];
				// The criteria is rebound only when it was replaced, against a table that carries
				// just the alias of the possibly new first table.
				if ( !object.ReferenceEquals( criteria, select.GetCriteria() ) ) {
					SqlCollection < SqlTable > rebindTables = new SqlCollection < SqlTable >();
					rebindTables.Add( new SqlTable( table.GetAlias() ) );
					criteria = RebindCondition( rebindTables, criteria );
				}
				// This replaces entry 0 in the collection the old select returned, and the new
				// select is built from that same collection.
				tables.Set( 0, table );
				SqlSelectStatement result = new SqlSelectStatement(
					columns, having, criteria, orderBy, groupBy,
					select.GetEachGroupBy(), tables, parameters, fromLast,
					limit, offset, select.IsDistinct(),
					statement.GetDialectProcessor()
				);
				result.SetWithClause( statement.GetWithClause() );
				return result;
			}
			return statement;
		}

		/// <summary>
		/// Appends to the result every nested-query table found on the join chain that starts at
		/// the given table. Nested join groups are searched recursively, and a null table adds
		/// nothing.
		/// </summary>
		private static void CollectQueryTables( SqlTable table, SqlCollection < SqlTable > result ) {
			if ( table == null ) {
				return;
			}
			// Nothing is collected unless HasNestedQueryTable accepts the starting table.
			if ( HasNestedQueryTable( table ) ) {
				if ( table.IsNestedQueryTable() ) {
					result.Add( table );
				}
				if ( table.HasJoin() ) {
					SqlJoin join = table.GetJoin();
					SqlTable joined;
					// Each pass handles one join. The next join is read from the joined table, and
					// the loop stops at the first table that has no further join.
					do {
						joined = join.GetTable();
						if ( joined.IsNestedQueryTable() ) {
							result.Add( joined );
						}
						if ( joined.IsNestedJoinTable() ) {
							CollectQueryTables( joined.GetNestedJoin(), result );
						}
						join = joined.GetJoin();
					} while ( joined.HasJoin() );
				}
			}
		}

		/// <summary>
		/// Finds the table that the column refers to and stops at the first matching candidate. A
		/// match is returned as a new plain table with the same name and alias, or as a clone of a
		/// nested-query table. Null means no match was found.
		/// </summary>
		private static SqlTable FindTableForColumn( SqlColumn column, SqlCollection < SqlTable > tables ) {
			SqlTable found = null;
			// An unqualified column keeps a null alias, which lets nested-query candidates be
			// matched by column instead of by alias.
			string alias = null;
			if ( column.GetTable() != null ) {
				alias = column.GetTable().GetAlias();
			}
			foreach ( SqlTable candidate in tables ) {
				bool matched = false;
				SqlTable source = null;
				// A nested-query table matches on its alias. Failing that, an unqualified column
				// matches if the subquery's columns contain it.
				if ( candidate.IsNestedQueryTable() ) {
					if ( StringUtil.AreEqual( candidate.GetAlias(), alias ) ) {
						matched = true; source = candidate;
					} else if ( null == alias ) {
						SqlColumn match = QueryJoinAnalyzer.FindMatchingColumn( column, candidate.GetQuery().GetColumns() );
						if ( match != null ) {
							matched = true;
							source = candidate;
						}
					}
				} else {
					if ( StringUtil.AreEqual( candidate.GetAlias(), alias ) ) {
						matched = true; source = candidate;
					} else {
						// With a single plain table, an alias mismatch still matches. That
						// candidate is returned itself, not copied, because found is already set.
						if ( 1 == tables.Size() ) {
							matched = true; found = candidate;
						} else {
							continue;
						}
					}
				}
				if ( matched ) {
					// Copying happens only for matches by alias or subquery column. A source that
					// is neither simple nor a nested query leaves found null.
					if ( found == null ) {
						if ( IsSimpleTable( source ) ) {
							found = new SqlTable( source.GetName(), source.GetAlias() );
						} else if ( source.IsNestedQueryTable() ) {
							found = ( SqlTable ) source.Clone();
						}
					}
					break;
				}
			}
			return found;
		}
	}
}
