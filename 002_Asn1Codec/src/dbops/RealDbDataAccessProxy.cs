/*
 * Wraps one database access object behind the EvdeFen.Sql data-access interfaces and picks that
 * object from the provider name found among a connection's properties. SetConnection must run
 * first. It disconnects any previous inner object, reads every property, and chooses the
 * provider-specific implementation together with whether that provider reports catalogs and
 * schemas. It then hands the chosen object a reduced property table through a
 * RealDbDataConnection. Most other calls check that an inner object exists and forward to it;
 * metadata calls fill in a default owner as schema for Oracle and DB2, and blank out catalog or
 * schema names the provider does not support. RESET statements reach the database only for some
 * providers; for the rest they yield an update result built with 0.
 */
namespace dbops {
    using Asn1Codec;
    using EvdeFen.Sql;
    using MelmeTro;
    using System;

    /// <summary>
    /// Implements both interfaces by delegation. Until SetConnection has run the inner object is
    /// null, so the Validate-guarded methods throw MIRORELException, GetAutoCommit returns false,
    /// GetParent and GetDbOption return null, and SetParent does nothing.
    /// </summary>
    public class RealDbDataAccessProxy : EvdeFen.Sql.IDataAccess, EvdeFen.Sql.IDataNode {
        /// <summary>
        /// Default schema for metadata lookups when the caller passes none. It is set only for
        /// Oracle and DB2 and cleared on every SetConnection, so it never carries over from an
        /// earlier provider.
        /// </summary>
        private string ownerUserName;
        /// <summary>
        /// When false, GetCatalogs returns an empty array and the Filter methods replace each
        /// catalog name with null.
        /// </summary>
        private bool supportCatalog;
        /// <summary>
        /// When false, GetSchemas returns an empty array and the Filter methods replace each schema
        /// name with null.
        /// </summary>
        private bool supportSchema;
        /// <summary>
        /// Holder whose dataAccess member is the current inner implementation; the holder lives as
        /// long as the proxy and only its member is swapped by SetConnection.
        /// </summary>
        private execmodel.SourcePath.DataAccessHolder expression = new execmodel.SourcePath.DataAccessHolder();

        public RealDbDataAccessProxy() {
            // Starts with no inner object, so Validate fails until SetConnection assigns one.
            this.expression.dataAccess = null;
        }

