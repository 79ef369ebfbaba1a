namespace SqlFunctions
{
    /// <summary>
    /// Takes a status message at a verbosity level (the connection's log).
    /// </summary>
    internal interface IAttributeSetter
    {
        void SetAttribute(string message, int level);
    }
}
