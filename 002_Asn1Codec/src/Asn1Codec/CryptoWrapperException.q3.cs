using System;

namespace Asn1Codec
{
	/// <summary>
	/// The exception the public crypto components throw: it wraps the OpmlException of the engine
	/// below, keeping its code and message.
	/// </summary>
	internal partial class CryptoWrapperException : SystemException
	{
		private int code = -1;

		/// <summary>Wrapped OpmlExceptions give way to the exception they were raised for.</summary>
		private static Exception Unwrap(Exception exception)
		{
			while (exception != null && exception is OpmlException)
			{
				exception = exception.InnerException;
			}
			return exception;
		}

		internal CryptoWrapperException(OpmlException exception) : base(exception.FormatMessage(), Unwrap(exception))
		{
			this.code = exception.GetCode();
		}

		public int GetCode()
		{
			return this.code;
		}
	}
}
