namespace SqlFunctions {
    /// <summary>
    /// Something that counts what it has read (the MySQL result set: its result sets so far).
    /// </summary>
    internal interface ICounter {
        int Count();
    }
}