        public void SetConnection(EvdeFen.Sql.IDataConnection connection) {
            // A previous inner object is disconnected before it is replaced, and any error from
            // that is swallowed so the switch to the new connection goes on.
            if (this.expression.dataAccess != null) {
                try {
                    this.expression.dataAccess.Disconnect();
                } catch (Exception) {
                }
            }

            string providerName = null;
            string schema = null;
            string connectionString = null;
            // Every property is copied under a normalized key for the owner-name lookups. The
            // three values the provider choice needs are captured by case-insensitive name, and if
            // two names differ only in case the later one wins for these locals.
            TypedHashtable<string, string> properties = new TypedHashtable<string, string>();
            TypedEnumerator<string> names = connection.ListConnectionPropertyNames().GetTypedEnumerator();
            // The finally block disposes the enumerator even when reading a property throws.
            try {
                while (names.MoveNext()) {
                    string name = names.Current;
                    string value = connection.GetConnectionProperty(name);
                    properties.Put(StringUtil.NormalizeKey(name), value);
                    if (StringUtil.EqualsIgnoreCase(name, "providername")) {
                        providerName = value;
                    } else if (StringUtil.EqualsIgnoreCase(name, "schema")) {
                        schema = value;
                    } else if (StringUtil.EqualsIgnoreCase(name, "connectionstring")) {
                        connectionString = value;
                    }
                }
            } finally {
                if (names != null) {
                    ((IDisposable) names).Dispose();
                }
            }

            // Only the settings copied into this table below reach the inner object; the full
            // property table read above stays in this method.
            ObjectHashtable accessProperties = new ObjectHashtable();

            // Cleared first so a provider without an owner rule does not inherit the previous
            // connection's owner.
            this.ownerUserName = null;
            // Providers are tried in this order, and the first match decides both the
            // implementation and the catalog/schema flags. For example, an Oracle provider gives
            // catalog false and schema true, so table lists keep schema names but lose catalog
            // names.
            if (SQLServerDataAccess.ProviderEquals(providerName)) {
                this.supportCatalog = true;
                this.supportSchema = true;
                this.expression.dataAccess = new SQLServerDataAccess();
            } else if (OracleDataAccess.ProviderEquals(providerName)) {
                this.supportCatalog = false;
                this.supportSchema = true;
                // Oracle works out its default owner from the schema property, the user properties
                // and the connection string before the inner object is created.
                this.ownerUserName = this.GetOracleOwnerName(connectionString, properties, schema);
                this.expression.dataAccess = new OracleDataAccess();
            } else if (SQLiteDataAccess.ProviderEquals(providerName)) {
                this.supportCatalog = false;
                this.supportSchema = false;
                this.expression.dataAccess = new SQLiteDataAccess();
            } else if (MySQLDataAccess.ProviderEquals(providerName)) {
                this.supportCatalog = false;
                this.supportSchema = true;
                this.expression.dataAccess = new MySQLDataAccess();
            } else if (PostGreSQLDataAccess.ProviderEquals(providerName)) {
                this.supportCatalog = true;
                this.supportSchema = true;
                this.expression.dataAccess = new PostGreSQLDataAccess();
            } else if (DB2DataAccess.ProviderEquals(providerName)) {
                this.supportCatalog = false;
                this.supportSchema = true;
                this.ownerUserName = this.GetDb2OwnerName(connectionString, properties, schema);
                this.expression.dataAccess = new DB2DataAccess();
            } else if (CommunitySqliteDataAccess.ProviderEquals(providerName)) {
                this.supportCatalog = false;
                this.supportSchema = false;
                this.expression.dataAccess = new CommunitySqliteDataAccess();
            } else if (RedShiftDataAccess.ProviderEquals(providerName)) {
                this.supportCatalog = true;
                this.supportSchema = true;
                this.expression.dataAccess = new RedShiftDataAccess();
            } else if (providerName != null && providerName.StartsWith("System.Data.CData.")) {
                this.supportCatalog = true;
                this.supportSchema = true;
                this.expression.dataAccess = new EVDEFENDriverDataAccess();
            } else {
                this.supportCatalog = true;
                this.supportSchema = true;
                this.expression.dataAccess = new GenericDataAccess(providerName);
            }

            // Each setting is copied only when it has a value, so absent settings leave no key in
            // the table.
            RealDbDataAccessProxy.SetPropertyIfExist(accessProperties, "convertdatetimetogmt", connection.GetConnectionProperty("convertdatetimetogmt"));
            RealDbDataAccessProxy.SetPropertyIfExist(accessProperties, "DateTimeStringFormat", connection.GetConnectionProperty("DateTimeStringFormat"));
            RealDbDataAccessProxy.SetPropertyIfExist(accessProperties, "BooleanAsBit", connection.GetConnectionProperty("BooleanAsBit"));
            // The pass-through setting is read under the name from ConnectionOptions4 but stored
            // under QueryPassthrough.
            RealDbDataAccessProxy.SetPropertyIfExist(accessProperties, "QueryPassthrough", connection.GetConnectionProperty(ConnectionOptions4.QueryPassthroughSetting));
            RealDbDataAccessProxy.SetPropertyIfExist(accessProperties, "ignoretypeerrors", connection.GetConnectionProperty("ignoretypeerrors"));
            // Provider name and connection string come from the values captured during the loop,
            // not from a second lookup.
            RealDbDataAccessProxy.SetPropertyIfExist(accessProperties, "providername", providerName);
            RealDbDataAccessProxy.SetPropertyIfExist(accessProperties, "connectionstring", connectionString);
            RealDbDataAccessProxy.SetPropertyIfExist(accessProperties, "commandtimeout", connection.GetConnectionProperty("commandtimeout"));
            // The new inner object gets a fresh RealDbDataConnection over these settings, along
            // with the outer connection's logger.
            this.expression.dataAccess.SetConnection(new RealDbDataConnection(accessProperties, connection.GetLogger()));
        }

