/*
 * Serves a set of virtual "sys_" metadata tables over a provider connection. GetColumns returns
 * the fixed column layout for a named container, and ExecuteQuery reads catalog, schema, table,
 * column and procedure criteria out of a SELECT's WHERE clause, loads rows from the connection and
 * wraps them in a result cursor. Criteria that StringTools.Qp accepts are not passed to the
 * connection; they are kept in schemaPattern, base.x, base.L and procedureFilter, and each row
 * loader filters on them afterwards, so ExecuteQuery must set them before a loader runs. Column
 * layouts are built lazily under one static lock, and the sys_sqlinfo and sys_options rows are
 * built once into static lists from process options. Foreign key rows come from parsing each
 * column's reference text as a SQL expression.
 */
namespace kwo170n {
    using System;
    using System.Data.Common;
    using System.Web.Hosting;
    using System.Runtime.InteropServices;
    /// <summary>
    /// Implements the system tables for a connection to a EvdeFen ADO.NET provider.
    /// </summary>
    internal partial class nwC: nvT, nTS {
        // Column selection modes for the column system tables.
        private const int AllColumns = 1;
        /// <summary>
        /// GetColumnRows treats any mode at or above KeyColumns (2, 3 and 4) as needing key
        /// information and fetches with the connection's yx instead of m, so the numeric order of
        /// these constants matters.
        /// </summary>
        private const int KeyColumns = 2;
        private const int PrimaryKeyColumns = 3;
        private const int ForeignKeyColumns = 4;

        /// <summary>
        /// One static lock guards both the per-instance column layout lists and the static dhj and
        /// dhk row lists, so every instance serializes on it while a layout or capability list is
        /// being built.
        /// </summary>
        private static readonly Object SyncRoot = new Object();
        private static String ForeignKeyNameFormat = "FK_{0}_{1}_REF_{2}_{3}";

        /// <summary>
        /// Raw SchemaName criterion from the most recent ExecuteQuery. The row loaders filter on it
        /// after fetching when StringTools.Qp accepts it, so it carries state from ExecuteQuery
        /// into them.
        /// </summary>
        private String schemaPattern;
        /// <summary>
        /// Set only by SetConnection, and only when the given connection is an nvL; until then it
        /// is null, and the row loaders that call into it cannot run.
        /// </summary>
        private nvL connection;
        /// <summary>
        /// Holds the raw ProcedureName criterion for sys_procedures and sys_procedureparameters;
        /// GetProcedureRows and GetProcedureParameterRows read its F to filter after fetching, as
        /// they do with schemaPattern.
        /// </summary>
        private EdY.SharedText procedureFilter = new EdY.SharedText();

        /// <summary>
        /// Passes null to the base constructor; the connection arrives later through SetConnection.
        /// </summary>
        public nwC() : base(null) {
        }

        /// <summary>
        /// Sets a reference to the Connection instance, so that connection-level metadata
        /// can be queried.
        /// </summary>
        public override void SetConnection(IConnectionInfo conn) {
            // The base always receives conn whatever its type, but only an nvL is kept here; a
            // connection of any other type leaves this field at its previous value, which may be
            // null.
            if (conn is nvL) {
                this.connection = (nvL)conn;
            }
            base.SetConnection(conn);
        }

        /// <summary>
        /// The query argument is not consulted; a new nwi over EST.t is returned on each call.
        /// </summary>
        public njp tF(ESa query) {
            return new nwi(EST.t);
        }

        /// <summary>
        /// Returns whatever SetConnection last stored, which is null until an nvL has been set.
        /// </summary>
        public IConnectionInfo Up() {
            return this.connection;
        }

        /// <summary>
        /// Provides a typed array of columns for a given "sys_" container.
        /// </summary>
        /// <param name="catalog">Optional catalog/database to search for columns or null.</param>
        /// <param name="schema">Optional schema to search for columns or null.</param>
        /// <param name="container">The container type/table name or null.</param>
        /// <returns>Column array for the container, empty when the container is unknown.</returns>
        public override ColumnDescription[] GetColumns(String catalog, String schema, String container) {
            // Containers are matched with exact, case-sensitive String.Equals in this order, and a
            // null container falls through to the empty result. Each layout builder caches its
            // list on its first call, so the catalog, schema and table passed here only shape a
            // layout the first time that container is asked for; later calls return the cached
            // layout whatever arguments they carry.
            if ("sys_catalogs".Equals(container)) {
                return this.GetCatalogColumns().S();
            }
            else if ("sys_schemas".Equals(container)) {
                // The sys_schemas layout takes only the catalog; the schema and the container name
                // are not passed to it.
                return this.GetSchemaColumns(catalog).S();
            }
            else if ("sys_tables".Equals(container)) {
                // Most layout builders get the container name through Http2ConnectionState.T,
                // whereas sys_indexes and sys_options below pass it through ToLower instead.
                return this.GetTablesColumns(catalog, schema, Http2ConnectionState.T<string>(container, 966, 'ϡ')).S();
            }
            else if ("sys_views".Equals(container)) {
                return this.GetViewsColumns(catalog, schema, Http2ConnectionState.T<string>(container, 951, 'ΐ')).S();
            }
            else if ("sys_tablesviews".Equals(container)) {
                return this.GetTablesViewsColumns(catalog, schema, Http2ConnectionState.T<string>(container, 976, 'Ϸ')).S();
            }
            else if ("sys_tablecolumns".Equals(container)) {
                return this.GetTableColumnsColumns(catalog, schema, Http2ConnectionState.T<string>(container, 850, '͵')).S();
            }
            else if ("sys_viewcolumns".Equals(container)) {
                return this.GetViewColumnsColumns(catalog, schema, Http2ConnectionState.T<string>(container, 31, '8')).S();
            }
            else if ("sys_procedures".Equals(container)) {
                return this.GetProceduresColumns(catalog, schema, Http2ConnectionState.T<string>(container, 930, '΅')).S();
            }
            else if ("sys_procedureparameters".Equals(container)) {
                return this.GetProcedureParametersColumns(catalog, schema, Http2ConnectionState.T<string>(container, 654, 'ʩ')).S();
            }
            else if ("sys_keycolumns".Equals(container)) {
                return this.GetKeyColumnsColumns(catalog, schema, Http2ConnectionState.T<string>(container, 711, 'ˠ')).S();
            }
            else if ("sys_connection_props".Equals(container) || "sys_connection_properties".Equals(container)) {
                return this.GetConnectionPropsColumns(catalog, schema, Http2ConnectionState.T<string>(container, 469, 'ǲ')).S();
            }
            else if ("sys_sqlinfo".Equals(container)) {
                return this.GetSqlInfoColumns(catalog, schema, Http2ConnectionState.T<string>(container, 540, 'Ȼ')).S();
            }
            else if ("sys_querystats".Equals(container)) {
                return this.GetQueryStatsColumns(catalog, schema, Http2ConnectionState.T<string>(container, 895, '\u0358')).S();
            }
            else if ("sys_identity".Equals(container)) {
                return this.GetIdentityColumns(catalog, schema, Http2ConnectionState.T<string>(container, 582, 'ɡ')).S();
            }
            else if ("sys_indexes".Equals((string)container)) {
                // The casts to string are no-ops because container is already a String; the name
                // is lower-cased before it reaches the sys_indexes layout builder.
                return this.GetIndexesColumns(catalog, schema, ((string)container).ToLower()).S();
            }
            else if ("sys_options".Equals((string)container)) {
                return this.GetOptionsColumns(catalog, schema, ((string)container).ToLower()).S();
            }
            else {
                // Any other name yields an empty column array rather than an error, so a caller
                // cannot tell an unknown container from one with no columns.
                return new npw(new ColumnDescription[0]).S();
            }
        }

