/*
 * Collects scope evaluators per table and per key column, keeping those added for ON criteria in
 * this stack and those added for WHERE criteria in a nested stack. PutScopeEvaluators fills either
 * layer. GetScopeEvaluators reads one table's entry from both layers and hands them to
 * CombineScopeDictionaries, which builds a new dictionary of copied column keys shifted by an
 * execution offset. Column keys are ordered by ColumnComparer, so two operands that name the same
 * column and table compare equal.
 */
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;

namespace execmodel
{
    public partial class OptimizationStack : TypedHashtable<TableSource, KeySortedList<IPlugOperand, ScopeList>>, IOptimizationStack
    {
        /// <summary>
        /// Merges one table's ON layer and WHERE layer into a new dictionary. It returns null when
        /// both inputs are null or when nothing survives the merge. ON keys are handled first, then
        /// WHERE keys the ON layer lacks, so a column present in both layers yields one entry built
        /// in the ON pass.
        /// </summary>
        private KeySortedList<IPlugOperand, ScopeList> CombineScopeDictionaries(
            KeySortedList<IPlugOperand, ScopeList> onCriteriaDict,
            KeySortedList<IPlugOperand, ScopeList> whereCriteriaDict, int execOffset)
        {
            KeySortedList<IPlugOperand, ScopeList> dictToReturn;

            if ((onCriteriaDict == null) && (whereCriteriaDict == null))
                dictToReturn = null;
            else
            {
                dictToReturn = new KeySortedList<IPlugOperand, ScopeList>(new ColumnComparer());
                if (onCriteriaDict != null)
                    foreach (object key in onCriteriaDict.Keys)
                    {
                        object list1 = onCriteriaDict.GetValue((IPlugOperand)key);
                        ScopeList scList = (ScopeList)list1;
                        // An inactive ON list is replaced by the WHERE list for the same column,
                        // whatever that list's own active state; with no WHERE entry the column is
                        // dropped.
                        if (((ScopeList)list1).IsActive() == false)
                            if ((whereCriteriaDict != null) && (whereCriteriaDict.ContainsKey((IPlugOperand)key)))
                                scList = (ScopeList)whereCriteriaDict.GetValue((IPlugOperand)key);
                            else
                                continue;

                        // Each returned key comes from MakeCopy with the original's nesting level
                        // and node, and its source position is reduced by execOffset; for example,
                        // position 10 with execOffset 3 becomes 7.
                        IPlugOperand plugOperandCopy =
                            ((IPlugOperand)key).MakeCopy(((IPlugOperand)key).NestedLevel(),
                            ((IPlugOperand)key).AssociatedNode()) as IPlugOperand;
                        plugOperandCopy.SetSourcePosition(plugOperandCopy.GetSourcePosition() - execOffset);
                        dictToReturn.AddNewEntry(plugOperandCopy as IPlugOperand, scList as ScopeList);
                        // When the ON list was kept, active WHERE evaluators for the same column
                        // are appended to the list object obtained from onCriteriaDict, not to a
                        // new list.
                        if ((whereCriteriaDict != null) && ((object)scList == list1)
                            && (whereCriteriaDict.ContainsKey((IPlugOperand)key)))
                        {
                            object list2 = whereCriteriaDict.GetValue((IPlugOperand)key);
                            ScopeList sl = list2 as ScopeList;
                            if (sl.IsActive())
                            {
                                foreach (IOperator eval in sl)
                                    (scList as ScopeList).Add(eval);
                            }
                        }
                    }

                // Second pass: columns found only in the WHERE layer are added when their list is
                // active; inactive ones are left out.
                if (whereCriteriaDict != null)
                    foreach (object key in whereCriteriaDict.Keys)
                    {
                        if (onCriteriaDict != null)
                            if (onCriteriaDict.ContainsKey((IPlugOperand)key))
                                continue;
                        object list = whereCriteriaDict.GetValue((IPlugOperand)key);
                        if ((list as ScopeList).IsActive())
                        {
                            IPlugOperand plugOperandCopy =
                                (key as IPlugOperand).MakeCopy(((IPlugOperand)key).NestedLevel(),
                                (key as IPlugOperand).AssociatedNode()) as IPlugOperand;
                            plugOperandCopy.SetSourcePosition(
                                (plugOperandCopy as IPlugOperand).GetSourcePosition() - execOffset);
                            dictToReturn.AddNewEntry(plugOperandCopy as IPlugOperand, list as ScopeList);
                        }
                    }

                // An empty merge result is reported as null, the same as when both inputs were
                // null.
                dictToReturn = (dictToReturn.Count > 0) ? dictToReturn as KeySortedList<IPlugOperand, ScopeList> :
                     null;
            }

            return dictToReturn as KeySortedList<IPlugOperand, ScopeList>;
        }

