/*
 * Numeric error codes of the SQL layer, with fixed English messages and helpers that turn a code
 * into an Exception. GetMessage maps a code to text, and CreateException wraps that text in a
 * plain Exception. CreateExceptionWithDetail passes the message, ":" and a detail string to
 * MessageFormatter.y.
 */
using System;
using System.Runtime.InteropServices;

namespace Asn1Codec
{
	internal sealed class SqlErrors
	{

		/// <summary>
		/// Codes 100, 202, 203, 210, 220, 311 to 314, 400 and 500 have no case in GetMessage, so
		/// their message is empty.
		/// </summary>
		internal const int ErrorGeneral100 = 100;

		internal const int CommandTimeout = 101;

		internal const int ConnectionAlreadyOpen = 200;

		internal const int ConnectionClosed = 201;

		internal const int ConnectionOpenFailed = 202;

		internal const int ConnectionStateError = 203;

		internal const int ConnectionLimitError = 210;

		internal const int ConnectionPoolError = 220;

		internal const int NoConnectionObject = 240;

		internal const int ReaderClosed = 300;

		internal const int ReaderNotRead = 301;

		internal const int ReaderPastEnd = 302;

		internal const int ResultSetError311 = 311;

		internal const int ResultSetError312 = 312;

		internal const int ResultSetError313 = 313;

		internal const int ResultSetError314 = 314;

		internal const int FunctionError400 = 400;

		internal const int FunctionNotResolved = 401;

		internal const int JoinNotSupported = 402;

		internal const int OrderByRequired = 403;

		internal const int RenameTableUnsupported = 404;

		internal const int PrimaryKeyRequired = 405;

		internal const int AutoIncrementNotPrimaryKey = 406;

		internal const int SingleAutoIncrement = 407;

		internal const int AutoIncrementNotInteger = 408;

		internal const int PrimaryKeyWithAutoIncrement = 409;

		internal const int OfflineCommand = 450;

		internal const int ErrorUnspecified500 = 500;

		/// <summary>
		/// For a code without a message, the exception text is empty.
		/// </summary>
		internal static Exception CreateException(int code)
		{
			return new Exception(global::Asn1Codec.SqlErrors.GetMessage(code));
		}

		internal static Exception CreateExceptionWithDetail(int code, string detail)
		{
			// For example, code 201 with detail "x" passes "Cannot execute a command on a closed
			// connection.", ":" and "x" to the formatter.
			Exception exception = new Exception(global::Asn1Codec.MessageFormatter.y<string, string, string>(global::Asn1Codec.SqlErrors.GetMessage(code), ":", detail, '̜', 816));
			return exception;
		}

		internal static string GetMessage(int code)
		{
			System.IComparable<string> message;
			switch (code) {
				case 101:
					message = "The command could not be executed within the specified timeout.";
					break;
				case 200:
					message = "The connection is already open.";
					break;
				case 201:
					message = "Cannot execute a command on a closed connection.";
					break;
				case 240:
					message = "You must specify a connection object before executing the command.";
					break;
				case 301:
					message = "Cannot access values on result set without calling Read() at least once.";
					break;
				case 300:
					message = "Cannot read a closed data reader.";
					break;
				case 302:
					message = "Cannot read past the last record in the result set.";
					break;
				case 450:
					message = "The specified command cannot be executed when offline.";
					break;
				case 401:
					message = "Unable to resolve the function name.";
					break;
				case 402:
					message = "Cannot execute the command. SQL join is not supported.";
					break;
				case 403:
					message = "SQL Server requires OrderBy clause to be set when Limit is used.";
					break;
				case 404:
					message = "The cache database selected does not support for renaming a table.";
					break;
				case 405:
					message = "The primary key must be specified to make changes.";
					break;
				case 406:
					message = "The auto-increment field must be a primary key.";
					break;
				case 407:
					message = "The table can only have one auto-increment field.";
					break;
				case 408:
					message = "The auto-increment field must be an integer.";
					break;
				case 409:
					message = "The table can only have one primary key when there is a auto-increment field.";
					break;
				// Any unlisted code falls through to an empty string, never null.
				default:
					message = "";
					break;
			}
			return (object)message as string;
		}

		internal static Exception AsComException(Exception exception)
		{
			// Going through System.Runtime.InteropServices._Exception and back returns the same
			// exception object unchanged.
			_Exception comException = exception;
			return (Exception)(object)comException;
		}

	}
}
