/*
 * Models a statement node in a tree of elements; each node holds its SQL, a context value and
 * child elements. CompileSources first records this statement's source tables under its depth. It
 * then analyzes depth-first, so child statements, numbered one level deeper, are analyzed before
 * their parent, and finally marks the result compiled. Visiting follows the same order: all
 * children, then this node with its context. By default the sources are just the statement's root
 * table, if it has one.
 */
using Asn1Codec;
using EvdeFen.Sql;
using System;

namespace execmodel {
    public abstract class Statement<P> : Element<P> {

        /// <summary>
        /// Ordered child elements, appended by AddChild and visited and analyzed in this order.
        /// </summary>
        private TypedList<IElement<P>> mChildren;
        private SqlStatement mSql;
        private P context;

        protected Statement(P context, SqlStatement statement, IElement<P> parent)
            : base(parent) {
            this.mChildren = new TypedList<IElement<P>>();
            this.mSql = statement;
            this.context = context;
        }

        /**
         * Return the root table of this statement, if there is any.
         * 
         * @return root table of this statement
         */
        private SqlTable GetRootTable() {
            object tmp = OnExtractRootTable(GetSqlStatement());
            return (SqlTable)tmp;
        }

        protected P Context() {
            return context;
        }

        public TypedList<IElement<P>> Children() {
            object children = mChildren;
            return (TypedList<IElement<P>>)children;
        }

        public SqlStatement GetSqlStatement() {
            return mSql;
        }

        /// <summary>
        /// Counts IElement ancestors: with no parent the level is 0, and a statement whose parent's
        /// own Parent() returns null gets level 1.
        /// </summary>
        protected int GetLevel() {
            int result = 0;
            object  current = Parent();
            while (current as IElement<P> != null) {
                current = ((IElement<P>)current).Parent();
                result++;
            }
            return result;
        }

        protected void AddChild(IElement<P> child) {
            mChildren.Add(child);
        }

        /// <summary>
        /// Any exception thrown by OnInit is passed on to the caller; a failed init leaves the
        /// children in whatever state OnInit reached.
        /// </summary>
        protected void Init() {
            try {
                OnInit(mChildren);
            }
            catch (Exception) { throw; }
        }

        /// <summary>
        /// The default empties the list, so an override that calls base should add children
        /// afterwards.
        /// </summary>
        protected virtual void OnInit(TypedList<IElement<P>> children) {
            children.Clear();
        }

        protected override void OnAccept<R>(IVisitor<R, P> visitor) {
            using (TypedEnumerator<IElement<P>> children = Children().GetTypedEnumerator()) {
                while (children.MoveNext()) {
                    object childInstance = children.Current;
                    (childInstance as IElement<P>).Accept(visitor);
                }
            }
            visitor.Visit(this, Context());
        }

        protected abstract void OnAnalyzeSources(int currentLevel, ICompilationResult result);

        /// <summary>
        /// Sources must be collected before analysis, and SetCompiled is reached only when both
        /// steps finish without throwing.
        /// </summary>
        public void CompileSources(ICompilationResult result) {
            CollectSources(result);
            Analyze(0, result);
            result.SetCompiled(true);
        }

        public void CollectSources(ICompilationResult result) {
            object tmp = OnCollectSources(result, GetSqlStatement());
            result.SetLevelSources(GetLevel(), tmp as TypedList<SqlTable>);
        }

        /// <summary>
        /// Levels here count from 0 at the statement CompileSources was called on, while
        /// CollectSources uses GetLevel, which counts ancestors instead.
        /// </summary>
        private void Analyze(int currentLevel, ICompilationResult result) {
            using (TypedEnumerator<IElement<P>> children = Children().GetTypedEnumerator()) {
                while (children.MoveNext()) {
                    object child = children.Current;
                    bool isStatement = child as Statement<P> != null;
                    // Non-statement children take no part in analysis.
                    if (isStatement) {
                        ((Statement<P>)child).Analyze(currentLevel + 1, result);
                    }
                }
            }
            OnAnalyzeSources(currentLevel, result);
        }

        /// <summary>
        /// Yields a list with zero or one table: the root table when one is present.
        /// </summary>
        protected virtual TypedList<SqlTable> OnCollectSources(ICompilationResult result, SqlStatement sql) {
            object tables = new TypedList<SqlTable>();
            ISqlElement element = GetRootTable();
            bool isRoot = (SqlTable)element != null;
            if (isRoot) {
                ((TypedList<SqlTable>)tables).Add((SqlTable)element);
            }
            object result2 = tables as TypedList<SqlTable>;
            return (TypedList<SqlTable>)result2;
        }

        protected virtual SqlTable OnExtractRootTable(SqlStatement sql) {
            return sql.GetTable();
        }

    }
}
