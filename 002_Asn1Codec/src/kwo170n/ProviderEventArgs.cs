/*
 * Carries a numeric code and a message, both fixed at construction and exposed read-only.
 */
using System;

namespace kwo170n {
	public partial class ProviderEventArgs : System.EventArgs
	{
		private int code;

		private string message;

		public ProviderEventArgs(int code, string message)
		{
			this.code = code;
			this.message = message;
		}

		public int Code
		{
			get
			{
				return this.code;
			}
		}

		public string Message
		{
			get
			{
				return this.message;
			}
		}
	}
}
