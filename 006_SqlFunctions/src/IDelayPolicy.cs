namespace SqlFunctions
{
    /// <summary>
    /// Receives the log and timeout notices of a connection (the ADO.NET connection passes them on
    /// as info messages).
    /// </summary>
    internal interface IDelayPolicy
    {
        void SetTimeout(string message, int code);
    }
}
