using System;

namespace kwo170n
{
	/// <summary>
	/// The engine's error (code, message, details) under the name this namespace calls it.
	/// </summary>
	public class ua : MelmeTro.MIRORELException
	{
		public ua(string code, string message) : base(code, message)
		{
		}

		public ua(string code, string message, string details) : base(code, message, details)
		{
		}

		public ua(string code, string message, Exception inner) : base(code, message, inner)
		{
		}

		public string O()
		{
			return GetCode();
		}

		public string K()
		{
			return GetMessage();
		}

		public string H()
		{
			return GetDetails();
		}

		public void S(string details)
		{
			SetDetails(details);
		}
	}
}
