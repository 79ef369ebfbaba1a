namespace SqlFunctions
{
    /// <summary>
    /// Receives the connection events of a ProxiedSocketClient from its owner.
    /// </summary>
    internal interface IClientListener
    {
        void OnConnected(int code, string description);
        void OnConnectionStatus(string connectionEvent, int code, string description);
        void OnDataIn(byte[] data, bool lineComplete);
        void OnError(int code, string description);
        void OnReadyToSend();
        void OnDisconnected(int code, string description);
    }
}
