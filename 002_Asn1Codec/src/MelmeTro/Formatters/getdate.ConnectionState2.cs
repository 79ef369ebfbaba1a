namespace MelmeTro.Formatters
{
	public partial class getdate
	{
		/// <summary>Asn1Codec.TcpConnection's connection state: resolve tokens, address, port, timeout, host, buffer sizes and its worker callbacks.</summary>
		internal sealed class ConnectionState2
		{
			internal object Context;
			internal object Owner;
			internal System.Net.IPAddress Address;
			internal int Port;
			internal int Timeout;
			internal string Host;
			internal int RetryCount;
			internal bool IsConnected;
			internal bool IsClosed;
			internal int BufferSize;
			internal System.Threading.WaitCallback OnReceive;
			internal System.Threading.WaitCallback OnSend;
			internal System.Threading.WaitCallback OnClose;
		}
	}
}
