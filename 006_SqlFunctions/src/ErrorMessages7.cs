using System;
using System.Data.Common;

namespace SqlFunctions {
  /// <summary>
  /// Provide default implementation for common database operations
  /// </summary>
  sealed class ErrorMessages7 {

    #region Message IDs

    private const int _ERR_TIMEOUT = 101;
    private const int _ERR_OPEN = 200;
    private const int _ERR_CLOSED = 201;
    private const int _ERR_CONN = 240;
    private const int _ERR_READER_CLOSED = 300;
    private const int _ERR_READER_NOTREADY = 301;
    private const int _ERR_READER_EOF = 302;
    private const int _ERR_FUNCTIONNOTEXIST = 401;
    private const int _ERR_QUERY_NOJOIN = 402;
    private const int _ERR_QUERY_BADORDERBY = 403;
    private const int _ERR_RENAME_NOSUPPORT = 404;
    private const int _ERR_ALTER_NOPRIMARYKEYS = 405;
    private const int _ERR_ALTER_AUTOINCREMENT_NOPRIMARYKEY = 406;
    private const int _ERR_ALTER_AUTOINCREMENT_ONLY_ONE_AUTOINCREMENT = 407;
    private const int _ERR_ALTER_AUTOINCREMENT_MUST_INTEGER = 408;
    private const int _ERR_ALTER_AUTOINCREMENT_MUST_ONE_PRIMARYKEY = 409;
    private const int _ERR_NO_CALLABLE = 450;

    #endregion
    
    #region Exception
    
    /// <summary>
    /// Generate an exception with error code according given error message ID
    /// </summary>
    /// <param name="msgId">An integer representation of the message id</param>
    /// <returns>Exception with error code</returns>
    internal static Exception CreateException(int msgId) {
      return new Exception(GetMessage(msgId));
    }
    
    /// <summary>
    /// Generate an exception with error code according given error message ID
    /// and extra error descriptions
    /// </summary>
    /// <param name="msgId">An integer representation of the message id</param>
    /// <param name="serverMsg">Extra error descriptions</param>
    /// <returns>Exception with error code</returns>
    internal static Exception CreateExceptionWithDetail(int msgId, string serverMsg) {
      // The server detail is appended after a colon, for example "The connection is already
      // open.:detail".
      return new Exception(GetMessage(msgId) + ":" + serverMsg);
    }

    /// <summary>
    /// Map the message id with readable message text
    /// </summary>
    /// <param name="msgId">An integer representation of the message id</param>
    /// <returns>Readable message</returns>
    internal static string GetMessage(int msgId) {
      string msg;
      // Only the IDs declared above have text.
      switch(msgId) {
      case _ERR_TIMEOUT:
          msg = "The command could not be executed within the specified timeout.";
          break;
      case _ERR_CONN:
          msg = "You must specify a connection object before executing the command.";
          break;
      case _ERR_CLOSED:
          msg = "Cannot execute a command on a closed connection.";
          break;
      case _ERR_OPEN:
          msg = "The connection is already open.";
          break;
      case _ERR_READER_CLOSED:
          msg = "Cannot read a closed data reader.";
          break;
      case _ERR_READER_NOTREADY:
          msg = "Cannot access values on result set without calling Read() at least once.";
          break;
      case _ERR_READER_EOF:
          msg = "Cannot read past the last record in the result set.";
          break;
      case _ERR_FUNCTIONNOTEXIST:
          msg = "Unable to resolve the function name.";
          break;
      case _ERR_NO_CALLABLE:
          msg = "The specified command cannot be executed when offline.";
          break;
      case _ERR_QUERY_NOJOIN:
          msg = "Cannot execute the command. SQL join is not supported.";
          break;
      case _ERR_QUERY_BADORDERBY:
          msg = "SQL Server requires OrderBy clause to be set when Limit is used.";
          break;
      case _ERR_RENAME_NOSUPPORT:
          msg = "The cache database selected does not support for renaming a table.";
          break;
      case _ERR_ALTER_NOPRIMARYKEYS:
          msg = "The primary key must be specified to make changes.";
          break;
      case _ERR_ALTER_AUTOINCREMENT_NOPRIMARYKEY:
          msg = "The auto-increment field must be a primary key.";
          break;
      case _ERR_ALTER_AUTOINCREMENT_ONLY_ONE_AUTOINCREMENT:
          msg = "The table can only have one auto-increment field.";
          break;
      case _ERR_ALTER_AUTOINCREMENT_MUST_INTEGER:
          msg = "The auto-increment field must be an integer.";
          break;
      case _ERR_ALTER_AUTOINCREMENT_MUST_ONE_PRIMARYKEY:
          msg = "The table can only have one primary key when there is a auto-increment field.";
          break;
      // Unknown IDs give an empty message instead of throwing, so the resulting exception has no
      // text.
      default:
          msg = "";
          break;
      }
      return msg;
    }

    /// <summary>
    /// Return the given exception unchanged
    /// </summary>
    /// <param name="exp">The exception/error</param>
    /// <returns>The same exception object</returns>
    internal static Exception AsException(Exception exp) {
      return exp;
    }
    
    #endregion

  }
}
