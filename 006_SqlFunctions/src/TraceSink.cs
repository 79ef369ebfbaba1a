namespace SqlFunctions
{
    /// <summary>
    /// Receives the connection's log lines that pass its verbosity.
    /// </summary>
    internal interface TraceSink
    {
        void B(string message);
    }
}
