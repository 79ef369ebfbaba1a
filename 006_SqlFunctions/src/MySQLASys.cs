/*
 * Builds a cached copy of database metadata and runs a list of statements in sequence.
 * MetaSchemaProvider first checks that a meta query selects from one of six asys_ tables. When the
 * first two of those tables are missing, it creates all six in the design-time cache database and
 * fills them from the context's tables, views, columns, key columns, procedures and procedure
 * parameters, then runs the query against them. CompositeStatement and MultipleResultSet work
 * together so that one result set moves through each statement's result in turn. NullStreamWriter
 * is a block stream that reads nothing and discards writes.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Security.Permissions;

using EvdeFen;
using EvdeFen.Sql;

namespace SqlFunctions {
	internal sealed class MetaSchemaProvider : CacheLoaderBase {

		/// <summary>
		/// These names are both the tables PrepareQuery accepts and the tables CreateResultSet
		/// drops after a failure.
		/// </summary>
		private static string TablesTable = "asys_tables";
		private static string TableColumnsTable = "asys_tablecolumns";
		private static string ConstraintsTable = "asys_constraints";
		private static string ConstraintColumnsTable = "asys_constraintcolumns";
		private static string ProceduresTable = "asys_procedures";
		private static string ProcedureParametersTable = "asys_procedureparameters";
		protected internal static string[] metaTableNames = {
			TablesTable, TableColumnsTable, ProceduresTable, ProcedureParametersTable, ConstraintsTable, ConstraintColumnsTable
		};

		private static SqlColumnDefinition[] ConstraintColumnDefinitions = {
			DefineColumn("Id", "string", false, 200),
			DefineColumn("ConstraintId", "string", true, 200),
			DefineColumn("ColumnId", "string", false, 200),
		};

		private static SqlColumnDefinition[] ConstraintDefinitions = {
			DefineColumn("Id", "string", true, 200),
			DefineColumn("TableName", "string", false, 200),
			DefineColumn("ConstraintName", "string", false, 200),
			DefineColumn("ConstraintType", "string", false, 40),
		};

		/// <summary>
		/// The int columns here pass a size of 200, so DefineColumn gives them ColumnSize "200".
		/// The int columns in TableColumnDefinitions pass 0 and get no size.
		/// </summary>
		private static SqlColumnDefinition[] ProcedureParameterDefinitions = {
			DefineColumn("Id", "string", true, 200),
			DefineColumn("ParentId", "string", false, 200),
			DefineColumn("CatalogName", "string", false, 200),
			DefineColumn("SchemaName", "string", false, 200),
			DefineColumn("ProcedureName", "string", false, 200),
			DefineColumn("ParameterName", "string", false, 200),
			DefineColumn("Ordinal", "int", false, 200),
			DefineColumn("Direction", "string", false, 10),
			DefineColumn("DataType", "string", false, 200),
			DefineColumn("Scale", "int", false, 200),
		};

		private static SqlColumnDefinition[] ProcedureDefinitions = {
			DefineColumn("Id", "string", true, 200),
			DefineColumn("CatalogName", "string", false, 200),
			DefineColumn("SchemaName", "string", false, 200),
			DefineColumn("ProcedureName", "string", false, 200),
			DefineColumn("ProcedureType", "string", false, 200),
		};

		private static SqlColumnDefinition[] TableColumnDefinitions = {
			DefineColumn("Id", "string", true, 200),
			DefineColumn("ParentId", "string", false, 200),
			DefineColumn("CatalogName", "string", false, 200),
			DefineColumn("SchemaName", "string", false, 200),
			DefineColumn("ColumnName", "string", false, 200),
			DefineColumn("Ordinal", "int", false, 0),
			DefineColumn("IsNullable", "int", false, 0),
			DefineColumn("DataType", "string", false, 200),
			DefineColumn("IsDbGenerated", "int", false, 0),
			DefineColumn("IsOwnedByDB", "int", false, 0),
			DefineColumn("Scale", "int", false, 0),
		};

		private static SqlColumnDefinition[] TableDefinitions = {
			DefineColumn("Id", "string", true, 200),
			DefineColumn("TableName", "string", false, 200),
			DefineColumn("TableType", "string", false, 200),
			DefineColumn("CatalogName", "string", false, 200),
			DefineColumn("SchemaName", "string", false, 200),
		};

		/// <summary>
		/// Static and created on first use by BuildTableName, so every instance shares one builder
		/// for DROP TABLE names.
		/// </summary>
		private static SqlBuilder tableBuilder = null;

		/// <summary>
		/// Runs the base preparation, then accepts only a SELECT whose table matches one of
		/// metaTableNames. The match ignores case, so "ASYS_TABLES" is accepted. Any other
		/// statement or table throws before CreateResultSet can run.
		/// </summary>
		protected internal override void PrepareQuery() {
			base.PrepareQuery();
			SqlSelectStatement select = SqlParser.Parse(ParsedQuery.GetMetaQuery().GetQuery()).GetSelect() as SqlSelectStatement;
			if (select == null) {
				throw ErrorFactory.Create("MetaQueryStatement", "The '{0}' is invalid meta query.", ParsedQuery.GetMemoryQuery().GetQuery());
			}

			String tableName = select.GetTableName();

			bool supported = false;
			for (int i = 0; i < metaTableNames.Length; i++) {
				if (Utilities.EqualsIgnoreCase(tableName, metaTableNames[i])) {
					supported = true;
				}
			}
			if (!supported) {
				throw ErrorFactory.Create("MetaQueryStatement", "The '{0}' table is not supported in metaquery.", tableName);
			}
		}

		/// <summary>
		/// Ensures the metadata file exists, fills the meta tables if needed, then runs the parsed
		/// query with the caller's Parameters against the cache database. LoadMetadata opens and
		/// releases its own connection inside the one opened here.
		/// </summary>
		protected internal override IResultSet CreateResultSet() {
			CacheManager2 cacheManager = Context.GetSchemaCache();
			cacheManager.EnsureMetadataFile();
			CacheDataAccess access = cacheManager.DesignTimeDatabase;

			try {
				access.OpenConnection();
				LoadMetadata(access);
				if (access != null) {
					return access.ExecuteQuery(new SQLQuery(ParsedQuery, 1), Parameters, 0);
				}
			} catch (Exception ex) {
				// Drops all six tables, not only the ones that failed. A half-filled cache whose
				// first two tables exist would otherwise pass MetaTablesExist and never be
				// reloaded.
				for (int i = 0; i < metaTableNames.Length; i++)
				{
					try
					{
						access.DropTable(new SqlTable(metaTableNames[i]));
					}
					catch (Exception)
					{
						// Ignore exceptions when we clear metadata before refreshing.
					}
				}

				// Releases the connection opened at the start of the try before rethrowing the
				// wrapped error.
				access.ReleaseConnection();
				throw ErrorMessages7.AsException(ex);
			}

			return new EmptyDataReader(0);
		}

		/// <summary>
		/// Fills the tables only when MetaTablesExist is false. Base tables are loaded first and
		/// marked "TABLE", then views marked "VIEW", then procedures with their parameters. The
		/// finally block releases the connection even if a load throws, and that exception then
		/// reaches CreateResultSet's cleanup.
		/// </summary>
		private void LoadMetadata(CacheDataAccess access) {
			try {
				access.OpenConnection();
				if (!MetaTablesExist(access)) {
					CreateMetaSchema(access);

					TableInfoList tables;

					// Null filters ask for every table. Each table's columns are then fetched
					// using that table's own catalog, schema and name.
					tables = Context.GetTableSet(null, null, null);
					for (Int32 i = 0; i < tables.Count(); i++) {
						String tableName = tables.TableNameAt(i);
						String catalogName = tables.CatalogNameAt(i);
						String schemaName = tables.SchemaNameAt(i);
						ColumnInfoCollection columns = Context.GetColumnSet(catalogName, schemaName, tableName);
						AddTableMetadata(access, catalogName, schemaName, tableName, false, columns);
					}

					tables = Context.GetViewSet(null, null, null);
					for (Int32 i = 0; i < tables.Count(); i++) {
						String tableName = tables.TableNameAt(i);
						String catalogName = tables.CatalogNameAt(i);
						String schemaName = tables.SchemaNameAt(i);
						ColumnInfoCollection columns = Context.GetColumnSet(catalogName, schemaName, tableName);
						AddTableMetadata(access, catalogName, schemaName, tableName, true, columns);
					}

					ProcedureInfoList procedures;

					// Procedure names, catalogs and schemas come from the procedure list, with
					// GetAt supplying the value used as the catalog name.
					procedures = Context.GetProcedureSet(null, null, null);
					for (Int32 i = 0; i < procedures.Count(); i++) {
						String procedureName = procedures.ProcedureNameAt(i);
						String catalogName = procedures.GetAt(i);
						String schemaName = procedures.SchemaNameAt(i);
						ParameterInfoList parameters = Context.GetProcedureParameterSet(catalogName, schemaName, procedureName);
						AddProcedureMetadata(access, catalogName, schemaName, procedureName, parameters);
					}
				}
			} finally {
				access.ReleaseConnection();
			}
		}

		/// <summary>
		/// Checks only asys_tables and asys_tablecolumns. The other four tables are assumed to
		/// exist when these two do.
		/// </summary>
		private bool MetaTablesExist(CacheDataAccess access) {
			bool exist = access.TableExists(new SqlTable(TablesTable)) && access.TableExists(new SqlTable(TableColumnsTable));
			return exist;
		}

		/// <summary>
		/// Creates the six tables in a fixed order. CreateTable drops any table that already
		/// exists, so calling this clears earlier metadata.
		/// </summary>
		public void CreateMetaSchema(CacheDataAccess access) {
			CreateTable(access, ToTable(TablesTable), TableDefinitions);
			CreateTable(access, ToTable(TableColumnsTable), TableColumnDefinitions);
			CreateTable(access, ToTable(ProceduresTable), ProcedureDefinitions);
			CreateTable(access, ToTable(ProcedureParametersTable), ProcedureParameterDefinitions);
			CreateTable(access, ToTable(ConstraintsTable), ConstraintDefinitions);
			CreateTable(access, ToTable(ConstraintColumnsTable), ConstraintColumnDefinitions);
		}

		/// <summary>
		/// Drops an existing table of the same name first, then builds CREATE TABLE text from the
		/// definitions through SqlBuilder and runs it.
		/// </summary>
		private void CreateTable(CacheDataAccess access, SqlTable table, SqlColumnDefinition[] definitions) {
			if (access.TableExists(table)) {
				ExecuteStatement(access, "DROP TABLE " + BuildTableName(table), null);
			}

			SqlCreateTableStatement statement = new SqlCreateTableStatement(null);
			statement.SetTable(table);

			SqlCollection<SqlColumnDefinition> columnDefinitions = new SqlCollection<SqlColumnDefinition>();
			for (Int32 i = 0; i < definitions.Length; i++) {
				columnDefinitions.Add(definitions[i]);
			}
			statement.SetColumnDefinition(columnDefinitions);

			SqlBuilder builder = SqlBuilder.CreateBuilder();
			builder.SetStatement(statement);

			ExecuteStatement(access, builder.Build(), null);
		}

		/// <summary>
		/// Writes one asys_tables row, then one asys_tablecolumns row per column, then constraint
		/// rows for the key columns. The order does not matter to the inserts themselves, because
		/// no keys are enforced between these tables here.
		/// </summary>
		public void AddTableMetadata(CacheDataAccess access, String catalogName, String schemaName, String tableName, Boolean isView, ColumnInfoCollection columns) {
			AddTable(access, catalogName, schemaName, tableName, isView ? "VIEW" : "TABLE");

			for (Int32 i = 0; i < columns.Count(); i++) {
				AddColumn(access, tableName, columns, i);
			}

			AddPrimaryKeys(access, tableName, columns);
		}

		/// <summary>
		/// Each key column gets its own constraint, so a two-column key produces two separate
		/// "PRIMARY KEY" constraints. For table Orders and column Id the constraint id is
		/// "pk_Orders_Id". That id is stored as both Id and ConstraintName, and in the
		/// constraint-column row as both Id and ConstraintId.
		/// </summary>
		private void AddPrimaryKeys(CacheDataAccess access, String tableName, ColumnInfoCollection columns) {
			for (Int32 i = 0; i < columns.Count(); i++) {
				if (columns.IsKeyAt(i)) {
					String sql = BuildInsert(ToTable(ConstraintsTable), ToInsertColumns(ConstraintDefinitions));
					String columnName = columns.GetColumnNameAt(i);

					QueryParameterCollection parameters = new QueryParameterCollection();
					String constraintId = "pk_" + tableName + "_" + columnName;
					parameters.Add(new QueryParameter("p0", EvdeFen.Sql.ColumnInfo.DATA_TYPE_VARCHAR, constraintId));
					parameters.Add(new QueryParameter("p1", EvdeFen.Sql.ColumnInfo.DATA_TYPE_VARCHAR, tableName));
					parameters.Add(new QueryParameter("p2", EvdeFen.Sql.ColumnInfo.DATA_TYPE_VARCHAR, constraintId));
					parameters.Add(new QueryParameter("p3", EvdeFen.Sql.ColumnInfo.DATA_TYPE_VARCHAR, "PRIMARY KEY"));

					ExecuteStatement(access, sql, parameters);
					// Empties the collection so it can be reused, with p0 to p2, for the
					// constraint-column insert.
					parameters.Clear();

					sql = BuildInsert(ToTable(ConstraintColumnsTable), ToInsertColumns(ConstraintColumnDefinitions));
					parameters.Add(new QueryParameter("p0", EvdeFen.Sql.ColumnInfo.DATA_TYPE_VARCHAR, constraintId));
					parameters.Add(new QueryParameter("p1", EvdeFen.Sql.ColumnInfo.DATA_TYPE_VARCHAR, constraintId));
					// ColumnId is built from the same four parts as the column's Id in AddColumn,
					// so it joins to asys_tablecolumns. For example, catalog "shop", GetAt value
					// "dbo", table "Orders" and column "Id" give "[shop][dbo][Orders][Id]".
					parameters.Add(new QueryParameter("p2", EvdeFen.Sql.ColumnInfo.DATA_TYPE_VARCHAR, BuildId((columns.GetCatalogNameAt(i)), (columns.GetAt(i)), (columns.GetTableNameAt(i)), (columns.GetColumnNameAt(i)))));

					ExecuteStatement(access, sql, parameters);
				}
			}
		}

		/// <summary>
		/// The bool to boolean and decimal to double renames affect only the precision kind passed
		/// as p10. The stored DataType, p7, comes from SchemaHelper2.ToSqlTypeName with "varchar"
		/// as its fallback. The lower-casing means "Decimal" and "DECIMAL" are renamed too.
		/// </summary>
		private void AddColumn(CacheDataAccess access, String tableName, ColumnInfoCollection columns, Int32 index) {
			String sql = BuildInsert(ToTable(TableColumnsTable), ToInsertColumns(TableColumnDefinitions));
			String dataTypeName = columns.GetDataTypeNameAt(index);
			String lowerTypeName = dataTypeName.ToLower();
			if (lowerTypeName.Equals("bool")) {
				dataTypeName = "boolean";
			}
			if (lowerTypeName.Equals("decimal")) {
				dataTypeName = "double";
			}

			QueryParameterCollection parameters = new QueryParameterCollection();
			// p0 is the column's four-part id. p1 is built from the same three parts as a table
			// Id, so ParentId can join to asys_tables.
			parameters.Add(new QueryParameter("p0", EvdeFen.Sql.ColumnInfo.DATA_TYPE_VARCHAR, BuildId((columns.GetCatalogNameAt(index)), (columns.GetAt(index)), (columns.GetTableNameAt(index)), (columns.GetColumnNameAt(index)))));
			parameters.Add(new QueryParameter("p1", EvdeFen.Sql.ColumnInfo.DATA_TYPE_VARCHAR, BuildId(((columns.GetCatalogNameAt(index))), (columns.GetAt(index)), (columns.GetTableNameAt(index)))));
			parameters.Add(new QueryParameter("p2", EvdeFen.Sql.ColumnInfo.DATA_TYPE_VARCHAR, (columns.GetCatalogNameAt(index))));
			parameters.Add(new QueryParameter("p3", EvdeFen.Sql.ColumnInfo.DATA_TYPE_VARCHAR, (columns.GetAt(index))));
			parameters.Add(new QueryParameter("p4", EvdeFen.Sql.ColumnInfo.DATA_TYPE_VARCHAR, (columns.GetColumnNameAt(index))));
			parameters.Add(new QueryParameter("p5", EvdeFen.Sql.ColumnInfo.DATA_TYPE_INTEGER, columns.GetOrdinalAt(index)));
			parameters.Add(new QueryParameter("p6", EvdeFen.Sql.ColumnInfo.DATA_TYPE_INTEGER, columns.IsNullableAt(index)));
			parameters.Add(new QueryParameter("p7", EvdeFen.Sql.ColumnInfo.DATA_TYPE_VARCHAR, SchemaHelper2.ToSqlTypeName(columns.Add(index), "varchar")));
			// The IsDbGenerated column receives IsReadOnlyColumn, which is also true for columns
			// that are only read-only.
			parameters.Add(new QueryParameter("p8", EvdeFen.Sql.ColumnInfo.DATA_TYPE_INTEGER, IsReadOnlyColumn(index, columns)));
			parameters.Add(new QueryParameter("p9", EvdeFen.Sql.ColumnInfo.DATA_TYPE_INTEGER, columns.IsOwnedByDbAt(index)));
			parameters.Add(new QueryParameter("p10", EvdeFen.Sql.ColumnInfo.DATA_TYPE_INTEGER, SqlMetadataHelper.GetPrecisionKind(dataTypeName)));

			ExecuteStatement(access, sql, parameters);
		}

		/// <summary>
		/// Returns true when the column is db-generated or read-only, and false only when it is
		/// neither.
		/// </summary>
		private static Boolean IsReadOnlyColumn(Int32 index, ColumnInfoCollection columns) {
			Boolean isReadonly = columns.IsReadonlyAt(index);
			Boolean isDbGenerated = columns.IsDbGeneratedAt(index);
			if (isDbGenerated) {
				return true;
			} else {
				if (isReadonly) {
					return true;
				} else {
					return false;
				}
			}
		}

		/// <summary>
		/// The table id skips empty parts. Catalog "shop", schema "dbo" and table "Orders" give
		/// "[shop][dbo][Orders]". With no catalog the id is "[dbo][Orders]".
		/// </summary>
		private void AddTable(CacheDataAccess access, String catalogName, String schemaName, String tableName, String tableType) {
			String sql = BuildInsert(ToTable(TablesTable), ToInsertColumns(TableDefinitions));

			QueryParameterCollection parameters = new QueryParameterCollection();
			String tableId = BuildId(catalogName, schemaName, tableName);
			parameters.Add(new QueryParameter("p0", EvdeFen.Sql.ColumnInfo.DATA_TYPE_VARCHAR, tableId));
			parameters.Add(new QueryParameter("p1", EvdeFen.Sql.ColumnInfo.DATA_TYPE_VARCHAR, tableName));
			parameters.Add(new QueryParameter("p2", EvdeFen.Sql.ColumnInfo.DATA_TYPE_VARCHAR, tableType));
			parameters.Add(new QueryParameter("p3", EvdeFen.Sql.ColumnInfo.DATA_TYPE_VARCHAR, catalogName));
			parameters.Add(new QueryParameter("p4", EvdeFen.Sql.ColumnInfo.DATA_TYPE_VARCHAR, schemaName));

			ExecuteStatement(access, sql, parameters);
		}

		/// <summary>
		/// Writes one procedure row, then one parameter row per distinct parameter Id, compared in
		/// upper case. When an Id repeats, the first entry is kept unless it has ParamType 1 and
		/// the later one does not. For example, "p1" at index 0 with type 1 and "P1" at index 3
		/// with type 2 keep index 3, which is written as INOUT. Rows are written in the key order
		/// GetKeyList returns.
		/// </summary>
		public void AddProcedureMetadata(CacheDataAccess access, String catalogName, String schemaName, String procedureName, ParameterInfoList parameterList) {
			AddProcedure(access, catalogName, schemaName, procedureName, "PROCEDURE");

			TypedHashtable<String, Int32> indexById = new TypedHashtable<String, Int32>();
			for (Int32 i = 0; i < parameterList.Count(); i++) {
				String id = parameterList.IdAt(i).ToUpper();
				if (indexById.ContainsKey(id)) {
					int prev = parameterList.ParamTypeAt(indexById.Get(id));
					int cur = parameterList.ParamTypeAt(i);
					if (prev == 1 && cur != 1) {
						indexById.Replace(id, i);
					}
					continue;
				}
				indexById.Replace(id, i);
			}

			ListEnumerator keys = indexById.GetKeyList();
			while (keys.HasMore()) {
				String key = (String)keys.NextItem();
				Int32 index = indexById.Get(key);
				AddProcedureParameter(access, procedureName, parameterList, index);
			}
		}

		private void AddProcedureParameter(CacheDataAccess access, String procedureName, ParameterInfoList parameterList, Int32 index) {
			String sql = BuildInsert(ToTable(ProcedureParametersTable), ToInsertColumns(ProcedureParameterDefinitions));

			QueryParameterCollection parameters = new QueryParameterCollection();
			parameters.Add(new QueryParameter("p0", EvdeFen.Sql.ColumnInfo.DATA_TYPE_VARCHAR, (parameterList.IdAt(index))));
			// Built like AddProcedure's id, so ParentId matches the Id in asys_procedures for the
			// same catalog, schema and name.
			String parentId = BuildId(parameterList.CatalogNameAt(index), parameterList.SchemaNameAt(index), parameterList.ProcedureNameAt(index));
			parameters.Add(new QueryParameter("p1", EvdeFen.Sql.ColumnInfo.DATA_TYPE_VARCHAR, parentId));
			parameters.Add(new QueryParameter("p2", EvdeFen.Sql.ColumnInfo.DATA_TYPE_VARCHAR, (parameterList.CatalogNameAt(index))));
			parameters.Add(new QueryParameter("p3", EvdeFen.Sql.ColumnInfo.DATA_TYPE_VARCHAR, (parameterList.SchemaNameAt(index))));
			parameters.Add(new QueryParameter("p4", EvdeFen.Sql.ColumnInfo.DATA_TYPE_VARCHAR, (parameterList.ProcedureNameAt(index))));
			parameters.Add(new QueryParameter("p5", EvdeFen.Sql.ColumnInfo.DATA_TYPE_VARCHAR, (parameterList.ParameterNameAt(index))));
			// The ordinal is passed as a string even though the parameter is declared
			// an integer.
			parameters.Add(new QueryParameter("p6", EvdeFen.Sql.ColumnInfo.DATA_TYPE_INTEGER, "" + (parameterList.OrdinalAt(index))));
			// Only ParamType 1 maps to "IN". Every other value is written as "INOUT".
			parameters.Add(new QueryParameter("p7", EvdeFen.Sql.ColumnInfo.DATA_TYPE_VARCHAR, (parameterList.ParamTypeAt(index)) == 1 ? "IN" : "INOUT"));
			String dataTypeName = parameterList.DataTypeNameAt(index);
			parameters.Add(new QueryParameter("p8", EvdeFen.Sql.ColumnInfo.DATA_TYPE_VARCHAR, dataTypeName));
			// Unlike AddColumn, the raw type name is passed to GetPrecisionKind, with no bool or
			// decimal renaming.
			parameters.Add(new QueryParameter("p9", EvdeFen.Sql.ColumnInfo.DATA_TYPE_INTEGER, SqlMetadataHelper.GetPrecisionKind(dataTypeName)));

			ExecuteStatement(access, sql, parameters);
		}

		/// <summary>
		/// The only caller passes "PROCEDURE". Concatenating with "" turns a null type into an
		/// empty string.
		/// </summary>
		private void AddProcedure(CacheDataAccess access, String catalogName, String schemaName, String procedureName, String procedureType) {
			String sql = BuildInsert(ToTable(ProceduresTable), ToInsertColumns(ProcedureDefinitions));

			QueryParameterCollection parameters = new QueryParameterCollection();
			String procedureId = BuildId(catalogName, schemaName, procedureName);
			parameters.Add(new QueryParameter("p0", EvdeFen.Sql.ColumnInfo.DATA_TYPE_VARCHAR, procedureId));
			parameters.Add(new QueryParameter("p1", EvdeFen.Sql.ColumnInfo.DATA_TYPE_VARCHAR, (catalogName)));
			parameters.Add(new QueryParameter("p2", EvdeFen.Sql.ColumnInfo.DATA_TYPE_VARCHAR, (schemaName)));
			parameters.Add(new QueryParameter("p3", EvdeFen.Sql.ColumnInfo.DATA_TYPE_VARCHAR, (procedureName)));
			parameters.Add(new QueryParameter("p4", EvdeFen.Sql.ColumnInfo.DATA_TYPE_VARCHAR, "" + (procedureType)));

			ExecuteStatement(access, sql, parameters);
		}

		/// <summary>
		/// Parses the generated SQL text back into a query and runs it on the cache connection. Any
		/// result is discarded.
		/// </summary>
		private void ExecuteStatement(CacheDataAccess access, String sql, QueryParameterCollection parameters) {
			access.ExecuteQuery(new SQLQuery(SqlParser.Parse(sql), 1), parameters, 0);
		}

		private SqlTable ToTable(String tableName) {
			SqlTable table = new SqlTable(tableName);

			return table;
		}

		/// <summary>
		/// Wraps each non-empty part in square brackets and joins them. Null or empty parts are
		/// dropped, so ("a", null, "b") gives "[a][b]".
		/// </summary>
		private static String BuildId(params String[] parts) {
			TextBuilder builder = new TextBuilder();
			for (Int32 i = 0; i < parts.Length; i++) {
				if (!Utilities.IsNullOrEmpty(parts[i])) {
					builder.Append("[").Append(parts[i]).Append("]");
				}
			}
			return builder.ToString();
		}

		/// <summary>
		/// Creates the shared builder on first use. It is used only to format table names for DROP
		/// TABLE.
		/// </summary>
		private static String BuildTableName(SqlTable table) {
			if (tableBuilder == null) {
				tableBuilder = SqlBuilder.CreateBuilder();
			}
			return tableBuilder.BuildTable(table);
		}

		/// <summary>
		/// A size of 0 leaves ColumnSize unset. Any other size is stored as text, so 200 becomes
		/// "200".
		/// </summary>
		private static SqlColumnDefinition DefineColumn(String columnName, String dataType, Boolean isKey, Int32 columnSize) {
			SqlColumnDefinition definition = new SqlColumnDefinition();
			definition.ColumnName = columnName;
			definition.DataType = dataType;
			definition.IsKey = isKey;
			if (columnSize != 0) {
				definition.ColumnSize = "" + columnSize;
			}

			return definition;
		}

		private static SqlCollection<SqlColumn> ToInsertColumns(SqlColumnDefinition[] definitions) {
			SqlCollection<SqlColumn> columns = new SqlCollection<SqlColumn>();
			for (Int32 i = 0; i < definitions.Length; i++) {
				SqlColumn column = new SqlGeneralColumn(definitions[i].ColumnName, new SqlValueExpression("@p" + (i)));
				columns.Add(column);
			}
			return columns;
		}

		/// <summary>
		/// Produces INSERT text through SqlBuilder. The text is later re-parsed by
		/// ExecuteStatement.
		/// </summary>
		private static String BuildInsert(SqlTable table, SqlCollection<SqlColumn> columns) {
			SqlInsertStatement statement = new SqlInsertStatement(null);
			statement.SetTable(table);
			statement.SetColumns(columns);

			SqlBuilder builder = SqlBuilder.CreateBuilder();
			builder.SetStatement(statement);

			String sql = builder.Build();
			return sql;
		}
	}
	/// <summary>
	/// Presents the results of a CompositeStatement one statement at a time. Calls go to the
	/// current inner result set. Navigation and metadata calls return false or null when there is
	/// none. GetValue and AddNextPageWatcher do not check for null. Errors are rethrown as
	/// NamedException named "MultipleResultSet".
	/// </summary>
	internal class MultipleResultSet : IResultSet, IMultipleResultSet {
		private CompositeStatement statement;
		private IResultSet current;

		public MultipleResultSet(CompositeStatement statement, IResultSet resultSet) {
			this.statement = statement;
			current = resultSet;
		}

		/// <summary>
		/// Clears current first, so after the last statement, or after a failure, callers see no
		/// result. Returns false when the statements run out or the next one returns a null result.
		/// Later statements receive the composite's command parameters.
		/// </summary>
		public Boolean NextResult() {
			try {
				current = null;
				if (!statement.MoveNextStatement()) {
					return false;
				}
				StatementBase next = statement.GetCurrentStatement();
				if (next == null) {
					// This throw is caught by the handler below and rethrown under the name
					// "MultipleResultSet".
					throw new NamedException("EvdeFenStatement", ErrorFactory.Format("No statement to execute."));
				}
				IResultSet resultSet = next.Execute(statement.GetCommandParameters());
				if (resultSet == null) {
					return false;
				}
				current = resultSet;
				return true;
			} catch (Exception ex) {
				throw new NamedException("MultipleResultSet", ErrorFormatter.GetMessage(ex));
			}
		}

		public Boolean Previous() {
			try {
				if (current != null) {
					return current.Previous();
				}
			} catch (Exception ex) {
				throw new NamedException("MultipleResultSet", ErrorFormatter.GetMessage(ex));
			}
			return false;
		}

		public Boolean Next() {
			try {
				if (current != null) {
					return current.Next();
				}
			} catch (Exception ex) {
				throw new NamedException("MultipleResultSet", ErrorFormatter.GetMessage(ex));
			}
			return false;
		}

		public Boolean Absolute(Int32 row) {
			try {
				if (current != null) {
					return current.Absolute(row);
				}
			} catch (Exception ex) {
				throw new NamedException("MultipleResultSet", ErrorFormatter.GetMessage(ex));
			}
			return false;
		}

		public void Close() {
			try {
				if (current != null) {
					current.Close();
				}
			} catch (Exception ex) {
				throw new NamedException("MultipleResultSet", ErrorFormatter.GetMessage(ex));
			}
		}

		public ColumnInfo[] GetMetadata() {
			try {
				if (current != null) {
					return current.GetMetadata();
				}
			} catch (Exception ex) {
				throw new NamedException("MultipleResultSet", ErrorFormatter.GetMessage(ex));
			}
			return null;
		}

		public Object GetValue(Int32 column) {
			try {
				// With no current result this throws NullReferenceException, which is wrapped like
				// any other error.
				return current.GetValue(column);
			} catch (Exception ex) {
				throw new NamedException("MultipleResultSet", ErrorFormatter.GetMessage(ex));
			}
		}

		public Object GetValue(Int32 column, Int32 option) {
			try {
				return current.GetValue(column, option);
			} catch (Exception ex) {
				throw new NamedException("MultipleResultSet", ErrorFormatter.GetMessage(ex));
			}
		}

		public Int32 GetColumnCount() {
			Int32 result;
			// 0 columns when there is no current result.
			if (current != null) {
				result = current.GetColumnCount();
			} else {
				result = 0;
			}
			
			return result;
		}

		public Int32 GetRowsAffected() {
			Int32 result;
			if (current != null) {
				result = current.GetRowsAffected();
			} else {
				// -1 signals that no current result can report an affected-row count.
				result = -1;
			}
			
			return result;
		}

		public void AddNextPageWatcher(INextPageWatcher watcher) {
			// Not wrapped or null-checked. It throws directly when there is no current result.
			current.AddNextPageWatcher(watcher);
		}

		public IResultSet GetCurrentResultSet() {
			return current;
		}
	}

	/// <summary>
	/// Runs its statements in order. Execute runs the first one, and each NextResult on the
	/// returned MultipleResultSet calls MoveNextStatement and runs the next. With three statements,
	/// Execute runs index 0, NextResult moves to 1 and then 2 and returns true each time, and the
	/// third call moves to 3, sets index to -2 and returns false.
	/// </summary>
	internal class CompositeStatement : StatementBase {

		private StatementBase[] statements;
		private MultipleResultSet resultSet;
		/// <summary>
		/// The constructor overrides this -1 with 0, so the first statement is current right away.
		/// </summary>
		private Int32 index = -1;

		public CompositeStatement(CacheDataConnection connection, StatementBase[] statements) {
			Context = connection;
			this.statements = statements;
			resultSet = null;
			index = 0;
		}

		/// <summary>
		/// Stores the parameters and wraps the first statement's result in a new MultipleResultSet,
		/// replacing any earlier one. Execute does not reset index, so calling it after the
		/// statements run out finds no current statement and throws.
		/// </summary>
		public override IResultSet Execute(QueryParameterCollection parameters) {
			Parameters = parameters;
			StatementBase statement = GetCurrentStatement();
			if (statement == null) {
				throw new NamedException("EvdeFenStatement", ErrorFactory.Format("No statement to execute."));
			}
			IResultSet rs = statement.Execute(Parameters);
			resultSet = new MultipleResultSet(this, rs);
			return resultSet;
		}

		/// <summary>
		/// Execute is overridden and never calls this, so it returns null.
		/// </summary>
		protected internal override IResultSet CreateResultSet() {
			IResultSet result = null;
			return result;
		}

		/// <summary>
		/// On success it copies the new statement's query, command type and behavior onto this
		/// composite. Past the end, index becomes -2. A later call then moves it to -1, which fails
		/// the check again, so the composite stays finished.
		/// </summary>
		protected internal Boolean MoveNextStatement() {
			index = index + 1;
			if ((index > -1) && (index < statements.Length)) {
				StatementBase statement = GetCurrentStatement();
				ParsedQuery = statement.GetQuery();
				CommandType = statement.GetCommandType();
				Behavior = statement.GetBehavior();
				return true;
			} else {
				ParsedQuery = null;
				index = -2;
				return false;
			}
		}

		/// <summary>
		/// Returns null when there is no array or when index is out of range, such as -2 after the
		/// last statement.
		/// </summary>
		public StatementBase GetCurrentStatement() {
			if (statements == null) {
				return null;
			}
			if ((index < statements.Length) && (index >= 0)) {
				return statements[index];
			} else {
				return null;
			}
		}
	}
	/// <summary>
	/// A NamedException whose name is always empty and whose message is the one supplied.
	/// </summary>
	internal class MetaQueryException : NamedException {
		public MetaQueryException(String message) : base("", message) { }
	}
	/// <summary>
	/// A block stream that never holds data. It reports not seekable, not writable, not ready, at
	/// end and not closed. Reads and GetPosition return -1, writes go to Stream.Null, and seek,
	/// length, buffer-size and flush calls do nothing.
	/// </summary>
	internal class NullStreamWriter : IBlockStream {

		/// <summary>
		/// Stream.Null is one shared instance with no backing store, so every NullStreamWriter
		/// writes to and closes the same object.
		/// </summary>
		private System.IO.Stream stream = System.IO.Stream.Null;

		public Boolean CanSeek() {
			return Convert.ToBoolean(false);
		}

		public Boolean CanWrite() {
			return Convert.ToBoolean(false);
		}

		public Boolean IsAtEnd() {
			return Convert.ToBoolean(true);
		}

		public Boolean IsClosed() {
			return Convert.ToBoolean(false);
		}

		public Boolean IsReady() {
			return Convert.ToBoolean(false);
		}

		public void WriteTo(Int64 position, Asn1Codec.SeekDirection mode) { }

		/// <summary>
		/// Returns -1 without touching the buffer, and Read does the same.
		/// </summary>
		public Int32 ReadBuffer(Byte[] buffer) {
			return -1;
		}

		public Int32 Read(Byte[] buffer, Int32 offset, Int32 count) {
			return -1;
		}

		public void Write(Byte[] buffer) {
			// A null buffer throws here, because its Length is read before anything is written.
			WriteRange(buffer, 0, buffer.Length);
		}

		public void WriteRange(Byte[] buffer, Int32 offset, Int32 count) {
			// The stream field is a null stream, so written data is discarded.
			stream.Write(buffer, offset, count);
		}

		public void Seek(Int64 position) { }

		public void SetLength(Int64 length) { }

		public void SetBufferSize(Int32 size) { }

		public void Flush() { }

		public void Close() {
			stream.Close();
		}

		/// <summary>
		/// Always -1, in line with CanSeek reporting false.
		/// </summary>
		public Int64 GetPosition() {
			return -1;
		}
	}
}