        /// <summary>
        /// Executes a SELECT query against one of the "sys_" containers.
        /// </summary>
        /// <param name="query">Parameterized query object.</param>
        /// <param name="parameters">Optional input parameters or null.</param>
        /// <param name="limit">Optional positive integer LIMIT to user query or 0.</param>
        /// <returns>A recordset for the given query.</returns>
        public override IResultCursor ExecuteQuery(ESa query, StatementParameterList parameters, int limit) {
            // The parsed statement must be an EFX whose a() returns the SELECT; any other
            // statement shape is rejected with a 400 before any criteria are read.
            object statement = query.y();
            if (((EFX)statement).a() == null) {
                throw nvB.K(400, ProviderMessages.f("Only SELECT queries can be executed on metadata tables.", new object[0]));
            }
            // The SELECT is used both as ERE, for its container name E(), and as EFC, for its
            // WHERE clause, table reference and select list.
            ERE select = ((EFX)statement).a();
            EFC criteria = (EFC)select;
            string columnName = null;
            string tableName = null;
            string schemaName = null;
            // The catalog is read as a plain value (useName false), while schema, table and column
            // below are read with useName true and kept as raw patterns in fields that the row
            // loaders consult later.
            string catalogName = this.GetCriteriaValue(criteria, "CatalogName", parameters);
            this.schemaPattern = this.ResolveCriteriaValue(criteria, "SchemaName", parameters, true);
            // base.x and base.L are inherited fields; they hold the table and column patterns from
            // this call until the chosen loader reads them, and a later query overwrites them.
            base.x = this.ResolveCriteriaValue(criteria, "TableName", parameters, true);
            base.L = this.ResolveCriteriaValue(criteria, "ColumnName", parameters, true);
            // The same EF buffer is handed to every Qp call below; nXk.Y reads the value passed on
            // to the connection from it when Qp returns false.
            EF buffer = new EF();
            // When the useName lookup finds no schema criterion, the plain lookup is tried;
            // otherwise the pattern goes through Qp as described below.
            if (this.schemaPattern == null) {
                schemaName = this.GetCriteriaValue(criteria, "SchemaName", parameters);
            }
            else {
                // A value that StringTools.Qp accepts is not passed to the provider (null means all
                // schemas); the row loaders then filter on the stored raw value. Otherwise the
                // buffered value is passed.
                schemaName = StringTools.Qp(this.schemaPattern, buffer) ? null : nXk.Y<object>(buffer, 335, 'Ă');
            }
            if (base.x == null) {
                tableName = this.GetCriteriaValue(criteria, "TableName", parameters);
            }
            else {
                // Same split as for the schema: a table pattern that Qp accepts is sent to the
                // connection as null and filtered later against base.x, otherwise the buffered
                // value is sent.
                tableName = StringTools.Qp(base.x, buffer) ? null : nXk.Y<object>(buffer, 683, '˦');
            }
            if (base.L == null) {
                columnName = this.GetCriteriaValue(criteria, "ColumnName", parameters);
            }
            else {
                // The column criterion follows the same rule, with the raw value kept in base.L
                // for GetColumnRows and GetProcedureParameterRows.
                columnName = StringTools.Qp(base.L, buffer) ? null : nXk.Y<object>(buffer, 434, 'ǿ');
            }
            // The root of the WHERE clause is nU(); its nn() value is null both when there is no
            // WHERE and when nn() itself returns null.
            object filterValue = criteria.nU() == null ? null : criteria.nU().nn();
            // preprocessing of special data structures with unique WHERE clause requirements
            ng<IScriptItem> rows = null;
            // Rows are loaded only when isFiltered is false, that is when there is no WHERE
            // clause, or when nn() is non-null and EwT.t returns false for it. A WHERE whose nn()
            // is null always counts as filtered, so no branch runs, rows stays null and the cursor
            // gets an empty list.
            bool isFiltered = criteria.nU() != null && (filterValue == null || EwT.t<object, object>(filterValue, false, 284, 289));
            if (!isFiltered) {
                // Dispatch here uses StringTools.Fb on select.E(), unlike the exact Equals in
                // GetColumns. The first matching branch wins, and a container matching no branch
                // leaves rows null, which becomes an empty result.
                if (StringTools.Fb("sys_catalogs", select.E())) {
                    rows = this.GetCatalogRows();
                }
                else if (StringTools.Fb("sys_schemas", select.E())) {
                    rows = this.GetSchemaRows(catalogName);
                }
                else if (StringTools.Fb("sys_tables", select.E())) {
                    rows = this.GetTableRows(catalogName, schemaName, tableName);
                }
                else if (StringTools.Fb("sys_views", select.E())) {
                    rows = this.GetViewRows(catalogName, schemaName, tableName);
                }
                else if (StringTools.Fb("sys_tablesviews", select.E())) {
                    rows = this.GetTableAndViewRows(catalogName, schemaName, tableName);
                }
                else if (StringTools.Fb("sys_tablecolumns", select.E())) {
                    // IsKey is read as a plain value and parsed by StringTools.FV with false as
                    // default; only a true result restricts the rows to PrimaryKeyColumns mode.
                    string isKey = this.GetCriteriaValue(criteria, "IsKey", parameters);
                    bool keysOnly = StringTools.FV(isKey, false);
                    // G is whatever GetTableColumnsColumns last stored as the custom column list;
                    // while it is null, rows carry no custom columns.
                    rows = this.GetColumnRows(catalogName, schemaName, tableName, columnName, keysOnly ? PrimaryKeyColumns : AllColumns, G);
                }
                else if (StringTools.Fb("sys_viewcolumns", select.E())) {
                    string isKey = this.GetCriteriaValue(criteria, "IsKey", parameters);
                    bool keysOnly = StringTools.FV(isKey, false);
                    // Same as for table columns, but the custom column list is dhw, which
                    // GetViewColumnsColumns fills.
                    rows = this.GetColumnRows(catalogName, schemaName, tableName, columnName, keysOnly ? PrimaryKeyColumns : AllColumns, dhw);
                }
                else if (StringTools.Fb("sys_indexes", select.E())) {
                    rows = this.GetIndexRows(catalogName, schemaName, tableName);
                }
                else if (StringTools.Fb("sys_procedures", select.E())) {
                    // Catalog and schema are re-read with the plain lookup, replacing the values
                    // computed above, so the procedure call gets the schema criterion as written.
                    // schemaPattern is still set, though, and GetProcedureRows filters on it when
                    // Qp accepts it.
                    catalogName = this.GetCriteriaValue(criteria, "CatalogName", parameters);
                    schemaName = this.GetCriteriaValue(criteria, "SchemaName", parameters);
                    string procedureName = this.GetCriteriaValue(criteria, "ProcedureName", parameters);
                    // The raw procedure name is stored before Qp runs; when Qp accepts it the
                    // connection gets null and GetProcedureRows filters on procedureFilter.F
                    // instead.
                    this.procedureFilter.F = procedureName;
                    procedureName = StringTools.Qp(this.procedureFilter.F, buffer) ? null : nXk.Y<object>(buffer, 340, 'ę');
                    rows = this.GetProcedureRows(catalogName, schemaName, procedureName);
                }
                else if (StringTools.Fb("sys_procedureparameters", select.E())) {
                    catalogName = this.GetCriteriaValue(criteria, "CatalogName", parameters);
                    schemaName = this.GetCriteriaValue(criteria, "SchemaName", parameters);
                    string procedureName = this.GetCriteriaValue(criteria, "ProcedureName", parameters);
                    // The parameter listing stores the procedure criterion the same way, so
                    // GetProcedureParameterRows sees the same F value.
                    this.procedureFilter.F = procedureName;
                    procedureName = StringTools.Qp(this.procedureFilter.F, buffer) ? null : nXk.Y<object>(buffer, 46, 'c');
                    rows = this.GetProcedureParameterRows(catalogName, schemaName, procedureName);
                }
                else if (StringTools.Fb("sys_keycolumns", select.E())) {
                    // IsForeignKey true selects ForeignKeyColumns mode, where only reference rows
                    // are produced; otherwise KeyColumns mode also emits primary key columns. No
                    // custom columns are passed for this table.
                    string isForeignKey = this.GetCriteriaValue(criteria, "IsForeignKey", parameters);
                    bool foreignKeysOnly = StringTools.FV(isForeignKey, false);
                    rows = this.GetColumnRows(catalogName, schemaName, tableName, columnName, foreignKeysOnly ? ForeignKeyColumns : KeyColumns, null);
                }
                else if (StringTools.Fb("sys_connection_props", select.E()) || StringTools.Fb("sys_connection_properties", select.E())) {
                    // FBZ.C() supplies the property rows. The first loop fills in Value for each
                    // property the connection lists, and the second loop appends rows for session
                    // properties.
                    npT<IScriptItem> properties = FBZ.C();
                    ng<string> propertyNames = (ng<string>)this.connection.ListConnectionPropertyNames();
                    for (int i = 0; i < ((npO)properties).y(); ++i) {
                        object property = ((npO)properties).P(i);
                        // Each existing row is keyed by its PropertyName text, compared with Ek.p
                        // against the three excluded names.
                        string propertyName = StringTools.KI(((IScriptItem)property).YY("PropertyName"));
                        // These three properties never get their Value filled, so their rows keep
                        // whatever Value FBZ.C() gave them.
                        if (Ek.p(propertyName, "RTK") || Ek.p(propertyName, "OAuthClientId") || Ek.p(propertyName, "OAuthClientSecret")) {
                            continue;
                        }
                        // Only names that the connection reports through
                        // ListConnectionPropertyNames receive a current value; other rows are left
                        // as FBZ.C() built them.
                        if (propertyNames.Contains(propertyName)) {
                            ((npO)properties).P(i).xz("Value", this.connection.GetConnectionProperty(propertyName));
                        }
                    }
                    // Session properties are the listed names for which Fwa.K with "_persist_" is
                    // true; the same three names are excluded again, here through FRH.f.
                    for (int i = 0; i < propertyNames.h(); ++i) {
                        string name = Http2ConnectionState.T<string>(propertyNames.Get(i), 403, 'ƴ');
                        if (Fwa.K<string, string>(name, "_persist_", '¯', 236)) {
                            if (FRH.f<string, string>(name, "rtk", 215, '\u0088') || FRH.f<string, string>(name, "oauthclientid", 761, 'ʦ') || FRH.f<string, string>(name, "oauthclientsecret", 220, '\u0083')) {
                                continue;
                            }
                            // The values are positional and are appended in this fixed order
                            // through r(values.m(), npO.J), so reordering them would shift every
                            // value into a different field of the new row.
                            ng<string> values = new ng<string>();
                            values.Add(name);
                            values.Add("This is a session property, used to save information about this connection.");
                            values.Add("string");
                            values.Add("");
                            values.Add("");
                            values.Add("Session");
                            values.Add("false");
                            values.Add(this.connection.GetConnectionProperty(name));
                            values.Add("True");
                            values.Add(name);
                            ((npO)properties).r(values.m(), npO.J);
                        }
                    }
                    ((npO)properties).P();
                    rows = (ng<IScriptItem>)((npO)properties).C();
                }
                else if (StringTools.Fb("sys_sqlinfo", select.E())) {
                    // The raw WHERE expression is passed on so that GetSqlInfoRows can apply a
                    // single simple comparison itself.
                    rows = GetSqlInfoRows(criteria.nU());
                }
                else if (StringTools.Fb("sys_querystats", select.E())) {
                    // Both query-stat criteria are plain values, and either may be null when the
                    // WHERE clause does not mention it.
                    string id = this.GetCriteriaValue(criteria, "Id", parameters);
                    string connectionId = this.GetCriteriaValue(criteria, "ConnectionId", parameters);
                    rows = this.GetQueryStatRows(connectionId, id);
                }
                else if (StringTools.Fb("sys_identity", select.E())) {
                    rows = this.GetIdentityRows();
                }
                else if (StringTools.Fb("sys_options", select.E())) {
                    // Like sys_sqlinfo, sys_options applies a simple comparison from the raw WHERE
                    // expression.
                    rows = GetOptionRows(criteria.nU());
                }
            }
            // Maps the container name to its layout for the aggregate and wrapper built below; it
            // stays empty when there is no usable table reference.
            nn<String, npw> tableColumns = new nn<String, npw>();
            // The statement's table reference names the container again. Its layout comes from
            // GetColumns, so an unknown container gives an empty layout, and this call is also
            // what builds the G and dhw custom column lists on first use.
            StatementTable reference = (StatementTable)criteria.nk();
            if (reference != null && !StringTools.jd(reference.f())) {
                ColumnDescription[] columns = GetColumns(reference.y(), reference.v(), reference.f());
                if (!StringTools.jd(select.E())) {
                    // The layout is registered only when StringTools.jd is false for the SELECT's
                    // container name, keyed by that name as passed through Http2ConnectionState.T.
                    tableColumns.t(Http2ConnectionState.T<string>(select.E(), 103, '@'), new npw(columns));
                }
                njE aggregate = new njE(this.connection);
                aggregate.v((EFX)statement, tableColumns);
                nwu wrapper = new nwu(this.connection, (nHT)aggregate, reference.y(), reference.v(), reference.f(), tableColumns);
                // The wrapper, built from the aggregate, the reference's catalog, schema and name,
                // and the column map, is installed on the criteria with WG before the cursor is
                // created.
                criteria.WG(wrapper);
            }
            // A null rows becomes an empty list, so every container yields a cursor;
            // FindParentContext may return null when no ancestor is an nLX.
            return (IResultCursor)new nau(rows == null ? new ng<IScriptItem>() : rows, select, this.connection, this.FindParentContext());
        }

        /// <summary>
        /// Loads the entire list of catalogs available in the EvdeFen ADO.NET Provider.
        /// </summary>
        private ng<IScriptItem> GetCatalogRows() {
            // Any failure from the connection is rethrown as ua, with the message text taken from
            // StringTools.FK.
            System.Array catalogs = null;
            try {
                catalogs = this.connection.C();
            } catch (System.Exception ex) {
                throw new ua("GetSchemas", StringTools.FK(ex));
            }

            ng<IScriptItem> rows = new ng<IScriptItem>();
            // Only a string[] result produces rows; a null or any other array type yields an empty
            // list without error.
            string[] names = catalogs as string[];
            if (names != null) {
                for (int i = 0; i < names.Length; ++i) {
                    // Each catalog becomes one row from nBk.y() that carries only CatalogName.
                    IScriptItem row = (IScriptItem)nBk.y();
                    row.xz("CatalogName", names[i]);
                    rows.Add(row);
                }
            }

            return rows;
        }


        /// <summary>
        /// Loads the entire list of schemas available in the EvdeFen ADO.NET Provider.
        /// </summary>
        private ng<IScriptItem> GetSchemaRows(String catalog) {
            // The catalog filter is passed through to the connection as received, so null is
            // forwarded unchanged.
            System.Array schemas = null;
            try {
                schemas = this.connection.B(catalog);
            } catch (System.Exception ex) {
                throw new ua("GetCatalogs", StringTools.FK(ex));
            }

            ng<IScriptItem> rows = new ng<IScriptItem>();
            // The explicit array cast throws InvalidCastException when the connection returns an
            // incompatible array type; null passes the cast and yields an empty list.
            SchemaDescription[] items = (SchemaDescription[])schemas;
            if (items != null) {
                for (int i = 0; i < items.Length; ++i) {
                    SchemaDescription item = items[i];
                    IScriptItem row = (IScriptItem)nBk.y();
                    row.xz("CatalogName", item.m());
                    row.xz("SchemaName", item.r());
                    rows.Add(row);
                }
            }

            return rows;
        }

