/*
 * Adapts IEventSink4 callbacks to differently named virtual hooks. Each interface member is
 * implemented explicitly and forwards its arguments, unchanged and in the same order, to one
 * public virtual method whose base body is empty. A subclass overrides those hooks rather than the
 * interface members, and any hook it leaves alone ignores its event.
 */
namespace Asn1Codec
{
	public abstract class ProtocolEventsBase : IEventSink4
	{
		/// <summary>
		/// These members are reachable only through an IEventSink4 reference, and the pairing on
		/// each line decides which hook sees which event: OnConnected lands in OnAlert, for
		/// example, so changing a pairing silently redirects existing overrides.
		/// </summary>
		void IEventSink4.OnConnected(int code, string message) { this.OnAlert(code, message); }
		void IEventSink4.OnConnectionStatus(string name, int code, string message) { this.OnCode(name, code, message); }
		void IEventSink4.OnDisconnected(int code, string message) { this.OnPrompt(code, message); }
		void IEventSink4.OnError(int code, string message) { this.OnSessionInfo(code, message); }
		void IEventSink4.OnReceived(int index, string name, int count, string first, string second, byte[] data) { this.OnRecordSet(index, name, count, first, second, data); }
		void IEventSink4.OnLog(int index, string name, string value) { this.OnRecordField(index, name, value); }
		void IEventSink4.OnRequest(int index, string name, int count, string value) { this.OnRowUpdate(index, name, count, value); }
		void IEventSink4.OnResponse(int index, string name, int count, string value) { this.OnRowDelete(index, name, count, value); }
		void IEventSink4.OnConfirm(int code, string message, int status, string detail, bool[] flags) { this.OnLoginResult(code, message, status, detail, flags); }
		void IEventSink4.OnWarning(int direction, string name) { this.OnTransferStart(direction, name); }
		void IEventSink4.OnInfo(int direction, string name) { this.OnTransferEnd(direction, name); }
		/// <summary>
		/// The byte array and the flags array are passed on as the same references, so a hook that
		/// changes their contents changes what the caller holds.
		/// </summary>
		void IEventSink4.OnSSLServerAuthentication(byte[] data, string first, string second, string third, bool[] flags) { this.OnBlockTransfer(data, first, second, third, flags); }
		void IEventSink4.OnSSLStatus(string message) { this.OnLogMessage(message); }
		public virtual void OnAlert(int code, string message)
		{
		}

		public virtual void OnCode(string name, int code, string message)
		{
		}

		public virtual void OnPrompt(int code, string message)
		{
		}

		public virtual void OnSessionInfo(int code, string message)
		{
		}

		public virtual void OnRecordSet(int index, string name, int count, string first, string second, byte[] data)
		{
		}

		public virtual void OnRecordField(int index, string name, string value)
		{
		}

		public virtual void OnRowUpdate(int index, string name, int count, string value)
		{
		}

		public virtual void OnRowDelete(int index, string name, int count, string value)
		{
		}

		public virtual void OnLoginResult(int code, string message, int status, string detail, bool[] flags)
		{
		}

		public virtual void OnTransferStart(int direction, string name)
		{
		}

		public virtual void OnTransferEnd(int direction, string name)
		{
		}

		public virtual void OnBlockTransfer(byte[] data, string first, string second, string third, bool[] flags)
		{
		}

		public virtual void OnLogMessage(string message)
		{
		}

		/// <summary>
		/// Protected, so instances come only from derived classes.
		/// </summary>
		protected ProtocolEventsBase()
		{
		}
	}
}
