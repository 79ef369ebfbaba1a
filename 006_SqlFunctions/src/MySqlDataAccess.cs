/*
 * Implements MySQL data access for the surrounding SQL framework. It opens a server session from
 * the properties of the settings object given to SetConnection, then serves transaction,
 * isolation, metadata, query and batch calls over that session. SetConnection must come before
 * Connect or TestConnection, and most calls that reach the server throw until Connect has stored
 * m_conn; Disconnect clears it again. Metadata methods query INFORMATION_SCHEMA and map MySQL
 * column types to System.Data.DbType values, with PacketHelpers.IsEnabled deciding whether
 * databases are reported as catalogs or schemas. ExecuteQuery runs prepared statements as raw
 * protocol packets, plain SQL through MySqlCommand, and stored procedures by name, with arguments
 * matched to the declared parameters.
 */
using System;
using System.Collections.Generic;
using System.Text;
using ada = EvdeFen.Sql;
using System.Windows.Forms;

namespace SqlFunctions {
    /// <summary>
    /// One instance plays three roles: a data access object, a node with no parent or successor,
    /// and a batch manager whose queued statements stay until ClearBatch.
    /// </summary>
    internal class MySqlDataAccess : ada.IDataAccess, ada.IDataNode, ada.IBatchOperationMgr {
        /// <summary>
        /// Settings object supplied by SetConnection, not the live session. make_connection reads
        /// host, port, credentials and options from it, and INSERT handling in ExecuteQuery asks it
        /// for the target table's columns.
        /// </summary>
        private global::Asn1Codec.ApiServerConnectionBase m_default_EvdeFen_Sql_IDataConnection;
        /// <summary>
        /// Live server session, null while disconnected. Connect assigns it only after a successful
        /// handshake, Disconnect clears it, and the server-facing methods throw a "not open" error
        /// while it is null.
        /// </summary>
        private ServerConnection m_conn;
        private ada.DbOption m_dbOption;
        /// <summary>
        /// Queued batch entries in the order they were first added. Each entry holds one command
        /// and every argument set added for it in an unbroken run. AddBatch creates the list lazily
        /// and ClearBatch empties it; ExecuteBatch leaves it as it is.
        /// </summary>
        private List<BatchExecution> _stmtBundle;
        /// <summary>
        /// Number of AddBatch calls since the last ClearBatch, which equals the sum of the argument
        /// counts across _stmtBundle. It sizes the ExecuteBatch result and bounds the positions
        /// that the batch lookups accept.
        /// </summary>
        private int _totalStatCount = 0;

        // MySQL protocol field types
        private const int FIELD_TYPE_DECIMAL = 0;
        /// <summary>
        /// GetColumns compares these values with the result of ProtocolHelper.ParseColumnType, and
        /// the parameter binders pass them as bind types. They must therefore keep the protocol's
        /// numbering.
        /// </summary>
        private const int FIELD_TYPE_TINY = 1;
        private const int FIELD_TYPE_SHORT = 2;
        private const int FIELD_TYPE_LONG = 3;
        private const int FIELD_TYPE_FLOAT = 4;
        private const int FIELD_TYPE_DOUBLE = 5;
        private const int FIELD_TYPE_TIMESTAMP = 7;
        private const int FIELD_TYPE_LONGLONG = 8;
        private const int FIELD_TYPE_INT24 = 9;
        private const int FIELD_TYPE_DATE = 10;
        private const int FIELD_TYPE_TIME = 11;
        private const int FIELD_TYPE_DATETIME = 12;
        private const int FIELD_TYPE_YEAR = 13;
        private const int FIELD_TYPE_NEWDATE = 14;
        private const int FIELD_TYPE_BIT = 16;
        private const int FIELD_TYPE_TIMESTAMP2 = 17;
        private const int FIELD_TYPE_DATETIME2 = 18;
        private const int FIELD_TYPE_TIME2 = 19;
        private const int FIELD_TYPE_NEWDECIMAL = 246;
        private const int FIELD_TYPE_ENUM = 247;
        private const int FIELD_TYPE_SET = 248;
        private const int FIELD_TYPE_TINY_BLOB = 249;
        private const int FIELD_TYPE_MEDIUM_BLOB = 250;
        private const int FIELD_TYPE_LONG_BLOB = 251;
        private const int FIELD_TYPE_BLOB = 252;
        private const int FIELD_TYPE_VAR_STRING = 253;
        private const int FIELD_TYPE_STRING = 254;


        /// <summary>
        /// Ignores the parent it is given, and GetParent always returns null, so this node never
        /// reports a parent.
        /// </summary>
        public void SetParent(ada.IDataNode parent) {
        }


        public ada.IDataNode GetParent() {
            ada.IDataNode node = null;
            return node;
        }


        /// <summary>
        /// Builds the MySQL option set on the first call and returns that same cached instance
        /// afterwards. It needs no open connection.
        /// </summary>
        public ada.DbOption GetDbOption() {
            if (null == m_dbOption) {
                m_dbOption = MySqlDbOptions.Config.Build();
            }
            return m_dbOption;
        }


        /// <summary>
        /// The cast throws if the connection is not an ApiServerConnectionBase. make_connection later
        /// reads its properties.
        /// </summary>
        public void SetConnection(ada.IDataConnection connection) {
            // Only stores the reference; no network activity happens until Connect or
            // TestConnection calls make_connection.
            m_default_EvdeFen_Sql_IDataConnection = (global::Asn1Codec.ApiServerConnectionBase)connection;
        }


        public bool GetAutoCommit() {
            // Every server-facing method starts with this guard, so with no open session it throws
            // before any SQL is built.
            if (m_conn == null) throw new NamedException("DataContext", "The connection is not open.");
            try {
                // Reads the session's autocommit flag. The first column is cast to int and
                // compared with 1, so any other value reports false, and so does a result with no
                // row.
                MySqlCommand stmt = new MySqlCommand("SELECT @@session.autocommit", 1, m_conn);
                MySqlResultSet rs = stmt.ExecuteQuery();
                if (rs.Next()) {
                    return ((int)rs.GetValue(0, 11) == 1);
                }
                return false;
            } catch (Exception e) {
                // Any failure, including the int cast above, is rethrown as a DataContext
                // NamedException that carries the full formatted text of the original error.
                throw new NamedException("DataContext", ErrorFormatter.GetFullString(e));
            }
        }


        public void SetAutoCommit(bool autocommit) {
            if (m_conn == null) throw new NamedException("DataContext", "The connection is not open.");
            try {
                // Sends SET autocommit=1 or SET autocommit=0. The SQL text only ever holds one of
                // those two literals.
                MySqlCommand stmt = new MySqlCommand("SET autocommit=" + ((autocommit) ? "1" : "0"),
                    1, m_conn);
                stmt.ExecuteUpdate();
            } catch (Exception e) {
                throw new NamedException("DataContext", ErrorFormatter.GetFullString(e));
            }
        }


        public void BeginTransaction() {
            if (m_conn == null) throw new NamedException("DataContext", "The connection is not open.");
            try {
                // BEGIN starts the transaction explicitly. CommitTransaction and
                // RollbackTransaction end it with COMMIT or ROLLBACK, so all three must run on the
                // same m_conn for the transaction to hold.
                MySqlCommand stmt = new MySqlCommand("BEGIN", 1, m_conn);
                stmt.ExecuteUpdate();
            } catch (Exception e) {
                throw new NamedException("DataContext", ErrorFormatter.GetFullString(e));
            }
        }


        public void CommitTransaction() {
            if (m_conn == null) throw new NamedException("DataContext", "The connection is not open.");
            try {
                MySqlCommand stmt = new MySqlCommand("COMMIT", 1, m_conn);
                stmt.ExecuteUpdate();
            } catch (Exception e) {
                throw new NamedException("DataContext", ErrorFormatter.GetFullString(e));
            }
        }


