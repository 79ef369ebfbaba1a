namespace SqlFunctions
{
    /// <summary>
    /// Message texts used as exception and log text. Each string is also a lookup key in
    /// ErrorMessages5, so changing the wording here means changing that key too.
    /// </summary>
    internal sealed class ErrorMessages4
    {
        /// <summary>
        /// The variable name cannot be empty.
        /// </summary>
        public static string VariableNameEmpty = "The variable name cannot be empty.";

        /// <summary>
        /// Unknown command.
        /// </summary>
        public static string UnknownCommand = "Unknown command.";

        /// <summary>
        /// The connection is not open.
        /// </summary>
        public static string ConnectionNotOpen = "The connection is not open.";

        /// <summary>
        /// The database name cannot be empty.
        /// </summary>
        public static string DatabaseNameEmpty = "The database name cannot be empty.";

        /// <summary>
        /// The connection string cannot be empty.
        /// </summary>
        public static string ConnectionStringEmpty = "The connection string cannot be empty.";

        /// <summary>
        /// The provider prefix cannot be empty.
        /// </summary>
        public static string ProviderPrefixEmpty = "The provider prefix cannot be empty.";

        /// <summary>
        /// The connection cannot be null.
        /// </summary>
        public static string ConnectionNull = "The connection cannot be null.";

        /// <summary>
        /// The property bag cannot be null.
        /// </summary>
        public static string PropertyBagNull = "The property bag cannot be null.";

        /// <summary>
        /// The SQL text cannot be null.
        /// </summary>
        public static string SqlTextNull = "The SQL text cannot be null.";

        /// <summary>
        /// The procedure name cannot be null.
        /// </summary>
        public static string ProcedureNameNull = "The procedure name cannot be null.";

        /// <summary>
        /// The function name cannot be null.
        /// </summary>
        public static string FunctionNameNull = "The function name cannot be null.";

        /// <summary>
        /// The parameters cannot be null.
        /// </summary>
        public static string ParametersNull = "The parameters cannot be null.";

        /// <summary>
        /// The schema database cannot be null.
        /// </summary>
        public static string SchemaDatabaseNull = "The schema database cannot be null.";

        /// <summary>
        /// No database selected.
        /// </summary>
        public static string NoDatabaseSelected = "No database selected.";

        /// <summary>
        /// Database Changed.
        /// </summary>
        public static string DatabaseChanged = "Database Changed.";

        /// <summary>
        /// No prepared SQL statement.
        /// </summary>
        public static string NoPreparedStatement = "No prepared SQL statement.";

        /// <summary>
        /// Parameters to a stored procedure must be explicitly named.
        /// </summary>
        public static string StoredProcedureParametersNotNamed = "Parameters to a stored procedure must be explicitly named. Pass the variable name and value as a parameter to the stored procedure. \r\nFor example, \r\nset @param1=123 \r\ncall myproc(@param1)";

        /// <summary>
        /// The type of the parameters specified is not valid.
        /// </summary>
        public static string InvalidParameterType = "The type of the parameters specified is not valid.";

        /// <summary>
        /// The number of parameters specified is not valid.
        /// </summary>
        public static string InvalidParameterCount = "The number of parameters specified is not valid.";

        /// <summary>
        /// Handshake is necessary for communication.
        /// </summary>
        public static string HandshakeRequired = "Handshake is necessary for communication.";

        /// <summary>
        /// The column index is not supported from nonquery result.
        /// </summary>
        public static string NonQueryColumnIndex = "The column index is not supported from nonquery result.";

        /// <summary>
        /// The statement is not prepared.
        /// </summary>
        public static string StatementNotPrepared = "The statement is not prepared.";

        /// <summary>
        /// No current row.
        /// </summary>
        public static string NoCurrentRow = "No current row.";

        /// <summary>
        /// Invalid row packet.
        /// </summary>
        public static string InvalidRowPacket = "Invalid row packet.";

        /// <summary>
        /// Invalid column count.
        /// </summary>
        public static string InvalidColumnCount = "Invalid column count.";

        /// <summary>
        /// Invalid packet header.
        /// </summary>
        public static string InvalidPacketHeader = "Invalid packet header.";

        /// <summary>
        /// Invalid packet size.
        /// </summary>
        public static string InvalidPacketSize = "Invalid packet size.";

        /// <summary>
        /// Invalid handshake authentication packet.
        /// </summary>
        public static string InvalidHandshakeAuthPacket = "Invalid handshake authentication packet.";

        /// <summary>
        /// The protocol version must greater than 4.1.
        /// </summary>
        public static string ProtocolVersionTooLow = "The protocol version must greater than 4.1.";

        /// <summary>
        /// The driver supports only version 10 of the protocol.
        /// </summary>
        public static string UnsupportedProtocolVersion = "The driver supports only version 10 of the protocol.";

        public static string InvalidAuthSwitchPacket = "Invalid authentication switch request packet";

        /// <summary>
        /// Expect an EOF packet.
        /// </summary>
        public static string EofPacketExpected = "Expect an EOF packet.";

        /// <summary>
        /// Invalid response packet from server.
        /// </summary>
        public static string InvalidServerResponsePacket = "Invalid response packet from server.";

        /// <summary>
        /// No expected response packet from server.
        /// </summary>
        public static string NoExpectedResponsePacket = "No expected response packet from server.";

        /// <summary>
        /// Error creating handshake initialization packet.
        /// </summary>
        public static string HandshakeInitPacketError = "Error creating handshake initialization packet.";

        /// <summary>
        /// Error creating EOF packet.
        /// </summary>
        public static string EofPacketCreateError = "Error creating EOF packet.";

        /// <summary>
        /// Error creating field packet.
        /// </summary>
        public static string FieldPacketCreateError = "Error creating field packet.";

        /// <summary>
        /// Error creating data packet.
        /// </summary>
        public static string DataPacketCreateError = "Error creating data packet.";

        /// <summary>
        /// Error creating result set header packet.
        /// </summary>
        public static string ResultSetHeaderPacketError = "Error creating result set header packet.";

        /// <summary>
        /// Cannot list fields for table.
        /// </summary>
        public static string CannotListTableFields = "Cannot list fields for table";

        /// <summary>
        /// This text is also a lookup key in ErrorMessages5.
        /// </summary>
        public static string OperationTimeout = "The operation is timeout.";

        public static string EmptyStatement = "Empty statement.";

        public static string SyntaxError = "Syntax error.";

        public static string PrimaryKeyCriteriaOnly = "The primary key must be the only criteria of SQL statement.";

        public static string LikeOrWhereMissing = "LIKE or WHERE clause is missing.";

        public static string FromClauseMissing = "FROM clause is missing.";

        public static string InputParameterCountMismatch = "The input parameter counts do not match.";

        public static string NoProcedureOrFunctionDefined = "No 'PROCEDURE' or 'FUNCTION' defines.";

        public static string DataPacketNull = "The data packet cannot be null.";

        public static string StreamReadError = "Cannot read bytes from the stream.";

        public static string StreamWriteError = "Cannot write bytes to the stream.";

        public static string NoParserOrStatement = "No parser or statement.";

        public static string StreamModeExpected = "The stream mode is expected.";

        /// <summary>
        /// Builds the message around the numeric type code, for example 250 gives "The data type
        /// '250' is not supported.".
        /// </summary>
        public static string FormatUnsupportedDataType(int dataType)
        {
            return string.Concat("The data type '", dataType, "' is not supported.");
        }

    }
}
