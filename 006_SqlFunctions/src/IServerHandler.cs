namespace SqlFunctions
{
    /// <summary>
    /// The handler a ServerSession forwards its connection events to: connected, status, data in,
    /// disconnected, error, ready to send, server certificate and TLS status, in that order.
    /// </summary>
    internal interface IServerHandler
    {
        void D(int code, string description);
        void R(string connectionEvent, int code, string description);
        void P(byte[] data, bool lineComplete);
        void q(int code, string description);
        void F(int code, string description);
        void e();
        void n(byte[] certificate, string subject, string issuer, string status, bool[] accept);
        void w(string message);
    }
}
