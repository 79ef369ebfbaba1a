namespace SqlFunctions
{
    /// <summary>
    /// Receives the TLS status messages and the server certificate check of a connection; the
    /// certificate is accepted through accept[0].
    /// </summary>
    internal interface IClientEvents
    {
        void NotifyMessage(string message);
        void ValidateServerCertificate(byte[] certificate, string subject, string issuer, string status, bool[] accept);
    }
}
