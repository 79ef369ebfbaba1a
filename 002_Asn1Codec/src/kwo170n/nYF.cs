/*
 * Answers metadata queries by copying the database's catalog into six asys_ tables and then
 * running the query against them. tn accepts a query only when its target table is one of the
 * names in t. td then calls CreateMetaTable. Unless asys_tables and asys_tablecolumns both exist,
 * that drops and recreates all six tables and fills them from the table, view and procedure
 * listings, and only then does the statement's own query run. Each fill method builds an insert
 * whose values are @p0, @p1, ... in the column order of the matching ColumnDeclaration array, and
 * binds parameters p0, p1, ... in that same order. Rows link to each other through bracketed ids
 * such as [db][dbo][Orders].
 */
using System;
using System.Collections;
using EvdeFen;
using MelmeTro;

namespace kwo170n {
	internal sealed class nYF : nHM {
		/// <summary>
		/// Type code passed with every text parameter; IntType is passed with the numeric ones
		/// (ordinal, nullability, scale and the flags).
		/// </summary>
		private const int StringType = 16;

		private const int IntType = 11;

		/// <summary>
		/// Built lazily by CreateMetaTableName on first use and reused for every later table name.
		/// </summary>
		private static nTw sqlBuilder;

		private static string TablesTable;

		private static string TableColumnsTable;

		private static string ConstraintsTable;

		private static string ConstraintColumnsTable;

		private static string ProceduresTable;

		private static string ProcedureParametersTable;

		/// <summary>
		/// The six meta table names, filled by the static constructor; tn checks the requested
		/// table against them, and td passes each one to the connection's i when preparation fails.
		/// </summary>
		protected internal static string[] t;

		private static ColumnDeclaration[] ConstraintColumnsColumns;

		private static ColumnDeclaration[] ConstraintsColumns;

		private static ColumnDeclaration[] ProcedureParametersColumns;

		private static ColumnDeclaration[] ProceduresColumns;

		private static ColumnDeclaration[] TableColumnsColumns;

		private static ColumnDeclaration[] TablesColumns;

		/// <summary>
		/// Runs the base check first, then parses the statement's text and rejects it when it has
		/// no target table or names a table outside t.
		/// </summary>
		protected internal override void tn()
		{
			base.tn();

			var queryStatement = EFX.m(R.FM().a());

			if (queryStatement.a() == null) {
				throw ProviderMessages.T("MetaQueryStatement", "The '{0}' is invalid meta query.", new object[] { R.Fu().r() });
			}

			// The cast expects the target parsed from the query to be an ERE; its E gives the
			// table name matched below.
			string tableName = ((ERE)queryStatement.a()).E();

			var isSupport = false;
			// Matching is done by StringTools.Fb against every entry of t, so adding a meta table means
			// adding its name to t as well.
			for (var i = 0; i < t.Length; ++i) {
				if (StringTools.Fb(tableName, t[i])) {
					isSupport = true;
					break;
				}
			}

			if (!isSupport) {
				throw ProviderMessages.T("MetaQueryStatement", "The '{0}' table is not supported in metaquery.", new object[] { tableName });
			}
		}

		/// <summary>
		/// Prepares the meta tables, then runs this statement's query with its parameter list l on
		/// the same connection; nTM is returned only when the connection obtained is null.
		/// </summary>
		protected internal override IResultCursor td()
		{
			var evdefen = A.mE();
			evdefen.C();

			var evdefenConnection = evdefen.ddw;

			try {

				evdefenConnection.B();

				CreateMetaTable(evdefenConnection);

				if (evdefenConnection != null) {
					return (IResultCursor)evdefenConnection.ExecuteQuery(new ESa(this.R, 1), this.l, 0);
				}
			}
			catch (Exception err) {
				// Each table name is handed to i on its own, so one failing call does not stop the
				// rest; O is called afterwards and the original error is rethrown through nvB.C.
				for (int i = 0; i < t.Length; ++i) {
					try {
						evdefenConnection.i(new StatementTable(t[i]));
					}
					catch (Exception) {
					}
				}
				evdefenConnection.O();

				throw nvB.C(err);
			}

			return new nTM();
		}

