/*
 * Wraps an inner node and hands a visitor to the subclass's VisitCore. A null visitor is ignored,
 * and any exception from VisitCore is rethrown to the caller. GetInner returns the wrapped node,
 * which Accept itself does not use.
 */
using System;
using EvdeFen.Sql;

namespace SqlFunctions
{
    internal abstract class VisitorBase<T> : INode<T>
    {
        private INode<T> inner;

        protected abstract void VisitCore<TResult>(IVisitor<TResult, T> visitor);

        public VisitorBase(INode<T> err)
        {
            this.inner = err;
        }

        public void Accept<TResult>(IVisitor<TResult, T> guard)
        {
            try
            {
                if (guard != null)
                {
                    this.VisitCore<TResult>(guard);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public INode<T> GetInner()
        {
            return this.inner;
        }
    }
}
