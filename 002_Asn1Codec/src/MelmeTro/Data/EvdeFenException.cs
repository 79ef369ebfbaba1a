/*
 * Defines numeric error codes grouped by range (100s and 200s for connections, 300s for readers,
 * 400s for database rules, 450 for offline use, 500 for internal errors) and turns them into
 * exceptions. ThrowError asks MsgCode for the English text of a code and wraps it in a plain
 * Exception, optionally followed by extra detail. MsgCode knows only some of the codes, and any
 * other code yields an empty message.
 */
using System;

namespace MelmeTro.Data
{
	/// <summary>
	/// Holds all the MelmeTro exceptions.
	/// </summary>
	internal sealed class EvdeFenException
	{
		#region Connection Exceptions
		/// <summary>
		/// The 100-level codes cover connecting and command timeouts. The 200-level codes that
		/// follow cover the open or closed state, limits and validity of a connection.
		/// </summary>
		internal const int E_DBCONN_CONNECTFAILED = 100;
		internal const int E_DBCONN_COMMANDTIMEOUT = 101;

		internal const int E_DBCONN_CONNOPEN = 200;
		internal const int E_DBCONN_CONNCLOSED = 201;
		internal const int E_DBCONN_CONNECTIONLIMITEXCEEDED = 202;
		internal const int E_DBCONN_DBNOTRESPONDING = 203;
		internal const int E_DBCONN_CONNTIMEOUT = 210;
		internal const int E_DBCONN_CONNINVALID = 220;

		internal const int E_DBCONN_CONNECTIONSTRING = 240;

		#endregion

		#region Reader Exceptions
		// All reader exceptions will be in the 300 range.
		internal const int E_DBR_READERCLOSED = 300;
		internal const int E_DBR_NODATA = 301;
		internal const int E_DBR_NONEWDATA = 302;
		internal const int E_DBR_CONNECTOR = 311;
		internal const int E_DBR_CATALOG = 312;
		internal const int E_DBR_DBMETA = 313;
		internal const int E_DBR_RSMETA = 314;
		#endregion

		#region Database Exceptions
		// All database exceptions will be in the 400 range.
		internal const int E_DB_NONFUNCTION = 400;
		internal const int E_DB_DBFUNCTION = 401;
		internal const int E_DB_NOJOIN = 402;
		internal const int E_DB_MSNOLIMIT = 403;
		internal const int E_DB_NORENAMEINDB = 404;
		internal const int E_DB_NOUIDINUNIQUE = 405;
		internal const int E_DB_AUTOINCREMENTPK = 406;
		internal const int E_DB_ONEAUTOINCREMENT = 407;
		internal const int E_DB_AUTOINCREMENTINTEGER = 408;
		internal const int E_DB_ONETABLEPK = 409;
		#endregion

		/// <summary>
		/// This code sits outside the reader range despite its prefix, between the 400 database
		/// codes and the 500 internal code.
		/// </summary>
		internal const int E_DBR_OFFLINE = 450;

		// Internal errors will be in the 500 range.
		internal const int E_INTERNALERROR = 500;

		/// <summary>
		/// This method wraps an error code inside an exception.
		/// </summary>
		/// <param name="errorCode">The code to wrap in an exception.</param>
		internal static Exception ThrowError(int errorCode)
		{
			// The exception carries only the text, not the number. Two codes that MsgCode doesn't
			// map give identical empty messages.
			return new Exception(MsgCode(errorCode));
		}
		
		
		internal static Exception ThrowError(int code, String errorMessages)
		{
			// For example, ThrowError(E_DBCONN_CONNCLOSED, "x") gives "Cannot execute a command on
			// a closed connection.:x". An unmapped code gives ":x".
			return new Exception(MsgCode(code) + ":" + errorMessages);
		}

		/// <summary>
		/// Converts an internal error code into a user readable
		/// language (English right now.)
		/// </summary>
		/// <param name="code">The error code to look up.</param>
		/// <returns>Returns a user-readable string describing the given code.</returns>
		internal static String MsgCode(int code)
		{
			String msg;

			// Seventeen codes have messages. E_DBCONN_CONNECTFAILED, E_DBCONN_CONNTIMEOUT, the
			// reader metadata codes (311 to 314), E_DB_NONFUNCTION, E_INTERNALERROR and the other
			// unlisted codes fall through to the default case.
			switch(code)
			{
				case (E_DBCONN_CONNECTIONSTRING):
				{
					msg = "You must specify a connection object before executing the command.";
					break;
				}
				case (E_DBCONN_CONNCLOSED):
				{
					msg = "Cannot execute a command on a closed connection.";
					break;
				}
				case (E_DBCONN_CONNOPEN):
				{
					msg = "The connection is already open.";
					break;
				}
				case (E_DBR_READERCLOSED):
				{
					msg = "Cannot read a closed data reader.";
					break;
				}
				case (E_DBR_NODATA):
				{
					msg = "Cannot access values on result set without calling Read() at least once.";
					break;
				}
				case (E_DBR_NONEWDATA):
				{
					msg = "Cannot read past the last record in the result set.";
					break;
				}
				case (E_DBCONN_COMMANDTIMEOUT):
				{
					msg = "The command could not be executed within the specified timeout.";
					break;
				}
				case (E_DBR_OFFLINE):
				{
					msg = "The specified command cannot be executed when offline.";
					break;
				}
				case (E_DB_DBFUNCTION):
				{
					msg = "Unable to resolve the function name.";
					break;
				}
				case (E_DB_NOJOIN):
				{
					msg = "Cannot execute the command. SQL join is not supported.";
					break;
				}
				case (E_DB_MSNOLIMIT):
				{
					msg = "SQL Server requires OrderBy clause to be set when Limit is used.";
					break;
				}
				case (E_DB_NORENAMEINDB):
				{
					msg = "The cache database selected does not support for renaming a table.";
					break;
				}
				case (E_DB_NOUIDINUNIQUE):
				{
					msg = "The primary key must be specified to make changes.";
					break;
				}
				case (E_DB_AUTOINCREMENTPK):
				{
					msg = "The auto-increment field must be a primary key.";
					break;
				}
				case (E_DB_ONEAUTOINCREMENT):
				{
					msg = "The table can only have one auto-increment field.";
					break;
				}
				case (E_DB_AUTOINCREMENTINTEGER):
				{
					msg = "The auto-increment field must be an integer.";
					break;
				}
				case (E_DB_ONETABLEPK):
				{
					msg = "The table can only have one primary key when there is a auto-increment field.";
					break;
				}
				default:
				{
					// Returning "" rather than null keeps the string concatenation in ThrowError
					// from producing "null"-style surprises and lets callers test Length safely.
					msg = "";
					break;
				}
			}

			return msg;
		}

		/// <summary>
		/// The argument comes back as the same instance whether or not it is null, so no wrapping
		/// or message change takes place here.
		/// </summary>
		internal static Exception WrapException (Exception e)
		{
			Exception ce = e;
			if (ce != null)
			    return ce;
			else
				return e;
		}
	}
}