        public void SetParent(EvdeFen.Sql.IDataNode parent) {
            // Does nothing before SetConnection instead of throwing like the Validate-guarded
            // methods.
            if ((this.expression.dataAccess is EvdeFen.Sql.IDataAccess)) {
                this.expression.dataAccess.SetParent(parent);
            }
        }

        public EvdeFen.Sql.IDataNode GetParent() {
            return (!((object) this.expression.dataAccess is EvdeFen.Sql.IDataAccess) ? null : this.expression.dataAccess.GetParent());
        }

        public EvdeFen.Sql.DbOption GetDbOption() {
            return !((object) this.expression.dataAccess is EvdeFen.Sql.IDataAccess) ? null : this.expression.dataAccess.GetDbOption();
        }

        public bool GetAutoCommit() {
            // Returns false when there is no inner object, instead of throwing.
            return this.expression.dataAccess != null && this.expression.dataAccess.GetAutoCommit();
        }

        public void SetAutoCommit(bool commitOption) {
            this.Validate();
            this.expression.dataAccess.SetAutoCommit(commitOption);
        }

        public IndexInfo[] GetIndexes(string catalog, string schema, string table) {
            this.Validate();
            // A null schema is replaced by the Oracle or DB2 owner, while an explicit schema, even
            // an empty one, passes unchanged. Index results are returned as the inner object gives
            // them, with no catalog/schema filtering.
            if (schema == null && this.ownerUserName != null) {
                schema = this.ownerUserName;
            }

            return this.expression.dataAccess.GetIndexes(catalog, schema, table);
        }

        public void BeginTransaction() {
            this.Validate();
            this.expression.dataAccess.BeginTransaction();
        }

        public void CommitTransaction() {
            this.Validate();
            this.expression.dataAccess.CommitTransaction();
        }

        public void RollbackTransaction() {
            this.Validate();
            this.expression.dataAccess.RollbackTransaction();
        }

        public int GetIsolationLevel() {
            this.Validate();
            return this.expression.dataAccess.GetIsolationLevel();
        }

        public void SetIsolationLevel(int level) {
            this.Validate();
            this.expression.dataAccess.SetIsolationLevel(level);
        }

        /// <summary>
        /// Changes nothing on the inner object or in this proxy's fields.
        /// </summary>
        public void Reset() {
        }

        public string[] GetCatalogs() {
            this.Validate();
            // Providers without catalogs get an empty array without a call to the inner object.
            return !this.supportCatalog ? new string[0] : this.expression.dataAccess.GetCatalogs();
        }

        public EvdeFen.Sql.SchemaInfo[] GetSchemas(string catalog) {
            this.Validate();
            // Providers without schemas get an empty array without a call to the inner object.
            return !this.supportSchema ? new EvdeFen.Sql.SchemaInfo[0] : this.expression.dataAccess.GetSchemas(catalog);
        }

        public EvdeFen.Sql.TableInfo[] GetTables(string catalog, string schema, string table) {
            this.Validate();
            // Same owner default as GetIndexes: for Oracle with no schema given, the owner name
            // becomes the schema filter.
            if (schema == null && this.ownerUserName != null) {
                schema = this.ownerUserName;
            }

            // The inner result is filtered by this provider's flags; for SQLite, for example, both
            // catalog and schema names come back null.
            return this.FilterTables(this.expression.dataAccess.GetTables(catalog, schema, table), this.supportCatalog, this.supportSchema);
        }