        public void RollbackTransaction() {
            if (m_conn == null) throw new NamedException("DataContext", "The connection is not open.");
            try {
                MySqlCommand stmt = new MySqlCommand("ROLLBACK", 1, m_conn);
                stmt.ExecuteUpdate();
            } catch (Exception e) {
                throw new NamedException("DataContext", ErrorFormatter.GetFullString(e));
            }
        }


        public int GetIsolationLevel() {
            if (m_conn == null) throw new NamedException("DataContext", "The connection is not open.");
            // Does not ask the server. After the open check it always reports Unspecified,
            // whatever level SetIsolationLevel last applied.
            return (int)System.Data.IsolationLevel.Unspecified;
        }


        public void SetIsolationLevel(int level) {

            if (m_conn == null) throw new NamedException("DataContext", "The connection is not open.");

            // translate the given level into the level that mysql can understand
            string sLevel;
            switch (level) {
                case (int)System.Data.IsolationLevel.ReadUncommitted:
                    sLevel = "READ UNCOMMITTED";
                    break;
                case (int)System.Data.IsolationLevel.ReadCommitted:
                    sLevel = "READ COMMITTED";
                    break;
                // Unspecified is sent as REPEATABLE READ. Any other value, such as
                // IsolationLevel.Chaos or IsolationLevel.Snapshot, falls to the default branch and
                // throws before anything is sent.
                case (int)System.Data.IsolationLevel.Unspecified:
                case (int)System.Data.IsolationLevel.RepeatableRead:
                    sLevel = "REPEATABLE READ";
                    break;
                case (int)System.Data.IsolationLevel.Serializable:
                    sLevel = "SERIALIZABLE";
                    break;
                default:
                    throw new NamedException("DataContext",
                        ErrorFactory.Format("Feature is not supported.", new object[] { "" }));
            }

            try {
                // execute the corresponding SET TRANSACTION LEVEL statement
                MySqlCommand stmt = new MySqlCommand(
                    "SET SESSION TRANSACTION ISOLATION LEVEL " + sLevel, 1, m_conn);
                // With SESSION scope the level applies to every later transaction on this
                // connection, not just the next one.
                stmt.ExecuteUpdate();

            } catch (Exception e) {
                throw new NamedException("DataContext", ErrorFormatter.GetFullString(e));
            }
        }


        public string[] GetCatalogs() {

            if (m_conn == null) throw new NamedException("DataContext", "The connection is not open.");

            // PacketHelpers.IsEnabled selects the naming model for every metadata method in this
            // class. When it is set, MySQL databases are reported as schemas and catalogs stay
            // empty; otherwise databases are reported as catalogs.
            if (PacketHelpers.IsEnabled) {

                // the catalog can't be retrieved because MySQL calls its database schemas
                return new string[0];

            } else {

                // use SHOW DATABASES so the list will take into account the current user's
                // privileges
                return list_database_names();
            }
        }


        public ada.SchemaInfo[] GetSchemas(string catalog) {

            if (m_conn == null) throw new NamedException("DataContext", "The connection is not open.");

            System.Collections.Generic.List<ada.SchemaInfo> schemas = new System.Collections.Generic.List<ada.SchemaInfo>();

            // treat the MySQL databases as schemas if this configuration
            // option is set
            if (PacketHelpers.IsEnabled) {

                // Each database name from SHOW DATABASES becomes a schema with a null catalog and
                // a null third field, in the order the server returns them.
                string[] dbnames = list_database_names();

                for (int pos = 0; pos < dbnames.Length; pos++) {
                    string dbname = dbnames[pos];
                    {
                        schemas.Add(new ada.SchemaInfo(null, dbname, null));
                    }
                }
                return schemas.ToArray();

            } else {

                // mysql gives schema information in the catalog so we'll just return
                // an empty array
                return new ada.SchemaInfo[0];
            }
        }


        public ada.TableInfo[] GetTables(string catalog, string schema, string pattern) {
            if (m_conn == null) throw new NamedException("DataContext", "The connection is not open.");

            string schemaPattern;

            // The database filter comes from the schema argument when databases are schemas,
            // otherwise from the catalog argument. A null filter falls back to the session's
            // current database, while an empty string adds no filter and lists tables from every
            // database.
            if (PacketHelpers.IsEnabled) {
                schemaPattern = schema;
            } else {
                schemaPattern = catalog;
            }


            if (null == schemaPattern)
                schemaPattern = m_conn.GetDatabase();

            StringBuilder sb = new StringBuilder();

            sb.Append("SELECT TABLE_CATALOG AS `catalog`, TABLE_SCHEMA AS `schema`, TABLE_NAME AS `name` " +
                "FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_TYPE='BASE TABLE'");

            if (!Utilities.IsNullOrEmpty(schemaPattern)) {
                // The database name is escaped with EscapeLiteral before it is spliced into the
                // quoted literal.
                sb.Append(" AND TABLE_SCHEMA = '").Append(EscapeLiteral(schemaPattern)).Append("' ");
            }

            // Rows are read by zero-based index: 1 is TABLE_SCHEMA and 2 is TABLE_NAME. So
            // tablename below holds the database name and table holds the table's own name, and
            // column 0 is never read.
            int catalog_field = 1;
            int schema_field = 2;

            MySqlCommand stmt = new MySqlCommand(sb.ToString(), 1, m_conn);
            try {

                MySqlResultSet rs = stmt.ExecuteQuery();

                List<ada.TableInfo> tables = new List<ada.TableInfo>();

                while (rs.Next()) {

                    string tablename = (string)rs.GetValue(catalog_field, 16);
                    string schemaname, catname;

                    // The database name goes into the schema slot or the catalog slot, depending
                    // on the naming mode, and the other slot is left null.
                    if (PacketHelpers.IsEnabled) {
                        catname = null;
                        schemaname = tablename;
                    } else {
                        catname = tablename;
                        schemaname = null;
                    }
                    string table = (string)rs.GetValue(schema_field, 16);
                    // Every row is labelled TABLE because the query keeps only BASE TABLE rows.
                    // The remaining descriptor fields are passed as null or false.
                    ada.TableInfo ti = new ada.TableInfo(catname, schemaname, table, "TABLE",
                        null, null, false, null);
                    tables.Add(ti);
                }
                return tables.ToArray();
            } catch (Exception e) {
                throw new NamedException("DataContext", ErrorFormatter.GetFullString(e));
            }
        }

        public ada.TableInfo[] GetViews(string catalog, string schema, string pattern) {
            if (m_conn == null) throw new NamedException("DataContext", "The connection is not open.");

            string schemaPattern;

            if (PacketHelpers.IsEnabled) {
                schemaPattern = schema;
            } else {
                schemaPattern = catalog;
            }


            if (null == schemaPattern)
                schemaPattern = m_conn.GetDatabase();

            StringBuilder sb = new StringBuilder();

            // This query has no type condition, so any schema filter opens with WHERE instead of
            // AND. IS_UPDATABLE and the definition are selected, but only columns 1 and 2 are
            // read.
            sb.Append("select TABLE_CATALOG AS `catalog`, TABLE_SCHEMA AS `schema`, TABLE_NAME AS `name`, IS_UPDATABLE, VIEW_DEFINITION AS definition "
                + "FROM INFORMATION_SCHEMA.VIEWS");

            if (!Utilities.IsNullOrEmpty(schemaPattern)) {
                sb.Append(" WHERE TABLE_SCHEMA = '").Append(EscapeLiteral(schemaPattern)).Append("' ");
            }

            int catalog_field = 1;
            int schema_field = 2;

            MySqlCommand stmt = new MySqlCommand(sb.ToString(), 1, m_conn);
            try {

                MySqlResultSet rs = stmt.ExecuteQuery();

                List<ada.TableInfo> tables = new List<ada.TableInfo>();

                while (rs.Next()) {

                    string tablename = (string)rs.GetValue(catalog_field, 16);
                    string schemaname, catname;

                    if (PacketHelpers.IsEnabled) {
                        catname = null;
                        schemaname = tablename;
                    } else {
                        catname = tablename;
                        schemaname = null;
                    }

                    string table = (string)rs.GetValue(schema_field, 16);

                    // Each row becomes a VIEW descriptor, with the catalog and schema slots filled
                    // as in GetTables.
                    ada.TableInfo ti = new ada.TableInfo(catname, schemaname, table, "VIEW",
                        null, null, false, null);
                    tables.Add(ti);
                }
                return tables.ToArray();
            } catch (Exception e) {
                throw new NamedException("DataContext", ErrorFormatter.GetFullString(e));
            }
        }