		/// <summary>
		/// Fills the meta tables only when IsMetaTableExist reports them missing, so a later query
		/// reuses the rows already written. B at the start is paired with O in the finally block,
		/// which runs even when filling throws.
		/// </summary>
		private void CreateMetaTable(nuT evdefenConnection)
		{
			try {

				evdefenConnection.B();

				if (!this.IsMetaTableExist(evdefenConnection)) {
					// All six tables are recreated empty before any rows go in.
					this.C(evdefenConnection);

					// Tables, views and procedures are listed with null catalog, schema and name
					// filters; each entry's detail is then fetched by its own catalog, schema and
					// name.
					var tables = A.P((string)null, (string)null, (string)null) as nBT;
					for (var i = 0; i < tables.y(); ++i) {
						string tableName = tables.B(i);
						string catalogName = tables.a(i);
						string schemaName = tables.C(i);
						var metaNodeTable = A.m(catalogName, schemaName, tableName) as npw;
						this.b(evdefenConnection, catalogName, schemaName, tableName, false, metaNodeTable);
					}

					var views = A.a((string)null, (string)null, (string)null) as nBT;
					for (var i = 0; i < views.y(); ++i) {
						string viewName = views.B(i);
						string catalogName = views.a(i);
						string schemaName = views.C(i);
						var metaNodeTable = A.m(catalogName, schemaName, viewName) as npw;
						this.b(evdefenConnection, catalogName, schemaName, viewName, true, metaNodeTable);
					}

					var procedures = A.L((string)null, (string)null, (string)null) as nBd;
					for (var i = 0; i < procedures.y(); ++i) {
						string procedureName = procedures.C(i);
						string catalogName = procedures.S(i);
						string schemaName = procedures.O(i);
						var procedureResult = A.C(catalogName, schemaName, procedureName) as nBS;
						this.q(evdefenConnection, catalogName, schemaName, procedureName, procedureResult);
					}
				}

			} finally {
				evdefenConnection.O();
			}
		}

		private bool IsMetaTableExist(nuT evdefenConnection)
		{
			// Only the tables and table-columns tables are checked, so when those two exist the
			// other four are taken as present and nothing is rebuilt.
			return evdefenConnection.N(new StatementTable(TablesTable)) && evdefenConnection.N(new StatementTable(TableColumnsTable)) ? true : false;
		}

		public void C(nuT evdefenConnection)
		{
			RecreateMetaTable(evdefenConnection, ToTableId(TablesTable), TablesColumns);
			RecreateMetaTable(evdefenConnection, ToTableId(TableColumnsTable), TableColumnsColumns);
			RecreateMetaTable(evdefenConnection, ToTableId(ProceduresTable), ProceduresColumns);
			RecreateMetaTable(evdefenConnection, ToTableId(ProcedureParametersTable), ProcedureParametersColumns);
			RecreateMetaTable(evdefenConnection, ToTableId(ConstraintsTable), ConstraintsColumns);
			RecreateMetaTable(evdefenConnection, ToTableId(ConstraintColumnsTable), ConstraintColumnsColumns);
		}

		private void RecreateMetaTable(nuT evdefenConnection, StatementTable tableId, ColumnDeclaration[] columns)
		{
			// Dropping first discards any rows left from an earlier fill before the table is
			// created again from its declarations.
			if (evdefenConnection.N(tableId)) {

				ExecuteSQL(evdefenConnection, "DROP TABLE " + CreateMetaTableName(tableId), null);
			}

			var createSQL = new ERu((njv)null);
			createSQL.Wh(tableId);

			var columnList = new CloneableList<ColumnDeclaration>();
			for (var i = 0; i < columns.Length; i++) {
				columnList.Add(columns[i]);
			}
			createSQL.v(columnList);
			var evdefenQuery = nTw.P();
			evdefenQuery.S(createSQL);

			ExecuteSQL(evdefenConnection, evdefenQuery.L(), null);
		}

		/// <summary>
		/// Writes one Tables row for the table or view, one TableColumns row per column, then the
		/// primary key rows; isView only switches TableType between VIEW and TABLE.
		/// </summary>
		public void b(nuT evdefenConnection, string catalogName, string schemaName, string tableName, bool isView, npw metaNodeTable)
		{
			this.CreateTables(evdefenConnection, catalogName, schemaName, tableName, (isView) ? "VIEW" : "TABLE");

			for (var i = 0; i < metaNodeTable.y(); ++i) {

				this.CreateColumns(evdefenConnection, tableName, metaNodeTable, i);
			}

			this.CreatePrimaryKeys(evdefenConnection, tableName, metaNodeTable);
		}

