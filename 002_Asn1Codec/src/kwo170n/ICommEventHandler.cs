namespace kwo170n
{
    /// <summary>
    /// The events a component raises to its listener; CommEventHandler is the adapter with empty bodies.
    /// </summary>
    internal interface ICommEventHandler
    {
        void OnLog(string message, int logLevel, string logType);
        void OnDirectoryEntry(string entry, string fileName, bool isDirectory, long fileSize, string fileTime);
        void OnEndTransfer(int direction);
        void OnConnected(int statusCode, string description);
        void OnDisconnected(int statusCode, string description);
        void OnServerCertificate(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept);
        void OnStatus(string message);
        void OnStartTransfer(int direction);
        void OnTransfer(int direction, long bytesTransferred, int percentDone, byte[] data);
    }
}