        public ada.ColumnInfo[] GetColumns(string catalog, string schema, string pattern) {
            if (m_conn == null) throw new NamedException("DataContext", "The connection is not open.");

            string schemaPattern;

            if (PacketHelpers.IsEnabled) {
                schemaPattern = schema;
            } else {
                schemaPattern = catalog;
            }

            if (null == schemaPattern)
                schemaPattern = m_conn.GetDatabase();

            StringBuilder sb = new StringBuilder();

            // Rows are read by position through the *_field indexes further down, so the order of
            // this select list and those indexes must change together.
            sb.Append("SELECT c.TABLE_SCHEMA AS `catalogname`, c.TABLE_NAME AS `tablename`, " +
                "c.COLUMN_NAME AS `columnname`, c.DATA_TYPE AS `datatype`, c.COLUMN_TYPE AS `columntype`, " +
                "c.IS_NULLABLE, COLUMN_KEY, c.CHARACTER_MAXIMUM_LENGTH as `columnsize`, " +
                "c.NUMERIC_PRECISION as `precision`, c.NUMERIC_SCALE as `scale`, " +
                "c.EXTRA as `extra`, k.REFERENCED_TABLE_SCHEMA as `ref_schema`, k.REFERENCED_TABLE_NAME as `ref_table`, " +
                "k.REFERENCED_COLUMN_NAME as `ref_column`, c.COLUMN_COMMENT as `description` ");


            // The derived table k keeps only key-usage rows that point at a referenced table. The
            // LEFT JOIN still returns columns with no such reference, and for those the three ref_
            // values are null.
            sb.Append("FROM INFORMATION_SCHEMA.COLUMNS c LEFT JOIN " +
                "(SELECT * FROM INFORMATION_SCHEMA.KEY_COLUMN_USAGE " +
                "WHERE REFERENCED_TABLE_SCHEMA IS NOT NULL " +
                "AND REFERENCED_TABLE_NAME IS NOT NULL " +
                "AND REFERENCED_COLUMN_NAME IS NOT NULL) k ");

            sb.Append("ON c.TABLE_SCHEMA = k.TABLE_SCHEMA AND c.TABLE_NAME = k.TABLE_NAME AND " +
                "c.COLUMN_NAME = k.COLUMN_NAME ");

            sb.Append("WHERE ");
            // pattern is matched as an exact table name, not a wildcard. A null pattern escapes to
            // null, and StringBuilder appends nothing for null, so the condition becomes
            // TABLE_NAME = ''.
            sb.Append("c.TABLE_NAME = '").Append(EscapeLiteral(pattern)).Append("' ");
            if (!Utilities.IsNullOrEmpty(schemaPattern)) {
                sb.Append("AND c.TABLE_SCHEMA = '").Append(EscapeLiteral(schemaPattern)).Append("' ");
            }

            // Ordering by ORDINAL_POSITION makes the zero-based position counter below follow the
            // table's declared column order.
            sb.Append(" ORDER BY c.ORDINAL_POSITION");

            // Index 10 (extra) is selected but never read.
            int catalog_field = 0;
            int table_field = 1;
            int column_field = 2;
            int type_field = 3;
            int columntype_field = 4;
            int nulls_field = 5;
            int primarykey_field = 6;
            int columnsize_field = 7;
            int precision_field = 8;
            int scale_field = 9;
            int ref_schema_field = 11;
            int ref_table_field = 12;
            int ref_column_field = 13;
            int description_field = 14;

            MySqlCommand stmt = new MySqlCommand(sb.ToString(), 1, m_conn);

            try {

                MySqlResultSet rs = stmt.ExecuteQuery();

                List<ada.ColumnInfo> columns = new List<ada.ColumnInfo>();

                int position = 0;

                // One-element array that ParseColumnType can set. For string and blob types, its
                // value chooses Binary over String. It is created once before the loop, not once
                // per row.
                bool[] bignumber = new bool[1];

                while (rs.Next()) {

                    // DATA_TYPE holds the bare type name, such as int or varchar. It is uppercased
                    // for ParseColumnType and lowercased again to become the reported type name.
                    string rawSqlType = ((string)rs.GetValue(type_field, 16)).ToUpper();

                    int fieldType = ProtocolHelper.ParseColumnType(rawSqlType, bignumber);

                    string columnType = ((string)rs.GetValue(columntype_field, 16)).ToUpper();

                    string typeName = rawSqlType;

                    // Signedness only shows in COLUMN_TYPE. For example, 'int(10) unsigned'
                    // uppercased contains UNSIGNED, and that decides whether the integer branches
                    // below add a sign digit.
                    bool isUnsigned = (columnType.IndexOf("UNSIGNED") > -1);

                    typeName = typeName.ToLower();

                    string column_name = (string)rs.GetValue(column_field, 16);

                    // IS_NULLABLE is YES or NO, and COLUMN_KEY is PRI for primary-key columns.
                    // Both comparisons ignore case, and any other key value, such as UNI or MUL,
                    // counts as not a key.
                    bool isnull = Utilities.EqualsIgnoreCase("YES", (string)rs.GetValue(nulls_field, 16));
                    bool isPrimaryKey = Utilities.EqualsIgnoreCase("PRI", (string)rs.GetValue(primarykey_field, 16));

                    string tablename = (string)rs.GetValue(table_field, 16);

                    string catname, schemaname;

                    string dbname = (string)rs.GetValue(catalog_field, 16);
                    if (PacketHelpers.IsEnabled) {
                        catname = null;
                        schemaname = dbname;
                    } else {
                        catname = dbname;
                        schemaname = null;
                    }

                    string refSchema = (string)rs.GetValue(ref_schema_field, 16);
                    string refTable = (string)rs.GetValue(ref_table_field, 16);
                    string refColumn = (string)rs.GetValue(ref_column_field, 16);

                    int sqlType;
                    int column_size;
                    int decimal_size;
                    int scale;

                    // Maps the protocol field type to a DbType, a display width (decimal_size), a
                    // declared size (column_size) and a scale. The value -1 stands for an unknown
                    // size or scale.
                    switch (fieldType) {
                        // The integer branches use the type's maximum digit count plus one for a
                        // sign. TINYINT gives 3 unsigned or 4 signed, SMALLINT 5 or 6, MEDIUMINT 7
                        // or 8, INT 10 or 11 and BIGINT 19 or 20, while column_size comes from
                        // NUMERIC_PRECISION.
                        case FIELD_TYPE_TINY:
                            sqlType = (int)System.Data.DbType.Byte;
                            decimal_size = 3;
                            if (!isUnsigned) ++decimal_size; // for sign
                            column_size = Utilities.ParseInt((string)rs.GetValue(precision_field, 16), -1);
                            scale = 0;
                            break;
                        case FIELD_TYPE_SHORT:
                            sqlType = (int)System.Data.DbType.Int16;
                            decimal_size = 5;
                            if (!isUnsigned) ++decimal_size; // for sign
                            column_size = Utilities.ParseInt((string)rs.GetValue(precision_field, 16), -1);
                            scale = 0;
                            break;
                        case FIELD_TYPE_INT24:
                            sqlType = (int)System.Data.DbType.Int32;
                            decimal_size = 7;
                            if (!isUnsigned) ++decimal_size; // for sign
                            column_size = Utilities.ParseInt((string)rs.GetValue(precision_field, 16), -1);
                            scale = 0;
                            break;
                        case FIELD_TYPE_LONG:
                            sqlType = (int)System.Data.DbType.Int32;
                            decimal_size = 10; // max digits
                            if (!isUnsigned) ++decimal_size; // for sign
                            column_size = Utilities.ParseInt((string)rs.GetValue(precision_field, 16), -1);
                            scale = 0;
                            break;
                        case FIELD_TYPE_BIT:
                            // BIT is reported as Int64, and both of its sizes come from
                            // NUMERIC_PRECISION; its scale is unknown.
                            sqlType = (int)System.Data.DbType.Int64;
                            column_size = decimal_size = Utilities.ParseInt((string)rs.GetValue(precision_field, 16), -1);
                            scale = -1;
                            break;
                        case FIELD_TYPE_LONGLONG:
                            sqlType = (int)System.Data.DbType.Int64;
                            decimal_size = 19;
                            if (!isUnsigned) ++decimal_size; // for sign
                            column_size = Utilities.ParseInt((string)rs.GetValue(precision_field, 16), -1);
                            scale = 0;
                            break;
                        case FIELD_TYPE_FLOAT:
                            sqlType = (int)System.Data.DbType.Single;
                            column_size = decimal_size = Utilities.ParseInt((string)rs.GetValue(precision_field, 16), -1);
                            scale = Utilities.ParseInt((string)rs.GetValue(scale_field, 16), -1);
                            break;
                        case FIELD_TYPE_DOUBLE:
                            sqlType = (int)System.Data.DbType.Double;
                            column_size = decimal_size = Utilities.ParseInt((string)rs.GetValue(precision_field, 16), -1);
                            scale = Utilities.ParseInt((string)rs.GetValue(scale_field, 16), -1);
                            break;
                        case FIELD_TYPE_DECIMAL:
                        case FIELD_TYPE_NEWDECIMAL:
                            sqlType = (int)System.Data.DbType.Decimal;
                            column_size = decimal_size = Utilities.ParseInt((string)rs.GetValue(precision_field, 16), -1);
                            scale = Utilities.ParseInt((string)rs.GetValue(scale_field, 16), -1);
                            break;
                        // Temporal types get fixed text widths: 10 for a date in yyyy-MM-dd form,
                        // 19 for date-time and timestamp in yyyy-MM-dd HH:mm:ss form, and 8 for
                        // time in HH:mm:ss form. YEAR is mapped to Date with unknown sizes.
                        case FIELD_TYPE_DATE:
                        case FIELD_TYPE_NEWDATE:
                            sqlType = (int)System.Data.DbType.Date;
                            column_size = decimal_size = 10;
                            scale = -1;
                            break;
                        case FIELD_TYPE_YEAR:
                            sqlType = (int)System.Data.DbType.Date;
                            column_size = decimal_size = -1;
                            scale = -1;
                            break;
                        case FIELD_TYPE_TIMESTAMP:
                        case FIELD_TYPE_DATETIME:
                        case FIELD_TYPE_TIMESTAMP2:
                        case FIELD_TYPE_DATETIME2:
                            sqlType = (int)System.Data.DbType.DateTime;
                            column_size = decimal_size = 19;
                            scale = -1;
                            break;
                        case FIELD_TYPE_TIME:
                        case FIELD_TYPE_TIME2:
                            sqlType = (int)System.Data.DbType.Time;
                            column_size = decimal_size = 8;
                            scale = -1;
                            break;
                        // For CHAR, VARCHAR and TINYBLOB, both sizes come from
                        // CHARACTER_MAXIMUM_LENGTH. Whether the column counts as Binary or String
                        // depends only on the flag that ParseColumnType set.
                        case FIELD_TYPE_STRING:
                        case FIELD_TYPE_VAR_STRING:
                        case FIELD_TYPE_TINY_BLOB:
                            sqlType = bignumber[0] ? (int)System.Data.DbType.Binary : (int)System.Data.DbType.String;
                            column_size = decimal_size = Utilities.ParseInt((string)rs.GetValue(columnsize_field, 16), -1);
                            scale = -1;
                            break;
                        case FIELD_TYPE_MEDIUM_BLOB:
                        case FIELD_TYPE_LONG_BLOB:
                        case FIELD_TYPE_BLOB:
                            sqlType = bignumber[0] ? (int)System.Data.DbType.Binary : (int)System.Data.DbType.String;
                            // If the size fails to parse, the exception is caught and the size set
                            // to -1. Any size of -1 or less is then reported as int.MaxValue, so
                            // the larger blob and text types never report an unknown size.
                            try {
                                column_size = decimal_size = Utilities.ParseInt((string)rs.GetValue(columnsize_field, 16), -1);
                            } catch (Exception) {
                                column_size = decimal_size = -1;
                            }
                            if (column_size <= -1)
                                column_size = decimal_size = int.MaxValue;
                            scale = -1;
                            break;
                        case FIELD_TYPE_ENUM:
                        case FIELD_TYPE_SET:
                            sqlType = (int)System.Data.DbType.String;
                            column_size = decimal_size = Utilities.ParseInt((string)rs.GetValue(columnsize_field, 16), -1);
                            scale = -1;
                            break;
                        default:
                            // Any type not handled above becomes Object with both sizes zero.
                            sqlType = (int)System.Data.DbType.Object;
                            decimal_size = 0;
                            column_size = 0;
                            scale = -1;
                            break;
                    }

                    // Builds the foreign-key target as backtick-quoted parts joined by dots,
                    // skipping empty parts. A reference to column id of table orders in schema
                    // shop gives `shop`.`orders`.`id`, and a column with no reference leaves the
                    // builder empty, so null is passed as the type modifier.
                    StringBuilder typemod = new StringBuilder();

                    if (!Utilities.IsNullOrEmpty(refSchema)) {
                        typemod.Append("`").Append(refSchema).Append("`");
                    }

                    if (!Utilities.IsNullOrEmpty(refTable)) {
                        if (typemod.Length > 0) typemod.Append(".");
                        typemod.Append("`").Append(refTable).Append("`");
                    }

                    if (!Utilities.IsNullOrEmpty(refColumn)) {
                        if (typemod.Length > 0) typemod.Append(".");
                        typemod.Append("`").Append(refColumn).Append("`");
                    }

                    string description = (string)rs.GetValue(description_field, 16);

                    // Each column takes the next zero-based position, and its qualified name is
                    // table.column. The table name fills both the bind and the source object
                    // slots, while auto-increment, read-only, searchable, sensitivity and identity
                    // are passed as false for every column.
                    ada.ColumnInfo ci = new ada.ColumnInfo(position++,
                        tablename + "." + column_name, // Qualified Name
                        catname,
                        schemaname,
                        tablename, // bind name
                        tablename, // src_object_name
                        column_name, // bind_column name
                        column_name, // src_column_name
                        sqlType,
                        decimal_size,
                        column_size,
                        scale,
                        typeName,
                        false,	// auto inc
                        false,	// read_only
                        false,  // searchable
                        isnull,   //nullable
                        false,  // sensitivity
                        isPrimaryKey,  // key
                        false,  // identity
                        description,  // remarks
                        (typemod.Length > 0) ? typemod.ToString() : null,  // type modifier
                        null);

                    columns.Add(ci);

                }
                return columns.ToArray();
            } catch (Exception e) {
                throw new NamedException("DataContext", ErrorFormatter.GetFullString(e));
            }
        }

