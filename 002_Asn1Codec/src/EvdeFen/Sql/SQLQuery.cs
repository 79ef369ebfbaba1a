using System;
using Asn1Codec;

namespace EvdeFen.Sql
{
    /// <summary>
    /// Object that stores query information.
    /// </summary>
    public class SQLQuery
    {
        private readonly SqlParser _query;
        private string _queryId;
        private int _commandType;
        private static int _sequenceNum = 0;
        private static readonly Object _sequenceLock = new Object();
        private IResultSet _prepResult;
        private TypedHashtable<string, TypedList<ColumnInfo>> _prepSchemas;
        private TypedHashtable<string, object> _settings;


        /// <summary>
        /// Public constructor.
        /// </summary>
        /// <param name="query">an SqlParser instance containing the query</param>
        public SQLQuery(SqlParser query, int commandType)
        {
			_queryId = "";
            _query = query;
            _commandType = commandType;
            // The id is drawn last, after the other fields are set. Ids from the shared counter go
            // 0 to 32767 and then start again at 0, so ids repeat after 32768 queries.
            _queryId = getNextQueryId();
        }

        /// <summary>
        /// Public constructor.
        /// </summary>
        /// <param name="query">an SqlParser instance containing the query</param>
        /// <param name="queryId">the id for this query</param>
        public SQLQuery(SqlParser query, int commandType, string queryId)
        {
			_queryId = "";
            _query = query;
            _commandType = commandType;
            // A null, empty or whitespace-only id gets a generated one, so a query never ends up
            // with a blank id.
            if (string.IsNullOrWhiteSpace(queryId))
            {
                _queryId = getNextQueryId();
            }
            else
            {
                _queryId = queryId;
            }
        }

        /// <summary>
        /// Get query.
        /// </summary>
        /// <returns>the query</returns>
        /// <see cref="EvdeFen.Sql.SqlParser"/>
        public SqlParser GetQuery()
        {
            return _query;
        }

        /// <summary>
        /// Get command type.
        /// </summary>
        /// <returns>the command type</returns>
        public int GetCommandType()
        {
            return _commandType;
        }

        /// <summary>
        /// Get prepared result set.
        /// </summary>
        /// <returns>the prepared result set</returns>
        public IResultSet GetPreparedResult() {
            return _prepResult;
        }

        /// <summary>
        /// Get prepared schemas.
        /// </summary>
        /// <returns>the prepared schemas</returns>
        public TypedHashtable<string, TypedList<ColumnInfo>> GetPreparedSchema() {
            return _prepSchemas;
        }

        /// <summary>
        /// Set prepared result data.
        /// </summary>
        /// <param name="rs">the result set</param>
        /// <param name="schemas">the schema information</param>
        public void SetPrepared(IResultSet rs, TypedHashtable<string, TypedList<ColumnInfo>> schemas) {
            // The result set and schemas are kept as given, not copied. IsPrepared depends only on
            // rs being non-null.
            _prepResult = rs;
            _prepSchemas = schemas;
        }

        /// <summary>
        /// Set generic query settings.
        /// </summary>
        /// <param name="settings">the settings to set</param>
        public void SetSettings(TypedHashtable<string, Object> settings) {
            _settings = settings;
        }

        /// <summary>
        /// Get query settings.
        /// </summary>
        /// <returns>the query settings</returns>
        public TypedHashtable<string, Object> GetSettings() {
            return _settings;
        }

        /// <summary>
        /// Check whether this query is prepared.
        /// </summary>
        /// <returns>true if the query is prepared, otherwise false</returns>
        public bool IsPrepared() {
            return _prepResult != null;
        }

        /// <summary>
        /// Get the query id.
        /// </summary>
        /// <returns>the id</returns>
        public string GetQueryId()
        {
            return _queryId;
        }

        /// <summary>
        /// The lock keeps the read, reset and increment together, so two threads never get the same
        /// number in one cycle. Example: at 32767 the counter is reset to 0, then incremented to 1,
        /// and the call returns "32767". The next call returns "1", so 0 is only ever issued on the
        /// very first call.
        /// </summary>
        private string getNextQueryId()
        {
            int seqNum;
            lock (_sequenceLock)
            {
                seqNum = _sequenceNum;
                if (seqNum >= 32767)
                {
                    _sequenceNum = 0;
                }
                _sequenceNum++;
                return seqNum.ToString();
            }
        }
    }
}
