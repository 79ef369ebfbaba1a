/*
 * Sealed exception type that hands an integer code and message to OpmlException.
 */
using System;

namespace Asn1Codec
{
	internal sealed class BufferException : OpmlException
	{
		internal BufferException(int code, string message) : base(code, message)
		{
		}

		/// <summary>
		/// Also passes the causing exception to the base constructor.
		/// </summary>
		internal BufferException(Exception innerException, int code, string message) : base(innerException, code, message)
		{
		}
	}
}