        /// <summary>
        /// This class provides no index metadata: every call throws.
        /// </summary>
        public ada.IndexInfo[] GetIndexes(string catalog, string schema, string name) {
            throw new global::Asn1Codec.BridgeException("Get_indexes is not supported.");
        }

        public ada.SpInfo[] GetProcedures(string catalog, string schema, string pattern) {

            if (m_conn == null) throw new NamedException("DataContext", "The connection is not open.");

            string schemaPattern;

            if (PacketHelpers.IsEnabled) {
                schemaPattern = schema;
            } else {
                schemaPattern = catalog;
            }

            if (null == schemaPattern)
                schemaPattern = m_conn.GetDatabase();

            StringBuilder sb = new StringBuilder();
            // Lists only routines of type PROCEDURE, limited to one database when the resolved
            // filter is not empty, using the same filter rules as GetTables.
            sb.Append("SELECT routine_name as name, routine_schema as `schema`, "
                + "routine_type as type, routine_catalog as catalog "
                + "FROM INFORMATION_SCHEMA.Routines WHERE ROUTINE_TYPE='PROCEDURE'");

            if (!Utilities.IsNullOrEmpty(schemaPattern)) {
                sb.Append(" AND routine_schema = '").Append(EscapeLiteral(schemaPattern)).Append("' ");
            }

            int name_field = 0;
            int schema_field = 1;
            int type_field = 2;

            MySqlCommand stmt = new MySqlCommand(sb.ToString(), 1, m_conn);
            try {

                MySqlResultSet rs = stmt.ExecuteQuery();

                List<ada.SpInfo> sps = new List<ada.SpInfo>();

                while (rs.Next()) {

                    string schemaname = (string)rs.GetValue(schema_field, 16);

                    string name, catname;

                    // In this loop the variable name receives the database name when databases are
                    // schemas and null otherwise, while procname holds the routine's own name.
                    // SpInfo gets the catalog, schema, routine name and routine type, in that
                    // order.
                    if (PacketHelpers.IsEnabled) {
                        catname = null;
                        name = schemaname;
                    } else {
                        catname = schemaname;
                        name = null;
                    }

                    string procname = (string)rs.GetValue(name_field, 16);
                    string typestr = (string)rs.GetValue(type_field, 16);

                    ada.SpInfo spi = new ada.SpInfo(catname, name, procname, typestr, null, null);

                    sps.Add(spi);
                }
                return sps.ToArray();
            } catch (Exception e) {
                throw new NamedException("DataContext", ErrorFormatter.GetFullString(e));
            }
        }