        /// <summary>
        /// ON criteria are stored in this stack. WHERE criteria are forwarded to a nested stack,
        /// created on first use, and stored there with onCriteria true so that call does not
        /// forward again.
        /// </summary>
        public void PutScopeEvaluators(TableSource tableToOptimize, IPlugOperand columnToMakeKey,
                                       ScopeList scopeEvaluators, bool onCriteria)
        {
            if (onCriteria == false)
            {
                if (this.__state.nested == null)
                    this.__state.nested = new OptimizationStack();
                this.__state.nested.PutScopeEvaluators(tableToOptimize, columnToMakeKey, scopeEvaluators, true);
                return;
            }

            // An existing column entry absorbs the new evaluators; otherwise the passed list
            // object itself becomes the entry.
            if (this.ContainsKey(tableToOptimize))
            {
                object dict = Lookup(tableToOptimize);
                if ((dict as KeySortedList<IPlugOperand, ScopeList>).ContainsKey(columnToMakeKey) == false)
                    (dict as KeySortedList<IPlugOperand, ScopeList>).AddNewEntry(
                        columnToMakeKey, scopeEvaluators);
                else
                {
                    object scopeList = (dict as KeySortedList<IPlugOperand, ScopeList>).GetValue(columnToMakeKey);
                    foreach (IOperator eval in scopeEvaluators)
                        (scopeList as ScopeList).Add(eval);
                    // Merging an inactive list marks the stored list inactive, even if the stored
                    // list was active before.
                    if (scopeEvaluators.IsActive() == false)
                        (scopeList as ScopeList).SetInactive();
                }
            }
            else
            {
                // First column for this table: a new dictionary ordered by ColumnComparer is
                // created and stored under the table.
                object dict = new KeySortedList<IPlugOperand, ScopeList>(new ColumnComparer());
                (dict as KeySortedList<IPlugOperand, ScopeList>).AddNewEntry(columnToMakeKey, scopeEvaluators);
                Store(tableToOptimize, dict as KeySortedList<IPlugOperand, ScopeList>);
            }
        }

        /// <summary>
        /// Either layer may lack the table, and the nested stack may not exist yet; the result is
        /// null when neither layer yields a usable column.
        /// </summary>
        public KeySortedList<IPlugOperand, ScopeList> GetScopeEvaluators(TableSource table, int executionOffset)
        {
            object onCriteriaDict = this.ContainsKey(table) ? Lookup(table) : null;
            object whereCriteriaDict = (this.__state.nested == null) ? null :
                (this.__state.nested.ContainsKey(table) ? this.__state.nested.Lookup(table) : null);
            object dict = CombineScopeDictionaries(
                onCriteriaDict as KeySortedList<IPlugOperand, ScopeList>,
                whereCriteriaDict as KeySortedList<IPlugOperand, ScopeList>, executionOffset);
            return dict as KeySortedList<IPlugOperand, ScopeList>;
        }

        public OptimizationStack()
        {
            this.__state = new OpStack();
        }

        /// <summary>
        /// Orders column keys by source column and then by source table name, both compared through
        /// Utilities.CompareToIgnoreCase__; the same reference compares equal without either
        /// lookup.
        /// </summary>
        private sealed class ColumnComparer : IComparer<IPlugOperand>
        {
            public int Compare(IPlugOperand plOp1, IPlugOperand plOp2)
            {
                if (plOp1 == plOp2)
                    return 0;

                int retVal = Utilities.CompareToIgnoreCase__(plOp1.SourcColumn(), plOp2.SourcColumn());
                if (retVal != 0)
                    return retVal;
                int retVal2 = Utilities.CompareToIgnoreCase__(
                    plOp1.SourceTable().GetName(), plOp2.SourceTable().GetName());
                return retVal2;
            }
        }
    }
}
