/*
 * Defines an exception that carries an integer code alongside its message, plus static helpers
 * that read the message and code from any exception. Codes come from the exception itself for
 * OpmlException and from the socket error for SocketException; any other type falls back to
 * GenericErrorCode. The wrapping constructors reuse these helpers, so a wrapped exception keeps
 * its code and gets a described message.
 */
using System;

namespace Asn1Codec
{
	internal class OpmlException : System.Exception
	{
		public const int UnspecifiedCode = -1;
		public const int DefaultCode = 0;
		public const int InvalidDataCode = 699;
		public const int GenericErrorCode = 700;

		public static string GetErrorText(System.Exception e)
		{
			return e.Message;
		}

		/// <summary>
		/// When trw is true, strips spaces, tabs, CR and LF from both ends, so "\r\n  Timeout \n"
		/// becomes "Timeout". A message that is all whitespace becomes "", and a null message is
		/// returned unchanged.
		/// </summary>
		public static string GetTrimmedMessage(System.Exception e, bool trw)
		{
			string errorDescription = GetErrorText(e);
			if ((errorDescription != null) && trw)
			{//The message might contain line breaks, so trim white space at both ends.
				int tempPtr6 = 0; // Starting point.
				int ec = errorDescription.Length - 1; // Endpoint

				for (; tempPtr6 <= ec; tempPtr6++)
				{
					char c = errorDescription[tempPtr6];
					if (c != ' ' && c != '\t' && c != '\r' && c != '\n')
					{
						break;
					}
				}

				for (; tempPtr6 <= ec; ec--)
				{
					char c = errorDescription[ec];
					if (c != ' ' && c != '\t' && c != '\r' && c != '\n')
					{
						break;
					}
				}

				// The two scans have crossed only when no non-blank character was found.
				if (tempPtr6 > ec)
				{
					errorDescription = "";
				}
				else
				{
					errorDescription = BufferHelper.Substring(errorDescription, tempPtr6, ec + 1);
				}
			}

			return errorDescription;
		}

		public static int GetErrorCode(System.Exception e)
		{
			return ResolveCode(e);
		}

		/// <summary>
		/// Used to pick the code in the wrapping constructor. A null exception matches neither type
		/// test and gets 700.
		/// </summary>
		private static int ResolveCode(System.Exception e)
		{
			if (e is OpmlException)
			{
				return ((OpmlException)e).GetCode();
			}
			else if (e is System.Net.Sockets.SocketException)
			{
				return ((System.Net.Sockets.SocketException)e).ErrorCode;
			}
			else
			{
				return OpmlException.GenericErrorCode;
			}
		}

		private static string DescribeError(System.Exception e)
		{
			if (e is OpmlException)
			{
				return ((OpmlException)e).FormatMessage();
			}
			else
			{
				return "System error: " + OpmlException.GetErrorText(e);
			}
		}

		private int code = 0;

		public OpmlException(System.Exception e, int errorNum, string msg) : base(msg, e)
		{
			code = errorNum;
		}

		public OpmlException(int errorNum, string msg) : this(null, errorNum, msg)
		{
		}

		public OpmlException(string msg) : this(0, msg)
		{
		}

		public OpmlException(System.Exception e, string msg) : this(e, ResolveCode(e), msg)
		{
		}

		/// <summary>
		/// Takes both code and message from e. A non-OpmlException message is prefixed with "System
		/// error: ".
		/// </summary>
		public OpmlException(System.Exception e) : this(e, DescribeError(e))
		{
		}

		public virtual int GetCode()
		{
			return code;
		}

		public virtual string FormatMessage()
		{
			return this.Message;
		}

		internal static void ConfigureCipher<T0>(T0 body, int resp4, int entry, char stream3)
			where T0 : System.Security.Cryptography.SymmetricAlgorithm
		{
			// Sets BlockSize when stream3 XOR entry is 61 and FeedbackSize when it is 62. Any
			// other result leaves body unchanged.
			switch ((stream3 ^ entry) - 61)
			{
				case 0:
					body.BlockSize = resp4;
					break;
				case 1:
					body.FeedbackSize = resp4;
					break;
			}
		}

		internal sealed class ParseState
		{
			internal int Start;
			internal int End;
			internal int Length;
			internal int Mark;
			internal int Position;
			internal string Token;
			internal string Text;
			internal bool IsQuoted;
			internal string[] Parts;
			internal ParseOwner Owner;

			internal ParseState()
			{
			}
		}
	}
}
