/*
 * Keeps, per SqlTable, a sorted map from key column to the ScopeList of operators that bound it.
 * Entries put with onCriteria false go to a nested OptimizationStack instead. PutScopeEvaluators
 * merges new operators into existing lists. GetScopeEvaluators merges both stacks for one table
 * into a new map whose key columns are copies shifted by an execution offset. PlugOperandComparer
 * orders and matches the keys, so operands with the same column name and table alias, ignoring
 * case, share one entry.
 */
using System.Collections.Generic;
using EvdeFen.Sql;
using MelmeTro;
using Asn1Codec;

namespace execmodel {
	public class OptimizationStack : TypedHashtable<SqlTable, DefaultSortedMap<IPlugOperand, ScopeList>>, IOptimizationStack {

		/// <summary>
		/// The nested stack is created on first use and receives entries with onCriteria true, so
		/// they are stored directly there.
		/// </summary>
		public void PutScopeEvaluators(SqlTable tableToOptimize, IPlugOperand columnToMakeKey, ScopeList scopeEvaluators, bool onCriteria) {
			if (!onCriteria) {
				if (joinOnCriteriaOptimizationStack == null) {
					joinOnCriteriaOptimizationStack = new OptimizationStack();
				}

				joinOnCriteriaOptimizationStack.PutScopeEvaluators(tableToOptimize, columnToMakeKey, scopeEvaluators, true);
			} else if (this.ContainsKey(tableToOptimize)) {

				DefaultSortedMap<IPlugOperand, ScopeList> opt = this.Get2(tableToOptimize);
				// 조회의 대상이 되는 컬럼의 스코프 평가자 목록

				if (!opt.ContainsKey(columnToMakeKey)) {
					opt.Replace(columnToMakeKey, scopeEvaluators);
				} else {
					// For an existing column the operators are appended. Inactivity sticks: one
					// inactive list makes the merged list inactive.
					ScopeList scopeEvaluatorsForCol = opt.Get3(columnToMakeKey);

					using (TypedEnumerator<IOperator> enu = scopeEvaluators.GetTypedEnumerator()) {
						while (enu.MoveNext()) {
							scopeEvaluatorsForCol.Add(enu.Current);
						}
					}

					if (!scopeEvaluators.IsActive()) {
						scopeEvaluatorsForCol.SetInactive();
					}
				}
			} else {
				DefaultSortedMap<IPlugOperand, ScopeList> scopeEvaluatorsForCol = new DefaultSortedMap<IPlugOperand, ScopeList>(new PlugOperandComparer());
				scopeEvaluatorsForCol.Replace(columnToMakeKey, scopeEvaluators);

				this.Put(tableToOptimize, scopeEvaluatorsForCol);
			}
		}

		/// <summary>
		/// Returns null when neither stack holds the table or no column survives the merge.
		/// </summary>
		public DefaultSortedMap<IPlugOperand, ScopeList> GetScopeEvaluators(SqlTable table, int executionOffset) {

			object evaluators = (this.ContainsKey(table)) ? (object)this.Get2(table) : null;

			object joinOnCriteriaEvaluators = (joinOnCriteriaOptimizationStack != null && joinOnCriteriaOptimizationStack.ContainsKey(table)) ? (object)joinOnCriteriaOptimizationStack.Get2(table) : null;
			evaluators = GetScopeEvaluatorsToBeOptimized((DefaultSortedMap<IPlugOperand, ScopeList>)evaluators, (DefaultSortedMap<IPlugOperand, ScopeList>)joinOnCriteriaEvaluators, executionOffset);
			return (DefaultSortedMap<IPlugOperand, ScopeList>)evaluators;
		}

		/// <summary>
		/// A main column whose list is inactive takes the nested list for the same column instead,
		/// or is dropped if there is none. Nested-only columns are added when their list is active.
		/// Each key is a copy with its source position reduced by executionOffset; for example,
		/// position 5 with offset 3 becomes 2, and the stored column keeps 5.
		/// </summary>
		private DefaultSortedMap<IPlugOperand, ScopeList> GetScopeEvaluatorsToBeOptimized(DefaultSortedMap<IPlugOperand, ScopeList> evaluators, DefaultSortedMap<IPlugOperand, ScopeList> joinOnCriteriaEvaluator, int executionOffset) {
			if ((evaluators == null && joinOnCriteriaEvaluator == null)) {
				return null;
			}

			DefaultSortedMap<IPlugOperand, ScopeList> newEvaluators = new DefaultSortedMap<IPlugOperand, ScopeList>(new PlugOperandComparer());

			if (evaluators != null) {

				foreach (IPlugOperand column in evaluators.Keys) {
					object evlsO = evaluators.Get3(column);

					ScopeList evls = (ScopeList)evlsO;
					if (!((ScopeList)evlsO).IsActive()) {
						if (joinOnCriteriaEvaluator == null || !joinOnCriteriaEvaluator.ContainsKey(column)) {
							continue;
						}

						evls = joinOnCriteriaEvaluator.Get3(column);

					}

					object newColumn = column.MakeCopy(column.NestedLevel(), column.AssociatedNode());
					((IPlugOperand)newColumn).SetSourcePosition(((IPlugOperand)newColumn).GetSourcePosition() - executionOffset);
					newEvaluators.Replace((IPlugOperand)newColumn, evls);

					// evls equals evlsO only when the main list was active. Only then are the
					// nested operators for the column appended to evls, the list taken from the
					// main map.
					if (joinOnCriteriaEvaluator != null && (object)evls == evlsO && joinOnCriteriaEvaluator.ContainsKey(column)) {

						object toBeOptimized = joinOnCriteriaEvaluator.Get3(column);

						if (((ScopeList)toBeOptimized).IsActive()) {

							using (TypedEnumerator<IOperator> enu = ((ScopeList)toBeOptimized).GetTypedEnumerator()) {
								while (enu.MoveNext()) {
									evls.Add(enu.Current);
								}
							}
						}
					}
				}
			}

			if (joinOnCriteriaEvaluator != null) {

				foreach (IPlugOperand column in joinOnCriteriaEvaluator.Keys) {

					if ((evaluators != null && evaluators.ContainsKey(column))) continue;

					ScopeList joinOnOperators = joinOnCriteriaEvaluator.Get3(column);

					if (!joinOnOperators.IsActive()) continue;

					object newColumn = column.MakeCopy(column.NestedLevel(), column.AssociatedNode());
					((IPlugOperand)newColumn).SetSourcePosition(((IPlugOperand)newColumn).GetSourcePosition() - executionOffset);
					newEvaluators.Replace((IPlugOperand)newColumn, joinOnOperators);

				}
			}

			return (newEvaluators.Size2() > 0) ? newEvaluators : null;
		}

		private sealed class PlugOperandComparer : IComparer<IPlugOperand> {

			public int Compare(IPlugOperand a, IPlugOperand b) {
				// Same reference gives 0. Otherwise the column names are compared, then the table
				// aliases, both ignoring case.
				if (a == b) return 0;

				int c = Utilities.CompareToIgnoreCase__(a.SourcColumn(), b.SourcColumn());

				if (c != 0)
					return c;

				return Utilities.CompareToIgnoreCase__(a.SourceTable().GetAlias(), b.SourceTable().GetAlias());
			}
		}

		/// <summary>
		/// Created lazily; it holds the entries put with onCriteria false.
		/// </summary>
		private OptimizationStack joinOnCriteriaOptimizationStack;
	}
}