        /// <summary>
        /// Loads the list of tables available in the EvdeFen ADO.NET Provider for a 
        /// given catalog, schema or table.
        /// </summary>
        /// <param name="catalog">Catalog search criteria, optional or null.</param>
        /// <param name="schema">Schema search criteria, optional or null.</param>
        /// <param name="table">Table search criteria, optional or null.</param>
        private ng<IScriptItem> GetTableRows(String catalog, String schema, String table) {
            // schema and table are null when ExecuteQuery left the pattern for post-filtering, so
            // the connection returns a wider set that the two filters below narrow.
            object tables = this.connection.P(catalog, schema, table);
            // Filtering happens only when Qp accepts the pattern and the pattern is non-null,
            // which is exactly the case where ExecuteQuery passed null to the connection. Both
            // fields come from the last ExecuteQuery, so calling this loader any other way filters
            // by stale criteria.
            if (StringTools.Qp(this.schemaPattern, null) && this.schemaPattern != null) {
                ((nBT)tables).T(5, this.schemaPattern, "SchemaName");
            }
            if (StringTools.Qp(base.x, null) && base.x != null) {
                ((nBT)tables).T(5, base.x, "TableName");
            }
            ng<IScriptItem> rows = new ng<IScriptItem>();
            // Each entry is read as a TableDescription and copied into five named fields; tables
            // carry no IsUpdateable, unlike views.
            for (int i = 0; i < ((nBT)tables).y(); ++i) {
                IScriptItem row = (IScriptItem)nBk.y();
                TableDescription item = (TableDescription)((nBT)tables).y(i);
                row.xz("CatalogName", item.w());
                row.xz("SchemaName", item.Q());
                row.xz("TableName", item.C());
                row.xz("TableType", item.N());
                row.xz("Description", item.K());
                rows.Add(row);
            }

            return rows;
        }

        /// <summary>
        /// Loads the identity rows reported by the provider connection.
        /// </summary>
        private ng<IScriptItem> GetIdentityRows() {
            // The connection's E() result drives this table; when it is null the result is empty.
            object identity = this.connection.E();
            ng<IScriptItem> rows = new ng<IScriptItem>();
            if (identity != null) {
                // The key column name comes from the table that g() reports. GetKeyColumnName
                // returns its first key column, or its initial value when lookup fails.
                string keyName = this.GetKeyColumnName(((nju)identity).g());
                if (identity != null) {
                    // Only an ng<IScriptItem> result produces rows; any other type gives an empty
                    // list.
                    ng<IScriptItem> results = ((nju)identity).J() as ng<IScriptItem>;
                    if (results != null) {
                        // The enumerator is disposed in finally, so it is released even when
                        // reading an item throws.
                        nS<IScriptItem> enumerator = (nS<IScriptItem>)results.x();
                        try {
                            while (enumerator.MoveNext()) {
                                IScriptItem item = (IScriptItem)enumerator.i;
                                IScriptItem row = (IScriptItem)nBk.y();
                                // Id is read under the table's key column name, and under the
                                // literal "Id" when StringTools.jd is true for keyName; the other
                                // three fields use fixed keys.
                                row.xz("Id", item.YY(StringTools.jd(keyName) ? "Id" : keyName));
                                row.xz("Batch", item.YY("Batch"));
                                row.xz("Operation", item.YY("Operation"));
                                row.xz("Message", item.YY("Message"));
                                rows.Add(row);
                            }
                        } finally {
                            if (enumerator != null) {
                                ((IDisposable)enumerator).Dispose();
                            }
                        }
                    }
                }
            }

            return rows;
        }

        /// <summary>
        /// Loads the list of indexes available in the EvdeFen ADO.NET Provider for a 
        /// given catalog, schema or table.
        /// </summary>
        private ng<IScriptItem> GetIndexRows(String catalog, String schema, String table) {
            // This is the three-argument B overload, distinct from the one-argument B used for
            // schemas; null criteria come from ExecuteQuery's Qp handling.
            object indexes = this.connection.B(catalog, schema, table);
            if (StringTools.Qp(this.schemaPattern, null) && this.schemaPattern != null) {
                ((njw)indexes).T(5, this.schemaPattern, "SchemaName");
            }
            if (StringTools.Qp(base.x, null) && base.x != null) {
                ((njw)indexes).T(5, base.x, "TableName");
            }
            ng<IScriptItem> rows = new ng<IScriptItem>();
            // One row is emitted per entry the connection returns, read as ESv.
            for (int i = 0; i < ((njw)indexes).y(); ++i) {
                ESv index = (ESv)((njw)indexes).y(i);
                IScriptItem row = (IScriptItem)nBk.y();
                row.xz("CatalogName", index.Q());
                row.xz("SchemaName", index.J());
                row.xz("TableName", index.i());
                row.xz("IndexName", index.v());
                row.xz("ColumnName", index.L());
                // Non-string values go through ConcatProxy.K with an empty second argument, the
                // same treatment every loader gives its boolean and numeric fields.
                row.xz("IsUnique", ConcatProxy.K<object, object>(index.a(), "", 'ƛ', 'Ǥ'));
                row.xz("IsPrimary", ConcatProxy.K<object, object>(index.B(), "", 'ˠ', 'ʟ'));
                row.xz("Type", ConcatProxy.K<object, object>(index.O(), "", 'Ì', '³'));
                row.xz("SortOrder", index.S());
                row.xz("OrdinalPosition", ConcatProxy.K<object, object>(index.WQ(), "", '°', 'Ï'));
                rows.Add(row);
            }

            return rows;
        }

        /// <summary>
        /// Returns the name of the first key column of the given table, or an empty string.
        /// </summary>
        private string GetKeyColumnName(StatementTable reference) {
            // The result starts as this initial value and changes only when a key column is found.
            string keyName = "";
            try {
                if (reference != null) {
                    // The column list is fetched fresh on each call; a null reference skips the
                    // lookup entirely.
                    ColumnDescription[] columns = (ColumnDescription[])this.connection.GetColumns(reference.y(), reference.v(), reference.f());
                    for (int i = 0; i < columns.Length; ++i) {
                        // The first column for which af() is true wins, and the loop stops there.
                        if (columns[i].af()) {
                            keyName = columns[i].P();
                            break;
                        }
                    }
                }
            } catch (System.Exception) {
            }
            // Any exception from the lookup or the cast is swallowed, so a failing lookup returns
            // the initial value and identity rows fall back to the "Id" key.
            return keyName;
        }

        /// <summary>
        /// Loads the list of views available in the EvdeFen ADO.NET Provider for a 
        /// given catalog, schema or view.
        /// </summary>
        /// <param name="catalog">Catalog search criteria, optional or null.</param>
        /// <param name="schema">Schema search criteria, optional or null.</param>
        /// <param name="view">View search criteria, optional or null.</param>
        private ng<IScriptItem> GetViewRows(String catalog, String schema, String view) {
            // Views come from the connection's a() call and get the same schema and table
            // post-filters as tables, both keyed on the TableName field.
            object views = this.connection.a(catalog, schema, view);
            if (StringTools.Qp(this.schemaPattern, null) && this.schemaPattern != null) {
                ((nBT)views).T(5, this.schemaPattern, "SchemaName");
            }
            if (StringTools.Qp(base.x, null) && base.x != null) {
                ((nBT)views).T(5, base.x, "TableName");
            }
            ng<IScriptItem> rows = new ng<IScriptItem>();
            for (int i = 0; i < ((nBT)views).y(); ++i) {
                IScriptItem row = (IScriptItem)nBk.y();
                TableDescription item = (TableDescription)((nBT)views).y(i);
                row.xz("CatalogName", item.w());
                row.xz("SchemaName", item.Q());
                row.xz("TableName", item.C());
                row.xz("TableType", item.N());
                row.xz("Description", item.K());
                // Passing "VIEW" makes the default false, so a view is reported as updateable only
                // when its own IsUpdateable setting says so.
                row.xz("IsUpdateable", GetIsUpdateable(item, "VIEW"));
                rows.Add(row);
            }

            return rows;
        }

        /// <summary>
        /// Loads the list of tables and views available in the EvdeFen ADO.NET Provider for a 
        /// given catalog, schema or table/view.
        /// </summary>
        /// <param name="catalog">Catalog search criteria, optional or null.</param>
        /// <param name="schema">Schema search criteria, optional or null.</param>
        /// <param name="table">Table/view search criteria, optional or null.</param>
        private ng<IScriptItem> GetTableAndViewRows(String catalog, String schema, String table) {
            // The combined list comes from yy and is filtered the same way as tables and views.
            object items = this.connection.yy(catalog, schema, table);
            if (StringTools.Qp(this.schemaPattern, null) && this.schemaPattern != null) {
                ((nBT)items).T(5, this.schemaPattern, "SchemaName");
            }
            if (StringTools.Qp(base.x, null) && base.x != null) {
                ((nBT)items).T(5, base.x, "TableName");
            }
            // When option Ra is on, which it is by default, P() runs on the list before any rows
            // are copied from it.
            if (ProcessOptions.A.f(OptionKey.Ra, true)) {
                ((nBT)items).P();
            }
            // Entries already emitted are skipped, using TableDescription's own equality through
            // Contains, so an item reported twice produces one row.
            ng<TableDescription> added = new ng<TableDescription>();
            ng<IScriptItem> rows = new ng<IScriptItem>();
            for (int i = 0; i < ((nBT)items).y(); ++i) {
                // The row is created before the duplicate check, and a row for a skipped entry is
                // simply discarded.
                IScriptItem row = (IScriptItem)nBk.y();
                TableDescription item = (TableDescription)((nBT)items).y(i);
                if (added.Contains(item) == false) {
                    row.xz("CatalogName", item.w());
                    row.xz("SchemaName", item.Q());
                    row.xz("TableName", item.C());
                    row.xz("TableType", item.N());
                    row.xz("Description", item.K());
                    row.xz("IsUpdateable", GetIsUpdateable(item, null)); // both lists are returned; do not restrict
                    rows.Add(row);
                    added.Add(item);
                }
            }

            return rows;
        }

