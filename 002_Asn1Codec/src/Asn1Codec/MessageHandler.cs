namespace Asn1Codec
{
	/// <summary>
	/// Every callback is a virtual no-op, so a subclass overrides only the messages it handles and
	/// the rest are dropped without error.
	/// </summary>
	public abstract class MessageHandler : IConnectionHandler
	{
		#region Methods (14) 

		public virtual void ReceiveCodeText(int code, string text) { }
		public virtual void ReceiveNameCodeText(string name, int code, string text) { }
		public virtual void ReceiveErrorMessage(int code, string message) { }
		public virtual void ReceiveStatusCode(int code) { }
		public virtual void ReceiveNotice(int code, string text) { }
		public virtual void ReceiveKeyValue(string key, string value) { }
		public virtual void ReceiveRecord(int index, string name, string value) { }
		public virtual void ReceiveFlagList(string name, bool[] flags) { }
		public virtual void ReceiveRequestDetails(string method, string path, string version, string host, string contentType, bool secure) { }
		/// <summary>
		/// The flags array arrives as given, with no length or null check here, so an override must
		/// validate it itself.
		/// </summary>
		public virtual void ReceivePayload(byte[] data, string name, string contentType, string encoding, bool[] flags) { }
		public virtual void ReceiveName(string name) { }
		public virtual void ReceiveIdentifier(int id) { }
		public virtual void ReceiveTaggedValue(string tag, int code, string value) { }
		public virtual void ReceiveTimestamp(int kind, long ticks, int offset) { }
		#endregion Methods 

		#region Nested Types (1) 

		/// <summary>
		/// State is held per connection and never touched by the callbacks above, so subclasses
		/// read and update it themselves.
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
