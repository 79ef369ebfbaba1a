namespace SqlFunctions
{
    /// <summary>
    /// A node of the query tree that a visitor walks, with the context of type T.
    /// </summary>
    internal interface INode<T>
    {
        void Accept<TResult>(IVisitor<TResult, T> visitor);
    }

    /// <summary>
    /// Visitor of the query tree: it produces a result of type R from each node and its context.
    /// </summary>
    internal interface IVisitor<R, P>
    {
        R Produce(INode<P> node, P context);
    }
}
