/*
 * Sealed OpmlException subtype whose constructors only forward code, message and cause.
 */
using System;

namespace Asn1Codec
{
	internal sealed class StreamException : OpmlException
	{
		internal StreamException(int code, string message) : base(code, message)
		{
		}

		/// <summary>
		/// Hands the wrapped cause to the base constructor along with code and message.
		/// </summary>
		internal StreamException(Exception innerException, int code, string message) : base(innerException, code, message)
		{
		}
	}
}