		/// <summary>
		/// Each key column gets its own constraint: for table Orders and key column OrderId the id
		/// is pk_Orders_OrderId, used as both Id and ConstraintName, so a two-column key yields two
		/// constraints with one column each.
		/// </summary>
		private void CreatePrimaryKeys(nuT evdefenConnection, string tableName, npw metaNodeTable)
		{
			for (var i = 0; i < metaNodeTable.y(); ++i) {

				if (metaNodeTable.IL(i)) {

					var insertSQL = CreateInsertSql(ToTableId(ConstraintsTable), CreateValueList(ConstraintsColumns));

					var id = "pk_" + tableName + "_" + metaNodeTable.jL(i);
					var parms = new StatementParameterList();
					parms.Add(new StatementParameter("p0", StringType, id));
					parms.Add(new StatementParameter("p1", StringType, tableName));
					parms.Add(new StatementParameter("p2", StringType, id));
					parms.Add(new StatementParameter("p3", StringType, "PRIMARY KEY"));
					this.ExecuteSQL(evdefenConnection, insertSQL, parms);

					// Clearing lets the same list carry the constraint-column values, again
					// starting at p0.
					parms.Clear();

					insertSQL = CreateInsertSql(ToTableId(ConstraintColumnsTable), CreateValueList(ConstraintColumnsColumns));

					parms.Add(new StatementParameter("p0", StringType, id));
					parms.Add(new StatementParameter("p1", StringType, id));
					// ColumnId uses the same four-part bracket form as the TableColumns Id, which
					// links the constraint to its column row.
					parms.Add(new StatementParameter("p2", StringType, ParenthesisQuoteSql(new string[] { metaNodeTable.E(i), metaNodeTable.m(i), metaNodeTable.w(i), metaNodeTable.jL(i) })));
					this.ExecuteSQL(evdefenConnection, insertSQL, parms);
				}
			}
		}

		private void CreateColumns(nuT evdefenConnection, string tableName, npw metaNodeTable, int ind)
		{
			// Parameters p0 to p10 line up in order with the eleven TableColumnsColumns entries,
			// so p8 fills IsDbGenerated and p9 fills IsOwnedByDB.
			var insertSQL = CreateInsertSql(ToTableId(TableColumnsTable), CreateValueList(TableColumnsColumns));

			var dataType = metaNodeTable.jV(ind) as string;

			// The renamed type only feeds nwZ.C for the Scale column; the DataType column takes jq
			// passed through nSY.ep with varchar as the second argument.
			if (dataType.ToLower() == "bool") {
				dataType = "boolean";
			}
			else if (dataType.ToLower() == "decimal") {
				dataType = "double";
			}

			var parms = new StatementParameterList();
			parms.Add(new StatementParameter("p0", StringType, ParenthesisQuoteSql(new string[]{
				metaNodeTable.E(ind),
				metaNodeTable.m(ind),
				metaNodeTable.w(ind),
				metaNodeTable.jL(ind)
			})));

			// ParentId drops the fourth part, which gives the three-part form used as the Id of
			// Tables rows.
			parms.Add(new StatementParameter("p1", StringType, ParenthesisQuoteSql(new string[]{
				metaNodeTable.E(ind),
				metaNodeTable.m(ind),
				metaNodeTable.w(ind)
			})));

			parms.Add(new StatementParameter("p2", StringType, metaNodeTable.E(ind)));
			parms.Add(new StatementParameter("p3", StringType, metaNodeTable.m(ind)));
			parms.Add(new StatementParameter("p4", StringType, metaNodeTable.jL(ind)));
			parms.Add(new StatementParameter("p5", IntType, metaNodeTable.u(ind)));
			parms.Add(new StatementParameter("p6", IntType, metaNodeTable.jw(ind)));
			parms.Add(new StatementParameter("p7", StringType, nSY.ep(metaNodeTable.jq(ind), "varchar")));
			// True when the column is read-only or auto-increment.
			parms.Add(new StatementParameter("p8", IntType, IsOwnedByDB(ind, metaNodeTable)));
			parms.Add(new StatementParameter("p9", IntType, metaNodeTable.jE(ind)));
			parms.Add(new StatementParameter("p10", IntType, nwZ.C(dataType)));

			this.ExecuteSQL(evdefenConnection, insertSQL, parms);
		}

