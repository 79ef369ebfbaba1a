/*
 * Base for nodes of an operator tree: each node has a name and a parent, and through subclasses an
 * operand and a list of children. Context questions such as IsCriteria or IsGroupBy are answered
 * by walking up the parent chain, while group equality compares names and then the children
 * pairwise. Target metadata is produced once by the subclass's CollectTargetMetaData and cached.
 * Each operator also records the SQL elements it came from, so callers can test whether a given
 * element belongs to it.
 */
using Asn1Codec;
using EvdeFen.Sql;
using System;

namespace execmodel
{
    public abstract partial class BaseOperator : Value, IOperator, IProjectedSqlCollection
    {
        /// <summary>
        /// Two operators match when both have no child list, or when both have lists of equal
        /// length whose children match pairwise through EqualsToGroup.
        /// </summary>
        public static bool IsSameStructure(IOperator o1, IOperator o2)
        {
            TypedList<IOperand> ch1 = o1.Children();
            TypedList<IOperand> ch2 = o2.Children();
            // The is test is false for null, so this XOR catches the case where exactly one side
            // is null.
            if (ch1 is TypedList<IOperand> ^ ch2 is TypedList<IOperand>)
            {
                // Structurally different
                return false;
            }
            // Past the XOR, both lists are null or both are non-null, so this condition means both
            // exist.
            if (ch1 != null || ch2 != null)
            {
                if (ch1.GetCount() != ch2.GetCount())
                {
                    // Structurally different
                    return false;
                }
                for (int i = 0; i < ch1.GetCount(); i++)
                {
                    IOperator c1 = ch1.Get(i);
                    Object c2 = ch2.Get(i);
                    if (!((IOperand)c1).EqualsToGroup(c2 as IOperand))
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// The node's single operand; AggregateColumn sets it in ReplaceChild.
        /// </summary>
        internal IOperand Operand;

        public abstract void ReplaceChild(IOperand oldChild, IOperand newChild);
        public abstract TypedList<IOperand> Children();

        internal int TargetPosition;
        internal ColumnInfo TargetColumn;

        internal bool IsPseudoArgument;

        /// <summary>
        /// Filled on the first GetTargetMetaData call and never refreshed afterwards.
        /// </summary>
        private ColumnInfo cachedTargetMetadata;

        protected abstract ColumnInfo CollectTargetMetaData();

        /// <summary>
        /// The operator starts with a null value and an empty list of SQL elements.
        /// </summary>
        protected BaseOperator(String name, IOperator parent) : base((Object)null)
        {
            pairedSqlObject = new StateHolder();
            pairedSqlObject.Entries = new TypedList<Object>();
            ParentOperator = parent;
            OperatorName = name;
        }

        /// <summary>
        /// Wraps the cached metadata in a new ColumnInfo carrying the caller's ordinal, so callers
        /// asking for different ordinals all share one metadata computation.
        /// </summary>
        public ColumnInfo GetTargetMetaData(int expectedOrdinal)
        {
            if (cachedTargetMetadata == null)
            {
                cachedTargetMetadata = CollectTargetMetaData();
            }
            return (new ColumnInfo(expectedOrdinal, cachedTargetMetadata));
        }

        public String Name()
        {
            return OperatorName;
        }

        public IOperator Parent()
        {
            return ParentOperator;
        }

        internal SqlFormulaColumn FormulaColumn;

        private StateHolder pairedSqlObject;

        /// <summary>
        /// The SQL elements this operator was built from.
        /// </summary>
        internal sealed class StateHolder
        {
            internal TypedList<object> Entries;

            internal StateHolder()
            {
            }
        }

        /// <summary>
        /// Recorded elements are later matched by reference in ContainsNonPushableSqlElement.
        /// </summary>
        public void AddSqlElement(Object sqlObject)
        {
            pairedSqlObject.Entries.Add(sqlObject);
        }

        public void RemoveSqlElement(Object sqlObject)
        {
            pairedSqlObject.Entries.Remove(sqlObject);
        }

        public bool ContainsNonPushableSqlElement(Object sqlObject)
        {
            // Null is never treated as a member.
            if (sqlObject == null)
            {
                return false;
            }
            TypedEnumerator<Object> it = pairedSqlObject.Entries.GetTypedEnumerator();
            try
            {
                while (it.MoveNext())
                {
                    Object o = it.Current;
                    // Reference equality is used, so an equal but different object does not count.
                    if (sqlObject == o)
                    {
                        return true;
                    }
                }
            }
            finally
            {
                if (it != null)
                {
                    ((IDisposable)it).Dispose();
                }
            }
            return false;
        }

        /// <summary>
        /// True as soon as any element of the list has been recorded; a null list gives false.
        /// </summary>
        public bool ContainsNonPushableSqlElement(TypedList<Object> sqlObjects)
        {
            if (sqlObjects == null)
            {
                return false;
            }
            TypedEnumerator<Object> it = sqlObjects.GetTypedEnumerator();
            try
            {
                while (it.MoveNext())
                {
                    Object value_ = it.Current;
                    if (ContainsNonPushableSqlElement(value_))
                    {
                        return true;
                    }
                }
            }
            finally
            {
                if (it != null)
                {
                    ((IDisposable)it).Dispose();
                }
            }
            return false;
        }

        /// <summary>
        /// The names are checked through StringUtil.ru first, and only when that check passes are
        /// the children compared.
        /// </summary>
        public bool EqualsToGroup(IOperator g)
        {
            if (!StringUtil.ru(Name(), g.Name()))
            {
                return false;
            }
            return IsSameStructure(this, g);
        }

        public abstract void Prepare(ICompilationResult queryCompilationResult);

        public abstract IValue Exec(IRow source);

        public abstract IValue Finalize(IRow target);

        public abstract IOperator[] GetResultDimensions();

        /// <summary>
        /// A no-op by default; AggregateColumn overrides it to store the position.
        /// </summary>
        public virtual void SetTargetPosition(int index)
        {
            // Do nothing
        }

        public abstract int GetTargetPosition();

        public virtual void SetTargetRank(int rank)
        {
            // Do nothing
        }

        public abstract int GetTargetRank();

        public virtual String TargetName()
        {
            return Name();
        }

        public abstract String TargetRecordset();

        /// <summary>
        /// Walks up the parent chain, and the root answers false; subclasses may override it, as
        /// AggregateColumn does to return false directly.
        /// </summary>
        public virtual bool IsCriteria()
        {
            if (Parent() != null)
            {
                return (Parent().IsCriteria());
            }
            return false;
        }

        public virtual bool IsHavingCriteria()
        {
            if (Parent() != null)
            {
                return (Parent().IsHavingCriteria());
            }
            return false;
        }

        public virtual bool IsJoinCriteria()
        {
            if (Parent() != null)
            {
                return (Parent().IsJoinCriteria());
            }
            return false;
        }

        public virtual bool IsAggregatable()
        {
            if (Parent() != null)
            {
                return (Parent().IsAggregatable());
            }
            return false;
        }

        public virtual bool IsGroupBy()
        {
            if (Parent() != null)
            {
                return (Parent().IsGroupBy());
            }
            return false;
        }

        public virtual bool IsOrderBy()
        {
            if (Parent() != null)
            {
                return (Parent().IsOrderBy());
            }
            return false;
        }

        public abstract bool IsStaticValue();
    }
}