        public EvdeFen.Sql.TableInfo[] GetViews(string catalog, string schema, string view) {
            this.Validate();
            if (schema == null && this.ownerUserName != null) {
                schema = this.ownerUserName;
            }

            // Views share the table filter, so they get the same catalog/schema blanking.
            return this.FilterTables(this.expression.dataAccess.GetViews(catalog, schema, view), this.supportCatalog, this.supportSchema);
        }

        public EvdeFen.Sql.ColumnInfo[] GetColumns(string catalog, string schema, string table) {
            this.Validate();
            if (schema == null && this.ownerUserName != null) {
                schema = this.ownerUserName;
            }

            // Column rows are filtered the same way, and only their catalog and schema names can
            // change.
            return this.FilterColumns(this.expression.dataAccess.GetColumns(catalog, schema, table), this.supportCatalog, this.supportSchema);
        }

        public EvdeFen.Sql.SpInfo[] GetProcedures(string catalog, string schema, string procedure) {
            this.Validate();
            if (schema == null && this.ownerUserName != null) {
                schema = this.ownerUserName;
            }

            // Procedures use the same owner default and are filtered by FilterProcedures.
            return this.FilterProcedures(this.expression.dataAccess.GetProcedures(catalog, schema, procedure), this.supportCatalog, this.supportSchema);
        }

        public EvdeFen.Sql.SpParameterInfo[] GetProcedureParameters(string catalog, string schema, string procedure) {
            this.Validate();
            if (schema == null && this.ownerUserName != null) {
                schema = this.ownerUserName;
            }

            // Procedure parameters follow the same owner default and filtering rule as procedures.
            return this.FilterProcedureParameters(this.expression.dataAccess.GetProcedureParameters(catalog, schema, procedure), this.supportCatalog, this.supportSchema);
        }

        public EvdeFen.Sql.IResultSet PrepareQuery(EvdeFen.Sql.SQLQuery sqlQuery) {
            this.Validate();
            return this.expression.dataAccess.PrepareQuery(sqlQuery);
        }

        public EvdeFen.Sql.IResultSet ExecuteQuery(EvdeFen.Sql.SQLQuery sqlQuery, EvdeFen.Sql.QueryParameterCollection commandParameters, int behavior) {
            this.Validate();
            // A RESET statement is forwarded only when PassesResetThrough allows it. Otherwise a
            // RealDbUpdateResultSet built with 0 is returned and the inner object never sees the
            // statement. Other statement types are always forwarded. The statement type is read
            // first, so sqlQuery and its query must not be null.
            return (((sqlQuery.GetQuery().GetStatementType() != EvdeFen.Sql.StatementType.RESET) || this.PassesResetThrough()) ? this.expression.dataAccess.ExecuteQuery(sqlQuery, commandParameters, behavior) : new RealDbUpdateResultSet(0));
        }

        public void TestConnection() {
            this.Validate();
            this.expression.dataAccess.TestConnection();
        }

        public void Connect() {
            this.Validate();
            // Acts on the current inner object only; SetConnection disconnects a previous one
            // itself.
            this.expression.dataAccess.Connect();
        }

        public void Disconnect() {
            this.Validate();
            this.expression.dataAccess.Disconnect();
        }

        public EvdeFen.Sql.IDataAccess GetNext() {
            this.Validate();
            return this.expression.dataAccess.GetNext();
        }

        private void Validate() {
            // The type test also fails for null, so this throws both before SetConnection and
            // whenever the holder contains no IDataAccess.
            if (!(this.expression.dataAccess is EvdeFen.Sql.IDataAccess)) {
                throw new MIRORELException("RealDbDataAccessProxy", "Unknown DataAccess type.");
            }
        }

