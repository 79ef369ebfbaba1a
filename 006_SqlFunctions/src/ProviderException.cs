/*
 * A SystemException that carries the code of an AuthException while keeping AuthException layers
 * out of its inner-exception chain; the code stays -1 otherwise and is written to serialization
 * data under "code".
 */
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace SqlFunctions
{
	internal class ProviderException : SystemException
	{
		private int code = -1;

		[SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);
			info.AddValue("code", this.code);
		}

		/// <summary>
		/// Skips nested AuthExceptions: one around an IOException yields the IOException, and a
		/// chain made only of AuthExceptions yields null.
		/// </summary>
		private static Exception Unwrap(Exception exception)
		{
			while (exception != null && exception is AuthException)
			{
				exception = exception.InnerException;
			}
			return exception;
		}

		public ProviderException()
		{
		}

		internal ProviderException(AuthException exception) : this(exception.GetDescription(), exception)
		{
		}

		public ProviderException(string message, Exception innerException) : base(message, ProviderException.Unwrap(innerException))
		{
			// The code comes from the outermost AuthException, before any unwrapping.
			if (innerException != null && innerException is AuthException)
			{
				this.code = ((AuthException)innerException).GetCode();
			}
		}
	}
}