		private void CreateTables(nuT evdefenConnection, string catalogName, string schemaName, string tableName, string tableType)
		{
			var insertSQL = CreateInsertSql(ToTableId(TablesTable), CreateValueList(TablesColumns));

			var parms = new StatementParameterList();
			// For example, catalog db, schema dbo and table Orders give the Id [db][dbo][Orders].
			parms.Add(new StatementParameter("p0", StringType, ParenthesisQuoteSql(new string[] { catalogName, schemaName, tableName })));
			parms.Add(new StatementParameter("p1", StringType, tableName));
			parms.Add(new StatementParameter("p2", StringType, tableType));
			parms.Add(new StatementParameter("p3", StringType, catalogName));
			parms.Add(new StatementParameter("p4", StringType, schemaName));

			ExecuteSQL(evdefenConnection, insertSQL, parms);
		}

		/// <summary>
		/// Writes one Procedures row, then one parameter row per distinct parameter name. When a
		/// name repeats, an entry whose direction is 1 is replaced by a later one with another
		/// direction: for name x at index 0 with direction 1 and at index 3 with direction 2, index
		/// 3 is kept.
		/// </summary>
		public void q(nuT evdefenConnection, string catalogName, string schemaName, string procedureName, nBS _procedureResult)
		{
			this.CreateProcedureTable(evdefenConnection, catalogName, schemaName, procedureName, "PROCEDURE");

			var parameterNameMap = new nn<string, int>();

			// to remove duplicated parameter
			for (var i = 0; i < _procedureResult.y(); ++i) {

				string parameterName = ResultColumn.F<string>(_procedureResult.T(i), 834, 'Ϳ');

				// When this check succeeds, the earlier index is read back from the map and its
				// direction compared; otherwise the name is recorded with its current index.
				if (OrdinalKeyList.b<object, System.Collections.Hashtable>(parameterNameMap, parameterName, 446, 'ƺ')) {

					var existingDirection = _procedureResult.bC(parameterNameMap.e(parameterName));

					var direction = _procedureResult.bC(i);

					if (existingDirection == 1 && direction != 1) {

						parameterNameMap.t(parameterName, i);
					}
				}
				else {
					parameterNameMap.t(parameterName, i);
				}
			}

			// To add parameters.
			var keys = parameterNameMap.c();
			// Rows are written in the map's key order, not in parameter order; Ordinal carries
			// each parameter's own position.
			while (keys.l()) {

				var key = (string)keys.A();

				this.CreateTheProcedureParametersTable(evdefenConnection, procedureName, _procedureResult, parameterNameMap.e(key));
			}
		}

		private void CreateTheProcedureParametersTable(nuT evdefenConnection, string procedureName, nBS _procedureResult, int ind)
		{
			var insertSQL = CreateInsertSql(ToTableId(ProcedureParametersTable), CreateValueList(ProcedureParametersColumns));

			var parms = new StatementParameterList();
			// Id is T of the entry as it stands, not a bracketed id, while ParentId is the
			// three-part id of the owning procedure.
			parms.Add(new StatementParameter("p0", StringType, _procedureResult.T(ind)));
			parms.Add(new StatementParameter("p1", StringType, ParenthesisQuoteSql(new string[] { _procedureResult.S(ind), _procedureResult.N(ind), _procedureResult.K(ind) })));
			parms.Add(new StatementParameter("p2", StringType, _procedureResult.S(ind)));
			parms.Add(new StatementParameter("p3", StringType, _procedureResult.N(ind)));
			parms.Add(new StatementParameter("p4", StringType, _procedureResult.K(ind)));
			parms.Add(new StatementParameter("p5", StringType, _procedureResult.P(ind)));
			// Ordinal is converted to text but tagged with IntType.
			parms.Add(new StatementParameter("p6", IntType, Convert.ToString(_procedureResult.bS(ind))));
			// Direction 1 is written as IN and any other value as INOUT.
			parms.Add(new StatementParameter("p7", StringType, _procedureResult.bC(ind) == 1 ? "IN" : "INOUT"));
			var dataType = _procedureResult.bA(ind) as string;
			parms.Add(new StatementParameter("p8", StringType, dataType));
			parms.Add(new StatementParameter("p9", IntType, nwZ.C(dataType)));

			ExecuteSQL(evdefenConnection, insertSQL, parms);
		}