        /// <summary>
        /// Rebuilds each entry in place, keeping the catalog name only when withCatalog is set and
        /// the schema name only when withSchema is set; every other field is copied. When both
        /// flags are true, or rc is null, the array is returned untouched. The array from the inner
        /// object is itself modified and returned.
        /// </summary>
        private EvdeFen.Sql.TableInfo[] FilterTables(EvdeFen.Sql.TableInfo[] rc, bool withCatalog, bool withSchema) {
            if ((rc != null) && !(withCatalog && withSchema)) {
                for (int i = 0; i < rc.Length; i++) {
                    object oObj3 = rc[i];
                    rc[i] = new EvdeFen.Sql.TableInfo(withCatalog ? ((EvdeFen.Sql.TableInfo) oObj3).GetCatalogName() : null, withSchema ? ((EvdeFen.Sql.TableInfo) oObj3).GetSchemaName() : null, ((EvdeFen.Sql.TableInfo) oObj3).GetTableName(), ((EvdeFen.Sql.TableInfo) oObj3).GetTableType(), ((EvdeFen.Sql.TableInfo) oObj3).GetProperties(), ((EvdeFen.Sql.TableInfo) oObj3).GetRemark(), ((EvdeFen.Sql.TableInfo) oObj3).GetIsHidden(), ((EvdeFen.Sql.TableInfo) oObj3).GetExtraInfo());
                }
            }

            return rc;
        }

        /// <summary>
        /// Same in-place rebuild as FilterTables, applied to procedure entries.
        /// </summary>
        private EvdeFen.Sql.SpInfo[] FilterProcedures(EvdeFen.Sql.SpInfo[] rc, bool withCatalog, bool withSchema) {
            if ((rc != null) && !(withCatalog && withSchema)) {
                for (int i = 0; i < rc.Length; i++) {
                    object rec_object = rc[i];
                    rc[i] = new EvdeFen.Sql.SpInfo(withCatalog ? ((EvdeFen.Sql.SpInfo) rec_object).GetCatalogName() : null, withSchema ? ((EvdeFen.Sql.SpInfo) rec_object).GetSchemaName() : null, ((EvdeFen.Sql.SpInfo) rec_object).GetProcedureName(), ((EvdeFen.Sql.SpInfo) rec_object).GetProcedureType(), ((EvdeFen.Sql.SpInfo) rec_object).GetDescription(), ((EvdeFen.Sql.SpInfo) rec_object).GetExtraInfo());
                }
            }

            return rc;
        }

        /// <summary>
        /// Same rule for columns: ordinal, id, names, aliases, type details and flags are copied,
        /// and only catalog and schema may be dropped.
        /// </summary>
        private EvdeFen.Sql.ColumnInfo[] FilterColumns(EvdeFen.Sql.ColumnInfo[] rc, bool withCatalog, bool withSchema) {
            if ((rc != null) && !(withCatalog && withSchema)) {
                for (int i = 0; i < rc.Length; i++) {
                    object rec_object = rc[i];
                    rc[i] = new EvdeFen.Sql.ColumnInfo(((EvdeFen.Sql.ColumnInfo) rec_object).GetOrdinal(), ((EvdeFen.Sql.ColumnInfo) rec_object).GetId(), withCatalog ? ((EvdeFen.Sql.ColumnInfo) rec_object).GetCatalogName() : null, withSchema ? ((EvdeFen.Sql.ColumnInfo) rec_object).GetSchemaName() : null, ((EvdeFen.Sql.ColumnInfo) rec_object).GetTableName(), ((EvdeFen.Sql.ColumnInfo) rec_object).GetTableAlias(), ((EvdeFen.Sql.ColumnInfo) rec_object).GetColumnName(), ((EvdeFen.Sql.ColumnInfo) rec_object).GetColumnAlias(), ((EvdeFen.Sql.ColumnInfo) rec_object).GetDataType(), ((EvdeFen.Sql.ColumnInfo) rec_object).GetBinaryDataType(), ((EvdeFen.Sql.ColumnInfo) rec_object).GetColumnSize(), ((EvdeFen.Sql.ColumnInfo) rec_object).GetPrecision(), ((EvdeFen.Sql.ColumnInfo) rec_object).GetScale(), ((EvdeFen.Sql.ColumnInfo) rec_object).GetDataTypeName(), ((EvdeFen.Sql.ColumnInfo) rec_object).GetIsDbGenerated(), ((EvdeFen.Sql.ColumnInfo) rec_object).GetIsOwnedByDB(), ((EvdeFen.Sql.ColumnInfo) rec_object).GetIsHidden(), ((EvdeFen.Sql.ColumnInfo) rec_object).GetIsNullable(), ((EvdeFen.Sql.ColumnInfo) rec_object).GetIsReadonly(), ((EvdeFen.Sql.ColumnInfo) rec_object).GetIsKey(), ((EvdeFen.Sql.ColumnInfo) rec_object).GetIsAutoIncrement(), ((EvdeFen.Sql.ColumnInfo) rec_object).GetDescription(), ((EvdeFen.Sql.ColumnInfo) rec_object).GetReference(), ((EvdeFen.Sql.ColumnInfo) rec_object).GetExtraInfo());
                }
            }

            return rc;
        }

