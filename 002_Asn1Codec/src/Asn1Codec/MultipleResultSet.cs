namespace Asn1Codec {
    using System;
    using System.Management;
    using System.Windows.Forms;
    using System.Xml.Serialization;
    using System.Collections;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.Common;
    using System.Threading;
    using System.Web.Security.AntiXss;
    using System.Security.Cryptography;

    public partial class MultipleResultSet : EvdeFen.Sql.IResultSet, EvdeFen.Sql.IMultipleResultSet {
        
        internal sealed class ValueHolder {
            internal object Value;
        }

        private Chu.ResultSetHolder y;

        /// <summary>
        /// The given result belongs to the statement at the batch's current position, which is the
        /// first statement when called from ExecuteQuery2.
        /// </summary>
        public MultipleResultSet(StatementBatch batch, EvdeFen.Sql.IResultSet resultSet) {
            this.y = new Chu.ResultSetHolder();
            this.y.P = batch;
            this.y.s = resultSet;
        }

        public bool NextResult() {
            try {
                // The held result is dropped before advancing. A false return or a thrown error
                // then leaves this object with no result, so GetColumnCount gives 0 and
                // GetRowsAffected gives -1 instead of data from the previous statement.
                this.y.s = null;
                bool advanced = this.y.P.AdvanceStatement();
                if (!advanced) {
                    return false;
                }
                BaseDataStatement statement = this.y.P.GetPreparedQuery();
                if (statement == null) {
                    throw new MelmeTro.MIRORELException("EvdeFenStatement", ErrorFactory2.a("No statement to execute.", new object[] {}));
                }
                // Each statement is run with the batch's command parameters, the ones
                // ExecuteQuery2 stored, not parameters of its own.
                EvdeFen.Sql.IResultSet result = statement.ExecuteQuery2(this.y.P.GetCommandParameters());
                // A statement that yields no result set ends the stepping with false, even if more
                // statements follow in the batch.
                if (result == null) {
                    return false;
                }
                this.y.s = result;
                return true;
            }
            catch (System.Exception ex) {
                throw new MelmeTro.MIRORELException("MultipleResultSet", MimeCodecException.GetExceptionText(ex));
            }
        }

        /// <summary>
        /// Row movement is passed to the current result. With none held it returns false rather
        /// than throwing.
        /// </summary>
        public bool Previous() {
            try {
                if (this.y.s != null) {
                    return this.y.s.Previous();
                }
            }
            catch (System.Exception ex) {
                throw new MelmeTro.MIRORELException("MultipleResultSet", MimeCodecException.GetExceptionText(ex));
            }
            return false;
        }

        public bool Next() {
            try {
                if (this.y.s != null) {
                    return this.y.s.Next();
                }
            }
            catch (System.Exception ex) {
                throw new MelmeTro.MIRORELException("MultipleResultSet", MimeCodecException.GetExceptionText(ex));
            }
            return false;
        }

        public bool Absolute(int row) {
            try {
                if (this.y.s != null) {
                    return this.y.s.Absolute(row);
                }
            }
            catch (System.Exception ex) {
                throw new MelmeTro.MIRORELException("MultipleResultSet", MimeCodecException.GetExceptionText(ex));
            }
            return false;
        }

        /// <summary>
        /// Closes only the current result. The statements of the batch are closed through
        /// GetBinaryHandler.
        /// </summary>
        public void Close() {
            try {
                if (this.y.s != null) {
                    this.y.s.Close();
                }
            }
            catch (System.Exception ex) {
                throw new MelmeTro.MIRORELException("MultipleResultSet", MimeCodecException.GetExceptionText(ex));
            }
        }

        /// <summary>
        /// Returns null when no result is held.
        /// </summary>
        public EvdeFen.Sql.ColumnInfo[] GetMetadata() {
            try {
                if (this.y.s != null) {
                    return this.y.s.GetMetadata();
                }
            }
            catch (System.Exception ex) {
                throw new MelmeTro.MIRORELException("MultipleResultSet", MimeCodecException.GetExceptionText(ex));
            }
            return null;
        }

        public object GetValue(int column) {
            try {
                return this.y.s.GetValue(column);
            }
            catch (System.Exception ex) {
                throw new MelmeTro.MIRORELException("MultipleResultSet", MimeCodecException.GetExceptionText(ex));
            }
        }

        public object GetValue(int column, int kind) {
            try {
                return this.y.s.GetValue(column, kind);
            }
            catch (System.Exception ex) {
                throw new MelmeTro.MIRORELException("MultipleResultSet", MimeCodecException.GetExceptionText(ex));
            }
        }

        /// <summary>
        /// With no result held this gives 0 rather than throwing.
        /// </summary>
        public int GetColumnCount() {
            int count;
            if (this.y.s != null) {
                count = this.y.s.GetColumnCount();
            } else {
                count = 0;
            }
            return count;
        }

        /// <summary>
        /// -1 means no result is held. It is kept apart from 0, which a statement can report as
        /// rows affected.
        /// </summary>
        public int GetRowsAffected() {
            int rows;
            if (this.y.s != null) {
                rows = this.y.s.GetRowsAffected();
            } else {
                rows = -1;
            }
            return rows;
        }

        public void AddNextPageWatcher(EvdeFen.Sql.INextPageWatcher watcher) {
            this.y.s.AddNextPageWatcher(watcher);
        }

        public EvdeFen.Sql.IResultSet GetCurrentResultSet() {
            return this.y.s;
        }
    }
    
    /// <summary>
    /// Runs an array of statements in order, exposing one statement at a time as the current query.
    /// </summary>
    public class StatementBatch : BaseDataStatement {
        
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
        internal struct ExecutionContext {
            internal ApiServerConnectionBase Connection;

            internal EvdeFen.Sql.SqlStatement Statement;
            
            internal EvdeFen.Sql.SqlFormulaColumn Formula;
            
            internal EvdeFen.Sql.IFunctionResolver Resolver;

            internal SqlValueConverter Settings;
            
            internal TypedHashtable<EvdeFen.Sql.SqlColumn, int> Columns;
        }
        
        private BaseDataStatement[] statements;
        
        private int current = -1;
        
        private Adler32Checksum.StateHolder resultHolder = new Adler32Checksum.StateHolder();

        public StatementBatch(ApiServerConnectionBase connection, BaseDataStatement[] batch) {
            this.ConnectionContext = connection;

            statements = batch;
            current = 0;
            resultHolder.Payload = null;
        }
        
        /// <summary>
        /// Runs the statement at the current position, wraps its result together with this batch,
        /// and keeps the wrapper so NextResult can move on to later statements.
        /// </summary>
        public override EvdeFen.Sql.IResultSet ExecuteQuery2(EvdeFen.Sql.QueryParameterCollection parameters) {
            // The parameters are stored first because later statements read them back through
            // GetCommandParameters.
            this.Parameters = parameters;
            object statement = GetPreparedQuery();
            bool missing = (statement as BaseDataStatement == null);
            if (missing) {
                throw new MelmeTro.MIRORELException("EvdeFenStatement", ErrorFactory2.a("No statement to execute.", new object[] {}));
            }
            object result;
            // The first result is passed to the wrapper as is, so a null result gives a wrapper
            // that reports 0 columns until NextResult succeeds.
            result = ((BaseDataStatement)(statement)).ExecuteQuery2(this.Parameters);
            MultipleResultSet resultSet = new MultipleResultSet(this, ((EvdeFen.Sql.IResultSet)(result)));
            resultHolder.Payload = resultSet;
            object held = resultHolder.Payload;
            return (held as EvdeFen.Sql.IResultSet);
        }
        
        /// <summary>
        /// A batch builds no result set of its own here; results come from its statements through
        /// ExecuteQuery2.
        /// </summary>
        protected internal override EvdeFen.Sql.IResultSet CreateResultSet() {
            object resultSet = null;
            return (resultSet as EvdeFen.Sql.IResultSet);
        }
        
        /// <summary>
        /// Closes every statement's resources even when some of them fail. Only the first error is
        /// kept and rethrown after the batch is reset. Afterwards GetPreparedQuery returns null and
        /// AdvanceStatement must not be called, because the statements array is gone.
        /// </summary>
        public void GetBinaryHandler() {
            System.Exception firstError = null;
            if (statements != null) {
                for (int index = 0; index < statements.Length; index++) {
                    try {
                        statements[index].CloseResources();
                    }
                    catch (System.Exception ex) {
                        if (firstError == null) {
                            firstError = ex;
                        }
                    }
                }
                // The reset happens before any rethrow, so the batch is cleared even when closing
                // failed.
                current = -1;
                statements = null;
                Parser = null;
            }
            if (firstError == null) {
                return ;
            }
            throw firstError;
        }
        
        /// <summary>
        /// Moves to the next statement and loads its query, command type and behavior. The
        /// constructor starts at 0, and ExecuteQuery2 runs that statement itself, so the first call
        /// here moves to index 1. At the end it sets current to -2. The next increment gives -1,
        /// which still counts as finished, so later calls keep returning false instead of starting
        /// over.
        /// </summary>
        protected internal bool AdvanceStatement() {
            current++;
            object statement;
            bool advanced;
            // Both bounds are checked because current can be -1 after GetBinaryHandler or -2 after
            // the end was reached.
            bool finished = (current <= -1 || current >= statements.Length);
            if (!finished) {
                statement = GetPreparedQuery();
                Parser = ((BaseDataStatement)(statement)).GetQuery();
                CommandType = ((BaseDataStatement)(statement)).GetCommandType();
                Behavior = ((BaseDataStatement)(statement)).GetBehavior();
                advanced = true;
            } else {
                Parser = null;
                current = -2;
                advanced = false;
            }
            return advanced;
        }
        
        /// <summary>
        /// Returns null when the batch has been closed or the position is outside the array. For
        /// example, it is null at -1, at -2, or at an index equal to the statement count.
        /// </summary>
        public BaseDataStatement GetPreparedQuery() {
            object statement;
            if (statements == null) {
                statement = null;
                return ((BaseDataStatement)(statement));
            }
            bool inRange = ((current < statements.Length) 
                        && (current >= 0));
            if (!inRange) {
                statement = null;
            }
            else {
                statement = statements[current];
            }
            return ((BaseDataStatement)(statement));
        }
    }

    
    public class QueryContext2 {
        
        private EvdeFen.Sql.IDataAccess dataAccess;
        
        private EvdeFen.Sql.SqlParser parser;
        
        private long timeout;
        
        private string source;

        private MelmeTro._rst.QueryContext2 context = new MelmeTro._rst.QueryContext2();

        /// <summary>
        /// Holds the settings for one query. The timeout and source are kept in fields, and the
        /// rest is stored in a site-page query context.
        /// </summary>
        public QueryContext2(EvdeFen.Sql.IDataAccess access, EvdeFen.Sql.SqlParser queryParser, EvdeFen.Sql.QueryParameterCollection parameters, string query, ObjectHashtable options, string databaseName, long queryTimeout, string querySource) {
            dataAccess = access;
            parser = queryParser;
            this.context.Parameters = parameters;
            this.context.Query = query;
            this.context.Owner = options;
            this.context.Label = databaseName;
            timeout = queryTimeout;
            source = querySource;
        }
        
        public EvdeFen.Sql.IDataAccess GetDataAccess() {
            return dataAccess;
        }
        
        public EvdeFen.Sql.SqlParser GetParser() {
            return parser;
        }
        
        public EvdeFen.Sql.QueryParameterCollection GetParameters() {
            return context.Parameters;
        }
        
        public string GetQueryText() {
            return context.Query;
        }
        
        public ObjectHashtable GetOptions() {
            return context.Owner;
        }
        
        public string GetDatabaseName() {
            return context.Label;
        }
        
        public long GetTimeout() {
            return timeout;
        }
        
        public string GetSource() {
            return source;
        }
    }
    
    /// <summary>
    /// An output-only sink. Reads return -1, and seeking and positioning calls do nothing.
    /// </summary>
    public partial class StreamSink : StreamBase {
        
        private SymmetricCipherBase.StreamHolder output = new SymmetricCipherBase.StreamHolder();
        
        /// <summary>
        /// FileMode.Append creates the file if it is missing and otherwise writes after its current
        /// end. The file stays open inside this sink.
        /// </summary>
        public StreamSink(string path) {
            StreamSink sink = this;
            object stream = new System.IO.FileStream(path, System.IO.FileMode.Append);
            sink.output.Stream = ((System.IO.Stream)(stream));
        }
        
        /// <summary>
        /// The given stream is used as it is, so its position and ownership stay with the caller.
        /// </summary>
        public StreamSink(System.IO.Stream stream) {
            StreamSink sink = this;
            System.IDisposable target = stream;
            sink.output.Stream = ((System.IO.Stream)(target));
        }
        
        public bool IsSeekable() {
            return false;
        }
        
        public bool CanRead() {
            return false;
        }
        
        public bool CanWrite() {
            return true;
        }
        
        public bool CanFlush() {
            return false;
        }
        
        public bool CanTimeout() {
            return false;
        }
        
        public void Seek(long offset, SeekDirection direction) {
        }
        
        /// <summary>
        /// -1 is returned because this sink cannot read.
        /// </summary>
        public int Read(byte[] buffer) {
            return -1;
        }
        
        public int ReadRange(byte[] buffer, int offset, int count) {
            return -1;
        }
        
        /// <summary>
        /// Writes the whole buffer, so a null buffer fails on its Length.
        /// </summary>
        public void Write(byte[] buffer) {
            WriteRange(buffer, 0, buffer.Length);
        }
        
        public void WriteRange(byte[] buffer, int offset, int count) {
            ChunkWriter.WriteChunks<System.IO.Stream>(output.Stream, buffer, offset, count, 163, 250);
        }
        
        public void MoveForward(long count) {
        }
        
        public void MoveBackward(long count) {
        }
        
        public void SetPosition(int position) {
        }
        
        public void Reset() {
        }
        
        public void Flush() {
            Guard.l<System.IO.Stream>(output.Stream, 394, 400);
        }
        
        /// <summary>
        /// -1 because the length is not tracked for an output-only sink.
        /// </summary>
        public long GetRemainingLength() {
            return -1;
        }
    }
}
