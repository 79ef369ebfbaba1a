using System.IO;

namespace Asn1Codec
{
	/// <summary>An accepted connection under the names the TCP server component (SecureTcpServer) calls.</summary>
	internal sealed partial class SocketClient
	{
		public bool GetAcceptData() { return IsReadEnabled(); }
		public void SetAcceptData(bool value) { SetReadEnabled(value); }
		public int GetBytesSent() { return GetAvailableBytes(); }
		public bool GetConnected() { return IsConnected(); }
		public void SetConnected(bool value) { StartConnection(value); }
		public string GetConnectionId() { return id; }
		public void SetDataToSend(byte[] value) { SendBytesIfAny(value); }
		public byte[] GetEol() { return GetSendPayload(); }
		public void SetEol(byte[] value) { SetSendPayload(value); }
		public int GetIdleTimeout() { return GetConnectTimeout(); }
		public void SetIdleTimeout(int value) { IntToString(value); }
		public string GetLocalAddress() { return GetLocalHost(); }
		public int GetMaxLineLength() { return GetSendBufferSize(); }
		public void SetMaxLineLength(int value) { SetSendBufferSize(value); }
		public bool GetReadyToSend() { return IsPendingDisconnect(); }
		public int GetRecordLength() { return GetPendingInputLimit(); }
		public void SetRecordLength(int value) { SetPendingInputLimit(value); }
		public bool GetSingleLineMode() { return IsSingleLineMode(); }
		public int GetTimeout() { return ((ScriptSession)this).IsRunningOnMono(); }
		public new void SetTimeout(int value) { SetTimeoutValue(value); }
		public void SetUploadStream(Stream value) { SendStream(new StreamAdapter(value)); }
		public byte[] GetUserData() { return GetSessionObject() as byte[]; }
		public void SetUserData(byte[] value) { SetSessionObject(value); }
	}
}