		private void CreateProcedureTable(nuT evdefenConnection, string catalogName, string schemaName, string procedureName, string procedureType)
		{
			var insertSQL = CreateInsertSql(ToTableId(ProceduresTable), CreateValueList(ProceduresColumns));

			var parms = new StatementParameterList();
			parms.Add(new StatementParameter("p0", StringType, ParenthesisQuoteSql(new string[] { catalogName, schemaName, procedureName })));
			parms.Add(new StatementParameter("p1", StringType, catalogName));
			parms.Add(new StatementParameter("p2", StringType, schemaName));
			parms.Add(new StatementParameter("p3", StringType, procedureName));
			parms.Add(new StatementParameter("p4", StringType, procedureType));

			this.ExecuteSQL(evdefenConnection, insertSQL, parms);
		}

		private void ExecuteSQL(nuT evdefenConnection, string _sql, StatementParameterList _insertSQL)
		{
			// DROP and CREATE statements pass a null parameter list because they carry no
			// placeholders.
			evdefenConnection.ExecuteQuery(new ESa(EFX.m(_sql), 1), _insertSQL, 0);
		}

		private StatementTable ToTableId(string tableName)
		{
			return new StatementTable(tableName);
		}

		/// <summary>
		/// Wraps each part in square brackets and joins them, skipping parts for which
		/// StringTools.jd returns true; db, dbo and Orders give [db][dbo][Orders].
		/// </summary>
		private static string ParenthesisQuoteSql(string[] parts)
		{
			var builder = new EF();
			for (var i = 0; i < parts.Length; i++) {
				if (!StringTools.jd(parts[i])) {
					builder.l("[").l(parts[i]).l("]");
				}
			}
			return builder.ToString();
		}

		private static bool IsOwnedByDB(int index, npw metaNodeTable)
		{
			bool isAutoIncrement = metaNodeTable.jn(index);
			bool isReadOnly = metaNodeTable.ja(index);
			return isReadOnly || isAutoIncrement;
		}

		private static string CreateMetaTableName(StatementTable tableId)
		{
			if (sqlBuilder == null) {
				sqlBuilder = nTw.P();
			}
			return sqlBuilder.qq(tableId);
		}

		/// <summary>
		/// A length of zero leaves v unset, so the int columns of TableColumns carry no length
		/// while those of ProcedureParameters carry 200.
		/// </summary>
		private static ColumnDeclaration CreateColumn(string name, string type, bool isKey, int length)
		{
			var column = new ColumnDeclaration();
			column.R = name;
			column.p = type;
			column.H = isKey;
			if (length != 0) {
				column.v = length.ToString();
			}
			return column;
		}

		private static CloneableList<ERj> CreateValueList(ColumnDeclaration[] columns)
		{
			var values = new CloneableList<ERj>();
			for (int i = 0; i < columns.Length; i++) {
				values.Add(new EFg(columns[i].R, new EgM("@p" + i)));
			}
			return values;
		}

		/// <summary>
		/// Builds an INSERT over the given values and renders it to SQL text through a fresh nTw.
		/// </summary>
		private static string CreateInsertSql(StatementTable tableId, CloneableList<ERj> values)
		{
			var insertSQL = new EFv((njv)null);
			insertSQL.Wh(tableId);
			insertSQL.Wd(values);

			var evdefenQuery = nTw.P();
			evdefenQuery.S(insertSQL);

			return evdefenQuery.L();
		}

