namespace SqlFunctions {
    /// <summary>
    /// Where a reader reports what it meets: messages by level and result codes.
    /// </summary>
    internal interface IEventLog {
        void Info(string message);
        void Warn(string message);
        void Error2(string message);
        void Debug(string message);
        void OnResult(int code, string message);
    }
}
