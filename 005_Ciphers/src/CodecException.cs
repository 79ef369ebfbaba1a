/*
 * Defines an exception that carries an integer code next to its message, plus static helpers that
 * turn any exception into a message, a trimmed message, a code or a description. The code comes
 * from the exception itself when it is a CodecException and from its socket error when it is a
 * SocketException. Otherwise it falls back to SocketError. Constructors that take only an inner
 * exception derive both code and message from it in the same way.
 */
using System;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using MelmeTro.BeldeVio;

namespace Ciphers
{
	internal class CodecException : Exception
	{
		/// <summary>
		/// Success is the code stored by the message-only constructor, and SocketError is the
		/// fallback for exceptions that are neither CodecException nor SocketException.
		/// </summary>
		public const int NotSet = -1;
		public const int Success = 0;
		public const int ServerError = 699;
		public const int SocketError = 700;

		public static string GetMessage(Exception exception)
		{
			string message = Cipher64Algorithm.GetExceptionMessage<Exception>(exception, '9', 109);
			return message;
		}

		public static string GetTrimmedMessage(Exception exception, bool trim)
		{
			string i = GetMessage(exception);

			if (i != null && trim)
			{
				// bp and ep close in from both ends past spaces, tabs, CR and LF. For a message
				// made only of whitespace, bp passes ep and the result is an empty string.
				int bp = 0, ep = AtomFeedWriter3.GetStringLength<string>(i, 'ĭ', 337) - 1;
				while (bp <= ep)
				{
					char ch = KeyParser.GetCharAt<string>(i, bp, 99, 'e');
					if (ch != ' ' && ch != '\t' && ch != '\r' && ch != '\n')
						break;
					bp++;
				}
				while (bp <= ep)
				{
					char ch = KeyParser.GetCharAt<string>(i, ep, 278, 'Đ');
					if (ch != ' ' && ch != '\t' && ch != '\r' && ch != '\n')
						break;
					ep--;
				}

				i = bp > ep ? "" : ByteConverter.Substring(i, bp, ep + 1);
			}

			return i;
		}

		public static int GetErrorCode(Exception exception)
		{
			return ResolveErrorCode(exception);
		}

		private static int ResolveErrorCode(Exception exception)
		{
			// A CodecException built with code 42 gives 42, a SocketException gives its socket
			// error code, and any other exception such as ArgumentException gives 700.
			return exception is CodecException ? ((CodecException)exception).GetCode() : exception is SocketException ? ByteSourceStream.GetErrorCode<ExternalException>((SocketException)exception, 96, 91) : SocketError;
		}

		private static string DescribeException(Exception exception)
		{
			string v;
			if (exception is CodecException)
				v = ((CodecException)exception).GetDescription();
			else
				v = ListFeeds.ConcatStrings<string, string>("System error: ", GetMessage(exception), 849, 810);
			return v;
		}

		private int code = 0;

		public CodecException(Exception InnerException, int ErrCode, string ErrMsg) : base(ErrMsg, InnerException)
		{
			code = ErrCode;
		}

		public CodecException(int ErrCode, string ErrMsg) : this(null, ErrCode, ErrMsg)
		{
		}

		public CodecException(string ErrMsg) : this(Success, ErrMsg)
		{
		}

		/// <summary>
		/// The code comes from the inner exception by the same rule as GetErrorCode, so wrapping a
		/// SocketException keeps its socket error code.
		/// </summary>
		public CodecException(Exception InnerException, string ErrMsg) : this(InnerException, ResolveErrorCode(InnerException), ErrMsg)
		{
		}

		public CodecException(Exception InnerException) : this(InnerException, DescribeException(InnerException))
		{
		}

		public virtual int GetCode()
		{
			return code;
		}

		public virtual string GetDescription()
		{
			return Cipher64Algorithm.GetExceptionMessage<Exception>(this, '\u0019', 77);
		}

		/// <summary>The subkeys and values of a multi-valued cookie.</summary>
		internal static System.Collections.Specialized.NameValueCollection GetValues<T0>(T0 cookie, int key1, char key2)
		{
			// cookie must be a System.Web.HttpCookie at run time, or the cast throws
			// InvalidCastException.
			return ((System.Web.HttpCookie)(object)cookie).Values;
		}
	}
}