        /// <summary>
        /// Loads the list of columns available in the EvdeFen ADO.NET Provider for a 
        /// given catalog, schema, table and column search criteria.
        /// </summary>
        /// <param name="catalog">Catalog search criteria, optional or null.</param>
        /// <param name="schema">Schema search criteria, optional or null.</param>
        /// <param name="table">Table search criteria, optional or null.</param>
        /// <param name="column">Column search criteria, optional or null.</param>
        /// <param name="mode">Which columns are returned: all, key columns, primary keys or foreign keys.</param>
        /// <param name="customColumns">Customized system table/view columns, optional or null.</param>
        private ng<IScriptItem> GetColumnRows(String catalog, String schema, String table, String column, int mode, ng<cr> customColumns) {
            object columns;
            // Every mode at or above KeyColumns needs key information, so yx is used; AllColumns
            // uses m.
            if (mode >= KeyColumns) { // key columns require primary and foreign key information
                columns = this.connection.yx(catalog, schema, table);
            }
            else {
                columns = this.connection.m(catalog, schema, table);
            }
            // The three post-filters read schemaPattern, base.x and base.L from the last
            // ExecuteQuery and apply only when Qp accepts the pattern, matching the null that
            // ExecuteQuery passed.
            if (StringTools.Qp(this.schemaPattern, null) && this.schemaPattern != null) {
                ((npw)columns).T(5, this.schemaPattern, "SchemaName");
            }
            if (StringTools.Qp(base.x, null) && base.x != null) {
                ((npw)columns).T(5, base.x, "TableName");
            }
            if (StringTools.Qp(base.L, null) && base.L != null) {
                ((npw)columns).T(5, base.L, "ColumnName");
            }
            // The PseudoColumns connection property and the table criterion give the list of
            // pseudo columns that may appear in the output.
            object pseudoColumnsSetting = this.connection.GetConnectionProperty("PseudoColumns");
            ng<nYk> pseudoColumns = (ng<nYk>)nwZ.m(pseudoColumnsSetting as string, table);
            ng<IScriptItem> rows = new ng<IScriptItem>();
            for (int i = 0; i < ((npw)columns).y(); ++i) {
                IScriptItem row = (IScriptItem)nBk.y();
                ColumnDescription col = (ColumnDescription)((npw)columns).L(i);
                bool isPseudoColumn = StringTools.FV(col.v("IsPseudoColumn"), false);
                // A column flagged IsPseudoColumn, parsed by FV with false as default, is dropped
                // unless nwZ.v finds its name in that list; unflagged columns are never dropped
                // here.
                if (isPseudoColumn && !nwZ.v(pseudoColumns, col.P())) {
                    continue;
                }
                // In the key modes the fetched list is also read as njC: IL(i) keeps only primary
                // key columns and K(i) only foreign key columns. AllColumns and KeyColumns skip
                // this check.
                if (mode == PrimaryKeyColumns) {
                    if (((njC)columns).IL(i) == false) {
                        continue;
                    }
                }
                else if (mode == ForeignKeyColumns) {
                    if (((njC)columns).K(i) == false) {
                        continue;
                    }
                }
                // An explicit column criterion must match the i-th name from jL(i) through Fb;
                // this runs in addition to the base.L post-filter above.
                if (column != null) {
                    if (StringTools.Fb(column, ((npw)columns).jL(i)) == false) {
                        continue;
                    }
                }
                row.xz("CatalogName", col.i());
                row.xz("SchemaName", col.f());
                row.xz("TableName", col.v());
                row.xz("ColumnName", col.P());
                row.xz("DataType", ConcatProxy.K<object, object>(col.m(), "", 'h', '\u0017'));
                row.xz("DataTypeName", col.ab());
                // Length, NumericScale and NumericPrecision are set only when the value is above
                // -1, so a column reporting -1 has no such field at all rather than a "-1" text.
                if (col.Q() > -1) {
                    row.xz("Length", ConcatProxy.K<object, object>(col.Q(), "", '\u036C', '\u0313'));
                }
                if (col.X() > -1) {
                    row.xz("NumericScale", ConcatProxy.K<object, object>(col.X(), "", 'Î', '±'));
                }
                row.xz("IsNullable", ConcatProxy.K<object, object>(col.ai(), "", '\t', 'v'));
                row.xz("Description", col.ae());
                row.xz("Ordinal", ConcatProxy.K<object, object>(col.a(), "", 'F', '9'));
                row.xz("IsAutoIncrement", ConcatProxy.K<object, object>(col.av(), "", '\u033A', '\u0345'));
                row.xz("IsGeneratedColumn", ConcatProxy.K<object, object>(col.aa(), "", 'Ñ', '®'));
                row.xz("IsReadOnly", ConcatProxy.K<object, object>(col.aW(), "", '{', '\u0004'));
                row.xz("IsKey", ConcatProxy.K<object, object>(col.af(), "", '\u0367', '\u0318'));
                if (col.O() > -1) {
                    row.xz("NumericPrecision", ConcatProxy.K<object, object>(col.O(), "", '\u033E', '\u0341'));
                }
                // Each custom column adds a field named cr.Name, with the value that col.v returns
                // for cr.Source.
                if (customColumns != null) {
                    nS<cr> enumerator = (nS<cr>)customColumns.x();
                    try {
                        while (enumerator.MoveNext()) {
                            cr custom = (cr)enumerator.i;
                            row.xz(custom.Name, col.v(custom.Source));
                        }
                    } finally {
                        if (enumerator != null) {
                            ((IDisposable)enumerator).Dispose();
                        }
                    }
                }
                row.xz("IsHidden", ConcatProxy.K<object, object>(col.ah(), "", 'ȟ', 'ɠ'));
                // In PrimaryKeyColumns mode the IsKey text set above is replaced with the literal
                // "true" and IsForeignKey is forced to "false".
                if (mode == PrimaryKeyColumns) {
                    row.xz("IsKey", "true");
                    row.xz("IsForeignKey", "false");
                }
                // In the two key modes the base row is added only in KeyColumns mode and only for
                // a key column. Reference rows then follow in both modes. For example, in
                // KeyColumns mode a key column that also carries a reference gives its own row
                // plus one row per referenced item, and a non-key column without a reference gives
                // nothing.
                if (mode == ForeignKeyColumns || mode == KeyColumns) {
                    if (mode == KeyColumns && col.af()) {
                        row.xz("IsForeignKey", "false");
                        rows.Add(row);
                    }
                    // A reference value that is not a string becomes null, and StringTools.jd then
                    // decides whether any reference rows are made.
                    string reference = col.ay() as string;
                    if (StringTools.jd(reference) == false) {
                        // RvB.J receives "(", the reference text and ")", and the result is what
                        // the parser reads, so a single reference and a comma list are handled the
                        // same way.
                        reference = RvB.J<string, string, string>("(", reference, ")", '\u036A', 860);
                        object parsed;
                        try {
                            EgS parser = new EgS(reference);
                            EFZ context = new EFZ((njv)null);
                            // Any parse failure is rethrown as ua with a fixed "Reference value is
                            // invalid." message, losing the parser's own detail.
                            parsed = Edd.N(parser, (ERE)context);
                        } catch (System.Exception) {
                            throw new ua("ParseReference", ProviderMessages.f("Reference value is invalid.", new object[0]));
                        }
                        GroupingExpression list;
                        // A single parsed expression is wrapped into a one-element group, so the
                        // loop below always walks an array.
                        if (parsed is GroupingExpression) {
                            list = (GroupingExpression)parsed;
                        }
                        else {
                            list = new GroupingExpression(new SqlExpressionNode[] { parsed as SqlExpressionNode });
                        }
                        SqlExpressionNode[] references = (SqlExpressionNode[])list.v();
                        for (int k = 0; k < references.Length; ++k) {
                            SqlExpressionNode item = references[k];
                            // Each reference row starts from nBk.J(row), the base row built above,
                            // and then gets its own key fields.
                            IScriptItem keyRow = (IScriptItem)nBk.J(row);
                            string foreignKeyName = "";
                            string referencedCatalog = "";
                            string referencedSchema = "";
                            string referencedTable = "";
                            string referencedColumn = "";
                            // An ERX item can carry an explicit foreign key name in its left side
                            // and the referenced column in its right side; a right side whose
                            // owner is not a StatementTable throws.
                            if (item is ERX) {
                                object left = ((ERX)item).Q();
                                if (left is EFg) {
                                    foreignKeyName = ((ERj)(EFg)left).f();
                                }
                                object right = ((ERX)item).J();
                                if (right is EFg) {
                                    EFg target = (EFg)right;
                                    object owner = target.no();
                                    StatementTable targetTable = owner as StatementTable;
                                    if (targetTable == null) {
                                        throw new ua("ParseReference", ProviderMessages.f("Reference value is invalid.", new object[0]));
                                    }
                                    referencedCatalog = targetTable.y();
                                    referencedSchema = targetTable.v();
                                    referencedTable = target.D();
                                    referencedColumn = ((ERj)target).f();
                                }
                            }
                            else if (item is EFg) {
                                object owner = ((EFg)item).no();
                                StatementTable targetTable = owner as StatementTable;
                                if (targetTable == null) {
                                    throw new ua("ParseReference", ProviderMessages.f("Reference value is invalid.", new object[0]));
                                }
                                referencedCatalog = targetTable.y();
                                referencedSchema = targetTable.v();
                                referencedTable = ((EFg)item).D();
                                referencedColumn = ((ERj)(EFg)item).f();
                            }
                            // A generated name is used only when StringTools.jd is true for
                            // foreignKeyName, which covers every bare EFg reference and any ERX
                            // without an EFg on its left.
                            if (StringTools.jd(foreignKeyName)) {
                                foreignKeyName = CreateForeignKeyName(col, referencedCatalog, referencedSchema, referencedTable, referencedColumn);
                            }
                            keyRow.xz("IsKey", "false");
                            keyRow.xz("IsForeignKey", "true");
                            keyRow.xz("PrimaryKeyName", CreatePrimaryKeyName(referencedCatalog, referencedSchema, referencedTable, referencedColumn));
                            keyRow.xz("ForeignKeyName", foreignKeyName);
                            // A null referenced catalog or schema falls back to the connection's
                            // current catalog or schema.
                            keyRow.xz("ReferencedCatalogName", referencedCatalog != null ? referencedCatalog : this.connection.GetCatalogName());
                            keyRow.xz("ReferencedSchemaName", referencedSchema != null ? referencedSchema : this.connection.GetSchemaName());
                            keyRow.xz("ReferencedTableName", referencedTable);
                            keyRow.xz("ReferencedColumnName", referencedColumn);
                            rows.Add(keyRow);
                        }
                    }
                }
                else {
                    // AllColumns and PrimaryKeyColumns rows reach here, one row per surviving
                    // column.
                    rows.Add(row);
                }
            }

            return rows;
        }

        /// <summary>
        /// Loads the list of procedures available in the EvdeFen ADO.NET Provider for a 
        /// given catalog, schema or procedure.
        /// </summary>
        /// <param name="catalog">Catalog search criteria, optional or null.</param>
        /// <param name="schema">Schema search criteria, optional or null.</param>
        /// <param name="procedure">Procedure search criteria, optional or null.</param>
        private ng<IScriptItem> GetProcedureRows(String catalog, String schema, String procedure) {
            // Procedures are post-filtered on schemaPattern and on procedureFilter.F, both set by
            // the most recent ExecuteQuery.
            object procedures = this.connection.L(catalog, schema, procedure);
            if (StringTools.Qp(this.schemaPattern, null) && this.schemaPattern != null) {
                ((nBd)procedures).T(5, this.schemaPattern, "SchemaName");
            }
            if (StringTools.Qp(this.procedureFilter.F, null) && this.procedureFilter.F != null) {
                ((nBd)procedures).T(5, this.procedureFilter.F, "ProcedureName");
            }
            ng<IScriptItem> rows = new ng<IScriptItem>();
            for (int i = 0; i < ((nBd)procedures).y(); ++i) {
                IScriptItem row = (IScriptItem)nBk.y();
                // Each entry is read with v(i) as a ProcedureDescription and copied into four
                // named fields.
                ProcedureDescription item = (ProcedureDescription)((nBd)procedures).v(i);
                row.xz("CatalogName", item.a());
                row.xz("SchemaName", item.m());
                row.xz("ProcedureName", item.B());
                row.xz("Description", item.D());
                rows.Add(row);
            }

            return rows;
        }

        /// <summary>
        /// Loads the list of parameters available in the EvdeFen ADO.NET Provider for a 
        /// given catalog, schema, procedure and procedure parameter.
        /// </summary>
        /// <param name="catalog">Catalog search criteria, optional or null.</param>
        /// <param name="schema">Schema search criteria, optional or null.</param>
        /// <param name="procedure">Procedure search criteria, optional or null.</param>
        private ng<IScriptItem> GetProcedureParameterRows(String catalog, String schema, String procedure) {
            // Parameters are post-filtered on schema, procedure name and base.L, the ColumnName
            // pattern from the last query, which here matches parameter names.
            object procedureParameters = this.connection.C(catalog, schema, procedure);
            if (StringTools.Qp(this.schemaPattern, null) && this.schemaPattern != null) {
                ((nBS)procedureParameters).T(5, this.schemaPattern, "SchemaName");
            }
            if (StringTools.Qp(this.procedureFilter.F, null) && this.procedureFilter.F != null) {
                ((nBS)procedureParameters).T(5, this.procedureFilter.F, "ProcedureName");
            }
            if (StringTools.Qp(base.L, null) && base.L != null) {
                ((nBS)procedureParameters).T(5, base.L, "ColumnName");
            }
            ng<IScriptItem> rows = new ng<IScriptItem>();
            for (int i = 0; i < ((nBS)procedureParameters).y(); ++i) {
                IScriptItem row = (IScriptItem)nBk.y();
                // Each entry is read with m(i) as a ProcedureParameterDescription; the numeric
                // fields go through ConcatProxy.K as elsewhere.
                ProcedureParameterDescription item = (ProcedureParameterDescription)((nBS)procedureParameters).m(i);
                row.xz("CatalogName", item.u());
                row.xz("SchemaName", item.v());
                row.xz("ProcedureName", item.Q());
                row.xz("ColumnName", item.P());
                row.xz("Direction", ConcatProxy.K<object, object>(item.X(), "", 'Ô', '«'));
                row.xz("DataType", ConcatProxy.K<object, object>(item.L(), "", '-', 'R'));
                row.xz("DataTypeName", item.bF());
                row.xz("NumericPrecision", ConcatProxy.K<object, object>(item.i(), "", '˓', 'ʬ'));
                row.xz("Length", ConcatProxy.K<object, object>(item.C(), "", 'Î', '±'));
                row.xz("NumbericScale", ConcatProxy.K<object, object>(item.bh(), "", 'Ϗ', 'ΰ'));
                row.xz("IsNullable", ConcatProxy.K<object, object>(item.bb(), "", 'ƀ', 'ǿ'));
                row.xz("Description", item.bm());
                row.xz("Ordinal", ConcatProxy.K<object, object>(item.m(), "", 'ʇ', '˸'));
                rows.Add(row);
            }

            return rows;
        }

