/*
 * Turns each callback of the IConnectionHandler interface into a call on an overridable method
 * that does nothing by default, so a subclass handles only the events it needs. Each interface
 * member passes its arguments, unchanged and in the same order, to exactly one Receive method. The
 * nested ConnectionState only groups fields and holds no logic.
 */
namespace Asn1Codec
{
	/// <summary>
	/// The interface members are implemented explicitly, so they can only be called through an
	/// IConnectionHandler reference, and subclasses cannot override them; they override the Receive
	/// methods instead.
	/// </summary>
	public abstract class MessageHandler : IConnectionHandler
	{
		/// <summary>
		/// Every forwarder is a single call with no checks. For example, OnEndTransfer(5) ends up
		/// as ReceiveStatusCode(5), and a null string reaches the override as null.
		/// </summary>
		void IConnectionHandler.OnConnected(int code, string text) { this.ReceiveCodeText(code, text); }
		void IConnectionHandler.OnConnectionStatus(string name, int code, string text) { this.ReceiveNameCodeText(name, code, text); }
		void IConnectionHandler.OnDisconnected(int code, string message) { this.ReceiveErrorMessage(code, message); }
		void IConnectionHandler.OnEndTransfer(int code) { this.ReceiveStatusCode(code); }
		void IConnectionHandler.OnError(int code, string text) { this.ReceiveNotice(code, text); }
		void IConnectionHandler.OnHeader(string key, string value) { this.ReceiveKeyValue(key, value); }
		void IConnectionHandler.OnLog(int index, string name, string value) { this.ReceiveRecord(index, name, value); }
		/// <summary>
		/// The array is passed on by reference, not copied, so an override that changes flags also
		/// changes the caller's array.
		/// </summary>
		void IConnectionHandler.OnRedirect(string name, bool[] flags) { this.ReceiveFlagList(name, flags); }
		void IConnectionHandler.OnSetCookie(string method, string path, string version, string host, string contentType, bool secure) { this.ReceiveRequestDetails(method, path, version, host, contentType, secure); }
		void IConnectionHandler.OnSslServerAuthentication(byte[] data, string name, string contentType, string encoding, bool[] flags) { this.ReceivePayload(data, name, contentType, encoding, flags); }
		void IConnectionHandler.OnSslStatus(string name) { this.ReceiveName(name); }
		void IConnectionHandler.OnStartTransfer(int id) { this.ReceiveIdentifier(id); }
		void IConnectionHandler.OnStatus(string tag, int code, string value) { this.ReceiveTaggedValue(tag, code, value); }
		void IConnectionHandler.OnTransfer(int kind, long ticks, int offset) { this.ReceiveTimestamp(kind, ticks, offset); }
		#region Methods (14) 

		/// <summary>
		/// Each default body is empty, so an event with no override is dropped without error.
		/// </summary>
		public virtual void ReceiveCodeText(int code, string text) { }
		public virtual void ReceiveNameCodeText(string name, int code, string text) { }
		public virtual void ReceiveErrorMessage(int code, string message) { }
		public virtual void ReceiveStatusCode(int code) { }
		public virtual void ReceiveNotice(int code, string text) { }
		public virtual void ReceiveKeyValue(string key, string value) { }
		public virtual void ReceiveRecord(int index, string name, string value) { }
		public virtual void ReceiveFlagList(string name, bool[] flags) { }
		public virtual void ReceiveRequestDetails(string method, string path, string version, string host, string contentType, bool secure) { }
		public virtual void ReceivePayload(byte[] data, string name, string contentType, string encoding, bool[] flags) { }
		public virtual void ReceiveName(string name) { }
		public virtual void ReceiveIdentifier(int id) { }
		public virtual void ReceiveTaggedValue(string tag, int code, string value) { }
		public virtual void ReceiveTimestamp(int kind, long ticks, int offset) { }
		#endregion Methods 

		#region Nested Types (1) 

		/// <summary>
		/// Sealed and internal, so only this assembly can use it and no type can derive from it.
		/// Its fields start as null or false until something assigns them.
		/// </summary>
		internal sealed class ConnectionState
		{
			#region Members (7) 

			internal ZipArchiveWriter Header;
			internal EntryList Sender;
			internal EntryList Receiver;
			internal byte[] Buffer;
			internal bool IsFinal;
			internal SessionInfo Session;
			internal StreamBuffer Chunk;
			#endregion Members 
		}
		#endregion Nested Types 
	}
}
