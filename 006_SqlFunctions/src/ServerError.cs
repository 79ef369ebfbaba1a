/*
 * Pairs a numeric server error with a SQLSTATE code and a message, and defines shared instances,
 * all with empty message text. GetExceptionMessage is the helper that EncodingHelper uses to carry
 * a caught exception's message into a NamedException.
 */
namespace SqlFunctions
{
    using System;

    /// <summary>
    /// MySQL error codes.
    /// </summary>
    internal class ServerError
    {

        // See http://dev.mysql.com/doc/mysql/en/error-codes.html
        // The error number.
        private int errorNumber;

        // SQLState
        private string sqlState;

        // The message.
        private string message;

        public ServerError(int number, string state, string text)
        {
            this.errorNumber = number;
            this.sqlState = state;
            this.message = text;
        }

        /// <summary>
        /// Reads Message directly, so a null exception throws NullReferenceException.
        /// </summary>
        public static string GetExceptionMessage(System.Exception exception)
        {
            string text = exception.Message;
            return (text);
        }

        public static ServerError OutOfResources = new ServerError(1037, "HY001", "");

        public static ServerError BadHandshake = new ServerError(1043, "08S01", "");

        /// <summary>
        /// Several of these share a SQLSTATE: parse error, command not allowed and client library
        /// error all use 42000, so only the number tells them apart.
        /// </summary>
        public static ServerError ParseError = new ServerError(1064, "42000", "");

        public static ServerError CommandNotAllowed = new ServerError(1148, "42000", "");

        public static ServerError UnknownCommand = new ServerError(1047, "08S01", "");

        public static ServerError ProcedureReturnUnsupported = new ServerError(1314, "0A000", "");

        // Access denied 1045
        public static ServerError AccessDenied = new ServerError(1045, "28000", "");

        public static ServerError ClientLibraryError = new ServerError(2001, "42000", "");

    }
}
