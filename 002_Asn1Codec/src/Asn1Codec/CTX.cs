namespace Asn1Codec
{
	/// <summary>
	/// The UDP engine (UdpControl) with its owner's callbacks: received datagrams, errors and
	/// "ready to send" go to the owner's ConnectionHandle. The owner may be null or not a
	/// ConnectionHandle; the events are then dropped. Time, syslog and TFTP clients derive from it
	/// and keep their state in its fields (the fields of UdpRequestBase, Support.2.cs).
	/// </summary>
	internal class CTX : UdpControl
	{
		private ConnectionHandle listener;
		internal string ServerName;
		internal int RetryCount2;
		internal string ZoneName;
		internal bool IsEnabled;
		internal ILabelSink Observer;
		internal int Timeout;
		internal int MaxRetries;
		internal int ReadOffset2;
		internal int WriteOffset2;
		internal ConnectionWrapperBase Logger;
		internal int Attempts;
		internal int BufferSize;
		internal int Flags;
		internal bool IsClosed2;
		internal int Generation;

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
