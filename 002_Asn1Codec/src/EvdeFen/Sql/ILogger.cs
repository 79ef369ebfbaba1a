namespace EvdeFen.Sql
{
    /// <summary>
    /// Log of a data connection: messages at a verbosity level, with a prefix naming their source.
    /// </summary>
    public interface ILogger
    {
        void Log(int messageLevel, string prefix, string message);

        void Log(int messageLevel, string prefix, string message, string[] args);

        void CloseLog();
    }
}
