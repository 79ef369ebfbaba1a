namespace Asn1Codec
{
	internal sealed class ResponseBuffer : SocketSession
	{
		internal const int BufferSize = 514;

		/// <summary>
		/// Events are forwarded only when the owner implements ISegmentSink; otherwise they are
		/// dropped.
		/// </summary>
		public ResponseBuffer(object owner, object syncRoot) : base(syncRoot)
		{
			progressSink = null;
			if (owner is ISegmentSink)
				progressSink = (ISegmentSink)owner;
			Init();
		}

		public override void ResetState()
		{
			Init();
		}

		private void Init()
		{
			try
			{
				SetRemotePort(BufferSize);
			}
			catch (OpmlException) { }
		}

		public string GetPollInterval()
		{
			return ReceiveLoop();
		}

		public void AppendText(string text)
		{
			// The first text sets the source name only while none is set yet, and every call
			// updates the status text.
			if (ValueHelper.MeasureStringLength<string>(IsMasterThreadEnabled(), 635, 622) == 0)
				SetThreadUICulture(text);
			SetStatusText(text);
		}

		public string IsMasterThreadEnabled()
		{
			return GetSourceName();
		}

		public void SetThreadUICulture(string value)
		{
			base.SetThreadUICulture(value);
		}

		public override void RaiseConnectionError(int code, string text)
		{
			if (progressSink != null)
				progressSink.WriteSegmentTag(code, text);
		}

		public override void RaiseStatus(string name, int code, string text, string extra)
		{
			if (progressSink != null)
				progressSink.WriteSegmentNamed(name, code, text);
		}

		public override void RaiseClosed(int code, string text)
		{
			if (progressSink != null)
				progressSink.WriteSegmentKey(code, text);
		}

		public override void OnFrameEnd(byte[] data, bool last)
		{
			if (progressSink != null)
				progressSink.WriteSegmentBlock(data, last);
		}

		public override void OnPayloadChunk(byte[] data, bool last)
		{
			if (progressSink != null)
				progressSink.WriteSegmentBytes(data, last);
			// As in BufferedChannel, the listener sees the chunk before the base class does.
			base.OnPayloadChunk(data, last);
		}

		public override void OnErrorReported(int code, string text)
		{
			if (progressSink != null)
				progressSink.WriteSegmentValue(code, text);
		}
	}
}