        public ada.SpParameterInfo[] GetProcedureParameters(string catalog, string schema, string pattern) {

            if (m_conn == null) throw new NamedException("DataContext", "The connection is not open.");

            string schemaPattern;

            if (PacketHelpers.IsEnabled) {
                schemaPattern = schema;
            } else {
                schemaPattern = catalog;
            }

            if (null == schemaPattern)
                schemaPattern = m_conn.GetDatabase();

            ada.SpParameterInfo[] spis;

            System.Collections.Generic.List<ada.SpParameterInfo> list = new System.Collections.Generic.List<ada.SpParameterInfo>();

            // Fetches the declared parameters of the procedure named by pattern inside the
            // resolved database, and turns each one into a descriptor in declaration order.
            TypedList<ProcedureParameter> dquerycolumns = m_conn.GetProcedureParameters(
                new ada.SqlTable(schemaPattern, null, pattern), "PROCEDURE");
            int position = 0;

            // The resolved database name fills the catalog or schema slot of every descriptor,
            // whatever the parameter rows themselves contain.
            string row_name = schemaPattern;

            foreach (ProcedureParameter dquerycolumn in dquerycolumns) {
                string parammod, pname, catname, schemaname;
                ada.SpParameterInfo spi = null;

                parammod = dquerycolumn.GetName();

                if (PacketHelpers.IsEnabled) {
                    catname = null;
                    schemaname = row_name;
                } else {
                    catname = row_name;
                    schemaname = null;
                }

                pname = pattern;

                // The native type is checked against the four ParameterDirection values handled
                // below. A value that matches none of them keeps the default of 1.
                int parameterType = 1;

                switch (dquerycolumn.GetNativeType()) {
                    case (int)System.Data.ParameterDirection.Input:
                        parameterType = 1;
                        break;
                    case (int)System.Data.ParameterDirection.InputOutput:
                        parameterType = 2;
                        break;
                    case (int)System.Data.ParameterDirection.Output:
                        parameterType = 4;
                        break;
                    case (int)System.Data.ParameterDirection.ReturnValue:
                        parameterType = 5;
                        break;
                }

                int type = ProtocolHelper.MapFieldTypeToDbType(dquerycolumn.GetSqlType());

                string typename = dquerycolumn.GetTypeName();
                string length = dquerycolumn.GetLength();
                string precision = dquerycolumn.GetPrecision();
                string defaultValue = dquerycolumn.GetDefaultValue();

                // GetColumnSizes returns three numbers that are read by position as decimal size,
                // column size and radix, so the order of that array must match these reads.
                int[] vtp = PacketHelpers.GetColumnSizes(typename, length, precision, defaultValue);
                int decimalsize = vtp[0];
                int columnsize = vtp[1];
                int num_radix = vtp[2];

                spi = new ada.SpParameterInfo(position++,
                    pattern + "." + parammod, // qualified name
                    catname,
                    schemaname,
                    pname, // src_object_name
                    parammod, // src_column_name
                    parameterType, // parameter_type
                    type, // sql_type
                    decimalsize,
                    columnsize,
                    num_radix,
                    true, // auto_created
                    typename,
                    null,
                    null);
                list.Add(spi);
            }

            // Copies the list into an array of exactly the right size. A procedure with no
            // parameters yields an empty array, never null.
            if (list.Count > 0) {
                spis = new ada.SpParameterInfo[list.Count];
                for (int i = 0; i < list.Count; ++i) {
                    spis[i] = list[i];
                }
            } else {
                spis = new ada.SpParameterInfo[0];
            }

            return spis;
        }
        public ada.IResultSet PrepareQuery(ada.SQLQuery query) {

            if (m_conn == null) throw new NamedException("DataContext", "The connection is not open.");

            // Only INSERT, UPDATE and DELETE are prepared on the server. Every other statement
            // gets null, and ExecuteQuery's prepared branch acts only on a non-null prepared
            // result.
            ada.StatementType type = query.GetQuery().GetStatementType();
            switch (type) {
                case ada.StatementType.INSERT:
                case ada.StatementType.UPDATE:
                case ada.StatementType.DELETE:
                    string sql = query.GetQuery().GetOriginal();
                    MySqlCommand stmt = new MySqlCommand(sql, 1, m_conn);
                    return stmt.PrepareStatement();
                default:
                    return null;
            }
        }
        public ada.IResultSet ExecuteQuery(ada.SQLQuery query, ada.QueryParameterCollection parameters, int querytimeout) {

            if (m_conn == null) throw new NamedException("DataContext", "The connection is not open.");
            // In the prepared path, the stored prepare result is cast to MySqlResultSet, so a
            // result of any other type throws here. A null result falls through to the text path
            // below.
            if (query.IsPrepared()) {

                object oameta = query.GetPreparedResult();
                MySqlResultSet ameta = (MySqlResultSet)oameta;

                if (ameta != null) {

                    global::Asn1Codec.ColumnInfoCollection insert = null;
                    Asn1Codec.TypedHashtable<string, Asn1Codec.TypedList<ada.ColumnInfo>> tableSchema = query.GetPreparedSchema();

                    // For a prepared INSERT, the target table's columns are looked up in the
                    // prepared schema by lowercased table name, so that map's keys must be
                    // lowercase for the lookup to succeed.
                    if (tableSchema != null && query.GetQuery().GetInsert() != null) {
                        string table = query.GetQuery().GetInsert().GetTableName().ToLower();
                        Asn1Codec.TypedList<ada.ColumnInfo> tableColumns = tableSchema.Get2(table);
                        insert = new global::Asn1Codec.ColumnInfoCollection(tableColumns.ToArray());
                    }

                    // Runs the prepared statement by writing a protocol execute packet directly,
                    // not through MySqlCommand.
                    return GetStatementResult(ameta.GetResultIndex(), insert, parameters);

                }
            }

            // The text path starts from the original SQL. querytimeout is only compared with 2 and
            // 8 here; each of those values rebuilds a parsed statement, and any other value leaves
            // the SQL as written.
            string sut = query.GetQuery().GetOriginal();

            if (query.GetQuery().GetStatement() != null) {
                if (querytimeout == 2) {
                    ada.SqlBuilder builder = ada.SqlBuilder.CreateBuilder("MySQL");
                    builder.SetStatement(query.GetQuery().GetStatement());
                    // With 2, the criterion 0 = 1 is added. It is never true, so the rebuilt
                    // statement keeps its select list but matches no rows.
                    builder.SetCriteria(
                        new ada.SqlCriteria(
                            new ada.SqlValueExpression(ada.SqlValueType.NUMBER, "0"),
                            ada.ComparisonType.EQUAL,
                            new ada.SqlValueExpression(ada.SqlValueType.NUMBER, "1")
                        )
                    );
                    sut = builder.Build();
                } else if (querytimeout == 8) {
                    ada.SqlBuilder builder = ada.SqlBuilder.CreateBuilder("MySQL");
                    builder.SetStatement(query.GetQuery().GetStatement());
                    // With 8, the rebuilt statement is limited to a single row.
                    builder.SetLimitOrTop(new ada.SqlValueExpression(ada.SqlValueType.NUMBER, "1"), null);

                    sut = builder.Build();

                }
            }

            try {
                if (!query.GetQuery().IsStoredProcedure()) {

                    // Non-procedure statements run as text with the bound parameters, and the
                    // statement type decides which kind of result comes back.
                    MySqlCommand theStatement = new MySqlCommand(sut, 1, m_conn);

                    insert_parameter(theStatement, parameters);

                    ada.StatementType stype = query.GetQuery().GetStatementType();

                    if (stype == ada.StatementType.INSERT) {
                        // INSERT runs through ExecuteQuery so that both the affected-row count and
                        // the generated insert id are available. The id is passed on as text, or
                        // as null when none was returned.
                        MySqlResultSet ex = theStatement.ExecuteQuery();
                        int numRows = ex.GetRowsAffected();
                        string autoinc = null;
                        if (ex.GetInsertId() != null) {
                            autoinc = ex.GetInsertId().ToString();
                        }
                        global::Asn1Codec.ColumnInfoCollection insert = null;
                        // The inserted table's columns are fetched through the settings object
                        // from SetConnection, using the catalog, schema and name that the parser
                        // gave the target table.
                        if (query.GetQuery().GetInsert() != null) {
                            ada.SqlTable insertSqlObject = query.GetQuery().GetInsert().GetTable();
                            insert = m_default_EvdeFen_Sql_IDataConnection.FindColumns(insertSqlObject.GetCatalog(), insertSqlObject.GetSchema(), insertSqlObject.GetName());
                        }
                        return new StaticResultSet(numRows, insert, autoinc);
                    } else if (stype == ada.StatementType.UPDATE || stype == ada.StatementType.DELETE) {
                        int numRows = theStatement.ExecuteUpdate();
                        return new StaticResultSet(numRows);
                    } else {
                        return theStatement.ExecuteQuery();
                    }
                }

                // In the stored-procedure path, the name comes from the parsed statement when
                // there is one; otherwise get_procedure_name tokenizes the raw SQL text.
                ada.SqlTable procTable;
                if (query.GetQuery().IsStoredProcedure() && query.GetQuery().GetStatement() != null) {
                    procTable = query.GetQuery().GetStatement().GetTable();
                } else {
                    procTable = get_procedure_name(sut);
                }

                // The command text is the procedure's full name quoted with backticks, not the
                // original SQL. Argument values therefore reach it only through set_procedure_pam.
                MySqlCommand statement = new MySqlCommand(procTable.GetFullName('`'), 4, m_conn);

                TypedList<ProcedureParameter> dquerycolumns = m_conn.GetProcedureParameters(procTable, "PROCEDURE");
                int pcount = (dquerycolumns == null) ? 0 : dquerycolumns.GetCount();
                int parameterCount = (parameters == null) ? 0 : parameters.Size();

                // The supplied and declared parameter counts must match exactly, with output
                // parameters included; a procedure that declares three parameters but is called
                // with two values throws. This exception is raised inside the try, so the catch
                // below wraps it a second time.
                if (pcount != parameterCount) {
                    throw new NamedException("DataContext", "The number of parameter names and values do not match.");
                }

                set_procedure_pam(statement, dquerycolumns, parameters);

                return statement.ExecuteQuery();

            } catch (Exception e) {
                // Every failure in this method, the count mismatch included, leaves as a
                // DataContext NamedException with the full formatted text of the cause.
                throw new NamedException("DataContext", ErrorFormatter.GetFullString(e));

            }
        }

