namespace Asn1Codec
{
	/// <summary>
	/// The UDP engine (UdpControl) with its owner's callbacks: received datagrams, errors and
	/// "ready to send" go to the owner's ConnectionHandle. The owner may be null or not a
	/// ConnectionHandle; the events are then dropped. Time and syslog clients derive from it and
	/// keep their reply text (ServerName) and server host (ZoneName) here.
	/// </summary>
	internal class CTX : UdpControl
	{
		private ConnectionHandle listener;
		internal string ServerName;
		internal string ZoneName;

		internal CTX(object owner, object sink) : base(sink)
		{
			listener = owner as ConnectionHandle;
		}

		public override void OnDataReceived(byte[] data, string host, int port)
		{
			if (listener != null)
				listener.NotifyBytes(data, host, port);
		}

		public override void OnErrorReported(int code, string message)
		{
			if (listener != null)
				listener.NotifyText(code, message);
		}

		public override void OnWritable()
		{
			if (listener != null)
				listener.NotifyComplete();
		}
	}
}
