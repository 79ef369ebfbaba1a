/*
 * Compares the rows of a cache table with those of its data source for a CHECKCACHE statement, and
 * can bring the cache back in line. nuQ.P reads key values from both sides through ReadRecords,
 * plus a modified-time column when one is configured. CompareRecords then sorts the differences
 * into three lists kept in the Y, X and dof fields: rows missing from the cache, rows out of date
 * in the cache, and rows missing from the source. Depending on flags of the statement, those lists
 * are written back with insert and delete statements built from the same key list. The count of
 * differences is returned in the result cursor. nuY is a mostly empty nHp whose R method assigns a
 * command type through a state loop.
 */
namespace kwo170n
{
    using System;
    using System.Collections;
    using nRS;
    using System.Data;
    using System.Data.Common;
    
    internal sealed class nuY: nHp
    {
        public nuY() {
        }

        /// <summary>
        /// tI and tR always return null and tY does nothing, so this nHp never hands out an nvO.
        /// </summary>
        public nvO tI(string p1) {
            return ((nvO)null);
        }
        public nvO tR(string p1) {
            return ((nvO)null);
        }
        public void tY(nvO p1) {
        }
        /// <summary>
        /// p1 is not used. The method returns false as soon as StringTools.Fb reports true for p2
        /// against any entry of nuT.dnq, and true when no entry does, including when dnq is empty.
        /// </summary>
        public bool ep(string p1, string p2) {
            int v1;
            for (v1 = 0; (v1 < nuT.dnq.Length); v1 = (v1 + 1)) {
                if ((StringTools.Fb(p2, nuT.dnq[v1]) == true)) {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Runs a switch loop that starts in the default branch, which resets counter and moves to
        /// state 3. From there, the next state comes from entries of the three lookup tables
        /// combined with first, second and counter. command.CommandType is assigned only when the
        /// loop passes through state 6 or 9, and the method returns only from state 7.
        /// </summary>
        internal static void R<T0>(T0 command, CommandType commandType, int first, int second) where T0 : DbCommand
        {
            int counter = 0;
            int factor = 0;
            int product = 0;
            byte[] sourceTable = execmodel.SourcePath.Q;
            char[] primaryTable = Rgd.DG;
            char[] secondaryTable = ndg.Dc;
            int state = 0;
            while (true)
            {
                switch (state)
                {
                    case 1:
                    case 2:
                        counter++;
                        factor = 1946;
                        product = factor * factor;
                        state = 8;
                        break;
                    case 3:
                        // counter is 0 right after the reset, so this holds only when first ^
                        // second equals 100. For example, first 96 and second 4 give 100, then 0
                        // after subtracting 100.
                        if ((((first ^ second) - 100) ^ counter) == 0)
                        {
                            state = primaryTable[320] - 24169;
                        }
                        else
                        {
                            state = sourceTable[24] - 11;
                        }
                        break;
                    case 4:
                    case 5:
                        state = 1;
                        break;
                    case 6:
                    case 9:
                        command.CommandType = commandType;
                        counter++;
                        factor = 1946;
                        product = factor * factor;
                        state = 8;
                        break;
                    case 7:
                        return;
                    case 8:
                        // Coming from states 1, 2, 6 or 9, factor is 1946 and product is 1946 *
                        // 1946 = 3786916. Adding factor gives 3788862, which is even, so those
                        // paths go to state 7 and return.
                        product = factor + product;
                        if (product % 2 != 0)
                        {
                            state = secondaryTable[0] - 709;
                        }
                        else
                        {
                            state = 7;
                        }
                        break;
                    default:
                        counter = 0;
                        state = 3;
                        break;
                }
            }
        }
    }

    internal partial class nuQ
    {
        private const string DateRangeNotSupported = "This table does not support a date range for the CHECKCACHE statement.";
        private const string NoPrimaryKey = "Table does not have a primary key which is required for CHECKCACHE to continue";
        private const string CheckCacheComplete = "CheckCache complete.";
        private const string ExecutingQuery = "Executing query: ";
        private const string NoInconsistencies = "No inconsistencies found. Database is in-sync.";
        /// <summary>
        /// In these messages, {0} receives the comma-joined key column names and {1} the matching
        /// key values, as built in LogRecord.
        /// </summary>
        private const string MissingInCache = "Record from source with [{0}] = \'{1}\' could not be found in the cache.";
        private const string OutOfDateInCache = "Record from source with [{0}] = \'{1}\' is out of date in the cache.";
        private const string MissingInSource = "Record from cache with [{0}] = \'{1}\' could not be found in the data source.";
        private const string DeletingFromCache = "Deleting record(s) from cache with [{0}] = \'{1}\'";
        private const string ParameterPrefix = "p";
        /// <summary>
        /// The constructor gives m_logger the same connection object as m_state.f. m_logger is used
        /// only to emit et messages with a level.
        /// </summary>
        private nvv m_logger;
        /// <summary>
        /// Refreshed at the start of every P call from the convertdatetimetogmt setting.
        /// ReadRecords uses it to decide whether the range bounds are passed through L() before
        /// binding.
        /// </summary>
        private bool m_convertToGmt;
        private nRS.t m_state;

        /// <summary>
        /// The Y, dof and X lists start empty here and are never cleared in P. A second P call on
        /// the same instance therefore adds to the lists that the first call filled.
        /// </summary>
        public nuQ(nvL connection)
        {
            m_state = new nRS.t();
            this.Y = new ng<Ye>();
            dof = new ng<Ye>();
            X = new ng<Ye>();
            m_state.f = connection;
            m_logger = connection;
        }

        /// <summary>
        /// Works out the table and its columns, picks the key columns and the optional modified
        /// column, and reads both sides into keyed maps. It then compares them, optionally writes
        /// the differences back to the cache, and logs completion. It returns nBB with the
        /// difference count.
        /// </summary>
        public IResultCursor P(ERS statement)
        {
            this.m_convertToGmt = m_state.f.m("convertdatetimetogmt", false);
            // When the statement carries its own query (T()), the table in that query replaces the
            // statement's table, both for column lookup and as the source of inserted rows.
            ISqlVisitable table = statement.nk();
            if (statement.T() != null)
            {
                table = statement.T().nk();
            }
            ColumnDescription[] columns = (ColumnDescription[])(object)nLj.v((IConnectionInfo)m_state.f, ((StatementTable)(object)table).y(), ((StatementTable)(object)table).v(), ((StatementTable)(object)table).f());
            CloneableList<ERj> keyColumns = GetKeyColumns(columns);
            string modifiedColumn = GetModifiedColumn(columns);
            ColumnDescription mappedKeyColumn = GetMappedKeyColumn(columns);
            CloneableList<ERj> cacheKeys;
            CloneableList<ERj> sourceKeys;
            IResultCursor result;
            try
            {
                // Cache-side work is bracketed by B() here and by CommitTransaction plus O() in
                // the finally block. The commit and O() therefore run even when a read or the
                // comparison throws.
                m_state.f.mE().ddt.B();
                bool useMappedKey = ProcessOptions.A.i(OptionKey.Z);
                // With the option set and a key column that has a mapped name, the cache is keyed
                // on that column's own name. The source is keyed on element [1] of what
                // StringTools.lZ returns for the mapped name and ".", so that result must have at
                // least two entries.
                if (useMappedKey && mappedKeyColumn != null)
                {
                    cacheKeys = new CloneableList<ERj>();
                    cacheKeys.Add(new EFg(mappedKeyColumn.P()));
                    string[] mappedParts = StringTools.lZ(mappedKeyColumn.ay(), true, ".");
                    sourceKeys = new CloneableList<ERj>();
                    sourceKeys.Add(new EFg(mappedParts[1]));
                }
                else
                {
                    cacheKeys = keyColumns;
                    sourceKeys = keyColumns;
                }
                ERE sourceQuery = BuildSourceQuery(statement, sourceKeys, modifiedColumn);
                ERE cacheQuery = BuildCacheQuery(statement, cacheKeys, modifiedColumn);
                // Both reads use the same bounds, statement.v() and statement.L(). Cache rows come
                // from the cache connection and source rows from m_state.f.mm().
                nn<string, Ye> cacheRecords = ReadRecords(m_state.f.mE().ddt, cacheQuery, modifiedColumn, statement.v(), statement.L());
                nn<string, Ye> sourceRecords = ReadRecords(m_state.f.mm(), sourceQuery, modifiedColumn, statement.v(), statement.L());
                int differences = CompareRecords(cacheRecords, sourceRecords, sourceKeys, modifiedColumn);
                // With E() set, rows missing from the cache and rows out of date are both inserted
                // from the source table. The pass over rows absent from the source also needs S()
                // to be false.
                if (statement.E())
                {
                    InsertRecords(statement.nk(), (StatementTable)(object)table, cacheKeys, this.Y);
                    InsertRecords(statement.nk(), (StatementTable)(object)table, cacheKeys, X);
                }
                if (statement.E() && !statement.S())
                {
                    ReplaceOrDeleteRecords(statement.nk(), (StatementTable)(object)table, cacheKeys, dof);
                }
                // The in-sync message is logged only when all three lists are empty, which on a
                // reused instance means empty across earlier calls too.
                if (this.Y.h() == 0 && X.h() == 0 && dof.h() == 0)
                {
                    m_logger.et(NoInconsistencies, 1);
                }
                m_logger.et(CheckCacheComplete, 1);
                result = new nBB(differences);
            }
            finally
            {
                m_state.f.mE().ddt.CommitTransaction();
                m_state.f.mE().ddt.O();
            }
            return result;
        }

        /// <summary>
        /// Returns a map from a composite key string to a Ye holding the row's key values and, when
        /// there is a modified column, its timestamp. Range bounds are only allowed when a modified
        /// column exists.
        /// </summary>
        private nn<string, Ye> ReadRecords(nvp connection, ERE query, string modifiedColumn, EHa from, EHa to)
        {
            bool hasModifiedColumn = !StringTools.jd(modifiedColumn);
            StatementParameterList parameters = new StatementParameterList();
            if (hasModifiedColumn)
            {
                // A range filter is added only when both bounds are given; a single bound with a
                // modified column is ignored.
                if (from != null && to != null)
                {
                    ERX lowerBound = new ERX(new EFg(modifiedColumn), PredicateOperator.Y, new EgM("@1"));
                    ERX upperBound = new ERX(new EFg(modifiedColumn), PredicateOperator.j, new EgM("@2"));
                    if (query.nU() == null)
                    {
                        query.Wj(new ERB(lowerBound, BooleanOperator.t, upperBound));
                    }
                    else
                    {
                        // An existing filter, such as one from the statement's own query, is kept
                        // and ANDed with the range.
                        query.Wj(new ERB(query.nU(), BooleanOperator.t, new ERB(lowerBound, BooleanOperator.t, upperBound)));
                    }
                    parameters.Add(new StatementParameter("1", 6, (object)(this.m_convertToGmt ? from.L() : from)));
                    parameters.Add(new StatementParameter("2", 6, (object)(this.m_convertToGmt ? to.L() : to)));
                }
            }
            else if (from != null || to != null)
            {
                // Without a modified column there is nothing to filter on, so any bound, even only
                // one, is rejected.
                throw new Exception(DateRangeNotSupported);
            }
            nTw writer = nTw.P();
            writer.S(query);
            EFX sql = EFX.m(writer.L());
            IResultCursor reader = null;
            try
            {
                reader = connection.ExecuteQuery(new ESa(sql, 1), parameters, 0);
                nn<string, Ye> records = new nn<string, Ye>();
                int columnCount = reader.GetColumnCount();
                while (reader.Next())
                {
                    string key = "";
                    Ye record = new Ye();
                    // The query builders append the modified column last, so it is read from the
                    // final column and excluded from K. With key Id plus column Updated,
                    // columnCount is 2, K has length 1, column 0 goes to K[0] and column 1 to t.
                    record.K = hasModifiedColumn ? new string[columnCount - 1] : new string[columnCount];
                    for (int columnIndex = 0; columnIndex < columnCount; columnIndex++)
                    {
                        if (hasModifiedColumn && columnIndex == columnCount - 1)
                        {
                            record.t = (EHa)reader.GetValue(columnIndex, 6);
                        }
                        else
                        {
                            record.K[columnIndex] = (string)reader.GetValue(columnIndex, 16);
                            // The key string is grown value by value through TwoPartConcatProxy.B,
                            // so a multi-column key yields one composite string in key order.
                            key = TwoPartConcatProxy.B<string, string>(key, record.K[columnIndex], 'ˏ', 735);
                        }
                    }
                    // Both sides build keys the same way from the same key order, which is what
                    // lets CompareRecords match rows by this string.
                    records.t(key, record);
                }
                return records;
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                }
            }
        }

        /// <summary>
        /// Starts from the statement's own query when it has one, otherwise from a fresh query on
        /// the statement's table. The selected columns are the keys followed by the modified
        /// column, if any.
        /// </summary>
        private ERE BuildSourceQuery(ERS statement, CloneableList<ERj> keys, string modifiedColumn)
        {
            object query;
            if (statement.T() != null)
            {
                query = statement.T();
            }
            else
            {
                query = new EFZ((njv)null);
                (query as ERE).Wh(statement.nk());
            }
            CloneableList<ERj> selectedColumns = (CloneableList<ERj>)keys.nY();
            if (!StringTools.jd(modifiedColumn))
            {
                // The modified column must stay last, because ReadRecords reads the final column
                // as the timestamp.
                selectedColumns.Add(new EFg(modifiedColumn));
            }
            (query as ERE).Wd(selectedColumns);
            return query as ERE;
        }

        /// <summary>
        /// Unlike the source query, this one always targets the statement's table and ignores any
        /// query carried by the statement. It uses the same column order.
        /// </summary>
        private ERE BuildCacheQuery(ERS statement, CloneableList<ERj> keys, string modifiedColumn)
        {
            object query = new EFZ((njv)null);
            (query as ERE).Wh(statement.nk());
            CloneableList<ERj> selectedColumns = (CloneableList<ERj>)keys.nY();
            if (!StringTools.jd(modifiedColumn))
            {
                selectedColumns.Add(new EFg(modifiedColumn));
            }
            (query as ERE).Wd(selectedColumns);
            return query as ERE;
        }

        /// <summary>
        /// Collects, in column order, every column for which af() is true. It returns an empty list
        /// when none is.
        /// </summary>
        private CloneableList<ERj> GetKeyColumns(ColumnDescription[] columns)
        {
            CloneableList<ERj> keys = new CloneableList<ERj>();
            for (int index = 0; index < columns.Length; index++)
            {
                ColumnDescription column = columns[index];
                string name = column.P();
                if (column.af())
                {
                    keys.Add(new EFg(name));
                }
            }
            return keys;
        }

        /// <summary>
        /// Returns the first column that passes af() and has a non-empty ay() value, or null when
        /// there is none.
        /// </summary>
        private ColumnDescription GetMappedKeyColumn(ColumnDescription[] columns)
        {
            for (int index = 0; index < columns.Length; index++)
            {
                ColumnDescription column = columns[index];
                if (column.af())
                {
                    string mappedName = column.ay();
                    if (!StringTools.jd(mappedName))
                    {
                        return column;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Candidates come from the RC option, defaulting to an empty array, and are tried in
        /// option order. The first candidate that matches any column name wins. The candidate's own
        /// spelling is returned, and null when none matches.
        /// </summary>
        private string GetModifiedColumn(ColumnDescription[] columns)
        {
            string[] candidates = (string[])ProcessOptions.A.i(OptionKey.RC, new string[0]);
            string modifiedColumn = null;
            for (int candidateIndex = 0; candidateIndex < candidates.Length; candidateIndex++)
            {
                string candidate = candidates[candidateIndex];
                for (int columnIndex = 0; columnIndex < columns.Length; columnIndex++)
                {
                    // For example, with candidates ["LastModified", "Updated"] and a table having
                    // an Updated column, the outer loop stops at "Updated".
                    if (StringEqualsProxy.Q<string, string>(candidate, columns[columnIndex].P(), 504, 450))
                    {
                        modifiedColumn = candidate;
                        break;
                    }
                }
                if (!StringTools.jd(modifiedColumn))
                {
                    break;
                }
            }
            return modifiedColumn;
        }

        /// <summary>
        /// Walks every source key: matched keys are checked for staleness and unmatched ones go to
        /// Y. Whatever cache entries remain afterwards go to dof. Each reported row adds one to the
        /// returned count. For example, source {A, B} and cache {B, C}, with B passing the lw
        /// check, put A in Y and C in dof and return 2.
        /// </summary>
        private int CompareRecords(nn<string, Ye> cacheRecords, nn<string, Ye> sourceRecords, CloneableList<ERj> keys, string modifiedColumn)
        {
            a sourceKeys = (a)sourceRecords.c();
            bool hasModifiedColumn = !StringTools.jd(modifiedColumn);
            int differences = 0;
            while (sourceKeys.l())
            {
                string key = (string)sourceKeys.A();
                Ye sourceRecord = sourceRecords.e(key) as Ye;
                // Keys for which OrdinalKeyList.b returns true are treated as present in the
                // cache.
                if (OrdinalKeyList.b<object, Hashtable>(cacheRecords, key, 325, 'Ł'))
                {
                    if (hasModifiedColumn)
                    {
                        Ye cacheRecord = cacheRecords.e(key) as Ye;
                        // Staleness is judged only through the timestamps. Without a modified
                        // column, a matched row is never counted.
                        if (!cacheRecord.t.lw(sourceRecord.t))
                        {
                            // The source record, not the cache record, is queued, so the later
                            // insert uses the source's key values.
                            X.Add(sourceRecord);
                            LogRecord(OutOfDateInCache, keys, sourceRecord, 4);
                            differences++;
                        }
                    }
                    // Matched keys are passed to cacheRecords.K here. The entries still enumerated
                    // from cacheRecords after the loop are the ones reported as missing in the
                    // source.
                    cacheRecords.K(key);
                }
                else
                {
                    LogRecord(MissingInCache, keys, sourceRecord, 4);
                    this.Y.Add(sourceRecord);
                    differences++;
                }
            }
            if (cacheRecords.K() > 0)
            {
                a remainingKeys = (a)cacheRecords.c();
                while (remainingKeys.l())
                {
                    string key = (string)remainingKeys.A();
                    Ye cacheRecord = cacheRecords.e(key) as Ye;
                    dof.Add(cacheRecord);
                    LogRecord(MissingInSource, keys, cacheRecord, 4);
                    differences++;
                }
            }
            return differences;
        }

        private string BuildInsertSql(StatementTable cacheTable, StatementTable sourceTable, CloneableList<ERj> keys)
        {
            EFZ select = new EFZ((njv)null);
            select.Wh(sourceTable);
            CloneableList<ERj> selectedColumns = new CloneableList<ERj>();
            selectedColumns.Add(new Egi());
            select.Wd(selectedColumns);
            select.Wj(BuildKeyFilter(keys));
            ERg insert = new ERg((njv)null);
            insert.Wh(cacheTable);
            insert.i(select);
            nTw writer = nTw.P();
            writer.S(insert);
            return writer.L() as string;
        }

        /// <summary>
        /// Builds a delete on cacheTable with the same key filter as the insert, so both bind the
        /// same parameter list.
        /// </summary>
        private string BuildDeleteSql(StatementTable cacheTable, CloneableList<ERj> keys)
        {
            ERZ delete = new ERZ((njv)null);
            delete.Wh(cacheTable);
            delete.Wj(BuildKeyFilter(keys));
            nTw writer = nTw.P();
            writer.S(delete);
            return writer.L() as string;
        }

        /// <summary>
        /// Runs the insert once per record, binding the record's key values, and sums the rows
        /// affected. The insert text is built once and reused for every record.
        /// </summary>
        private int InsertRecords(StatementTable cacheTable, StatementTable sourceTable, CloneableList<ERj> keys, ng<Ye> records)
        {
            int rowsAffected = 0;
            StatementParameterList parameters = new StatementParameterList();
            string insertSql = BuildInsertSql(cacheTable, sourceTable, keys);
            // One parameter per key, named from "p" and its index to match the placeholders in
            // BuildKeyFilter. Values are bound positionally from record.K, which holds the key
            // values in key order because the queries select keys first.
            for (int parameterIndex = 0; parameterIndex < keys.v(); parameterIndex++)
            {
                parameters.Add(new StatementParameter(ConcatProxy.K<object, object>("p", parameterIndex, 'A', '>'), (object)null));
            }
            for (int recordIndex = 0; recordIndex < records.h(); recordIndex++)
            {
                Ye record = records.Get(recordIndex) as Ye;
                for (int valueIndex = 0; valueIndex < parameters.v(); valueIndex++)
                {
                    parameters.u(valueIndex).H(record.K[valueIndex]);
                }
                object command = new nLT().lV(m_state.f, 1, insertSql);
                object result = (command as nLX).tA(parameters);
                rowsAffected = rowsAffected + (result as IResultCursor).GetRowsAffected();
            }
            return rowsAffected;
        }

        /// <summary>
        /// For rows found only in the cache, it first tries to re-insert them from the source. When
        /// that insert affects fewer than one row, it deletes the cache rows with that key. The
        /// total rows affected by whichever statement ran last is summed.
        /// </summary>
        private int ReplaceOrDeleteRecords(StatementTable cacheTable, StatementTable sourceTable, CloneableList<ERj> keys, ng<Ye> records)
        {
            int rowsAffected = 0;
            StatementParameterList parameters = new StatementParameterList();
            string insertSql = BuildInsertSql(cacheTable, sourceTable, keys);
            string deleteSql = BuildDeleteSql(cacheTable, keys);
            for (int parameterIndex = 0; parameterIndex < keys.v(); parameterIndex++)
            {
                parameters.Add(new StatementParameter(ConcatProxy.K<object, object>("p", parameterIndex, 'Ɲ', 'Ǣ'), (object)null));
            }
            for (int recordIndex = 0; recordIndex < records.h(); recordIndex++)
            {
                Ye record = records.Get(recordIndex) as Ye;
                for (int valueIndex = 0; valueIndex < parameters.v(); valueIndex++)
                {
                    parameters.u(valueIndex).H(record.K[valueIndex]);
                }
                object command = new nLT().lV(m_state.f, 1, insertSql);
                object result = (command as nLX).tA(parameters);
                // The delete runs on the cache connection between B() and O(), with the same
                // parameters already bound for the insert.
                if (((IResultCursor)result).GetRowsAffected() < 1)
                {
                    try
                    {
                        m_state.f.mE().ddt.B();
                        result = m_state.f.mE().ddt.ExecuteQuery(new ESa(EFX.m(deleteSql), 1), parameters, 0);
                    }
                    finally
                    {
                        m_state.f.mE().ddt.O();
                    }
                }
                rowsAffected = rowsAffected + ((IResultCursor)result).GetRowsAffected();
            }
            return rowsAffected;
        }

        private ERQ BuildKeyFilter(CloneableList<ERj> keys)
        {
            ERQ filter = null;
            for (int index = 0; index < keys.v(); index++)
            {
                ERj column = keys.u(index);
                ERX condition = new ERX(column, PredicateOperator.W, new EgM(ConcatProxy.K<object, object>("@p", index, '͌', '̳')));
                if (filter == null)
                {
                    filter = condition;
                }
                else
                {
                    filter = new ERB(filter, BooleanOperator.t, condition);
                }
            }
            return filter;
        }

        /// <summary>
        /// Messages are logged only when level is -1 or not above m_state.f.mt(). Key names and
        /// values are paired by index, so record.K must have at least as many entries as keys.
        /// </summary>
        private void LogRecord(string format, CloneableList<ERj> keys, Ye record, int level)
        {
            if (level == -1 || level <= m_state.f.mt())
            {
                string names = "";
                string values = "";
                for (int index = 0; index < keys.v(); index++)
                {
                    // A comma is appended to both strings whenever aR.h reports a positive value
                    // for names, which keeps the names and values lists in step.
                    if (aR.h<string>(names, 'Ă', 'ŧ') > 0)
                    {
                        names = TwoPartConcatProxy.B<string, string>(names, ",", ']', 77);
                        values = TwoPartConcatProxy.B<string, string>(values, ",", '\u0010', 0);
                    }
                    names = TwoPartConcatProxy.B<string, string>(names, keys.u(index).f(), 'Ȏ', 542);
                    values = TwoPartConcatProxy.B<string, string>(values, record.K[index], '\u0007', 23);
                }
                string[] arguments = new string[2];
                arguments[0] = names;
                arguments[1] = values;
                m_logger.et(StringTools.RO(format, arguments), level);
            }
        }

        /// <summary>
        /// One compared row, the same shape on both sides of the comparison.
        /// </summary>
        internal sealed class Ye
        {
            /// <summary>
            /// Key column values as strings, in the order of the selected key columns.
            /// </summary>
            public string[] K = null;
            /// <summary>
            /// Stays at EHa(0L) when the table has no modified column, since ReadRecords then never
            /// sets it.
            /// </summary>
            public EHa t = new EHa(0L);

            public Ye()
            {
            }
        }
    }
}