        /// <summary>
        /// Called when the pool takes its connection back; the MySQL session stays open for the
        /// next use (that is what the pool keeps), so there is nothing to reset, as in 002's
        /// scripted and SQL data accesses.
        /// </summary>
        public void Reset() {
        }

        /// <summary>
        /// Opens a separate session from the current settings and always closes it. m_conn is never
        /// touched, so this works whether or not Connect has been called.
        /// </summary>
        public void TestConnection() {
            ServerConnection conn = null;

            try {
                conn = make_connection(this);
                conn.Connect();
            } finally {
                if (conn != null)
                    conn.Close();
            }
        }

        public void Connect() {
            // Calling Connect twice without Disconnect throws instead of replacing the open
            // session.
            if (m_conn != null) {
                throw new NamedException("DataContext", "The connection is already open.");
            }

            ServerConnection conn = null;
            try {
                conn = make_connection(this);
                conn.Connect();
                // m_conn is assigned only after Connect succeeds, so the finally block closes the
                // new session whenever that assignment never happened. Only NamedException is
                // rewrapped; other exceptions pass through unchanged after the session is closed.
                m_conn = conn;
            } catch (NamedException sqle) {
                throw new NamedException("DataContext", ErrorFormatter.GetFullString(sqle));
            } finally {
                if (conn != null && m_conn != conn)
                    conn.Close();
            }
        }
        public void Disconnect() {
            if (m_conn != null) {
                m_conn.Close();
            }
            // m_conn is cleared even when it was already null, so repeated Disconnect calls do
            // nothing further and Connect can run again afterwards.
            m_conn = null;
        }

        /// <summary>
        /// Always returns null: there is no next data access in a chain.
        /// </summary>
        public ada.IDataAccess GetNext() {
            ada.IDataAccess expr = null;
            return expr;
        }

        //===============================================================
        //IBatchOperationMgr_methods


        public void AddBatch(ada.SqlParser parser) {
            // Queues the statement with no arguments, which still counts as one batch entry in the
            // flat result.
            this.AddBatch(parser, null);
        }

