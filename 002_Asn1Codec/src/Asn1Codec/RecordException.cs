/*
 * Sealed exception carrying an integer code and message, forwarded unchanged to OpmlException.
 */
using System;

namespace Asn1Codec
{
	internal sealed class RecordException : OpmlException
	{
		internal RecordException(int code, string message) : base(code, message)
		{
		}

		/// <summary>
		/// Overload that also forwards the underlying exception to the base.
		/// </summary>
		internal RecordException(Exception innerException, int code, string message) : base(innerException, code, message)
		{
		}
	}
}
