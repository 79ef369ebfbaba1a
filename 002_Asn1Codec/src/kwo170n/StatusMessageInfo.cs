/*
 * Carries status details beside the ua base: a number, an error code, message text, details, a
 * message code and a source, each with its own getter and setter. The constructor arguments go
 * only to the base. This class's own fields start empty, with the number and error code at -1 and
 * the message code at "EQUALS". CopyFrom overwrites all six values from another instance.
 */
namespace kwo170n
{
	internal class StatusMessageInfo : ua
	{
		public StatusMessageInfo(string MessageCode) : base("", MessageCode)
		{
			this._Message = new EdY.SharedText();
			this._Message.F = "";
			this.j = "";
			// GetMessageCode returns "EQUALS" until SetMessageCode is called, whatever code was
			// passed to the constructor.
			this._MessageCode = StatusMessageInfo.MSG_EQUALS;
			this.F = "";
			this.R = -1;
			this._ErrorCode = -1;
		}

		public StatusMessageInfo(string MessageCode, string Message) : base(MessageCode, Message)
		{
			this._Message = new EdY.SharedText();
			this._Message.F = "";
			this.j = "";
			this._MessageCode = StatusMessageInfo.MSG_EQUALS;
			this.F = "";
			this.R = -1;
			this._ErrorCode = -1;
		}

		public void SetNumber(int number)
		{
			this.R = number;
		}

		public int GetNumber()
		{
			return this.R;
		}

		public void SetErrorCode(int errorCode)
		{
			this._ErrorCode = errorCode;
		}

		public int GetErrorCode()
		{
			return this._ErrorCode;
		}

		public void SetMessage(string message)
		{
			this._Message.F = message;
		}

		public string GetMessage()
		{
			return this._Message.F;
		}

		public void SetDetails(string details)
		{
			this.j = details;
		}

		public string GetDetails()
		{
			return this.j;
		}

		public void SetMessageCode(string messageCode)
		{
			this._MessageCode = messageCode;
		}

		public string GetMessageCode()
		{
			return this._MessageCode;
		}

		public void SetSource(string source)
		{
			this.F = source;
		}

		public string GetSource()
		{
			return this.F;
		}

		public void CopyFrom(StatusMessageInfo other)
		{
			this.R = other.GetNumber();
			this._ErrorCode = other.GetErrorCode();
			// The text is copied into this object's own SharedText, so the two instances do not
			// share one holder afterwards.
			this._Message.F = other.GetMessage();
			this.j = other.GetDetails();
			this._MessageCode = other.GetMessageCode();
			this.F = other.GetSource();
		}

		public const string MSG_EQUALS = "EQUALS";

		private string _MessageCode;

		private EdY.SharedText _Message;

		private int R;

		private int _ErrorCode;

		private string j;

		private string F;
	}
}
