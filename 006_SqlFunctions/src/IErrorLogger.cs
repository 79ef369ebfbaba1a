namespace SqlFunctions {
    /// <summary>
    /// An owner that takes the result code and message of the work it hands out.
    /// </summary>
    internal interface IErrorLogger {
        void OnResult(int code, string message);
    }
}
