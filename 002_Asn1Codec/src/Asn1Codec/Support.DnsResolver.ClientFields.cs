namespace Asn1Codec
{
    internal partial class DnsResolver
    {
        internal string Domain;
        internal int TypeCode;
        internal int Length;
        internal int Ttl;
        internal EntryList[] Records;
        internal bool IsRecursive;
        internal bool IsConnected;
        internal ProxySocket Socket;
        internal TcpMessageChannel Sender;
        internal int MaxAttempts;
    }
}
