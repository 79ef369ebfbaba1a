namespace Asn1Codec
{
	internal sealed class BufferedChannel : SocketSession
	{
		public const int BufferSize = 512;

		/// <summary>
		/// Trace events are forwarded only when the owner implements IHeaderSink.
		/// </summary>
		public BufferedChannel(object owner, object syncRoot) : base(syncRoot)
		{
			traceWriter = null;
			if (owner is IHeaderSink)
				traceWriter = (IHeaderSink)owner;
			Init();
		}

		public override void ResetState()
		{
			Init();
		}

		/// <summary>
		/// Errors from SetRemotePort are ignored, so both construction and reset succeed
		/// regardless.
		/// </summary>
		private void Init()
		{
			try
			{
				SetRemotePort(BufferSize);
			}
			catch (OpmlException) { }
		}

		public string GetTls13KeyShareGroups()
		{
			return GetSourceName();
		}

		public void SetTls13SupportedGroups(string value)
		{
			SetThreadUICulture(value);
		}

		public string IsRunningOnMono()
		{
			return ReceiveLoop();
		}

		public void SetText(string text)
		{
			SetStatusText(text);
		}

		public override void RaiseConnectionError(int code, string text)
		{
			if (traceWriter != null)
				traceWriter.WriteHeaderTag(code, text);
		}

		public override void RaiseStatus(string name, int code, string text, string extra)
		{
			if (traceWriter != null)
				traceWriter.WriteHeaderNamed(name, code, text);
		}

		public override void RaiseClosed(int code, string text)
		{
			if (traceWriter != null)
				traceWriter.WriteHeaderKey(code, text);
			// Clears remoteFileName after the close has been reported, so a listener still sees
			// the old value during the callback.
			remoteFileName = "";
		}

		public override void OnFrameEnd(byte[] data, bool last)
		{
			if (traceWriter != null)
				traceWriter.WriteHeaderBlock(data, last);
		}

		public override void OnPayloadChunk(byte[] data, bool last)
		{
			if (traceWriter != null)
				traceWriter.WriteHeaderBytes(data, last);
			// The chunk is reported to the listener before the base class processes it.
			base.OnPayloadChunk(data, last);
		}

		public override void OnErrorReported(int code, string text)
		{
			if (traceWriter != null)
				traceWriter.WriteHeaderValue(code, text);
		}
	}
}
