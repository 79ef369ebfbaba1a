namespace Asn1Codec
{
	/// <summary>
	/// Each event is an empty virtual; an unhandled event is discarded, never queued or raised.
	/// </summary>
	public abstract class ProtocolEventsBase : IEventSink4
	{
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

		/// <summary>
		/// The default leaves the login result unread, so a subclass that must react to status or
		/// flags has to override this.
		/// </summary>
		public virtual void OnLoginResult(int code, string message, int status, string detail, bool[] flags)
		{
		}

		/// <summary>
		/// Start and end arrive as separate calls with the same direction and name, so a subclass
		/// tracking transfers should override both to pair them.
		/// </summary>
		public virtual void OnTransferStart(int direction, string name)
		{
		}

		public virtual void OnTransferEnd(int direction, string name)
		{
		}

		/// <summary>
		/// No base handling applies here; the data array and flags reach only an overriding
		/// subclass.
		/// </summary>
		public virtual void OnBlockTransfer(byte[] data, string first, string second, string third, bool[] flags)
		{
		}

		public virtual void OnLogMessage(string message)
		{
		}

		protected ProtocolEventsBase()
		{
		}
	}
}