        /// <summary>
        /// Same rule for procedure parameters, copying ordinal, id, names, parameter type and type
        /// details.
        /// </summary>
        private EvdeFen.Sql.SpParameterInfo[] FilterProcedureParameters(EvdeFen.Sql.SpParameterInfo[] rc, bool withCatalog, bool withSchema) {
            if ((rc != null) && !(withCatalog && withSchema)) {
                for (int i = 0; i < rc.Length; i++) {
                    object oObj3 = rc[i];
                    rc[i] = new EvdeFen.Sql.SpParameterInfo(((EvdeFen.Sql.SpParameterInfo) oObj3).GetOrdinal(), ((EvdeFen.Sql.SpParameterInfo) oObj3).GetId(), withCatalog ? ((EvdeFen.Sql.SpParameterInfo) oObj3).GetCatalogName() : null, withSchema ? ((EvdeFen.Sql.SpParameterInfo) oObj3).GetSchemaName() : null, ((EvdeFen.Sql.SpParameterInfo) oObj3).GetProcedureName(), ((EvdeFen.Sql.SpParameterInfo) oObj3).GetParameterName(), ((EvdeFen.Sql.SpParameterInfo) oObj3).GetParamType(), ((EvdeFen.Sql.SpParameterInfo) oObj3).GetDataType(), ((EvdeFen.Sql.SpParameterInfo) oObj3).GetColumnSize(), ((EvdeFen.Sql.SpParameterInfo) oObj3).GetPrecision(), ((EvdeFen.Sql.SpParameterInfo) oObj3).GetScale(), ((EvdeFen.Sql.SpParameterInfo) oObj3).GetIsNullable(), ((EvdeFen.Sql.SpParameterInfo) oObj3).GetDataTypeName(), ((EvdeFen.Sql.SpParameterInfo) oObj3).GetDescription(), ((EvdeFen.Sql.SpParameterInfo) oObj3).GetExtraInfo());
                }
            }

            return rc;
        }

