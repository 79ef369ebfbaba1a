/*
 * Wraps a plain message, or an exception and its message, as a ua with an empty code.
 */
using System;

namespace kwo170n
{
	internal class ErrorMessageInfo : ua
	{
		public ErrorMessageInfo(string message) : base("", message)
		{
		}

		public ErrorMessageInfo(Exception exception) : base("", exception.Message, exception)
		{
		}
	}
}