        /// <summary>
        /// Adds one argument set for the parsed statement. The set joins the most recent entry when
        /// that entry's SQL matches; otherwise a new entry is started.
        /// </summary>
        public void AddBatch(ada.SqlParser parser, ada.QueryParameterCollection parameters) {
            if (_stmtBundle == null) {
                _stmtBundle = new System.Collections.Generic.List<BatchExecution>();
            }
            BatchExecution theStatement;
            // Only the most recent entry can be reused, so adding statements A, A, B, A in that
            // order makes three entries holding 2, 1 and 1 argument sets.
            if (_stmtBundle.Count > 0) {
                theStatement = _stmtBundle[_stmtBundle.Count - 1];
            } else {
                theStatement = null;
            }
            ada.SqlParser theParser = (theStatement == null) ? null : theStatement.GetBindParser();
            // Original SQL texts are compared ignoring case. On a mismatch, the statement is
            // rebuilt with ? as the parameter marker and wrapped in a new command bound to the
            // current m_conn.
            if (theParser == null ||
            !Utilities.EqualsIgnoreCase(theParser.GetOriginal(), parser.GetOriginal())) {
                //append new statement
                ada.SqlBuilder builder = ada.SqlBuilder.CreateBuilder("MySQL");
                ada.RebuildOptions op = ada.RebuildOptions.MySQL.Clone();
                op.SetParaNamePattern("?");
                builder.SetBuildOptions(op);
                string originalQuery = builder.Build(parser.GetStatement());

                MySqlCommand statement = new MySqlCommand(originalQuery,
                    1,
                    m_conn);
                theStatement = new BatchExecution(statement, parser);
                _stmtBundle.Add(theStatement);
            }

            // The arguments are gathered into a new collection, one Add per parameter, and this
            // becomes the call's argument set. A null parameters argument gives an empty set.
            ada.QueryParameterCollection queryparams = new ada.QueryParameterCollection();

            int size = (parameters == null) ? 0 : parameters.Size();

            for (int i = 0; i < size; ++i) {
                queryparams.Add(parameters.Get(i));
            }
            theStatement.AddArgument(queryparams);
            // Counts calls, not distinct statements; this total sizes ExecuteBatch's result array.
            _totalStatCount++;
        }
        /// <summary>
        /// Drops every queued entry and resets the count. The list object itself is kept and reused
        /// by later AddBatch calls.
        /// </summary>
        public void ClearBatch() {
            if (_stmtBundle != null) {
                _stmtBundle.Clear();
            }
            _totalStatCount = 0;
        }

        public int[] ExecuteBatch() {
            // When nothing was ever queued, an empty array is returned without contacting the
            // server. After ClearBatch the list exists but is empty, and the loops below return
            // the same empty result.
            if (_stmtBundle == null) {
                return new int[0];
            }
            // First every entry is prepared and run with all of its argument sets, then the row
            // counts are collected. The entries stay queued afterwards, so only ClearBatch removes
            // them.
            foreach (BatchExecution bundle in _stmtBundle) {
                MySqlCommand stmt = bundle.GetStatement();
                stmt.PrepareBatch();
                stmt.AddBatch(bundle);
            }
            int total = 0;
            // Results are flattened in queue order. With entries holding 2, 1 and 1 argument sets,
            // slots 0 and 1 come from the first entry, slot 2 from the second and slot 3 from the
            // third; total tracks where each entry starts.
            int[] results = new int[_totalStatCount];
            for (int i = 0; i < _stmtBundle.Count; ++i) {
                BatchExecution bundle = _stmtBundle[i];
                for (int j = 0; j < bundle.GetNumArgument(); ++j) {
                    results[total + j] = bundle.GetAffectedRows(j);
                }
                total += bundle.GetNumArgument();
            }
            return results;
        }

        public int GetBatchAffectedRows(int pos) {
            // Maps a flat position back to its entry by subtracting each entry's argument count in
            // turn. With counts 2, 1 and 1, position 3 becomes 1 after the first entry and 0 after
            // the second, then reads argument 0 of the third; positions outside 0 to total minus
            // one return 0.
            if (pos > -1 && pos < _totalStatCount) {
                int index = 0;
                while (index < _stmtBundle.Count) {
                    if (pos >= _stmtBundle[index].GetNumArgument()) {
                        pos = pos - _stmtBundle[index].GetNumArgument();
                        index++;
                        continue;
                    } else {
                        return _stmtBundle[index].GetAffectedRows(pos);
                    }
                }
            }
            return 0;
        }