        /// <summary>
        /// Loads the query statistics for a given connection and query id.
        /// </summary>
        /// <param name="connectionId">Connection id search criteria, optional or null.</param>
        /// <param name="id">Query id search criteria, optional or null.</param>
        private ng<IScriptItem> GetQueryStatRows(String connectionId, String id) {
            ng<IScriptItem> result = new ng<IScriptItem>();
            // The static nQY.Q lookup takes the connection id and query id as given, and null
            // criteria are forwarded unchanged.
            nQa[] stats = (nQa[])nQY.Q(connectionId, id);
            for (int i = 0; i < stats.Length; ++i) {
                result.Add(CreateQueryStatRow(stats[i]));
            }
            return result;
        }

        /// <summary>
        /// Generates a sys_querystats row for a single query statistic.
        /// </summary>
        /// <param name="stat">Query statistic to place on a row.</param>
        private static IScriptItem CreateQueryStatRow(nQa stat) {
            // A fresh row holds one statistic: IsRunning as the literal "true" or "false", and
            // StartTime null when t is null, otherwise the result of lv with the given pattern.
            IScriptItem row = (IScriptItem)nBk.y();
            row.xz("Id", stat.R);
            row.xz("ConnectionId", stat.v);
            row.xz("Sql", stat.n);
            row.xz("IsRunning", stat.K ? "true" : "false");
            row.xz("StartTime", stat.t == null ? null : stat.t.lv("yyyy-MM-dd HH:mm:ss"));
            row.xz("AffectedRows", ConcatProxy.K<object, object>(stat.o, "", '$', '['));
            return row;
        }

