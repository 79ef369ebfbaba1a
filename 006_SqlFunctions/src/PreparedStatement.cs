/*
 * Turns a SQL command text and its parameter list into wire packets for a MySQL server, sends them
 * through the connection supplied by the CharsetMap, and reads back the OK or error replies. The
 * base class binds values by tokenizing the text and splicing literals in place of placeholders.
 * It then doubles backticks inside identifiers before writing one query packet. A batch path mixes
 * server-side prepared executes with plain queries and reports every reply back to the batch
 * object. The derived class builds a CALL or SET statement plus a trailing SELECT for output
 * variables instead. Initialize must run before any execute, because it sets the connection, the
 * text and the logger.
 */
using System;
using System.Text;
using EvdeFen.Sql;
namespace SqlFunctions
{
    internal class PreparedStatement
    {
        /// <summary>
        /// Source of the network connection, the client and result encodings and the buffer size
        /// that every send and reply parse in this class uses.
        /// </summary>
        protected internal CharsetMap Connection;
        protected internal string CommandText;
        protected internal ExpressionList<ProcedureParameter> Parameters;
        /// <summary>
        /// Stays null unless a logger was given and enabled, so every later log call only needs a
        /// null test.
        /// </summary>
        protected internal ConnectionLogger Logger;

        /// <summary>
        /// Holds the SQL text that is actually sent: BindParameters fills it and ExecuteCore then
        /// replaces it with its identifier-encoded form.
        /// </summary>
        protected internal SqlBuilder2 Builder = new SqlBuilder2();
        /// <summary>Create an instance of this class.</summary>
        public PreparedStatement() { Parameters = new ExpressionList<ProcedureParameter>(); }
        public void Initialize(CharsetMap connection, string commandText, ConnectionLogger logger)
        {
            Connection = connection;
            // A missing logger and a disabled one are treated the same way.
            Boolean disabled = (logger == null) || !logger.IsEnabled();
            if (!disabled) 
                Logger = logger;
            else
                Logger = null;
            CommandText = commandText;
            Builder.l();
        }
        /// <summary>
        /// Parameters are appended in call order, and that order is what positional '?'
        /// placeholders consume in BindParameters.
        /// </summary>
        public virtual void AddParameter(Int32 direction, Int32 dataType, String name, String value) { ProcedureParameter parameter = new ProcedureParameter(name, direction, dataType, value); Parameters.Add(parameter);}
        /// <summary>
        /// Binds the parameters into Builder, encodes identifiers, then sends a single query
        /// packet. With a result set, the response queue is handed over for it to read later.
        /// Without one, the first reply is read here, and only an error marker (255) is acted on by
        /// throwing a NamedException. ProtocolException from any step is rewrapped as a
        /// NamedException.
        /// </summary>
        public virtual void ExecuteCore(MySqlResultSet resultSet, Boolean schemaOnly)
        {
            NetworkConnection connection;
            CharsetSetting charset;
            PacketWriter2 writer;
            Byte[] packet;
            PacketQueue responses;
            Byte[] response;
            Int32 length;
            Int32 status;
            ColumnDescriptor error;
            if(null != Logger)
            {
                Logger.Log(2, "Statement", "Execute");
                Logger.Log(3, "SQL", CommandText);
            }
            connection = Connection.GetConnection();
            // Checked before any binding or packet work, so nothing is built for a closed
            // connection.
            if(null == connection) { throw ErrorMessages5.CreateException("Execute", "The connection is not open.");}
            charset = Connection.GetClientCharset();
            try
            {
                writer = new PacketWriter2();
                // With schemaOnly set, a SELECT gets a false WHERE condition so the server can
                // describe its columns without returning rows.
                BindParameters(schemaOnly);
                Builder.h(EncodeIdentifiers(Builder.P()));
                // Logged after encoding, so the log shows exactly the text that is written to the
                // packet.
                if(null != Logger) { Logger.Log(3, "Resolved SQL", Builder.P());}
                PacketHelpers.WriteQuery(Builder.P(), charset, writer);
                packet = writer.BuildHeaderedPacket(0);
                connection.Send(packet, true);
                responses = connection.GetResponseQueue();
                // The replies are not consumed here; the result set reads them from the queue.
                if (null != resultSet) { resultSet.Reset(Connection, responses);}
                else
                {
                    response = responses.Read(true);
                    length = response.Length;
                    // 255 is the protocol's error marker; any other marker falls through without
                    // being inspected.
                    status = PacketHelpers.ReadMarkerByte(response, length);
                    if (255 == status)
                    {
                        error = ProtocolHelper.ReadErrorPacket((PacketReaderBase)new ByteArrayReader(response), Connection.GetBufferSize(), Connection.GetResultEncoding());
                        throw new NamedException("Statement", error.GetColumnName());
                    }
                }
            }
            catch (ProtocolException ex) { throw new NamedException("Statement", ServerError.GetExceptionMessage(ex));}
        }
        public void Execute(MySqlResultSet resultSet) { this.ExecuteAndClose(resultSet, false);}
        /// <summary>
        /// ReadResultHeader runs only after ExecuteCore has attached the response queue to the
        /// result set.
        /// </summary>
        public void ExecuteAndClose(MySqlResultSet resultSet, Boolean schemaOnly) { ExecuteCore(resultSet, schemaOnly); resultSet.ReadResultHeader();}
        /// <summary>
        /// Works in two passes. The first pass builds one packet per batch entry and concatenates
        /// them into a single buffer. The second pass sends that buffer once and reads exactly
        /// count replies in entry order, passing each reply's row count and any failure to batch.B.
        /// Entries with parameters use a server-side prepared statement, prepared lazily once and
        /// reused. Entries without parameters send CommandText as a plain query.
        /// </summary>
        public void ExecuteBatch(BatchExecution batch)
        {
            Int32 count = batch.g();
            MySqlResultSet prepared = null;
            PacketWriterBase packets = new PacketWriter();
            CharsetSetting charset = Connection.GetClientCharset();
            Int32 index;
            for (index = 0; index < count; index++)
            {
                Byte[] packet;
                QueryParameterCollection parameters = batch.n(index);
                if ((null != parameters) && (parameters.Size() > 0))
                {
                    // Prepare runs at most once per batch, and only if some entry has parameters;
                    // a batch of plain entries never prepares.
                    if (null == prepared)
                    {
                        prepared = new MySqlResultSet(null, null);
                        Prepare(prepared);
                    }
                    PacketWriterBase execute;
                    execute = new PacketWriter();
                    // The value Prepare stored through SetResultIndex is passed here to identify
                    // the prepared statement.
                    ProtocolHelper.WriteStatementExecute(execute, prepared.GetResultIndex(), parameters, charset.GetEncoding());
                    packet = ProtocolHelper.BuildPacket(execute.ToArray(), (byte)0);
                }
                else
                {
                    PacketWriter2 query;
                    query = new PacketWriter2();
                    // Plain entries send the raw CommandText, so they skip both parameter binding
                    // and identifier encoding.
                    PacketHelpers.WriteQuery(CommandText, charset, query);
                    packet = query.BuildHeaderedPacket(0);
                }
                packets.WriteBytes(packet);
            }
            NetworkConnection connection;
            connection = Connection.GetConnection();
            PacketQueue responses;
            // Every packet goes out in one send, so the replies must come back in the same order
            // the entries were built.
            responses = connection.Send(packets.ToArray(), true);
            if (null == responses) { throw new NamedException("Statement", "No expected response packet from server."); }
            Encoding encoding;
            encoding = Connection.GetResultEncoding();
            Int32 bufferSize;
            bufferSize = Connection.GetBufferSize();
            // Expects one reply per entry; each is either an OK packet, an error packet, or
            // something else.
            for (index = 0; index < count; index++)
            {
                Byte[] response;
                response = responses.Read(true);
                Int32 rowCount;
                rowCount = 0;
                System.Exception failure;
                failure = null;
                Int32 status;
                status = PacketHelpers.ReadMarkerByte(response, response.Length);
                // An OK reply yields the row count. An error reply yields an exception without
                // stopping the loop, so later entries are still reported. Any other marker reports
                // zero rows and no failure.
                if (0 == status)
                {
                    ResultSetInfo info;
                    info = ProtocolHelper.ReadOkPacket(new ByteArrayReader(response), bufferSize, encoding);
                    rowCount = info.GetRowCount();
                }
                else if (255 == status)
                {
                    ColumnDescriptor error;
                    error = ProtocolHelper.ReadErrorPacket((PacketReaderBase)new ByteArrayReader(response), bufferSize, encoding);
                    failure = new NamedException("Statement", error.GetColumnName());
                }
                batch.B(rowCount, failure);
            }
        }
        /// <summary>
        /// Replaces the list rather than emptying it, so a reference to the old list keeps its
        /// contents.
        /// </summary>
        public void ClearParameters() { Parameters = new ExpressionList<ProcedureParameter>();}
        /// <summary>
        /// Sends a prepare command carrying the identifier-encoded but unbound CommandText, so
        /// placeholders stay for the server. If the connection is null, nothing is sent and no
        /// error is raised. On OK, GetAffectedRows from the reply becomes the result set's result
        /// index, which ExecuteBatch reuses. The result set then receives the response queue and
        /// the server status and warning counts. An error reply throws with its Describe() text.
        /// </summary>
        public void Prepare(MySqlResultSet resultSet)
        {
            if(null != Logger)
            {
                Logger.Log(2, "Statement", "Prepare");
                Logger.Log(3, "SQL", CommandText);
            }
            NetworkConnection connection;
            connection = Connection.GetConnection();
            if(null != connection)
            {
                PacketWriter writer;
                writer = new PacketWriter();
                ProtocolHelper.WriteStatementPrepare(writer, EncodeIdentifiers(CommandText), Connection.GetClientEncoding());
                Byte[] packet;
                packet = ProtocolHelper.BuildPacket(writer.ToArray(), (byte)0);
                PacketQueue responses;
                responses = connection.Send(packet, true);
                if (null == responses) { throw new NamedException("Statement", "No expected response packet from server.");}
                Byte[] response;
                response = responses.Read(true);
                Int32 status;
                status = ProtocolHelper.ReadPacketStatus(response);
                if (0 == status)
                {
                    StatusPacket statusPacket;
                    statusPacket = ProtocolHelper.ReadHandshake(new ByteArrayReader(response));
                    resultSet.SetResultIndex(statusPacket.GetAffectedRows());
                    resultSet.Reset(Connection, responses);
                    resultSet.SetFields((Int32)statusPacket.GetServerStatus(), (Int32)statusPacket.GetWarnings());
                }
                else if (255 == status)
                {
                    ColumnDescriptor error;
                    error = ProtocolHelper.ReadErrorPacket((PacketReaderBase)new ByteArrayReader(response), Connection.GetBufferSize(), Connection.GetResultEncoding());
                    throw new NamedException("Statement", error.Describe());
                }
            }
        }
        /// <summary>
        /// In schemaOnly mode, a statement whose first token is SELECT ends at its first unquoted
        /// WHERE, using the tokenizer's statement text up to that point followed by " 0=1". With no
        /// WHERE, " WHERE 0=1" is appended, so "SELECT * FROM t" becomes "SELECT * FROM t WHERE
        /// 0=1". Other statements, and every non-schema call, go through placeholder binding.
        /// </summary>
        protected internal virtual void BindParameters(Boolean schemaOnly)
        {
            SqlTokenizer tokenizer;
            tokenizer = new SqlTokenizer(CommandText);
            SqlBuilder2 resolved;
            resolved = new SqlBuilder2();
            Int32 position = 0;
            if(schemaOnly)
            {
                System.Exception failure;
                try
                {
                    SqlToken token;
                    token = tokenizer.NextToken();
                    // A statement that does not start with SELECT falls through to normal binding
                    // even in schemaOnly mode.
                    if(token.Equals((object)"SELECT"))
                    {
                        while(!tokenizer.EOF())
                        {
                            token = tokenizer.NextToken();
                            // A quoted WHERE is skipped, so a column or identifier spelled WHERE
                            // does not cut the statement.
                            if(token.Equals((object)"WHERE") && !token.WasQuoted)
                            {
                                Builder.h(tokenizer.GetStatementText());
                                Builder.E(" 0=1");
                                return;
                            }
                        }
                        Builder.h(CommandText);
                        Builder.E(" WHERE 0=1");
                        return;
                    }
                }
                catch (System.Exception ex) { failure = ex; throw new NamedException("Resolve", ServerError.GetExceptionMessage(failure));}
            }
            // Each placeholder is replaced by the text before it, then its literal value followed
            // by a space. A null value becomes NULL, strings are quoted and escaped, and other
            // values are written as given.
            if(Parameters.GetCount() > 0)
            {
                while(!tokenizer.EOF())
                {
                    System.Exception failure;
                    try
                    {
                        SqlToken token;
                        token = tokenizer.NextToken();
                        if(token.IsParameter)
                        {
                            ProcedureParameter parameter;
                            // A bare '?' takes the next parameter by position; any other parameter
                            // token is looked up by name.
                            if(token.Value.Equals("?"))
                            {
                                // Too many '?' placeholders throws, but parameters left unused are
                                // not detected.
                                if(position >= Parameters.GetCount()) { throw ErrorMessages5.CreateException("Resolve", "The input parameter counts do not match.");}
                                parameter = Parameters.GetAt(position);
                            }
                            else
                            {
                                parameter = FindParameter(token.Value);
                                if(null == parameter) { throw ErrorMessages5.CreateException("Resolve", "The parameter '{0}' could not be found.", token.Value);}
                            }
                            // This is the placeholder's own length, for example 1 for '?' or 5 for
                            // '@name', so that it is left out of the copied text.
                            Int32 tokenLength = token.Value.Length;
                            SqlBuilder2 preceding = new SqlBuilder2();
                            preceding.h(tokenizer.GetStatementText());
                            preceding.W(0, preceding.S() - tokenLength);
                            resolved.E(preceding.P());
                            String value = parameter.GetValueText();
                            if (null != value)
                            {
                                if (parameter.IsStringType())
                                {
                                    resolved.E("'");
                                    resolved.E(this.EscapeString(parameter.GetValueText()));
                                    resolved.E("' ");
                                }
                                else
                                {
                                    resolved.E(parameter.GetValueText());
                                    resolved.E(" ");
                                }
                            }
                            else { resolved.E("NULL ");}
                            // Marks the point after the placeholder, so the next slice and the
                            // final tail both start after it.
                            tokenizer.MarkStart();
                            position++;
                        }
                    }
                    catch (System.Exception ex) { failure = ex; throw new NamedException("Resolve", ServerError.GetExceptionMessage(failure));}
                }
                // Appends whatever follows the last placeholder.
                resolved.E(tokenizer.GetStatementText());
                Builder.h(resolved.P());
            }
            else
            {
                // With no parameters, the text is used unchanged, including any '?' it contains.
                Builder.h(CommandText);
            }
        }
        /// <summary>
        /// Puts a backslash before every single quote and backslash, so O'Brien becomes O\'Brien. A
        /// null or empty value is returned unchanged.
        /// </summary>
        protected internal String EscapeString(String value)
        {
            TextBuilder escaped;
            if(!Utilities.IsNullOrEmpty(value))
            {
                Int32 index;
                escaped = new TextBuilder();
                for (index = 0; index < value.Length; index++)
                {
                    Char ch;
                    ch = value[index];
                    if ((ch == '\'') || (ch == '\\')) {escaped.TO("\\");}
                    escaped.TO(ch);
                }
                return escaped.ToString();
            }
            return value;
        }
        /// <summary>
        /// Drops one leading '@' from the token, then returns the first parameter in list order
        /// that StringUtil.n matches against its name, or null if none does.
        /// </summary>
        private ProcedureParameter FindParameter(String name)
        {
            if (null != Parameters)
            {
                String plainName;
                plainName = name;
                if(plainName.StartsWith("@")) { plainName = StringUtil.u(plainName, 1);}
                Int32 index;
                for (index = 0; index < Parameters.GetCount(); index++)
                {
                    ProcedureParameter parameter;
                    parameter = Parameters.GetAt(index);
                    if (StringUtil.n(plainName, parameter.GetName())) { return parameter;}
                }
            }
            return null;
        }
        /// <summary>
        /// Copies sql unchanged except for identifier tokens that contain a backtick. Each such
        /// token is rewritten as a space and a backtick, its value with every backtick doubled, and
        /// a closing backtick, so a`b becomes " `a``b`". copied tracks how far the source has been
        /// copied, so the text between rewritten tokens is kept as is. Any exception is logged and
        /// the original sql is returned.
        /// </summary>
        public String EncodeIdentifiers(String sql)
        {
            TextBuilder encoded;
            try
            {
                encoded = new TextBuilder();
                if(!Utilities.IsNullOrEmpty(sql))
                {
                    SqlTokenizer tokenizer;
                    tokenizer = new SqlTokenizer(sql);
                    Int32 copied = 0;
                    while(!tokenizer.EOF())
                    {
                        Int32 start;
                        SqlToken token;
                        start = tokenizer.CurrentPosition();
                        token = tokenizer.NextToken();
                        if((token.Kind == SqlTokenKind.Identifier) && (token.Value.IndexOf('`') > -1))
                        {
                            String identifier;
                            encoded.TO(StringUtil.h(sql, copied, start));
                            identifier = token.Value.Replace("`", "``");
                            encoded.TO(" `").TO(identifier).TO("`");
                            copied = tokenizer.CurrentPosition();
                        }
                    }
                    // Copies the tail after the last rewritten identifier, or the whole string if
                    // none was rewritten.
                    if (copied < sql.Length) { encoded.TO(StringUtil.h(sql, copied, sql.Length));}
                }
                return encoded.ToString();
            }
            catch (System.Exception ex) { if ((Logger != null)) { Logger.Log(3, "Statement", "EncodeIdentifiers failed." + ex.Message);} return sql;}
        }
    }
    /// <summary>
    /// Describes a command that is implemented via a MySQL stored
    /// procedure.
    /// </summary>
    sealed class CallStatement : PreparedStatement
    {
        /// <summary>
        /// Parameters with direction 6 are kept apart from the argument list; only the first of
        /// them is used, as the return value.
        /// </summary>
        TypedList<ProcedureParameter> returnParameters;
        public CallStatement() { returnParameters = new TypedList<ProcedureParameter>();}
        public override void AddParameter(Int32 direction, Int32 dataType, String name, String value)
        {
            if(direction == 6) { returnParameters.Add((Object)new ProcedureParameter(name, direction, dataType, value));}
            else { base.AddParameter(direction, dataType, name, value);}
        }
        /// <summary>
        /// Builds the call text first, then defers to the base, whose own BindParameters call also
        /// resolves to this override, so the text sent is the CALL or SET form. If the result set
        /// reports zero rows, one more result header is read.
        /// </summary>
        public override void ExecuteCore(MySqlResultSet resultSet, Boolean schemaOnly)
        {
            BindParameters(schemaOnly);
            Builder.h(EncodeIdentifiers(Builder.P()));
            base.ExecuteCore(resultSet, schemaOnly);
            if(0 == resultSet.ReadRowCount()) { resultSet.ReadResultHeader();}
        }
        protected internal override void BindParameters(Boolean schemaOnly)
        {
            SqlBuilder2 procedure;
            procedure = new SqlBuilder2();
            procedure.h(CommandText);
            SqlBuilder2 procedureName;
            procedureName = new SqlBuilder2();
            PacketHelpers.QuoteIdentifier(procedure);
            procedureName.E(procedure.P());
            ProcedureParameter returnValue = null;
            if(returnParameters.GetCount() > 0) {returnValue = returnParameters.PeekAt(0);}
            SqlBuilder2 call;
            call = new SqlBuilder2();
            SqlBuilder2 outputs;
            outputs = new SqlBuilder2();
            if(null == returnValue)
            {
                call.E("CALL ");
                call.E(procedureName.P());
                call.E("(");
            }
            else
            {
                call.E("SET ");
                // The return name is written exactly as given, with no '@' added, unlike the
                // short-type parameters.
                call.E(returnValue.GetName());
                call.E("=");
                call.E(procedureName.P());
                call.E("(");
                outputs.E("SELECT ");
                outputs.E(returnValue.GetName());
            }
            Int32 index = 0;
            for (; index < Parameters.GetCount(); index++)
            {
                ProcedureParameter parameter;
                parameter = Parameters.GetAt(index);
                String name;
                name = parameter.GetName();
                // Arguments are separated by commas in list order, and the return parameter is
                // never among them.
                if(index > 0) {call.E(", ");}
                if(parameter.IsShortType())
                {
                    // The first selected parameter starts the SELECT unless a return value already
                    // did; later ones are joined with commas, for example "SELECT r, @y AS y".
                    if(outputs.S() == 0) {outputs.E("SELECT");}
                    else {outputs.E(",");}
                    outputs.E(" @");
                    outputs.E(name);
                    outputs.E(" AS ");
                    outputs.E(name);
                    call.E("@");
                    call.E(name);
                }
                else if(null == parameter.GetValueText()) {call.E("NULL");}
                else if(parameter.IsStringType())
                {
                    call.E("'");
                    call.E(EscapeString(parameter.GetValueText()));
                    call.E("'");
                }
                else
                {
                    call.E(parameter.GetValueText());
                }
            }
            call.E(");");
            if(outputs.S() > 0) {outputs.E(";");}
            Builder.l();
            // The call and the output SELECT are sent together as two statements in one command
            // text.
            Builder.E(call.P());
            Builder.E(outputs.P());
        }
    }
}