        /// <summary>
        /// Precedence for the owner is: the explicit schema, then a "user" property, then "userid".
        /// A user found inside the connection string overrides all of these, and the last matching
        /// key wins. Parse failures are rethrown as MIRORELException.
        /// </summary>
        private string GetDb2OwnerName(string vuser, TypedHashtable<string, string> prop, string user) {
            if (user == null) {
                if (prop.ContainsKey("user")) {
                    user = prop.Get2("user");
                } else if (prop.ContainsKey("userid")) {
                    user = prop.Get2("userid");
                }
            }

            ArrayListEnumerator keys = StringUtil.GetKeyEnumerator(prop);
            while (keys.HasNext()) {
                string key = (string) keys.Next();
                if (StringUtil.AreEqual(key, "connectionstring")) {
                    try {
                        ObjectHashtable parsed = ParameterBinder.ParseConnectionString(prop.Get2(key));
                        ArrayListEnumerator names = parsed.GetKeyList();
                        while (names.HasNext()) {
                            string name = (string) names.Next();
                            if (StringUtil.EqualsIgnoreCase(name, "user") || StringUtil.EqualsIgnoreCase(name, "userid")) {
                                user = (string) parsed.Get(name);
                            }
                        }
                    } catch (Exception ex) {
                        throw new MIRORELException("DB2DataAccess", StringUtil.GetErrorMessage(ex));
                    }
                }
            }

            // Unquoted names are upper-cased, so schema scott gives SCOTT, while a quoted name is
            // cut down with ByteConverter.Substring and keeps its case. A lone quote character or
            // an empty pair of quotes is left as it is.
            if (user != null) {
                if (user.StartsWith("\"") && user.EndsWith("\"")) {
                    if (user.Length > 2) {
                        user = ByteConverter.Substring(user, 1, user.Length - 1);
                    }
                } else {
                    user = user.ToUpper();
                }
            }

            return user;
        }

        /// <summary>
        /// Follows the DB2 rule with Oracle key names. The schema argument wins over a user
        /// property, which wins over user id, and a user or user id found in the connection string
        /// overrides them all, with the last match winning. Parse errors surface as
        /// MIRORELException tagged OracleDataAccess.
        /// </summary>
        private string GetOracleOwnerName(string vuser, TypedHashtable<string, string> prop, string user) {
            if (user == null) {
                if (prop.ContainsKey("user")) {
                    user = prop.Get2("user");
                } else if (prop.ContainsKey("user id")) {
                    user = prop.Get2("user id");
                }
            }

            ArrayListEnumerator keys = StringUtil.GetKeyEnumerator(prop);
            while (keys.HasNext()) {
                string key = (string) keys.Next();
                if (StringUtil.AreEqual(key, "connectionstring")) {
                    try {
                        ObjectHashtable parsed = ParameterBinder.ParseConnectionString(prop.Get2(key));
                        ArrayListEnumerator names = parsed.GetKeyList();
                        while (names.HasNext()) {
                            string name = (string) names.Next();
                            if (StringUtil.EqualsIgnoreCase(name, "user") || StringUtil.EqualsIgnoreCase(name, "user id")) {
                                user = (string) parsed.Get(name);
                            }
                        }
                    } catch (Exception ex) {
                        throw new MIRORELException("OracleDataAccess", StringUtil.GetErrorMessage(ex));
                    }
                }
            }

            // For example, an unquoted scott becomes SCOTT, while a quoted name is not
            // upper-cased.
            if (user != null) {
                if (user.StartsWith("\"") && user.EndsWith("\"")) {
                    if (user.Length > 2) {
                        user = ByteConverter.Substring(user, 1, user.Length - 1);
                    }
                } else {
                    user = user.ToUpper();
                }
            }

            return user;
        }

        private bool PassesResetThrough() {
            // Only these three implementations receive RESET statements; the test uses is, so
            // subclasses of them count too.
            return this.expression.dataAccess is MySQLDataAccess || this.expression.dataAccess is GenericDataAccess || this.expression.dataAccess is EVDEFENDriverDataAccess;
        }

        /// <summary>
        /// The stored key is GetPathPart applied to propname, not propname itself. A null value
        /// removes any entry under that key and a non-null value overwrites it, so the table holds
        /// only settings that were actually present.
        /// </summary>
        private static void SetPropertyIfExist(ObjectHashtable vprop, string propname, string propvalue) {
            string key = MelmeTro.includes.infoModal_rst.GetPathPart(propname, 402, 421);
            if (propvalue == null) {
                if (vprop.ContainsKey(key)) {
                    vprop.RemoveAndReturn(key);
                }
            } else {
                vprop.Put(key, propvalue);
            }
        }
    };
}
