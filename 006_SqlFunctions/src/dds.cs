/*
 * A named, ordered group of expressions that is itself a value list, serving both as an expression
 * node and as a dynamic value. Its children are the list items, and per-child queries such as
 * validity, satisfaction, matching, weighting and node collection walk them with a cursor that is
 * disposed in a finally block. Node-level flags report fixed values or defer to the parent.
 * Cloning and resolving build a new parentless group from copies or resolved values of each child.
 * Groups compare item by item, scaling the first difference by that position's weight.
 */
using SqlFunctions;
using System;
using EvdeFen.Sql;
namespace SqlFunctions
{
    internal class ExpressionGroup : ValueList, Expression, ColumnSource, IQueryMember, DynamicValue
    {
        private ColumnSource parent;
        /// <summary>
        /// When true, groups whose items all tie compare as equal. Otherwise the tie is broken by
        /// the difference of their base hashes.
        /// </summary>
        private bool ignoreIdentity;
        private String name;
        /// <summary>
        /// Per-position multipliers for comparison differences. It may be null or shorter than the
        /// item count until ApplyWeights pads it.
        /// </summary>
        private int[] weights;
        /// <summary>
        /// Creates a parentless group, the form used for copies.
        /// </summary>
        private ExpressionGroup(String name, bool ignoreIdentity, int[] weights) : this(name, (ColumnSource) null, ignoreIdentity, weights)
        {

        }

        /// <summary>
        /// Stays -1 until SetSortKey is called.
        /// </summary>
        private int sortKey = -1;
        /// <summary>
        /// Each construction takes the current nextId and increments it, so base ids follow
        /// creation order.
        /// </summary>
        public ExpressionGroup(String name, ColumnSource parent, bool ignoreIdentity, int[] weights) : base(nextId++)
        {
            this.parent = parent;
            this.ignoreIdentity = ignoreIdentity;
            this.name = name;
            this.weights = weights;
        }

        public ExpressionGroup(String name, ColumnSource parent) : this(name, parent, (bool) false, (int[]) null)
        {

        }

        public void Bind(Object value)
        {
        }

        /// <summary>
        /// Null never matches. Otherwise this returns true as soon as any child, cast to
        /// IQueryMember, matches the value.
        /// </summary>
        public bool MatchesAny(Object value)
        {
            if (value == null)
            {
                return false;
            }
            // GetChildren builds a new list, so the cursor walks a separate list holding the same
            // children.
            ItemEnumerator<Expression> cursor = GetChildren().GetCursor();
            try
            {
                while (cursor.MoveNext())
                {
                    ColumnSource child = cursor.Current;
                    if (((IQueryMember) child).MatchesAny(value))
                    {
                        return true;
                    }
                }
            }
            finally
            {
                if (cursor != null)
                {
                    cursor.Dispose();
                }
            }
            return false;
        }

        /// <summary>
        /// True if any value in the list matches any child. A null list matches nothing.
        /// </summary>
        public bool MatchesAny(ExpressionList<Object> values)
        {
            if (values == null)
            {
                return false;
            }
            ItemEnumerator<Object> cursor = values.GetCursor();
            try
            {
                while (cursor.MoveNext())
                {
                    Object value = cursor.Current;
                    if (MatchesAny(value))
                    {
                        return true;
                    }
                }
            }
            finally
            {
                if (cursor != null)
                {
                    cursor.Dispose();
                }
            }
            return false;
        }

        public ColumnSource GetParent()
        {
            ColumnSource result = parent;
            return result;
        }

