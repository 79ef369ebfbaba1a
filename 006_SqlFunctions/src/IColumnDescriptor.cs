namespace SqlFunctions
{
    /// <summary>
    /// The role ProxiedSocketClient takes as a described component; no caller reaches it through
    /// this interface, so it names no members.
    /// </summary>
    internal interface IColumnDescriptor
    {
    }
}