		static nYF()
		{
			TablesTable = "asys_tables";
			TableColumnsTable = "asys_tablecolumns";
			ConstraintsTable = "asys_constraints";
			ConstraintColumnsTable = "asys_constraintcolumns";
			ProceduresTable = "asys_procedures";
			ProcedureParametersTable = "asys_procedureparameters";
			t = new string[6];
			t[0] = TablesTable;
			t[1] = TableColumnsTable;
			t[2] = ProceduresTable;
			t[3] = ProcedureParametersTable;
			t[4] = ConstraintsTable;
			t[5] = ConstraintColumnsTable;
			ConstraintColumnsColumns = new ColumnDeclaration[3];
			ConstraintColumnsColumns[0] = CreateColumn("Id", "string", false, 200);
			// In this table ConstraintId, not Id, is the key column.
			ConstraintColumnsColumns[1] = CreateColumn("ConstraintId", "string", true, 200);
			ConstraintColumnsColumns[2] = CreateColumn("ColumnId", "string", false, 200);
			ConstraintsColumns = new ColumnDeclaration[4];
			ConstraintsColumns[0] = CreateColumn("Id", "string", true, 200);
			ConstraintsColumns[1] = CreateColumn("TableName", "string", false, 200);
			ConstraintsColumns[2] = CreateColumn("ConstraintName", "string", false, 200);
			ConstraintsColumns[3] = CreateColumn("ConstraintType", "string", false, 40);
			ProcedureParametersColumns = new ColumnDeclaration[10];
			ProcedureParametersColumns[0] = CreateColumn("Id", "string", true, 200);
			ProcedureParametersColumns[1] = CreateColumn("ParentId", "string", false, 200);
			ProcedureParametersColumns[2] = CreateColumn("CatalogName", "string", false, 200);
			ProcedureParametersColumns[3] = CreateColumn("SchemaName", "string", false, 200);
			ProcedureParametersColumns[4] = CreateColumn("ProcedureName", "string", false, 200);
			ProcedureParametersColumns[5] = CreateColumn("ParameterName", "string", false, 200);
			ProcedureParametersColumns[6] = CreateColumn("Ordinal", "int", false, 200);
			ProcedureParametersColumns[7] = CreateColumn("Direction", "string", false, 10);
			ProcedureParametersColumns[8] = CreateColumn("DataType", "string", false, 200);
			ProcedureParametersColumns[9] = CreateColumn("Scale", "int", false, 200);
			ProceduresColumns = new ColumnDeclaration[5];
			ProceduresColumns[0] = CreateColumn("Id", "string", true, 200);
			ProceduresColumns[1] = CreateColumn("CatalogName", "string", false, 200);
			ProceduresColumns[2] = CreateColumn("SchemaName", "string", false, 200);
			ProceduresColumns[3] = CreateColumn("ProcedureName", "string", false, 200);
			ProceduresColumns[4] = CreateColumn("ProcedureType", "string", false, 200);
			TableColumnsColumns = new ColumnDeclaration[11];
			TableColumnsColumns[0] = CreateColumn("Id", "string", true, 200);
			TableColumnsColumns[1] = CreateColumn("ParentId", "string", false, 200);
			TableColumnsColumns[2] = CreateColumn("CatalogName", "string", false, 200);
			TableColumnsColumns[3] = CreateColumn("SchemaName", "string", false, 200);
			TableColumnsColumns[4] = CreateColumn("ColumnName", "string", false, 200);
			TableColumnsColumns[5] = CreateColumn("Ordinal", "int", false, 0);
			TableColumnsColumns[6] = CreateColumn("IsNullable", "int", false, 0);
			TableColumnsColumns[7] = CreateColumn("DataType", "string", false, 200);
			TableColumnsColumns[8] = CreateColumn("IsDbGenerated", "int", false, 0);
			TableColumnsColumns[9] = CreateColumn("IsOwnedByDB", "int", false, 0);
			TableColumnsColumns[10] = CreateColumn("Scale", "int", false, 0);
			TablesColumns = new ColumnDeclaration[5];
			TablesColumns[0] = CreateColumn("Id", "string", true, 200);
			TablesColumns[1] = CreateColumn("TableName", "string", false, 200);
			TablesColumns[2] = CreateColumn("TableType", "string", false, 200);
			TablesColumns[3] = CreateColumn("CatalogName", "string", false, 200);
			TablesColumns[4] = CreateColumn("SchemaName", "string", false, 200);
		}
	}
}