        /// <summary>
        /// Creates the column definitions for sys_catalogs.
        /// </summary>
        private npw GetCatalogColumns() {
            // The layout list is filled once per instance under SyncRoot. Every call then wraps a
            // new npw around the list's p(typeof(ColumnDescription)) result outside the lock, and
            // ordinals start at 0 and rise by one per column.
            lock (SyncRoot) {
                if (this.dhl == null) {
                    this.dhl = new ng<ColumnDescription>();
                    int ordinal = 0;
                    this.dhl.Add(nwZ.A(null, null, null, "CatalogName", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                }
            }
            npw result = new npw(this.dhl.p(typeof(ColumnDescription)));
            return result;
        }

        /// <summary>
        /// Creates the column definitions for sys_schemas.
        /// </summary>
        /// <param name="catalog">Sample container input catalog, optional or null.</param>
        private npw GetSchemaColumns(String catalog) {
            lock (SyncRoot) {
                if (this.p == null) {
                    this.p = new ng<ColumnDescription>();
                    int ordinal = 0;
                    // Only the catalog reaches the schema layout; schema and table are passed as
                    // null.
                    this.p.Add(nwZ.A(catalog, null, null, "CatalogName", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                    this.p.Add(nwZ.A(catalog, null, null, "SchemaName", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                }
            }
            npw result = new npw(this.p.p(typeof(ColumnDescription)));
            return result;
        }

        /// <summary>
        /// Creates the column definitions for sys_tablesviews.
        /// </summary>
        private npw GetTablesViewsColumns(String catalog, String schema, String table) {
            lock (SyncRoot) {
                if (this.dhm == null) {
                    this.dhm = new ng<ColumnDescription>();
                    int ordinal = 0;
                    this.dhm.Add(nwZ.A(catalog, schema, table, "CatalogName", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                    this.dhm.Add(nwZ.A(catalog, schema, table, "SchemaName", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                    this.dhm.Add(nwZ.A(catalog, schema, table, "TableName", "512", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                    this.dhm.Add(nwZ.A(catalog, schema, table, "TableType", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                    this.dhm.Add(nwZ.A(catalog, schema, table, "Description", "512", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                    // The combined tables-and-views layout ends with IsUpdateable as a three-wide
                    // boolean, matching the field GetTableAndViewRows sets.
                    this.dhm.Add(nwZ.A(catalog, schema, table, "IsUpdateable", "3", ordinal++, "boolean", false, true, null, "", "", "", false, null, false));
                }
            }
            npw result = new npw(this.dhm.p(typeof(ColumnDescription)));
            return result;
        }

        /// <summary>
        /// Creates the column definitions for sys_tables.
        /// </summary>
        private npw GetTablesColumns(String catalog, String schema, String table) {
            lock (SyncRoot) {
                if (this.dhn == null) {
                    this.dhn = new ng<ColumnDescription>();
                    int ordinal = 0;
                    this.dhn.Add(nwZ.A(catalog, schema, table, "CatalogName", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                    this.dhn.Add(nwZ.A(catalog, schema, table, "SchemaName", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                    this.dhn.Add(nwZ.A(catalog, schema, table, "TableName", "512", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                    this.dhn.Add(nwZ.A(catalog, schema, table, "TableType", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                    // The Description column here passes "true" for the argument that every other
                    // layout definition leaves null.
                    this.dhn.Add(nwZ.A(catalog, schema, table, "Description", "512", ordinal++, "string", false, true, "true", "", "", "", false, null, false));
                }
            }
            npw result = new npw(this.dhn.p(typeof(ColumnDescription)));
            return result;
        }

        /// <summary>
        /// Creates the column definitions for sys_views.
        /// </summary>
        private npw GetViewsColumns(String catalog, String schema, String table) {
            lock (SyncRoot) {
                if (this.dho == null) {
                    this.dho = new ng<ColumnDescription>();
                    int ordinal = 0;
                    this.dho.Add(nwZ.A(catalog, schema, table, "CatalogName", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                    this.dho.Add(nwZ.A(catalog, schema, table, "SchemaName", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                    this.dho.Add(nwZ.A(catalog, schema, table, "TableName", "512", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                    this.dho.Add(nwZ.A(catalog, schema, table, "TableType", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                    this.dho.Add(nwZ.A(catalog, schema, table, "Description", "512", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                    this.dho.Add(nwZ.A(catalog, schema, table, "IsUpdateable", "3", ordinal++, "boolean", false, true, null, "", "", "", false, null, false));
                }
            }
            npw result = new npw(this.dho.p(typeof(ColumnDescription)));
            return result;
        }

        /// <summary>
        /// Creates the column definitions for sys_tablecolumns.
        /// </summary>
        private npw GetTableColumnsColumns(String catalog, String schema, String table) {
            lock (SyncRoot) {
                // F is filled once. The custom column list G is loaded from option T at the first
                // need, and a failure while loading it is rethrown as ua with a null first
                // argument.
                if (this.F == null) {
                    this.F = new ng<ColumnDescription>();
                    if (this.G == null) {
                        try {
                            this.G = this.GetCustomColumns(OptionKey.T);
                        }
                        catch (System.Exception ex) {
                            throw new ua((string)null, StringTools.FK(ex));
                        }
                    }
                    // G is also what ExecuteQuery passes to GetColumnRows, so the layout and the
                    // rows use the same custom columns once this has run.
                    AddColumnDefinitions(this.F, catalog, schema, table, this.G);
                }
            }
            npw result = new npw(this.F.p(typeof(ColumnDescription)));
            return result;
        }

        /// <summary>
        /// Creates the column definitions for sys_viewcolumns.
        /// </summary>
        private npw GetViewColumnsColumns(String catalog, String schema, String table) {
            lock (SyncRoot) {
                if (this.dhp == null) {
                    this.dhp = new ng<ColumnDescription>();
                    if (this.dhw == null) {
                        try {
                            // The view column layout draws its custom columns from option O into
                            // dhw, which ExecuteQuery passes when loading view column rows.
                            this.dhw = this.GetCustomColumns(OptionKey.O);
                        } catch (System.Exception ex) {
                            throw new ua((string)null, StringTools.FK(ex));
                        }
                    }
                    AddColumnDefinitions(this.dhp, catalog, schema, table, this.dhw);
                }
            }
            npw result = new npw(this.dhp.p(typeof(ColumnDescription)));
            return result;
        }

        /// <summary>
        /// Adds seventeen fixed columns with ordinals 0 to 16, then one string column of width 255
        /// per custom column. For example, with two custom columns those get ordinals 17 and 18.
        /// Rows are keyed by name, so the order here only fixes ordinals.
        /// </summary>
        private static void AddColumnDefinitions(ng<ColumnDescription> columns, String catalog, String schema, String table, ng<cr> customColumns) {
            int ordinal = 0;
            columns.Add(nwZ.A(catalog, schema, table, "CatalogName", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
            columns.Add(nwZ.A(catalog, schema, table, "SchemaName", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
            columns.Add(nwZ.A(catalog, schema, table, "TableName", "512", ordinal++, "string", false, true, null, "", "", "", false, null, false));
            columns.Add(nwZ.A(catalog, schema, table, "ColumnName", "512", ordinal++, "string", false, true, null, "", "", "", false, null, false));
            columns.Add(nwZ.A(catalog, schema, table, "DataType", "12", ordinal++, "int", false, true, null, "", "", "", false, null, false));
            columns.Add(nwZ.A(catalog, schema, table, "DataTypeName", "32", ordinal++, "string", false, true, null, "", "", "", false, null, false));
            columns.Add(nwZ.A(catalog, schema, table, "Length", "12", ordinal++, "int", false, true, null, "", "", "", false, null, false));
            columns.Add(nwZ.A(catalog, schema, table, "NumericScale", "5", ordinal++, "int", false, true, null, "", "", "", false, null, false));
            columns.Add(nwZ.A(catalog, schema, table, "IsNullable", "3", ordinal++, "boolean", false, true, null, "", "", "", false, null, false));
            columns.Add(nwZ.A(catalog, schema, table, "Description", "1024", ordinal++, "string", false, true, null, "", "", "", false, null, false));
            columns.Add(nwZ.A(catalog, schema, table, "Ordinal", "12", ordinal++, "int", false, true, null, "", "", "", false, null, false));
            columns.Add(nwZ.A(catalog, schema, table, "IsAutoIncrement", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
            columns.Add(nwZ.A(catalog, schema, table, "IsGeneratedColumn", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
            columns.Add(nwZ.A(catalog, schema, table, "IsReadOnly", "3", ordinal++, "boolean", false, true, null, "", "", "", false, null, false));
            columns.Add(nwZ.A(catalog, schema, table, "IsKey", "3", ordinal++, "boolean", false, true, null, "", "", "", false, null, false));
            columns.Add(nwZ.A(catalog, schema, table, "NumericPrecision", "12", ordinal++, "int", false, true, null, "", "", "", false, null, false));
            columns.Add(nwZ.A(catalog, schema, table, "IsHidden", "3", ordinal++, "boolean", false, true, null, "", "", "", false, null, false));
            // The enumerator is disposed in finally; a null custom list adds nothing beyond the
            // fixed columns.
            if (customColumns != null) {
                nS<cr> enumerator = (nS<cr>)customColumns.x();
                try {
                    while (enumerator.MoveNext()) {
                        cr custom = (cr)enumerator.i;
                        columns.Add(nwZ.A(catalog, schema, table, custom.Name, "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                    }
                } finally {
                    if (enumerator != null) {
                        ((IDisposable)enumerator).Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// Creates the column definitions for sys_identity.
        /// </summary>
        private npw GetIdentityColumns(String catalog, String schema, String table) {
            lock (SyncRoot) {
                if (this.dhu == null) {
                    this.dhu = new ng<ColumnDescription>();
                    int ordinal = 0;
                    // Four string columns, matching the Id, Batch, Operation and Message fields
                    // that GetIdentityRows sets.
                    this.dhu.Add(nwZ.A(catalog, schema, table, "Id", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                    this.dhu.Add(nwZ.A(catalog, schema, table, "Batch", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                    this.dhu.Add(nwZ.A(catalog, schema, table, "Operation", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                    this.dhu.Add(nwZ.A(catalog, schema, table, "Message", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                }
            }
            npw result = new npw(this.dhu.p(typeof(ColumnDescription)));
            return result;
        }

        /// <summary>
        /// Creates the column definitions for sys_indexes.
        /// </summary>
        private npw GetIndexesColumns(String catalog, String schema, String table) {
            lock (SyncRoot) {
                if (this.dhv == null) {
                    this.dhv = new ng<ColumnDescription>();
                    int ordinal = 0;
                    this.dhv.Add(nwZ.A(catalog, schema, table, "CatalogName", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                    this.dhv.Add(nwZ.A(catalog, schema, table, "SchemaName", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                    this.dhv.Add(nwZ.A(catalog, schema, table, "TableName", "512", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                    this.dhv.Add(nwZ.A(catalog, schema, table, "IndexName", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                    this.dhv.Add(nwZ.A(catalog, schema, table, "ColumnName", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                    this.dhv.Add(nwZ.A(catalog, schema, table, "IsUnique", "3", ordinal++, "boolean", false, true, null, "", "", "", false, null, false));
                    this.dhv.Add(nwZ.A(catalog, schema, table, "IsPrimary", "3", ordinal++, "boolean", false, true, null, "", "", "", false, null, false));
                    // Type and OrdinalPosition are declared as short, unlike the int types in the
                    // column layouts.
                    this.dhv.Add(nwZ.A(catalog, schema, table, "Type", "12", ordinal++, "short", false, true, null, "", "", "", false, null, false));
                    this.dhv.Add(nwZ.A(catalog, schema, table, "SortOrder", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                    this.dhv.Add(nwZ.A(catalog, schema, table, "OrdinalPosition", "12", ordinal++, "short", false, true, null, "", "", "", false, null, false));
                }
            }
            npw result = new npw(this.dhv.p(typeof(ColumnDescription)));
            return result;
        }

        /// <summary>
        /// Creates the column definitions for sys_procedures.
        /// </summary>
        private npw GetProceduresColumns(String catalog, String schema, String table) {
            lock (SyncRoot) {
                if (this.dhq == null) {
                    this.dhq = new ng<ColumnDescription>();
                    int ordinal = 0;
                    this.dhq.Add(nwZ.A(catalog, schema, table, "CatalogName", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                    this.dhq.Add(nwZ.A(catalog, schema, table, "SchemaName", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                    this.dhq.Add(nwZ.A(catalog, schema, table, "ProcedureName", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                    this.dhq.Add(nwZ.A(catalog, schema, table, "Description", "512", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                }
            }
            npw result = new npw(this.dhq.p(typeof(ColumnDescription)));
            return result;
        }

        /// <summary>
        /// Creates the column definitions for sys_procedureparameters.
        /// </summary>
        private npw GetProcedureParametersColumns(String catalog, String schema, String table) {
            lock (SyncRoot) {
                if (this.dhr == null) {
                    this.dhr = new ng<ColumnDescription>();
                    int ordinal = 0;
                    this.dhr.Add(nwZ.A(catalog, schema, table, "CatalogName", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                    this.dhr.Add(nwZ.A(catalog, schema, table, "SchemaName", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                    this.dhr.Add(nwZ.A(catalog, schema, table, "ProcedureName", "512", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                    this.dhr.Add(nwZ.A(catalog, schema, table, "ColumnName", "512", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                    // Direction and DataType are int columns; their row values come from
                    // ConcatProxy.K in GetProcedureParameterRows.
                    this.dhr.Add(nwZ.A(catalog, schema, table, "Direction", "12", ordinal++, "int", false, true, null, "", "", "", false, null, false));
                    this.dhr.Add(nwZ.A(catalog, schema, table, "DataType", "12", ordinal++, "int", false, true, null, "", "", "", false, null, false));
                    this.dhr.Add(nwZ.A(catalog, schema, table, "DataTypeName", "32", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                    this.dhr.Add(nwZ.A(catalog, schema, table, "NumericPrecision", "12", ordinal++, "int", false, true, null, "", "", "", false, null, false));
                    this.dhr.Add(nwZ.A(catalog, schema, table, "Length", "12", ordinal++, "int", false, true, null, "", "", "", false, null, false));
                    this.dhr.Add(nwZ.A(catalog, schema, table, "NumbericScale", "5", ordinal++, "int", false, true, null, "", "", "", false, null, false));
                    this.dhr.Add(nwZ.A(catalog, schema, table, "IsNullable", "3", ordinal++, "boolean", false, true, null, "", "", "", false, null, false));
                    this.dhr.Add(nwZ.A(catalog, schema, table, "Description", "512", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                    this.dhr.Add(nwZ.A(catalog, schema, table, "Ordinal", "12", ordinal++, "int", false, true, null, "", "", "", false, null, false));
                }
            }
            npw result = new npw(this.dhr.p(typeof(ColumnDescription)));
            return result;
        }

        /// <summary>
        /// Creates the column definitions for sys_keycolumns.
        /// </summary>
        private npw GetKeyColumnsColumns(String catalog, String schema, String table) {
            lock (SyncRoot) {
                if (this.dhs == null) {
                    this.dhs = new ng<ColumnDescription>();
                    int ordinal = 0;
                    // Twelve columns cover the key and reference fields that GetColumnRows sets in
                    // its two key modes.
                    this.dhs.Add(nwZ.A(catalog, schema, table, "CatalogName", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                    this.dhs.Add(nwZ.A(catalog, schema, table, "SchemaName", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                    this.dhs.Add(nwZ.A(catalog, schema, table, "TableName", "512", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                    this.dhs.Add(nwZ.A(catalog, schema, table, "ColumnName", "512", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                    this.dhs.Add(nwZ.A(catalog, schema, table, "IsKey", "3", ordinal++, "boolean", false, true, null, "", "", "", false, null, false));
                    this.dhs.Add(nwZ.A(catalog, schema, table, "IsForeignKey", "3", ordinal++, "boolean", false, true, null, "", "", "", false, null, false));
                    this.dhs.Add(nwZ.A(catalog, schema, table, "PrimaryKeyName", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                    this.dhs.Add(nwZ.A(catalog, schema, table, "ForeignKeyName", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                    this.dhs.Add(nwZ.A(catalog, schema, table, "ReferencedCatalogName", "512", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                    this.dhs.Add(nwZ.A(catalog, schema, table, "ReferencedSchemaName", "512", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                    this.dhs.Add(nwZ.A(catalog, schema, table, "ReferencedTableName", "512", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                    this.dhs.Add(nwZ.A(catalog, schema, table, "ReferencedColumnName", "512", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                }
            }
            npw result = new npw(this.dhs.p(typeof(ColumnDescription)));
            return result;
        }

        /// <summary>
        /// Creates the column definitions for sys_connection_props.
        /// </summary>
        private npw GetConnectionPropsColumns(String catalog, String schema, String table) {
            lock (SyncRoot) {
                if (this.M == null) {
                    this.M = new ng<ColumnDescription>();
                    int ordinal = 0;
                    // Nine columns describe a connection property; Values and Default allow 2000
                    // characters like ShortDescription.
                    this.M.Add(nwZ.A(catalog, schema, table, "Name", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                    this.M.Add(nwZ.A(catalog, schema, table, "ShortDescription", "2000", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                    this.M.Add(nwZ.A(catalog, schema, table, "Type", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                    this.M.Add(nwZ.A(catalog, schema, table, "Values", "2000", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                    this.M.Add(nwZ.A(catalog, schema, table, "Default", "2000", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                    this.M.Add(nwZ.A(catalog, schema, table, "Category", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                    this.M.Add(nwZ.A(catalog, schema, table, "Required", "3", ordinal++, "boolean", false, true, null, "", "", "", false, null, false));
                    this.M.Add(nwZ.A(catalog, schema, table, "Value", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                    this.M.Add(nwZ.A(catalog, schema, table, "IsSessionProperty", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                }
            }
            npw result = new npw(this.M.p(typeof(ColumnDescription)));
            return result;
        }

        /// <summary>
        /// Creates the column definitions for sys_sqlinfo.
        /// </summary>
        private npw GetSqlInfoColumns(String catalog, String schema, String table) {
            lock (SyncRoot) {
                if (this.dht == null) {
                    this.dht = new ng<ColumnDescription>();
                    int ordinal = 0;
                    // The capability layout uses upper-case NAME and VALUE, the same keys that
                    // CreateSqlInfoRow writes.
                    this.dht.Add(nwZ.A(catalog, schema, table, "NAME", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                    this.dht.Add(nwZ.A(catalog, schema, table, "VALUE", "2000", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                }
            }
            npw result = new npw(this.dht.p(typeof(ColumnDescription)));
            return result;
        }

        /// <summary>
        /// Creates the column definitions for sys_querystats.
        /// </summary>
        private npw GetQueryStatsColumns(String catalog, String schema, String table) {
            lock (SyncRoot) {
                if (this.x == null) {
                    this.x = new ng<ColumnDescription>();
                    int ordinal = 0;
                    // Id passes true for the first boolean flag, and IsRunning and AffectedRows
                    // below pass false for the second, unlike every other definition in these
                    // layouts.
                    this.x.Add(nwZ.A(catalog, schema, table, "Id", "255", ordinal++, "string", true, true, null, "", "", "", false, null, false));
                    this.x.Add(nwZ.A(catalog, schema, table, "Sql", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                    this.x.Add(nwZ.A(catalog, schema, table, "StartTime", "255", ordinal++, "timestamp", false, true, null, "", "", "", false, null, false));
                    this.x.Add(nwZ.A(catalog, schema, table, "IsRunning", "3", ordinal++, "boolean", false, false, null, "", "", "", false, null, false));
                    this.x.Add(nwZ.A(catalog, schema, table, "AffectedRows", "255", ordinal++, "long", false, false, null, "", "", "", false, null, false));
                }
            }
            npw result = new npw(this.x.p(typeof(ColumnDescription)));
            return result;
        }

        /// <summary>
        /// Creates the column definitions for sys_options.
        /// </summary>
        private npw GetOptionsColumns(String catalog, String schema, String table) {
            lock (SyncRoot) {
                if (this.e == null) {
                    this.e = new ng<ColumnDescription>();
                    int ordinal = 0;
                    // Two columns, Name and Value, matching the keys CreateOptionRow writes.
                    this.e.Add(nwZ.A(catalog, schema, table, "Name", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                    this.e.Add(nwZ.A(catalog, schema, table, "Value", "2000", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                }
            }
            npw result = new npw(this.e.p(typeof(ColumnDescription)));
            return result;
        }

        /// <summary>
        /// Returns a list of custom columns for a given system table or view.
        /// </summary>
        /// <param name="type">System table or view setting to read the custom columns from.</param>
        private ng<cr> GetCustomColumns(OptionKey type) {
            // A setting that is not a string[], including null, gives an empty list rather than an
            // error.
            System.Array settings = ProcessOptions.A.J(type);
            ng<cr> result;
            string[] entries = settings as string[];
            if (entries == null) {
                result = new ng<cr>();
            } else {
                result = new ng<cr>();
                for (int i = 0; i < entries.Length; ++i) {
                    // Each entry is read as a token, then u("=") is applied, then a second token
                    // is read; parser.v() must then be true or the entry is rejected with ua.
                    EgS parser = new EgS(entries[i]);
                    string name = (string)parser.S().G;
                    parser.u("=");
                    string source = (string)parser.S().G;
                    if (!parser.v()) {
                        throw new ua("ParseReference", ProviderMessages.f("CustomizedSysTableOrViewColumns value is invalid.", new object[0]));
                    }
                    // An entry where StringTools.jd is true for the name or the source is skipped
                    // without error, so it adds no custom column.
                    if (StringTools.jd(name) == false && StringTools.jd(source) == false) {
                        result.Add(new cr(name, source));
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Returns the rows whose value for the given key matches the given operator and value.
        /// </summary>
        private static ng<IScriptItem> FilterRows(String key, String op, String value, ng<IScriptItem> rows) {
            // Always returns a new list and leaves the input untouched. Rows whose key value is
            // not a string are skipped.
            ng<IScriptItem> result = new ng<IScriptItem>();
            nS<IScriptItem> enumerator = (nS<IScriptItem>)rows.x();
            try {
                while (enumerator.MoveNext()) {
                    IScriptItem row = (IScriptItem)enumerator.i;
                    string text = row.YY(key) as string;
                    if (text != null) {
                        bool matches = false;
                        // LIKE goes through EHu.a with the value passed through StringTools.KQ,
                        // "=" through Ek.p; any other operator matches nothing. For example, an op
                        // of ">" yields an empty result.
                        if (Ek.p(op, "LIKE")) {
                            matches = EHu.a(text, StringTools.KQ(value));
                        }
                        else if (StringEqualsProxy.Q<string, string>(op, "=", 89, 99)) {
                            matches = Ek.p(text, value);
                        }

                        if (matches) {
                            result.Add(row);
                        }
                    }
                }
            } finally {
                if (enumerator != null) {
                    ((IDisposable)enumerator).Dispose();
                }
            }
            return result;
        }

        /// <summary>
        /// Returns the sys_sqlinfo rows, filtered by a simple comparison when one is given.
        /// </summary>
        private static ng<IScriptItem> GetSqlInfoRows(ERQ filter) {
            // Only an ERX whose left side is an EFg and whose operator WJ and right side J are
            // non-null is applied; any other filter returns the full static list.
            ng<IScriptItem> info = GetSqlInfo();
            if (filter is ERX) {
                ERX comparison = (ERX)filter;
                if (comparison.Q() is EFg && comparison.WJ() != null && comparison.J() != null) {
                    try {
                        // O() gives the key to filter on and J().nn().T(null) the comparison text;
                        // any error is rethrown as ua with vk.L's message.
                        return FilterRows(comparison.O(), comparison.WJ(), comparison.J().nn().T(null), info);
                    } catch (System.Exception ex) {
                        throw new ua("", vk.L(ex));
                    }
                }
            }
            // The unfiltered result is the shared static list itself, not a copy made here.
            return info;
        }

        private static String GetSqlInfoValue(String name) {
            // Uses the "=" path of FilterRows on the Name key and returns the Value of the first
            // match, or null when nothing matches.
            ng<IScriptItem> rows = GetSqlInfo();
            rows = FilterRows("Name", "=", name, rows);
            return rows.h() > 0 ? rows.Get(0).YY("Value") as string : null;
        }

        /// <summary>
        /// Returns the sys_options rows, filtered by a simple comparison when one is given.
        /// </summary>
        private static ng<IScriptItem> GetOptionRows(ERQ filter) {
            // Same rules as GetSqlInfoRows, applied to the static option rows.
            ng<IScriptItem> options = GetOptions();
            if (filter is ERX) {
                ERX comparison = (ERX)filter;
                if (comparison.Q() is EFg && comparison.WJ() != null && comparison.J() != null) {
                    try {
                        return FilterRows(comparison.O(), comparison.WJ(), comparison.J().nn().T(null), options);
                    } catch (System.Exception ex) {
                        throw new ua("", vk.L(ex));
                    }
                }
            }
            return options;
        }

        private static bool IsSqlInfoValue(String name, String expected) {
            return HasSqlInfoValue(name, expected, false);
        }

        /// <summary>
        /// With isList the stored value is split on commas and each part passed through SE.V before
        /// comparison, returning true at the first match; a null value always gives false.
        /// </summary>
        private static bool HasSqlInfoValue(String name, String expected, bool isList) {
            string value = GetSqlInfoValue(name);
            if (value != null) {
                if (isList) {
                    string[] parts = StringTools.RN(value, ',');
                    for (int i = 0; i < parts.Length; ++i) {
                        if (Ek.p(SE.V<string>(parts[i], 151, 167), expected)) {
                            return true;
                        }
                    }
                } else {
                    return Ek.p(value, expected);
                }
            }
            return false;
        }

        /// <summary>
        /// Builds, once, the static list of SQL capability rows returned by sys_sqlinfo.
        /// </summary>
        private static ng<IScriptItem> GetSqlInfo() {
            // Built once for the whole process and shared by all instances, so option or feature
            // changes after the first call are not reflected.
            lock (SyncRoot) {
                if (dhj == null) {
                    dhj = new ng<IScriptItem>();
                    string aggregates = "";
                    // Each capability row depends on an IsSupported flag or an option; unsupported
                    // features give a "NO" or an unset value.
                    if (IsSupported("aggs")) {
                        aggregates = "AVG, COUNT, MAX, MIN, SUM, DISTINCT";
                    }
                    dhj.Add(CreateSqlInfoRow("AGGREGATE_FUNCTIONS", aggregates));
                    dhj.Add(CreateSqlInfoRow("COUNT", IsSupported("count") ? "YES" : "NO"));
                    dhj.Add(CreateSqlInfoRow("IDENTIFIER_QUOTE_OPEN_CHAR", ProcessOptions.A.L(OptionKey.FM, "[")));
                    dhj.Add(CreateSqlInfoRow("IDENTIFIER_QUOTE_CLOSE_CHAR", ProcessOptions.A.L(OptionKey.FN, "]")));
                    EF operators = new EF();
                    // GetSupportedOperators is called a second time to fill the list; the names
                    // are joined with ", ", and a null result gives an unset value.
                    if (GetSupportedOperators() != null) {
                        string[] supported = GetSupportedOperators();
                        for (int i = 0; i < supported.Length; ++i) {
                            if (operators.x > 0) {
                                operators.l(", ");
                            }
                            operators.l(supported[i]);
                        }
                    }
                    dhj.Add(CreateSqlInfoRow("SUPPORTED_OPERATORS", nXk.Y<object>(operators, 332, 'ā')));
                    // Without groupby the value is "NO"; with it, "NO_RELATION" or "EQUALS_SELECT"
                    // depending on groupbynorelation, and groupbycollate adds the SQL_GB_COLLATE
                    // suffix through TwoPartConcatProxy.B.
                    string groupBy = "NO";
                    if (IsSupported("groupby")) {
                        groupBy = "";
                        if (IsSupported("groupbynorelation")) {
                            groupBy = "NO_RELATION";
                        }
                        else {
                            groupBy = "EQUALS_SELECT";
                        }
                        if (IsSupported("groupbycollate")) {
                            groupBy = TwoPartConcatProxy.B<string, string>(groupBy, ", SQL_GB_COLLATE", '\u0364', 884);
                        }
                    }

                    dhj.Add(CreateSqlInfoRow("GROUP_BY", groupBy));
                    string joins = "";
                    // "joins" takes precedence over "joinsfull" because of the else; when neither
                    // is supported the OJ_CAPABILITIES value is "NO".
                    if (IsSupported("joins")) {
                        joins = "LEFT, RIGHT, FULL, INNER";
                    }
                    else {
                        if (IsSupported("joinsfull")) {
                            joins = "NESTED, LEFT, RIGHT, INNER, NOT_ORDERED, ALL_COMPARISON_OPS";
                        }
                    }
                    dhj.Add(CreateSqlInfoRow("OJ_CAPABILITIES", (IsSupported("joins") || IsSupported("joinsfull") ? joins : "NO")));
                    dhj.Add(CreateSqlInfoRow("OUTER_JOINS", (IsSupported("joins") || IsSupported("joinsfull") ? "YES" : "NO")));
                    string subqueries = "";
                    // "subqueries" takes precedence over "subqueriesfull" in the same way; with
                    // neither, SUBQUERIES is "NO".
                    if (IsSupported("subqueries")) {
                        subqueries = "COMPARISON, EXISTS, IN";
                    }
                    else {
                        if (IsSupported("subqueriesfull")) {
                            subqueries = "COMPARISON, EXISTS, IN, CORRELATED_SUBQUERIES, QUANTIFIED";
                        }
                    }
                    dhj.Add(CreateSqlInfoRow("SUBQUERIES", (IsSupported("subqueries") || IsSupported("subqueriesfull") ? subqueries : "NO")));
                    dhj.Add(CreateSqlInfoRow("STRING_FUNCTIONS", GetStringFunctions()));
                    dhj.Add(CreateSqlInfoRow("NUMERIC_FUNCTIONS", GetNumericFunctions()));
                    dhj.Add(CreateSqlInfoRow("TIMEDATE_FUNCTIONS", GetTimeDateFunctions()));
                    // These options pass a null default, so an unset option gives a null VALUE.
                    dhj.Add(CreateSqlInfoRow("REPLICATION_SKIP_TABLES", ProcessOptions.A.L(OptionKey.Rh, (String)null)));
                    dhj.Add(CreateSqlInfoRow("REPLICATION_TIMECHECK_COLUMNS", ProcessOptions.A.L(OptionKey.RC, (String)null)));
                    dhj.Add(CreateSqlInfoRow("IDENTIFIER_PATTERN", ProcessOptions.A.L(OptionKey.Fu, (String)null)));
                    // DDL and DML capabilities default to "FULL" when their options are unset.
                    dhj.Add(CreateSqlInfoRow("DDL_CAPABILITIES", ProcessOptions.A.L(OptionKey.RE, "FULL")));
                    dhj.Add(CreateSqlInfoRow("DML_CAPABILITIES", ProcessOptions.A.L(OptionKey.Rb, "FULL")));
                }
            }
            return dhj;
        }

        /// <summary>
        /// Builds, once, the static list of option rows returned by sys_options from all
        /// configured option values.
        /// </summary>
        private static ng<IScriptItem> GetOptions() {
            // Built once for the whole process, under the same lock as the capability rows.
            lock (SyncRoot) {
                if (dhk == null) {
                    dhk = new ng<IScriptItem>();
                    // Walks every OptionKey value that RMB.n returns and skips any whose
                    // configured value is null.
                    System.Array options = (System.Array)RMB.n<System.Type>(typeof(OptionKey), 437, 385);
                    if (options != null) {
                        for (int i = 0; i < options.Length; ++i) {
                            OptionKey option = (OptionKey)RuO.h<System.Array>(options, i, 541, 'ȍ');
                            object value = ProcessOptions.A.L(option);
                            if (value != null) {
                                // String, bool and int values are stored as text; a string[] is
                                // joined with "," and no space; values of any other type produce
                                // no row.
                                if (value is string || value is bool || value is int) {
                                    dhk.Add(CreateOptionRow(RRi.H<System.Type, object>(typeof(OptionKey), option, 'Ŷ', 'Ū'), nXk.Y<object>(value, 861, '\u0310')));
                                }
                                else if (value is string[]) {
                                    EF joined = new EF();
                                    string[] items = (string[])value;
                                    for (int k = 0; k < items.Length; ++k) {
                                        if (k != 0) {
                                            joined.l(",");
                                        }
                                        joined.l(items[k]);
                                    }
                                    dhk.Add(CreateOptionRow(RRi.H<System.Type, object>(typeof(OptionKey), option, 'Λ', '·'), nXk.Y<object>(joined, 31, 'R')));
                                }
                            }
                        }
                    }
                }
            }
            return dhk;
        }

        /// <summary>
        /// Determines the string functions supported by the EvdeFen ADO.NET Provider as a
        /// comma-separated list.
        /// </summary>
        private static String GetStringFunctions() {
            string setting = ProcessOptions.A.Q(OptionKey.Rg);
            if (!StringTools.jd(setting)) {
                EF functions = new EF();
                // Each configured name is cut down by ResultColumn.F before it is joined with commas. An
                // empty setting falls back to the built-in list.
                string[] names = StringTools.RN(setting, ',');           // split all operations by a comma delimiter
                for (int i = 0; i < names.Length; ++i) {
                    string name = SE.V<string>(names[i], 741, 725);
                    if (functions.x > 0) {
                        functions.l(",");
                    }
                    functions.l(ResultColumn.F<string>(name, 21, '('));
                }
                return nXk.Y<object>(functions, 609, 'Ȭ');
            } else {
                return "ASCII,CHAR,CONCAT,LEFT,LTRIM,REPLACE,RIGHT,RTRIM,SOUNDEX,SPACE,SUBSTRING";
            }
        }

        /// <summary>
        /// Determines the numeric functions supported by the EvdeFen ADO.NET Provider as a
        /// comma-separated list.
        /// </summary>
        private static String GetNumericFunctions() {
            // Same shape as GetStringFunctions: configured names are passed through SE.V and
            // ResultColumn.F and joined with commas, and StringTools.jd being true for the setting
            // returns the fixed list.
            string setting = ProcessOptions.A.Q(OptionKey.FI);
            if (!StringTools.jd(setting)) {
                EF functions = new EF();
                string[] names = StringTools.RN(setting, ',');           // split all operations by a comma delimiter
                for (int i = 0; i < names.Length; ++i) {
                    string name = SE.V<string>(names[i], 907, 955);
                    if (functions.x > 0) {
                        functions.l(",");
                    }
                    functions.l(ResultColumn.F<string>(name, 569, 'Ȅ'));
                }
                return nXk.Y<object>(functions, 58, 'w');
            } else {
                return "ABS,ACOS,ASIN,ATAN,CEILING,COS,COT,DEGREES,EXP,FLOOR,LOG,LOG10,PI,POWER,RADIANS,RAND,ROUND,SIGN,SIN,SQRT,TAN";
            }
        }

        /// <summary>
        /// Determines the time/date functions supported by the EvdeFen ADO.NET Provider as a
        /// comma-separated list.
        /// </summary>
        private static String GetTimeDateFunctions() {
            // Same rules again, with the OptionKey.Qj setting and a four-name default list.
            string setting = ProcessOptions.A.Q(OptionKey.Qj);
            if (!StringTools.jd(setting)) {
                EF functions = new EF();
                string[] names = StringTools.RN(setting, ',');            // split all operations by a comma delimiter
                for (int i = 0; i < names.Length; ++i) {
                    string name = SE.V<string>(names[i], 332, 380);
                    if (functions.x > 0) {
                        functions.l(",");
                    }
                    functions.l(ResultColumn.F<string>(name, 393, 'ƴ'));
                }
                return nXk.Y<object>(functions, 369, 'ļ');
            } else {
                return "CURRENT_DATE,CURRENT_TIMESTAMP,MONTH,YEAR";
            }
        }

        /// <summary>
        /// Creates a sys_sqlinfo row.
        /// </summary>
        /// <remarks>This method should only be called inside a lock.</remarks>
        /// <param name="name">The capability name.</param>
        /// <param name="value">The capability value.</param>
        private static IScriptItem CreateSqlInfoRow(String name, String value) {
            // Keys are the upper-case NAME and VALUE of the sys_sqlinfo layout.
            IScriptItem row = (IScriptItem)nBk.y();
            row.xz("NAME", name);
            row.xz("VALUE", value);
            return row;
        }

        /// <summary>
        /// Creates a sys_options row.
        /// </summary>
        /// <remarks>This method should only be called inside a lock.</remarks>
        /// <param name="name">The option name.</param>
        /// <param name="value">The option value.</param>
        private static IScriptItem CreateOptionRow(String name, String value) {
            IScriptItem row = (IScriptItem)nBk.y();
            row.xz("Name", name);
            row.xz("Value", value);
            return row;
        }

        /// <summary>
        /// Checks whether a given feature is supported.
        /// </summary>
        /// <param name="feature">The feature name to check.</param>
        private static bool IsSupported(String feature) {
            // Delegates to FBZ.r and returns its result.
            bool supported = FBZ.r(feature);
            return supported;
        }

        /// <summary>
        /// Ensures that 'IsUpdateable' defaults to false for views and to true otherwise.
        /// </summary>
        private static String GetIsUpdateable(TableDescription table, String tableType) {
            // With no explicit type the table's own N() is used. For example, a table of type
            // "TABLE" with no IsUpdateable setting gives "true", and a "VIEW" gives "false" unless
            // its setting says otherwise.
            if (StringTools.jd(tableType)) {
                tableType = table.N();
            }
            bool defaultValue = !StringTools.Fb("VIEW", tableType);
            return StringTools.FV(table.w("IsUpdateable"), defaultValue) ? "true" : "false";
        }

        /// <summary>
        /// Gets the supported operators.
        /// </summary>
        private static String[] GetSupportedOperators() {
            // The result is cast to String[], and GetSqlInfo handles a null result.
            return (String[])FBZ.w();
        }

        /// <summary>
        /// Generates the FK name to use when none is specified, in the form
        /// FK[_catalog][_schema]_table_column_REF[_catalog][_schema]_table_column.
        /// </summary>
        private static String CreateForeignKeyName(ColumnDescription column, String catalog, String schema, String table, String referencedColumn) {
            // With options QF and QR off, a column CustomerId of table Orders referencing
            // Customers.Id yields FK_Orders_CustomerId_REF_Customers_Id; catalog and schema parts
            // appear only when their option is on and StringTools.jd is false for them.
            EF name = new EF();
            name.l("FK");
            if (ProcessOptions.A.f(OptionKey.QF, false) && StringTools.jd(column.i()) == false) {
                name.l("_").l(column.i());
            }
            if (ProcessOptions.A.f(OptionKey.QR, false) && StringTools.jd(column.f()) == false) {
                name.l("_").l(column.f());
            }
            name.l("_").l(column.v());
            name.l("_").l(column.P());
            name.l("_REF");
            if (ProcessOptions.A.f(OptionKey.QF, false) && StringTools.jd(catalog) == false) {
                name.l("_").l(catalog);
            }
            if (ProcessOptions.A.f(OptionKey.QF, false) && StringTools.jd(schema) == false) {
                name.l("_").l(schema);
            }
            name.l("_").l(table);
            name.l("_").l(referencedColumn);
            return nXk.Y<object>(name, 702, '˳');
        }

        /// <summary>
        /// Generates the PK name to use when none is specified, in the form
        /// PK[_catalog][_schema]_table_column.
        /// </summary>
        private static String CreatePrimaryKeyName(String catalog, String schema, String table, String column) {
            // With QF off, a reference to Customers.Id yields PK_Customers_Id; catalog and schema
            // are added only under QF.
            EF name = new EF();
            name.l("PK");
            if (ProcessOptions.A.f(OptionKey.QF, false) && StringTools.jd(catalog) == false) {
                name.l("_").l(catalog);
            }
            if (ProcessOptions.A.f(OptionKey.QF, false) && StringTools.jd(schema) == false) {
                name.l("_").l(schema);
            }
            name.l("_").l(table);
            name.l("_").l(column);
            return nXk.Y<object>(name, 923, 'ϖ');
        }

        /// <summary>
        /// Plain lookup with useName false, used for criteria that are passed on as exact values.
        /// </summary>
        private String GetCriteriaValue(EFC query, String columnName, StatementParameterList parameters) {
            return this.ResolveCriteriaValue(query, columnName, parameters, false);
        }

        /// <summary>
        /// Finds the value that the WHERE clause assigns to a column, looking it up by the
        /// column's name and alias.
        /// </summary>
        /// <param name="query">The query whose criteria are searched.</param>
        /// <param name="columnName">The column name or alias to resolve.</param>
        /// <param name="parameters">The query parameters.</param>
        /// <param name="useName">Passed to the predicate lookup.</param>
        private String ResolveCriteriaValue(EFC query, String columnName, StatementParameterList parameters, bool useName) {
            // Both name and alias start as the requested text, so with no match in the select list
            // the lookup uses that text alone.
            string name = columnName;
            string alias = columnName;
            CloneableListEnumerator<ERj> enumerator = (CloneableListEnumerator<ERj>)query.nt().g();
            try {
                while (enumerator.MoveNext()) {
                    ERj column = (ERj)enumerator.i;
                    // The first select-list column whose P() or f() equals the request supplies
                    // f() as the name and P() as the alias.
                    if (Ek.p(columnName, column.P()) || Ek.p(columnName, column.f())) {
                        name = column.f();
                        alias = column.P();
                        break;
                    }
                }
            } finally {
                if (enumerator != null) {
                    ((IDisposable)enumerator).Dispose();
                }
            }
            string value = this.GetPredicateValue(query, name, parameters, useName);
            // value is declared string, so the is-check fails only for null; the alias is tried
            // only when the name gave nothing and the alias differs.
            if (!(value is string) && !Ek.p(name, alias)) {
                value = this.GetPredicateValue(query, alias, parameters, useName);
            }
            return value;
        }

        /// <summary>
        /// Returns the value compared with the given column in the WHERE clause, resolving
        /// parameters from the parameter collection.
        /// </summary>
        /// <param name="query">The query whose criteria are searched.</param>
        /// <param name="columnName">The column name to find.</param>
        /// <param name="parameters">The query parameters.</param>
        /// <param name="useName">Passed to the predicate lookup.</param>
        private String GetPredicateValue(EFC query, String columnName, StatementParameterList parameters, bool useName) {
            // nLj.P finds the predicate for the column in the WHERE root; when there is none the
            // result is null.
            object predicate = nLj.P(query.nU(), columnName, useName);
            string value;
            if (predicate == null) {
                value = null;
            }
            else if (Edd.m((SqlExpressionNode)predicate)) {
                // When Edd.m is true the predicate is a parameter, resolved by its name Q(); a
                // parameter missing from the collection is a 400 error.
                StatementParameter parameter = (StatementParameter)nLj.C(parameters, ((EgM)predicate).Q());
                if (parameter == null) {
                    throw nvB.K(400, ProviderMessages.f("Parameter {0} was not found in the parameter collection.", new Object[] { ((EgM)predicate).Q() }));
                }
                value = parameter.a();
            }
            else {
                SqlLiteral constant = (SqlLiteral)((SqlExpressionNode)predicate).nn();
                // A literal of kind SqlLiteralKind.y resolves to null; any other literal resolves
                // to its T(null) text.
                if (constant.J() == SqlLiteralKind.y) {
                    value = null;
                }
                else {
                    value = constant.T(null);
                }
            }
            return value;
        }

        /// <summary>
        /// Walks up the parent hierarchy to the nearest nLX ancestor.
        /// </summary>
        private nLX FindParentContext() {
            // Climbs GetParent until it reaches an nLX or runs out, returning null in that case;
            // each ancestor must be an IObjectTreeNode or the cast throws.
            object current = this;
            while ((current = ((IObjectTreeNode)current).GetParent()) != null && (current is nLX) == false)
                ;
            return (nLX)current;
        }

        /// <summary>
        /// Pairs the column name shown in the layout and rows (Name) with the key read from each
        /// ColumnDescription through v (Source).
        /// </summary>
        private sealed class cr {
            public String Name;
            public String Source;

            public cr(String name, String source) {
                this.Name = name;
                this.Source = source;
            }
        }
    }
}
