namespace EvdeFen.Sql
{
    /// <summary>
    /// A link in a chain of data accesses and statements; each knows the node above it.
    /// </summary>
    public interface IDataNode
    {
        IDataNode GetParent();

        void SetParent(IDataNode parent);
    }
}
