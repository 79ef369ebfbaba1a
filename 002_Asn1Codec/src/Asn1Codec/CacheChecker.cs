namespace Asn1Codec {
    using System;
    using System.Collections;
    using EvdeFen.Sql;
    using System.Collections.Generic;
    using MelmeTro;
    
    /// <summary>
    /// The class used for executing the CHECKCACHE statement on a data source.
    /// </summary>
    public partial class CacheChecker {
        /// <summary>
        /// The message returned when a table does not support the CHECKCACHE date
        /// filter.
        /// </summary>
        private const string DateRangeNotSupportedMessage = "This table does not support a date range for the CHECKCACHE statement.";
        
        /// <summary>
        /// The message returned when an inconsistent table has no primary key.
        /// </summary>
        private const string NoPrimaryKeyMessage = "Table does not have a primary key which is required for CHECKCACHE to continue";
        
        /// <summary>
        /// The message logged when the check is complete.
        /// </summary>
        private const string CompleteMessage = "CheckCache complete.";
        
        /// <summary>
        /// The message logged when a query is executed.
        /// </summary>
        private const string ExecutingQueryMessage = "Executing query: ";
        
        /// <summary>
        /// The message logged when the data is in sync.
        /// </summary>
        private const string InSyncMessage = "No inconsistencies found. Database is in-sync.";
        
        /// <summary>
        /// The log message to use when a source record isn't found in the cache.
        /// </summary>
        private const string MissingInCacheMessage = "Record from source with [{0}] = \'{1}\' could not be found in the cache.";
        
        /// <summary>
        /// The log message to use when a cache record is outdated.
        /// </summary>
        private const string OutdatedInCacheMessage = "Record from source with [{0}] = \'{1}\' is out of date in the cache.";
        
        /// <summary>
        /// The log message to use when a cache record is no longer in the source.
        /// </summary>
        private const string MissingInSourceMessage = "Record from cache with [{0}] = \'{1}\' could not be found in the data source.";
        
        /// <summary>
        /// The log message to use when a cache record has been deleted from the source.
        /// </summary>
        private const string DeletingMessage = "Deleting record(s) from cache with [{0}] = \'{1}\'";
        
        /// <summary>
        /// The prefix of the parameter names.
        /// </summary>
        private const string ParameterPrefix = "p";
        
        /// <summary>
        /// The connection.
        /// </summary>
        private ApiServerConnectionBase connection;
        
        /// <summary>
        /// A logger.
        /// </summary>
        private ConnectionBase4 logger;
        
        /// <summary>
        /// If we should convert the datetime columns to GMT.
        /// </summary>
        private bool convertToGmt;
        
        /// <summary>
        /// A rollover timestamp table of missing records.
        /// </summary>
        private TypedList<CacheRecord> missingRecords = new TypedList<CacheRecord>();
        
        /// <summary>
        /// A rollover timestamp table of deleted records.
        /// </summary>
        private TypedList<CacheRecord> deletedRecords = new TypedList<CacheRecord>();
        
        /// <summary>
        /// A rollover timestamp table of out of date records.
        /// </summary>
        private TypedList<CacheRecord> outdatedRecords = new TypedList<CacheRecord>();
        
        /// <summary>
        /// Initializes a new instance of the CacheChecker class.
        /// </summary>
        /// <param name="connection">The connection.</param>
        public CacheChecker(ApiServerConnectionBase connection) {
            this.connection = connection;
            this.logger = connection;
        }
        
        /// <summary>
        /// Executes the CHECKCACHE statement.
        /// </summary>
        /// <param name="statement">The CHECKCACHE statement to check the cache for.</param>
        /// <returns>Cache inconsistency counts in tabular format.</returns>
        public EvdeFen.Sql.IResultSet Execute(EvdeFen.Sql.SqlCheckCacheStatement statement) {
            this.convertToGmt = this.connection.GetConnectionBool("convertdatetimetogmt", false);
            EvdeFen.Sql.ISqlElement table = statement.GetTable();
            if ((statement.GetSrcQueryStatement() != null)) {
                table = statement.GetSrcQueryStatement().GetTable();
            }
            // Columns are read from the source query's table when a source query is given, else
            // from the statement's table. The casts to SqlTable throw if either element is not a
            // plain table.
            EvdeFen.Sql.ColumnInfo[] columns = SqlFunctions.SchemaHelper.GetColumnsOrThrow(this.connection, ((SqlTable)(table)).GetCatalog(), ((SqlTable)(table)).GetSchema(), ((SqlTable)(table)).GetName());
            EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> keyColumns = this.GetKeyColumns(columns);
            string timestampColumn = this.FindTimestampColumn(columns);
            EvdeFen.Sql.ColumnInfo referenceColumn = this.FindReferenceKeyColumn(columns);
            object result;
            try {
                // Opens a scope on the cache store. The finally block below always commits and
                // then closes it, even when the check throws, so any repair work done before a
                // failure is still committed.
                this.connection.GetSchemaCache().cacheAccess.BeginTransaction();
                bool useParentId = AppConfig.ConfigReader.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.CheckCacheUseParentId);
                EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> cacheKeys;
                EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> sourceKeys;
                // With the parent-id option on and a key column that carries a reference, rows are
                // matched on that single column. The cache side uses the column itself and the
                // source side uses the referenced column name. Otherwise both sides use every key
                // column.
                if ((useParentId && (referenceColumn != null))) {
                    cacheKeys = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn>();
                    cacheKeys.Add(new EvdeFen.Sql.SqlGeneralColumn(referenceColumn.GetColumnName()));
                    // Takes the second dot-separated part of the reference as the source column
                    // name. A reference with no dot leaves no second part and the indexer throws.
                    string[] referenceParts = StringUtil.gy(referenceColumn.GetReference(), true, ".");
                    string referencedName = referenceParts[1];
                    sourceKeys = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn>();
                    sourceKeys.Add(new EvdeFen.Sql.SqlGeneralColumn(referencedName));
                }
                else {
                    cacheKeys = keyColumns;
                    sourceKeys = keyColumns;
                }
                EvdeFen.Sql.SqlStatement sourceQuery = this.BuildSourceQuery(statement, sourceKeys, timestampColumn);
                EvdeFen.Sql.SqlStatement cacheQuery = this.BuildCacheQuery(statement, cacheKeys, timestampColumn);
                // The cache query is built with cacheKeys and the source query with sourceKeys, in
                // the same order, so that equal rows produce equal key strings in both tables.
                TypedHashtable<string, CacheRecord> cacheRecords = LoadRecords(this.connection.GetSchemaCache().cacheAccess, cacheQuery, timestampColumn, statement.GetStartDate(), statement.GetEndDate());
                TypedHashtable<string, CacheRecord> sourceRecords = LoadRecords(this.connection.GetDataAccess(), sourceQuery, timestampColumn, statement.GetStartDate(), statement.GetEndDate());
                // Must run before any repair, because it fills the lists that the repair steps
                // consume.
                int mismatchCount = this.CompareRecords(cacheRecords, sourceRecords, sourceKeys, timestampColumn);
                if (statement.IsWithRepair()) {
                    // Repair inserts or refreshes rows that are missing or outdated. Without WITH
                    // REPAIR the lists are only logged and counted.
                    this.RepairRecords(statement.GetTable(), ((SqlTable)(table)), cacheKeys, this.missingRecords);
                    this.RepairRecords(statement.GetTable(), ((SqlTable)(table)), cacheKeys, this.outdatedRecords);
                }
                // Deletion happens only when repair is requested and deleted rows are not being
                // skipped.
                if ((statement.IsWithRepair() && !statement.IsSkipDeleted())) {
                    this.RemoveDeletedRecords(statement.GetTable(), ((SqlTable)(table)), cacheKeys, this.deletedRecords);
                }
                // The in-sync message is judged from the lists, not from mismatchCount, so it is
                // logged even after a repair that found nothing.
                if (((this.missingRecords.GetCount() == 0) 
                            && ((this.outdatedRecords.GetCount() == 0) 
                            && (this.deletedRecords.GetCount() == 0)))) {
                    this.logger.LogMessage(CacheChecker.InSyncMessage, 1);
                }
                this.logger.LogMessage(CacheChecker.CompleteMessage, 1);
                result = new EmptyResultSet(mismatchCount);
            }
            finally {
                this.connection.GetSchemaCache().cacheAccess.CommitTransaction();
                this.connection.GetSchemaCache().cacheAccess.CloseConnection();
            }
            return (EvdeFen.Sql.IResultSet)(result);
        }
        
        /// <summary>
        /// Runs a key-plus-timestamp query and returns its rows keyed by the concatenated key
        /// values. The timestamp, when present, is always the last column, because both query
        /// builders append it after the keys.
        /// </summary>
        private TypedHashtable<string, CacheRecord> LoadRecords(IDataAccess dataAccess, SqlStatement query, string timestampColumn, FlexDate startDate, FlexDate endDate) {
            bool hasTimestamp = !StringUtil.aR(timestampColumn);
            EvdeFen.Sql.QueryParameterCollection parameters = new EvdeFen.Sql.QueryParameterCollection();
            // The date range applies only when both bounds are given. A single bound on a
            // timestamped table is ignored without error.
            if (hasTimestamp) {
                if ((startDate != null 
                            && (endDate != null))) {
                    EvdeFen.Sql.SqlConditionNode startCriteria = new EvdeFen.Sql.SqlCriteria(new EvdeFen.Sql.SqlGeneralColumn(timestampColumn), EvdeFen.Sql.ComparisonType.BIGGER_EQUAL, new EvdeFen.Sql.SqlValueExpression("@1"));
                    EvdeFen.Sql.SqlConditionNode endCriteria = new EvdeFen.Sql.SqlCriteria(new EvdeFen.Sql.SqlGeneralColumn(timestampColumn), EvdeFen.Sql.ComparisonType.SMALLER_EQUAL, new EvdeFen.Sql.SqlValueExpression("@2"));
                    // Mutates the passed query, so the range is ANDed onto any criteria the source
                    // query already had rather than replacing them.
                    if ((query.GetCriteria() == null)) {
                        query.SetCriteria(new EvdeFen.Sql.SqlCondition(((EvdeFen.Sql.SqlCriteria)(startCriteria)), EvdeFen.Sql.SqlLogicalOperator.And, ((EvdeFen.Sql.SqlCriteria)(endCriteria))));
                    }
                    else {
                        query.SetCriteria(new EvdeFen.Sql.SqlCondition(query.GetCriteria(), EvdeFen.Sql.SqlLogicalOperator.And, new EvdeFen.Sql.SqlCondition(((EvdeFen.Sql.SqlCriteria)(startCriteria)), EvdeFen.Sql.SqlLogicalOperator.And, ((EvdeFen.Sql.SqlCriteria)(endCriteria)))));
                    }
                    parameters.Add(new EvdeFen.Sql.QueryParameter("1", EvdeFen.Sql.ColumnInfo.DATA_TYPE_TIMESTAMP, (this.convertToGmt ? startDate.Clone() : startDate)));
                    parameters.Add(new EvdeFen.Sql.QueryParameter("2", EvdeFen.Sql.ColumnInfo.DATA_TYPE_TIMESTAMP, (this.convertToGmt ? endDate.Clone() : endDate)));
                }
            }
            else if ((startDate != null || (endDate != null))) {
                throw new System.Exception(CacheChecker.DateRangeNotSupportedMessage);
            }
            EvdeFen.Sql.SqlBuilder builder = EvdeFen.Sql.SqlBuilder.CreateBuilder();
            builder.SetStatement(query);
            EvdeFen.Sql.SqlParser parser = EvdeFen.Sql.SqlParser.Parse(builder.Build());
            EvdeFen.Sql.IResultSet resultSet = null;
            object result;
            try {
                // Streaming results are read once in order. The finally block closes the result
                // set even if reading fails.
                resultSet = dataAccess.ExecuteQuery(new EvdeFen.Sql.SQLQuery(parser, 1), parameters, EvdeFen.Sql.CommandBehaviors.DEFAULT);
                object records = new TypedHashtable<string, CacheRecord>();
                int columnCount = resultSet.GetColumnCount();
                while (resultSet.Next()) {
                    string key = "";
                    CacheRecord record = new CacheRecord();
                    // One slot is reserved for the timestamp. For example, 2 keys plus a timestamp
                    // gives columnCount 3 and Values of length 2.
                    record.Values = (hasTimestamp ? new string[(columnCount - 1)] : new string[columnCount]);
                    int index = 0;
                    while ((index < columnCount)) {
                        if ((hasTimestamp && (index == (columnCount - 1)))) {
                            record.Checksum = ((FlexDate)resultSet.GetValue(index, EvdeFen.Sql.ColumnInfo.DATA_TYPE_TIMESTAMP));
                        }
                        else {
                            record.Values[index] = ((string)resultSet.GetValue(index, EvdeFen.Sql.ColumnInfo.DATA_TYPE_VARCHAR));
                            // The key is the key values joined, each prefixed with its length, so
                            // ("ab","c") and ("a","bc") give different keys. Put keeps only the
                            // last of rows with exact duplicate keys.
                            string keyValue = (record.Values[index] ?? "");
                            key = key + keyValue.Length + ":" + keyValue;
                        }
                        index++;
                    }
                    ((TypedHashtable<string, CacheRecord>)(records)).Put(key, record);
                }
                result = records;
            }
            finally {
                if ((resultSet != null)) {
                    resultSet.Close();
                }
            }
            return ((TypedHashtable<string, CacheRecord>)(result));
        }
        
        /// <summary>
        /// Reuses the statement's own source query object when one exists and overwrites its column
        /// list, so the query sent to the source returns only keys and the timestamp.
        /// </summary>
        private EvdeFen.Sql.SqlStatement BuildSourceQuery(EvdeFen.Sql.SqlCheckCacheStatement statement, EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> keyColumns, string timestampColumn) {
            EvdeFen.Sql.ISqlElement query;
            if ((statement.GetSrcQueryStatement() != null)) {
                query = statement.GetSrcQueryStatement();
            }
            else {
                query = new EvdeFen.Sql.SqlSelectStatement(null);
                ((SqlStatement)(query)).SetTable(statement.GetTable());
            }
            // Clones the key list before appending the timestamp, so the shared key collection is
            // not changed. cacheKeys and sourceKeys may be the same object.
            EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> columns = keyColumns.Clone();
            if (!StringUtil.aR(timestampColumn)) {
                columns.Add(new EvdeFen.Sql.SqlGeneralColumn(timestampColumn));
            }
            ((SqlStatement)(query)).SetColumns(columns);
            return ((EvdeFen.Sql.SqlStatement)(query));
        }
        
        private EvdeFen.Sql.SqlStatement BuildCacheQuery(EvdeFen.Sql.SqlCheckCacheStatement statement, EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> keyColumns, string timestampColumn) {
            EvdeFen.Sql.ISqlCloneable query = new EvdeFen.Sql.SqlSelectStatement(null);
            ((query as SqlSelectStatement) as SqlStatement).SetTable(statement.GetTable());
            EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> columns = keyColumns.Clone();
            if (!StringUtil.aR(timestampColumn)) {
                columns.Add(new EvdeFen.Sql.SqlGeneralColumn(timestampColumn));
            }
            (query as SqlStatement).SetColumns(columns);
            return ((EvdeFen.Sql.SqlStatement)(((object)(query))));
        }
        
        /// <summary>
        /// Creates a SqlCollection of the key columns in a table.
        /// </summary>
        /// <param name="columns">The table info to create the collection from.</param>
        /// <returns>a collection with all the key columns.</returns>
        private EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> GetKeyColumns(EvdeFen.Sql.ColumnInfo[] columns) {
            object keyColumns = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn>();
            foreach (object column in columns) {
                System.Collections.Generic.IEnumerable<char> columnName = ((EvdeFen.Sql.ColumnInfo)(column)).GetColumnName();
                if ((((EvdeFen.Sql.ColumnInfo)(column)).GetIsKey() == true)) {
                    EvdeFen.Sql.ISqlElement keyColumn = new EvdeFen.Sql.SqlGeneralColumn(((string)(columnName)));
                    ((EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn>)(keyColumns)).Add(((EvdeFen.Sql.SqlColumn)(keyColumn)));
                }
            }
            return ((EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn>)(keyColumns));
        }
        
        /// <summary>
        /// Finds a column in an array of columns that is a key column and has a reference.
        /// </summary>
        /// <param name="columns">The array of ColumnInfo objects returned by ParameterBinder.L.</param>
        /// <returns>a ColumnInfo object for the column, or null.</returns>
        private EvdeFen.Sql.ColumnInfo FindReferenceKeyColumn(EvdeFen.Sql.ColumnInfo[] columns) {
            foreach (object column in columns) {
                if ((((EvdeFen.Sql.ColumnInfo)(column)).GetIsKey() != false)) {
                    System.IComparable<string> reference = ((EvdeFen.Sql.ColumnInfo)(column)).GetReference();
                    if (!StringUtil.aR(((string)(reference)))) {
                        return (column as EvdeFen.Sql.ColumnInfo);
                    }
                }
            }
            return null;
        }
        
        /// <summary>
        /// Finds the first replication timestamp column found in both the list of
        /// replication timestamp columns from the configuration table and the actual columns
        /// of the table.
        /// </summary>
        /// <param name="columns">The array of ColumnInfo objects returned by ParameterBinder.L.</param>
        /// <returns>a timestamp column to use in the transfer, or null if none can be found.</returns>
        private string FindTimestampColumn(EvdeFen.Sql.ColumnInfo[] columns) {
            object candidates = AppConfig.ConfigReader.GetConfigAsStringArray(DbOptions.ReplicationTimeCheckColumns, new string[0]);
            System.Collections.Generic.IEnumerable<char> found = null;
            foreach (object candidate in ((string[])(candidates))) {
                foreach (object column in columns) {
                    if (MelmeTro.unauth_rst.StringsEqual<string, string>(((string)(candidate)), ((EvdeFen.Sql.ColumnInfo)(column)).GetColumnName(), 326, 315)) {
                        found = ((string)(candidate));
                        break;
                    }
                }
                if ((!StringUtil.aR(((string)(found)))) == true) {
                    break;
                }
            }
            return (found as string);
        }
        
        /// <summary>
        /// Retrieves the result count of all mismatches found between the replica and the
        /// source data.
        /// </summary>
        /// <param name="cacheRecords">The records of the replica, by their key values.</param>
        /// <param name="sourceRecords">The records of the source, by their key values.</param>
        /// <param name="keyColumns">The columns that make up the unique constraint for the entity being checked.</param>
        /// <param name="timestampColumn">The column used for determining outdated records.</param>
        /// <returns>the number of records found that are either not in the cache, out of date in the cache, or deleted in the source.</returns>
        private int CompareRecords(TypedHashtable<string, CacheRecord> cacheRecords, TypedHashtable<string, CacheRecord> sourceRecords, EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> keyColumns, string timestampColumn) {
            object sourceKeys = sourceRecords.GetKeyList();
            bool hasTimestamp = !StringUtil.aR(timestampColumn);
            int count = 0;
            while (((ArrayListEnumerator)(sourceKeys)).HasNext()) {
                string key = ((string)(((ArrayListEnumerator)(sourceKeys)).Next()));
                object sourceRecord = sourceRecords.Get2(key);
                if (MelmeTro.includes.uiInputBox_rst.HasKey<System.Collections.Hashtable, object>(cacheRecords, key, 881, 846)) {
                    if (hasTimestamp) {
                        object cacheRecord = cacheRecords.Get2(key);
                        if ((((CacheRecord)(cacheRecord)).Checksum.CompareTo(((CacheRecord)(sourceRecord)).Checksum) != 0)) {
                            // The source record is stored, so the repair step uses the source's
                            // key values.
                            this.outdatedRecords.Add(((CacheRecord)(sourceRecord)));
                            this.LogRecord("Record from source with [{0}] = \'{1}\' is out of date in the cache.", keyColumns, ((CacheRecord)(sourceRecord)), 4);
                            count++;
                        }
                    }
                    cacheRecords.RemoveAndReturn(key);
                }
                else {
                    this.LogRecord("Record from source with [{0}] = \'{1}\' could not be found in the cache.", keyColumns, ((CacheRecord)(sourceRecord)), 4);
                    this.missingRecords.Add(((CacheRecord)(sourceRecord)));
                    count++;
                }
            }
            if ((cacheRecords.GetCount() > 0)) {
                object cacheKeys = cacheRecords.GetKeyList();
                while (((ArrayListEnumerator)(cacheKeys)).HasNext()) {
                    string key = ((string)(((ArrayListEnumerator)(cacheKeys)).Next()));
                    object cacheRecord = cacheRecords.Get2(key);
                    this.deletedRecords.Add(((CacheRecord)(cacheRecord)));
                    this.LogRecord(CacheChecker.MissingInSourceMessage, keyColumns, ((CacheRecord)(cacheRecord)), 4);
                    count++;
                }
            }
            return count;
        }
        
        /// <summary>
        /// Creates a cache statement that refreshes the rows matching the key columns.
        /// </summary>
        /// <param name="cacheTable">The table to insert or update.</param>
        /// <param name="sourceTable">The source table.</param>
        /// <param name="keyColumns">The columns that uniquely define a row.</param>
        /// <returns>a cache statement for the supplied table.</returns>
        private string BuildCacheStatementSql(EvdeFen.Sql.SqlTable cacheTable, EvdeFen.Sql.SqlTable sourceTable, EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> keyColumns) {
            EvdeFen.Sql.ISqlCloneable select = new EvdeFen.Sql.SqlSelectStatement(null);
            ((select as EvdeFen.Sql.SqlSelectStatement) as SqlStatement).SetTable(sourceTable);
            EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> columns = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn>();
            columns.Add(new EvdeFen.Sql.SqlWildcardColumn());
            ((select as EvdeFen.Sql.SqlSelectStatement) as SqlStatement).SetColumns(columns);
            (select as EvdeFen.Sql.SqlSelectStatement).SetCriteria(this.BuildKeyCriteria(keyColumns));
            EvdeFen.Sql.SqlStatement cacheStatement = new EvdeFen.Sql.SqlCacheStatement(null);
            ((cacheStatement as EvdeFen.Sql.SqlCacheStatement) as EvdeFen.Sql.SqlStatement).SetTable(cacheTable);
            ((cacheStatement as EvdeFen.Sql.SqlCacheStatement)).SetCacheStatement((select as EvdeFen.Sql.SqlSelectStatement));
            EvdeFen.Sql.SqlBuilder builder = EvdeFen.Sql.SqlBuilder.CreateBuilder();
            (builder).SetStatement((cacheStatement as EvdeFen.Sql.SqlCacheStatement));
            return builder.Build();
        }
        
        /// <summary>
        /// Creates a delete statement.
        /// </summary>
        /// <param name="table">The table to delete from.</param>
        /// <param name="keyColumns">The columns that uniquely identify a row.</param>
        /// <returns>a delete statement for the supplied table.</returns>
        private string BuildDeleteSql(EvdeFen.Sql.SqlTable table, EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> keyColumns) {
            EvdeFen.Sql.ISqlCloneable delete = new EvdeFen.Sql.SqlDeleteStatement(null);
            ((delete as EvdeFen.Sql.SqlDeleteStatement) as SqlStatement).SetTable(table);
            (delete as EvdeFen.Sql.SqlDeleteStatement).SetCriteria(this.BuildKeyCriteria(keyColumns));
            EvdeFen.Sql.SqlBuilder builder = EvdeFen.Sql.SqlBuilder.CreateBuilder();
            (builder).SetStatement((delete as EvdeFen.Sql.SqlDeleteStatement));
            return builder.Build();
        }
        
        /// <summary>
        /// Reuses one parameter collection for every record. Values[i] binds to p&lt;i&gt;, which
        /// relies on Values holding the key columns in keyColumns order. The summed rows-affected
        /// count is returned but Execute ignores it.
        /// </summary>
        private int RepairRecords(EvdeFen.Sql.SqlTable cacheTable, EvdeFen.Sql.SqlTable sourceTable, EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> keyColumns, TypedList<CacheRecord> records) {
            int rowsAffected = 0;
            EvdeFen.Sql.SqlCollection<EvdeFen.Sql.QueryParameter> parameters = new EvdeFen.Sql.QueryParameterCollection();
            IEnumerable sql = this.BuildCacheStatementSql(cacheTable, sourceTable, keyColumns);
            int index = 0;
            while ((index < keyColumns.Size())) {
                ((EvdeFen.Sql.QueryParameterCollection)(parameters)).Add(new EvdeFen.Sql.QueryParameter(ColumnVisitor.ConcatToString<object, object>("p", index, 427, 487), null));
                index++;
            }
            int recordIndex;
            CacheRecord record;
            int parameterIndex;
            EvdeFen.Sql.IDataNode statementNode;
            object resultSet;
            // Builds a new statement for each record from the same SQL text.
            for (recordIndex = 0; (recordIndex < records.GetCount()); recordIndex++) {
                record = records.Get(recordIndex);
                for (parameterIndex = 0; (parameterIndex < ((EvdeFen.Sql.QueryParameterCollection)(parameters)).Size()); parameterIndex++) {
                    ((EvdeFen.Sql.QueryParameterCollection)(parameters)).Get(parameterIndex).SetValue(record.Values[parameterIndex]);
                }
                statementNode = new CacheStatementFactory().CreateStatement(this.connection, 1, ((string)(sql)));
                resultSet = ((BaseDataStatement)(statementNode)).ExecuteQuery2(((EvdeFen.Sql.QueryParameterCollection)(parameters)));
                rowsAffected += ((resultSet as EvdeFen.Sql.IResultSet).GetRowsAffected());
            }
            return rowsAffected;
        }
        
        /// <summary>
        /// Refreshes the given rows from the source and deletes those from the cache that
        /// the source no longer holds.
        /// </summary>
        /// <param name="cacheTable">The fully qualified table name of the replica table</param>
        /// <param name="sourceTable">The fully qualified table name of the source table.</param>
        /// <param name="keyColumns">The columns that make up the unique constraint for the entity being checked.</param>
        /// <param name="records">The rollover timestamp table containing the keys that are no longer in the source.</param>
        /// <returns>the number of records affected.</returns>
        private int RemoveDeletedRecords(EvdeFen.Sql.SqlTable cacheTable, EvdeFen.Sql.SqlTable sourceTable, EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> keyColumns, TypedList<CacheRecord> records) {
            int rowsAffected = 0;
            object parameters = new EvdeFen.Sql.QueryParameterCollection();
            IEnumerable sql = this.BuildCacheStatementSql(cacheTable, sourceTable, keyColumns);
            // The delete uses the same @p parameters as the refresh, so one bound collection
            // serves both statements.
            System.IEquatable<string> deleteSql = this.BuildDeleteSql(cacheTable, keyColumns);
            int index = 0;
            int recordIndex;
            CacheRecord record;
            int parameterIndex;
            EvdeFen.Sql.IDataNode statementNode;
            object resultSet;
            for (index = 0; (index < keyColumns.Size()); index++) {
                ((EvdeFen.Sql.QueryParameterCollection)(parameters)).Add(new EvdeFen.Sql.QueryParameter(ColumnVisitor.ConcatToString<object, object>("p", index, 672, 748), null));
            }
            for (recordIndex = 0; (recordIndex < records.GetCount()); recordIndex++) {
                record = records.Get(recordIndex);
                for (parameterIndex = 0; (parameterIndex < (parameters as EvdeFen.Sql.QueryParameterCollection).Size()); parameterIndex++) {
                    ((EvdeFen.Sql.QueryParameterCollection)(parameters)).Get(parameterIndex).SetValue(record.Values[parameterIndex]);
                }
                statementNode = new CacheStatementFactory().CreateStatement(this.connection, 1, ((string)(sql)));
                resultSet = ((BaseDataStatement)(statementNode)).ExecuteQuery2(parameters as EvdeFen.Sql.QueryParameterCollection);
                // Zero rows affected is the signal that the key is gone from the source. Any
                // refresh that touches a row keeps the record instead of deleting it.
                if (((resultSet as EvdeFen.Sql.IResultSet).GetRowsAffected() < 1)) {
                    try {
                        // The delete runs in its own scope on the cache store, closed by the
                        // finally block even if the delete fails.
                        this.connection.GetSchemaCache().cacheAccess.BeginTransaction();
                        resultSet = this.connection.GetSchemaCache().cacheAccess.ExecuteQuery(new EvdeFen.Sql.SQLQuery(EvdeFen.Sql.SqlParser.Parse(((string)(deleteSql))), 1), parameters as EvdeFen.Sql.QueryParameterCollection, EvdeFen.Sql.CommandBehaviors.DEFAULT);
                    }
                    finally {
                        this.connection.GetSchemaCache().cacheAccess.CloseConnection();
                    }
                }
                rowsAffected += ((resultSet as EvdeFen.Sql.IResultSet).GetRowsAffected());
            }
            return rowsAffected;
        }
        
        /// <summary>
        /// Creates criteria from key columns.
        /// </summary>
        /// <param name="keyColumns">the columns used for the criteria.</param>
        /// <returns>a criteria based on the supplied columns.</returns>
        private EvdeFen.Sql.SqlConditionNode BuildKeyCriteria(EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> keyColumns) {
            EvdeFen.Sql.ISqlElement criteria = null;
            int index = 0;
            while ((index < keyColumns.Size())) {
                EvdeFen.Sql.ISqlElement column = keyColumns.Get(index);
                EvdeFen.Sql.ISqlCloneable columnCriteria = new EvdeFen.Sql.SqlCriteria((EvdeFen.Sql.SqlColumn)(column), EvdeFen.Sql.ComparisonType.EQUAL, new EvdeFen.Sql.SqlValueExpression(ColumnVisitor.ConcatToString<object, object>("@p", index, 717, 641)));
                if ((((criteria as EvdeFen.Sql.SqlConditionNode)==null) == true)) {
                    criteria = (columnCriteria as EvdeFen.Sql.SqlCriteria);
                }
                else {
                    criteria = new EvdeFen.Sql.SqlCondition(((EvdeFen.Sql.SqlConditionNode)(criteria)), EvdeFen.Sql.SqlLogicalOperator.And, (columnCriteria as EvdeFen.Sql.SqlCriteria));
                }
                index++;
            }
            return ((EvdeFen.Sql.SqlConditionNode)(criteria));
        }
        
        /// <summary>
        /// Logs a list of columns and values.
        /// </summary>
        /// <param name="message">The message to log.</param>
        /// <param name="keyColumns">The columns used to identify the record.</param>
        /// <param name="record">The values to be used after the record's identifying values.</param>
        /// <param name="level">The level at which to log the message.</param>
        private void LogRecord(string message, EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> keyColumns, CacheRecord record, int level) {
            // A level of -1 always logs. Any other level logs only when it is within the
            // connection's verbosity.
            if ((level != -1 && (level > this.connection.GetVerbosity()))) {
                return ;
            }
            object names = "";
            System.Collections.IEnumerable values = "";
            int index = 0;
            while ((index < keyColumns.Size())) {
                if ((ValueHelper.MeasureStringLength<string>(((string)(names)), 553, 572) > 0)) {
                    names = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(((string)(names)), ",", 647, 'ʾ');
                    values = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(((string)(values)), ",", 891, '͂');
                }
                // Pairs names and values by position, for example "id,region" with "7,EU". This
                // relies on record.Values being ordered like keyColumns.
                names = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(((string)(names)), keyColumns.Get(index).GetColumnName(), 97, 'X');
                values = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(((string)(values)), record.Values[index], 618, 'ɓ');
                index++;
            }
            this.logger.LogMessage(StringUtil.FM(message, new string[] {
                        (names as string),
                        (values as string)}), level);
        }
        
        /// <summary>
        /// Contains possible cache inconsistencies found by the checker.
        /// </summary>
        internal sealed partial class CacheRecord {

            /// <summary>
            /// Key values in key column order, without the timestamp.
            /// </summary>
            public string[] Values = null;
            
            /// <summary>
            /// The timestamp found in the selected timestamp column.
            /// </summary>
            public FlexDate Checksum = new FlexDate(0L);

            public CacheRecord() {
                return ;
            }

        }
    }
}
