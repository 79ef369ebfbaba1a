namespace Asn1Codec
{
    /// <summary>
    /// The directory client's events, as LdapConnection2 raises them (written from that caller; its
    /// holder and constructor named IEventSink4, which is another component's listener).
    /// </summary>
    public interface LdapListener
    {
        void OnConnected(int code, string description);
        void OnConnectionStatus(string connectionEvent, int code, string description);
        void OnDisconnected(int code, string description);
        void OnError(int code, string description);
        void OnExtendedResponse(int messageId, string dn, int resultCode, string description, string responseName, byte[] responseValue);
        void OnLog(int level, string message, string logType);
        void OnResult(int messageId, string dn, int resultCode, string description);
        void OnSearchComplete(int messageId, string dn, int resultCode, string description);
        /// <summary>Cancel is an array, so the handler can set its element and the client sees it.</summary>
        void OnSearchPage(int messageId, string dn, int resultCode, string description, bool[] cancel);
        void OnSearchResult(int messageId, string dn);
        void OnSearchResultReference(int messageId, string url);
        void OnSslServerAuthentication(byte[] certificate, string subject, string issuer, string status, bool[] accept);
        void OnSslStatus(string message);
    }
}