        /// <summary>
        /// A null oldChild appends newChild. Otherwise the first item that is the same reference as
        /// oldChild is removed and newChild is inserted at its index; if no item matches, nothing
        /// changes.
        /// </summary>
        public void ReplaceChild(Expression oldChild, Expression newChild)
        {
            int index;
            DynamicValue item;
            if (oldChild == null)
            {
                Add(newChild);
            }
            else
            {
                index = 0;
                ItemEnumerator<DynamicValue> cursor = GetCursor();
                try
                {
                    while (cursor.MoveNext())
                    {
                        item = cursor.Current;
                        if (item == ((DynamicValue) oldChild))
                        {
                            Remove(oldChild);
                            InsertAt(index, (DynamicValue) newChild);
                            // Returns right after the edit so the cursor never advances over the
                            // changed list.
                            return;
                        }
                        index++;
                    }
                }
                finally
                {
                    if (cursor != null)
                    {
                        cursor.Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// True only if every item is fully valid, so an empty group is valid.
        /// </summary>
        public bool IsFullyValid()
        {
            DynamicValue item;
            ItemEnumerator<DynamicValue> cursor = GetCursor();
            try
            {
                while (cursor.MoveNext())
                {
                    item = cursor.Current;
                    if (!((ColumnSource) item).IsFullyValid())
                    {
                        return false;
                    }
                }
            }
            finally
            {
                if (cursor != null)
                {
                    cursor.Dispose();
                }
            }
            return true;
        }

        public bool IsTerminal()
        {
            bool result = false;
            return result;
        }

        public bool IsOptional()
        {
            bool result = false;
            return result;
        }

        public bool NeedsAlias()
        {
            bool result = false;
            return result;
        }

        public bool IsCollapsed()
        {
            bool result = false;
            return result;
        }

        public bool IsParentBound()
        {
            // A group is parent-bound, and likewise parent-grouped, only through its parent chain;
            // a group without a parent is neither.
            bool result = GetParent() != null && GetParent().IsParentBound();
            return result;
        }

        public bool IsParentGrouped()
        {
            bool result = GetParent() != null && GetParent().IsParentGrouped();
            return result;
        }

        /// <summary>
        /// Pads weights with 1s up to the item count while keeping existing entries, so weights {3}
        /// with three items becomes {3, 1, 1}. Each child then applies its own weights with the
        /// same context.
        /// </summary>
        public void ApplyWeights(IBindingSource context)
        {
            int[] expanded;
            int index;
            DynamicValue item;
            if (weights == null || weights.Length < GetCount())
            {
                expanded = new int[GetCount()];
                index = 0;
                if (weights != null)
                {
                    while (index < weights.Length)
                    {
                        expanded[index] = weights[index];
                        index++;
                    }
                }
                while (index < expanded.Length)
                {
                    expanded[index] = 1;
                    index++;
                }
                weights = expanded;
            }
            ItemEnumerator<DynamicValue> cursor = GetCursor();
            try
            {
                while (cursor.MoveNext())
                {
                    item = cursor.Current;
                    ((Expression) item).ApplyWeights(context);
                }
            }
            finally
            {
                if (cursor != null)
                {
                    cursor.Dispose();
                }
            }
        }

        /// <summary>
        /// The copy has no parent and refers to the same weights array. Each child's clone is added
        /// through AddFlattened.
        /// </summary>
        public DynamicValue CloneSubtree(DataRow2 row)
        {
            ExpressionGroup copy = new ExpressionGroup(name, ignoreIdentity, weights);
            DynamicValue item, result;
            ItemEnumerator<DynamicValue> cursor = GetCursor();
            try
            {
                while (cursor.MoveNext())
                {
                    item = cursor.Current;
                    copy.AddFlattened(((Expression) item).CloneSubtree(row));
                }
            }
            finally
            {
                if (cursor != null)
                {
                    cursor.Dispose();
                }
            }
            result = copy;
            return result;
        }

        public DynamicValue Resolve(DataRow2 row)
        {
            // Resolving a group yields the group itself, unchanged.
            DynamicValue result = this;
            return result;
        }

        /// <summary>
        /// Builds a parentless copy that uses the ignoreIdentity argument in place of this group's
        /// own flag and holds each child's resolved value.
        /// </summary>
        public DynamicValue ResolveCopy(DataRow2 row, bool ignoreIdentity)
        {
            ExpressionGroup copy = new ExpressionGroup(name, ignoreIdentity, weights);
            DynamicValue item, result;
            ItemEnumerator<DynamicValue> cursor = GetCursor();
            try
            {
                while (cursor.MoveNext())
                {
                    item = cursor.Current;
                    copy.AddFlattened(((Expression) item).Resolve(row));
                }
            }
            finally
            {
                if (cursor != null)
                {
                    cursor.Dispose();
                }
            }
            result = copy;
            return result;
        }

        public void NotifyAdded(Object value)
        {
        }

        public void NotifyRemoved(Object value)
        {
        }

        /// <summary>
        /// True only if every item is satisfied, so an empty group is satisfied.
        /// </summary>
        public bool IsSatisfied()
        {
            DynamicValue item;
            ItemEnumerator<DynamicValue> cursor = GetCursor();
            try
            {
                while (cursor.MoveNext())
                {
                    item = cursor.Current;
                    if (!item.IsSatisfied())
                    {
                        return false;
                    }
                }
            }
            finally
            {
                if (cursor != null)
                {
                    cursor.Dispose();
                }
            }
            return true;
        }

        public int CompareHash(DynamicValue other)
        {
            // Null sorts as int.MaxValue. Another group is compared by its values; any other value
            // is ordered by its hash code.
            int result = other == null ? int.MaxValue : other is ExpressionGroup ? CompareStructure((ExpressionGroup)other) : GetHashCode().CompareTo(other.GetHashCode());
            return result;
        }

        /// <summary>
        /// Compares items at the same index and returns the first nonzero CompareHash multiplied by
        /// that position's weight, so -1 at index 1 with weights {1, 4} gives -4. If every item
        /// ties, it returns 0 when ignoreIdentity is set and the base hash difference otherwise.
        /// weights must cover every compared index, which ApplyWeights ensures.
        /// </summary>
        public int CompareStructure(ExpressionGroup other)
        {
            if (other == null)
            {
                return int.MaxValue;
            }
            if (this == other)
            {
                // The same instance is equal without walking its items.
                return 0;
            }
            int index, difference;
            index = 0;
            difference = 0;
            ItemEnumerator<DynamicValue> cursor = GetCursor();
            try
            {
                while (cursor.MoveNext())
                {
                    DynamicValue item = cursor.Current;
                    DynamicValue otherItem = other.GetAt(index);
                    difference = item.CompareHash(otherItem);
                    if (difference != 0)
                    {
                        difference *= weights[index];
                        return difference;
                    }
                    index++;
                }
            }
            finally
            {
                if (cursor != null)
                {
                    cursor.Dispose();
                }
            }
            return ignoreIdentity ? 0 : GetBaseHash() - other.GetBaseHash();
        }

        public int GetSortIndex()
        {
            // A group sorts with the ordinal of the Null value kind.
            int result = ValueBase.ValueKind.Null.GetOrdinal();
            return result;
        }

        public int GetInvalidId()
        {
            int result = -99;
            return result;
        }

        /// <summary>
        /// Returns a new list of the items cast to Expression; changing that list does not change
        /// the group.
        /// </summary>
        public ExpressionList<Expression> GetChildren()
        {
            ExpressionList<Expression> children = new ExpressionList<Expression>();
            DynamicValue item;
            ExpressionList<Expression> result;
            ItemEnumerator<DynamicValue> cursor = GetCursor();
            try
            {
                while (cursor.MoveNext())
                {
                    item = cursor.Current;
                    children.Add((Expression) item);
                }
            }
            finally
            {
                if (cursor != null)
                {
                    cursor.Dispose();
                }
            }
            result = children;
            return result;
        }

        public String GetColumnAlias()
        {
            String result = null;
            return result;
        }

        public String GetTableAlias()
        {
            String result = null;
            return result;
        }

        public int GetSortKey()
        {
            int result = sortKey;
            return result;
        }

        public void SetSortKey(int value)
        {
            sortKey = value;
        }

        public void SetPriority(int value)
        {
        }

        public int GetMaxRank()
        {
            int result = int.MaxValue;
            return result;
        }

        public ColumnInfo GetColumnAt(int index)
        {
            ColumnInfo result = null;
            return result;
        }

        public String GetName()
        {
            String result = name;
            return result;
        }

        /// <summary>
        /// Concatenates each child's GetAllNodes array in child order. The group itself is not
        /// included.
        /// </summary>
        public ColumnSource[] GetAllNodes()
        {
            ExpressionList<ColumnSource> nodes = new ExpressionList<ColumnSource>();
            ColumnSource child;
            ColumnSource[] childNodes, result;
            ItemEnumerator<Expression> cursor = GetChildren().GetCursor();
            try
            {
                while (cursor.MoveNext())
                {
                    child = cursor.Current;
                    childNodes = child.GetAllNodes();
                    ColumnSource[] list = childNodes;
                    for (int index = 0; index < list.Length; index++)
                    {
                        ColumnSource node = list[index];
                        nodes.Add(node);
                    }
                }
            }
            finally
            {
                if (cursor != null)
                {
                    cursor.Dispose();
                }
            }
            result = (ColumnSource[]) nodes.ToTypedArray(typeof(ColumnSource));
            return result;
        }

        public bool IsSameAs(ColumnSource other)
        {
            bool result;
            // Names are compared case-insensitively first, and only equal names go on to the
            // structural equivalence check.
            if (!Utilities.EqualsIgnoreCase(GetName(), other.GetName()))
            {
                result = false;
            }
            else
            {
                result = ColumnExpressionBase.AreEquivalent(this, other);
            }
            return result;
        }

        public bool IsComputed()
        {
            bool result = false;
            return result;
        }

        public bool IsFunctionCall()
        {
            bool result = false;
            return result;
        }

        /// <summary>
        /// A shorter or null array needs ApplyWeights again before CompareStructure is used.
        /// </summary>
        public void SetWeights(int[] value)
        {
            weights = value;
        }

        /// <summary>
        /// Shared counter supplying the base id of each new group.
        /// </summary>
        private static int nextId = 0;
    }

    /// <summary>
    /// Group subtype that adds nothing beyond the public ValueOfFuncKey constant.
    /// </summary>
    internal sealed class ValueFunctionNode : ExpressionGroup
    {
        public ValueFunctionNode(String name, ColumnSource parent) : base(name, parent)
        {
        }

        public static String ValueOfFuncKey = "VALUEOFFUNC";
    }

}
