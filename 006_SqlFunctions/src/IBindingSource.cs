namespace SqlFunctions
{
    /// <summary>
    /// The resolver that binds the columns of a query level (QueryResolver).
    /// </summary>
    internal interface IBindingSource
    {
        int GetDepth();
        void SetDepth(int value);
        int GetPosition();
        void SetPosition(int value);
    }
}