        public Exception GetBatchError(int pos) {
            // Uses the same position mapping as GetBatchAffectedRows but returns the error
            // recorded for that argument set, or null when the position is out of range.
            if (pos > -1 && pos < _totalStatCount) {
                int index = 0;
                while (index < _stmtBundle.Count) {
                    if (pos >= _stmtBundle[index].GetNumArgument()) {
                        pos = pos - _stmtBundle[index].GetNumArgument();
                        index++;
                        continue;
                    } else {
                        return _stmtBundle[index].GetError(pos);
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Reports the total number of queued argument sets, not the number of distinct statements.
        /// </summary>
        public int GetBatchCount() {
            return _totalStatCount;
        }

        //===============================================================
        // functions for ada.IDataAccess

        private global::Asn1Codec.ApiServerConnectionBase GetConnection() {
            // Returns the settings object from SetConnection, which is null until that method has
            // been called; make_connection depends on it.
            return m_default_EvdeFen_Sql_IDataConnection;
        }

        private string[] list_database_names() {
            if (m_conn == null) throw new NamedException("DataContext", "The connection is not open.");

            // Collects each database name from the first column of the result, in the server's
            // order.
            MySqlCommand stmt = new MySqlCommand("SHOW DATABASES", 1, m_conn);
            try {
                MySqlResultSet rs = stmt.ExecuteQuery();

                List<string> names = new List<string>();

                while (rs.Next()) {
                    string catalog = (string)rs.GetValue(0, 16);
                    names.Add(catalog);
                }
                return names.ToArray();

            } catch (Exception e) {
                throw new NamedException("DataContext", ErrorFormatter.GetFullString(e));
            }
        }

        /// <summary>
        /// Prepares a value for use inside a single-quoted SQL literal by doubling backslashes and
        /// single quotes, so the text it's a\b becomes it''s a\\b. A null value stays null.
        /// </summary>
        private static string EscapeLiteral(string value) {
            if (value == null) return null;
            return value.Replace("\\", "\\\\").Replace("'", "''");
        }

        private ada.IResultSet GetStatementResult(int cf_native, global::Asn1Codec.ColumnInfoCollection insert, ada.QueryParameterCollection parameters) {
            // Talks to the server directly. It writes an execute packet for the given index and
            // parameters, encoded with the session's client encoding, then wraps it as a protocol
            // packet and sends it over the session's network connection.
            CharsetMap settings = m_conn.GetCapabilities();
            NetworkConnection network = settings.GetConnection();

            PacketWriterBase tf = new PacketWriter();
            ProtocolHelper.WriteStatementExecute(tf, cf_native, parameters, settings.GetClientEncoding());
            byte[] query = ProtocolHelper.BuildPacket(tf.ToArray(), 0);

            PacketQueue response = network.Send(query, true);

            // A null reply from Send is raised as a Statement error.
            if (response == null) {
                throw new NamedException("Statement", "No expected response packet from server.");
            }
            byte[] fieldcountarray = response.Read(true);

            // The status is read from the first reply packet, following the MySQL protocol. 0 is
            // an OK packet with row and column counts, 255 is an error packet whose description is
            // thrown, and any other status makes this method return null.
            int field_count = ProtocolHelper.ReadPacketStatus(fieldcountarray);
            if (field_count == 0) {
                ResultSetInfo help = ProtocolHelper.ReadOkPacket(new ByteArrayReader(fieldcountarray), settings.GetBufferSize(), settings.GetResultEncoding());
                // When the OK packet reports more than zero columns, that count is passed as text
                // in the third StaticResultSet argument, together with the insert columns.
                // Otherwise only the row count is kept.
                if (help.GetColumnCount() > 0) {
                    return new StaticResultSet(help.GetRowCount(), insert, help.GetColumnCount().ToString());
                }
                else {
                    return new StaticResultSet(help.GetRowCount());
                }
            } else if (field_count == 255) {
                ColumnDescriptor errorcode = ProtocolHelper.ReadErrorPacket(new ByteArrayReader(fieldcountarray), settings.GetBufferSize(), settings.GetResultEncoding());
                throw new NamedException("Statement", errorcode.Describe());
            }

            return null;

        }

        /// <summary>
        /// Binds query parameters by name. Parameters with direction 1 are registered as output
        /// parameters; all others are sent as text, with a protocol type chosen from their DbType.
        /// </summary>
        private void insert_parameter(MySqlCommand statement, ada.QueryParameterCollection parameters) {
            if (parameters != null) {

                foreach (ada.QueryParameter parameter in parameters) {
                    if (parameter.GetDirection() == 1) {
                        statement.setOutputParameter(parameter.GetName());
                    } else {
                        string valuestr = parameter.GetValueAsString();

                        // STRING is the default type. A null value keeps that type without its
                        // DbType being checked, so nulls are always sent as strings.
                        int type = FIELD_TYPE_STRING;

                        if (valuestr != null) {
                            switch (parameter.GetDataType()) {
                                case (int)System.Data.DbType.Boolean:
                                    type = FIELD_TYPE_BIT;
                                    break;
                                case (int)System.Data.DbType.Byte:
                                    type = FIELD_TYPE_TINY;
                                    break;
                                case (int)System.Data.DbType.Int16:
                                    type = FIELD_TYPE_SHORT;
                                    break;
                                case (int)System.Data.DbType.Int32:
                                    type = FIELD_TYPE_LONG;
                                    break;
                                case (int)System.Data.DbType.Int64:
                                    type = FIELD_TYPE_LONGLONG;
                                    break;
                                case (int)System.Data.DbType.DateTime:
                                    // DateTime values keep the STRING type, but their text is
                                    // reparsed and normalized to the yyyy-MM-dd HH:mm:ss form.
                                    valuestr = DateValue.Parse(valuestr).Format("yyyy-MM-dd HH:mm:ss");
                                    break;
                                case (int)System.Data.DbType.Binary:
                                    type = FIELD_TYPE_BLOB;
                                    // Binary values are sent as a hex literal, so the text 0A1B
                                    // becomes X'0A1B'. The value text must therefore already
                                    // consist of hex digits.
                                    valuestr = "X'" + valuestr + "'";
                                    break;
                                default:
                                    break;
                            }
                        }
                        statement.SetParameter(parameter.GetName(), type, valuestr);
                    }
                }
            }
        }


        /// <summary>
        /// Binds stored-procedure arguments by matching each declared parameter name to a supplied
        /// name, ignoring case. When a declared name has no supplied match, the argument at the
        /// same position is used.
        /// </summary>
        private void set_procedure_pam(MySqlCommand statement, TypedList<ProcedureParameter> columns, ada.QueryParameterCollection parameters) {
            if (parameters != null) {
                int pcount = (columns == null) ? 0 : columns.GetCount();
                // Maps each supplied name, uppercased, to its position. Only the first pcount
                // supplied parameters are read, which after ExecuteQuery's count check is all of
                // them, and a repeated name keeps its last position.
                Dictionary<string, int> pmap = new Dictionary<string, int>();
                for (int i = 0; i < pcount; ++i) {
                    string nameValue = parameters.Get(i).GetName();
                    pmap[nameValue.ToUpper()] = i;
                }

                for (int i = 0; i < pcount; ++i) {
                    ProcedureParameter dquerycolumn = columns.PeekAt(i);
                    // Declared OUT parameters are registered by name and use up no supplied value.
                    // Parameters with any other direction take one.
                    if (dquerycolumn.GetNativeType() == (int)System.Data.ParameterDirection.Output) {
                        statement.setOutputParameter(dquerycolumn.GetName());
                    } else {
                        string nameValue = dquerycolumn.GetName();
                        int index = i;
                        // For example, declared P_ID, P_NAME with supplied p_name, p_id gives P_ID
                        // the value at supplied index 1 and P_NAME the value at index 0.
                        if (pmap != null && pmap.ContainsKey(nameValue.ToUpper())) {
                            index = pmap[nameValue.ToUpper()];
                        }

                        ada.QueryParameter dqp = parameters.Get(index);

                        string value = dqp.GetValueAsString();
                        int type = FIELD_TYPE_STRING;
                        if (value != null) {
                            // The bind type comes from the procedure's declared type name, not
                            // from the supplied DbType. BOOLEAN is sent as BIT, and DATETIME text
                            // is normalized to yyyy-MM-dd HH:mm:ss.
                            string dataSourceTypeName = dquerycolumn.GetTypeName();
                            if (StringUtil.EqualsIgnoreCase(dataSourceTypeName, "BOOLEAN")) {
                                type = FIELD_TYPE_BIT;
                            } else if (StringUtil.EqualsIgnoreCase(dataSourceTypeName, "DATETIME")) {
                                value = DateValue.Parse(value).Format("yyyy-MM-dd HH:mm:ss");
                            }
                        }
                        statement.SetParameter(dquerycolumn.GetName(), type, value);
                    }
                }
            }
        }

        #region conn_functions



        private static ServerConnection make_connection(MySqlDataAccess dest) {
            global::Asn1Codec.ApiServerConnectionBase conn = dest.GetConnection();

            string server = conn.GetConnectionProperty("server");

            if (Utilities.IsNullOrEmpty(server)) {
                server = conn.GetConnectionProperty("host");
            }
            if (Utilities.IsNullOrEmpty(server)) {
                server = "127.0.0.1";
            }

            int port = conn.GetConnectionInt("port", 3306);

            string database = conn.GetConnectionProperty("database");
            string username = conn.GetConnectionProperty("user");
            string password = conn.GetConnectionProperty("password");

            ServerConnection connection = new ServerConnection(conn, server, port, database, username, password);

            //set_option
            foreach (string name in conn.ListConnectionPropertyNames()) {
                // Every property is then handed to ApplyOption by name, including the ones already
                // read above.
                connection.ApplyOption(name, conn.GetConnectionProperty(name));
            }

            return connection;
        }
        #endregion

        /// <summary>
        /// Finds the database and procedure name in call text such as {CALL shop.add_order(?)} or
        /// CALL add_order(?). An opening brace and the CALL keyword are each skipped when present,
        /// and then the qualified name is parsed.
        /// </summary>
        private ada.SqlTable get_procedure_name(string sql) {
            ada.SqlTokenizer tokenizer = new ada.SqlTokenizer(sql);
            ada.SqlToken token = tokenizer.LookaheadToken2();
            if (token.Equals("{")) {
                tokenizer.NextToken();
                token = tokenizer.LookaheadToken2();
            }
            if (token.Equals("CALL")) {
                tokenizer.NextToken(); // CALL
            }

            string schema, table;

            string[] id = ExpressionChecker.ParseQualifiedName(tokenizer);

            // The second name part is taken as the database, or the first part when the second is
            // null, and the third part is the procedure name. With no database given, the
            // session's current database is used, so m_conn must be open.
            schema = (id[1] != null) ? id[1] : id[0];
            table = id[2];

            if (schema == null) {
                schema = m_conn.GetDatabase();
            }
            return new ada.SqlTable(schema, null, table);
        }


    }
}
