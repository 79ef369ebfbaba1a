/*
 * Adapts the generic relational data-access layer to PostgreSQL through the Npgsql provider.
 * Connect records the connected database as the only catalog and caches whether MERGE is
 * supported. Metadata calls run information_schema or pg_catalog queries, or Npgsql GetSchema
 * collections, and pass the result sets to base-class converters. GetColumns sets
 * identitySequenceName before building column infos, and GetColumnInfo compares each column with
 * it, so that field always reflects the table last passed to GetColumns. MergeTableRows copies
 * rows from a source table into a destination, either through one built MERGE statement or through
 * an UPDATE followed by an INSERT of missing keys.
 */
using System;
using System.Data;
using System.Data.Common;
using EvdeFen.Sql;
using MelmeTro;
using System.Text;
using System.IO;
using Asn1Codec;

namespace dbops
{
	public partial class PostGreSQLDataAccess : RealDbDataAccess
	{
		/// <summary>
		/// Provider name given to ConnectionProvider.Create whatever provider GetDbFactory
		/// receives; ProviderEquals also accepts it.
		/// </summary>
		private const string dbDriverName = "Npgsql";

		/// <summary>
		/// First serial or identity column name of the table last passed to GetColumns, or null
		/// when that table has none.
		/// </summary>
		private string identitySequenceName;

		/// <summary>
		/// False until Connect sets it; MergeTableRows reads it to choose between the MERGE path
		/// and the UPDATE plus INSERT path.
		/// </summary>
		private bool dbVersionSupportMerge;

		public override string[] GetCatalogs()
		{
			this.CheckConnection();
			this.Log("Invoking getCatalogs()", RealDbDataAccess.VERBOSITY_INFO);
			this.Log(String.Concat(new String[]
			{
				"Single Catalog:",
				this.databaseName
			}), RealDbDataAccess.VERBOSITY_INFO);
			// A PostgreSQL connection exposes only the database it is connected to, so the single
			// catalog is the name Connect stored.
			return new string[]
			{
				this.databaseName
			};
		}

		public override SchemaInfo[] GetSchemas(string catalog)
		{
			this.CheckConnection();
			this.Log(String.Format("Invoking getSchemas({0})", catalog), RealDbDataAccess.VERBOSITY_INFO);
			// All rows of information_schema.schemata are fetched; the catalog filter is not in
			// the SQL and is left to GetSchemaInfosFromResultSet.
			return GetSchemaInfosFromResultSet(ExecuteSimpleQuery(@"select catalog_name as TABLE_CATALOG, schema_name as TABLE_SCHEMA from information_schema.schemata", null), catalog);
		}

		public override SpInfo[] GetProcedures(string catalog, string schema, string procedure)
		{
			this.CheckConnection();
			this.Log(String.Format("Invoking getProcedures({0}, {1})", catalog, schema), RealDbDataAccess.VERBOSITY_INFO);
			// Lists every function in pg_proc with its namespace; the catalog column is always
			// NULL and every row is typed 'Function'. The description join is a LEFT JOIN, so
			// functions without a description still appear with a NULL REMARKS.
			String query = @"SELECT NULL AS specific_catalog, n.nspname AS specific_schema, p.proname AS specific_name, d.description AS REMARKS, 'Function' AS routine_type " +
						   @" FROM pg_catalog.pg_namespace n, pg_catalog.pg_proc p " +
						   @" LEFT JOIN pg_catalog.pg_description d ON (p.oid=d.objoid) " +
						   @" LEFT JOIN pg_catalog.pg_class c ON (d.classoid=c.oid AND c.relname='pg_proc') " +
						   @" LEFT JOIN pg_catalog.pg_namespace pn ON (c.relnamespace=pn.oid AND pn.nspname='pg_catalog') " +
						   @" WHERE p.pronamespace=n.oid ";
			QueryParameterCollection queryParameterCollection = new QueryParameterCollection();
			// The schema filter uses LIKE, so callers may pass % and _ patterns; a null or empty
			// schema means all schemas.
			if (!String.IsNullOrEmpty(schema))
			{
				query = query + " AND n.nspname LIKE @schema ";
				queryParameterCollection.Add(new QueryParameter("schema", schema));
			}
			query = query + " ORDER BY specific_schema, specific_name ";
			object resultSet = ExecuteSimpleQuery(query, queryParameterCollection);
			Array arrayInfos = GetSpInfosFromResultSet((SafeResultSet)resultSet, catalog, schema);
			return (SpInfo[])arrayInfos;
		}

		public override SpParameterInfo[] GetProcedureParameters(string catalog, string schema, string procedure)
		{
			this.CheckConnection();
			this.Log(String.Format("Invoking getProcedureParameters({0}, {1}, {2})", catalog, schema, procedure), RealDbDataAccess.VERBOSITY_INFO);
			string text = "select information_schema.PARAMETERS.ordinal_position as ordinal_position, information_schema.PARAMETERS.specific_catalog as specific_catalog, information_schema.PARAMETERS.specific_schema as specific_schema, information_schema.PARAMETERS.parameter_mode as parameter_mode, information_schema.PARAMETERS.parameter_name as parameter_name, information_schema.PARAMETERS.data_type as data_type, information_schema.routines.routine_name as specific_name from information_schema.PARAMETERS LEFT OUTER JOIN information_schema.routines ON information_schema.PARAMETERS.specific_name = information_schema.routines.specific_name Where information_schema.PARAMETERS.specific_catalog = @catalog";
			QueryParameterCollection queryParameterCollection = new QueryParameterCollection();
			// The catalog filter uses the connected database name, not the catalog argument.
			queryParameterCollection.Add(new QueryParameter("catalog", this.databaseName));
			if (!String.IsNullOrEmpty(schema))
			{
				text += " AND information_schema.PARAMETERS.specific_schema LIKE @schema ";
				queryParameterCollection.Add(new QueryParameter("schema", schema));
			}
			if (!String.IsNullOrEmpty(procedure))
			{
				// routine_name comes from the joined routines view, so the procedure filter
				// matches the plain routine name rather than specific_name.
				text += " AND information_schema.routines.routine_name LIKE @procedure ";
				queryParameterCollection.Add(new QueryParameter("procedure", procedure));
			}
			object resultSet = ExecuteSimpleQuery(text, queryParameterCollection);
			Array spParameterInfosFromResultSet = GetSpParameterInfosFromResultSet((SafeResultSet)resultSet, catalog, schema, procedure);
			return (SpParameterInfo[])spParameterInfosFromResultSet;
		}

		public override ColumnInfo[] GetColumns(string catalog, string schema, string table)
		{
			this.CheckConnection();
			this.Log(String.Format("Invoking getColumns({0}, {1}, {2})", catalog, schema, table), RealDbDataAccess.VERBOSITY_INFO);
			// Primary keys and the identity column are looked up before the column rows are read,
			// since the column conversion reads both.
			TypedList<string> primaryKeys = GetPrimaryKeys(catalog, schema, table);
			this.identitySequenceName = getIdentitySequenceName(table);
			// Restriction values go in catalog, schema, table order; a null entry leaves that part
			// unrestricted.
			object resultSet = new SafeResultSet(connection.GetSchema("Columns", new String[]
			{
				catalog,
				schema,
				table
			}));
			Array columnInfosFromResultSet = GetColumnInfosFromResultSet((SafeResultSet)resultSet, primaryKeys, catalog, schema, table);
			return (ColumnInfo[])columnInfosFromResultSet;
		}

		/// <summary>
		/// Npgsql lists views in its own Views collection and never under Tables.
		/// </summary>
		protected internal override TableInfo[] GetTables(string catalog, string schema, bool isTableOnly)
		{
			if (isTableOnly)
			{
				return base.GetTables(catalog, schema, true);
			}
			// Only reached when views are wanted; the null third restriction returns every view of
			// the schema.
			return GetTableInfosFromResultSet(new SafeResultSet(connection.GetSchema("Views", new string[] { catalog, schema, null })), catalog, schema, false);
		}

		public override TypedList<string> GetPrimaryKeys(string catalog, string schema, string table)
		{
			this.Log(String.Format("Invoking getPrimaryKeys({0}, {1}, {2})", catalog, schema, table), RealDbDataAccess.VERBOSITY_INFO);
			TypedList<string> primaryKeys = new TypedList<string>();
			// An empty table name returns an empty list without checking the connection or running
			// a query.
			if (String.IsNullOrEmpty(table))
			{
				return primaryKeys;
			}
			this.CheckConnection();
			// Each index's indkey array is expanded with _pg_expandarray, so every key column
			// becomes a row with its position n, and only primary indexes are kept. A null schema
			// matches every schema through the "@schema is null" branch.
			string select = "SELECT n.nspname AS TABLE_SCHEM,  " +
							" ct.relname AS TABLE_NAME, a.attname AS COLUMN_NAME,  " +
							" (i.keys).n AS KEY_SEQ, ci.relname AS PK_NAME" +
							" FROM pg_catalog.pg_class ct  " +
							"  JOIN pg_catalog.pg_attribute a ON (ct.oid = a.attrelid)  " +
							"  JOIN pg_catalog.pg_namespace n ON (ct.relnamespace = n.oid)  " +
							"  JOIN (SELECT i.indexrelid, i.indrelid, i.indisprimary, " +
							"             information_schema._pg_expandarray(i.indkey) AS keys" +
							"        FROM pg_catalog.pg_index i) i" +
							"    ON (a.attnum = (i.keys).x AND a.attrelid = i.indrelid)  " +
							"  JOIN pg_catalog.pg_class ci ON (ci.oid = i.indexrelid) WHERE true " +
							" AND (n.nspname=@schema or @schema is null) " +
							" AND ct.relname = @table " +
							" AND i.indisprimary " +
							" ORDER BY table_name, pk_name, key_seq";
			object resultSet = null;
			QueryParameterCollection queryParameterCollection = new QueryParameterCollection();
			queryParameterCollection.Add(new QueryParameter("schema", schema));
			queryParameterCollection.Add(new QueryParameter("table", table));
			try
			{
				resultSet = ExecuteSimpleQuery(select, queryParameterCollection);
				primaryKeys = GetPrimaryKeysFromResultSet((SafeResultSet)resultSet, catalog, schema, table);
			}
			catch (Exception ex)
			{
				// Any failure while querying or reading is rethrown as a MIRORELException tagged
				// GetPrimaryKeysMetaData, carrying the text from
				// MimeCodecException.GetExceptionText.
				throw new MIRORELException("GetPrimaryKeysMetaData", MimeCodecException.GetExceptionText(ex));
			}
			finally
			{
				// The result set is closed once GetPrimaryKeysFromResultSet has read it.
				if (resultSet != null)
				{
					((SafeResultSet)resultSet).Close();
				}
			}
			return primaryKeys;
		}

		public override void MergeTableRows(SqlTable source, SqlTable destination)
		{
			String queryString;

			if (this.dbVersionSupportMerge)
			{
				queryString = getMergeSQL(source, destination);
			}
			else
			{
				queryString = getNonMergeSQL(source, destination);
			}
			
			// The built text runs as one execution; on the non-merge path it holds two statements
			// separated by a semicolon.
			this.ExecuteQuery(new SQLQuery(new SqlParser(queryString, (SqlStatement)null, EvdeFen.Sql.StatementType.UNKNOWN), 1), null, 0);
		}

		#region TABLE OPERATIONS
		public override SqlTable CreateTemporaryTable(SqlTable orgTable, SqlTable tempTable, bool forceNew)
		{
			object value = this.BuildTableName(tempTable);
			object value2 = this.BuildTableName(orgTable);
			
			// With forceNew any existing table of that name is dropped first; without it, CREATE
			// fails when the temporary table already exists.
			if (forceNew)
			{
				var dropTable = String.Format("DROP TABLE IF EXISTS {0};\n", value);
				this.ExecuteQuery(new SQLQuery(new SqlParser(dropTable, (SqlStatement)null, EvdeFen.Sql.StatementType.UNKNOWN), 1), null, 0);
			}
			
			// LIKE ... INCLUDING ALL copies the original's column definitions, defaults,
			// constraints and indexes, but no rows.
			string queryString = String.Format("CREATE TABLE {0} ( LIKE {1} INCLUDING ALL);", value, value2);
			this.ExecuteQuery(new SQLQuery(new SqlParser(queryString, (SqlStatement)null, EvdeFen.Sql.StatementType.UNKNOWN), 1), null, 0);
			return tempTable;
		}

		#endregion

		protected internal override string GetName()
		{
			return "PostGreSQL";
		}

		protected internal override ConnectionProvider GetDbFactory(string provider, string connectionString, TypedHashtable<string, string> connProps)
		{
			return ConnectionProvider.Create(dbDriverName);
		}

		public override void Connect()
		{
			base.Connect();
			// The database name is taken from the open connection, so base.Connect must run first;
			// it becomes the single catalog.
			databaseName = this.connection.Database;
			if (String.IsNullOrEmpty(databaseName))
			{
				throw Exception("The database name is empty.");
			}
			// Evaluated once per Connect and cached for MergeTableRows.
			this.dbVersionSupportMerge = this.IsSupportMerge();
		}

		protected internal override RealDbModifier GetRealDbModifier()
		{
			return new PostGreSQLDataAccess.PostgreSqlDdlModifier(true, true);
		}

		protected internal override string GetCatalogNameFromResultSet(SafeResultSet rs)
		{
			// The result set is ignored; every catalog name is the connected database.
			return this.databaseName;
		}

		protected internal override string GetProcedureCatalogNameFromResultSet(SafeResultSet rs)
		{
			return this.databaseName;
		}

		protected internal override void ApplyStatementTimeout(DbCommand statement, int timeout)
		{
			statement.CommandTimeout = timeout;
		}

		/// <summary>
		/// Host and port are required, while database, userid and password are appended only when
		/// non-empty. Example: host "db1", port "5432", database "sales" and no credentials give
		/// "Host=db1;Port=5432;Database=sales;". A port stored as a non-string value is rejected as
		/// if missing.
		/// </summary>
		protected internal override string BuildConnectionString(TypedHashtable<string, string> connProps)
		{
			StringBuilder safeStringBuilder = new StringBuilder();
			String host = connProps.Get2("host");
			if (null == host || host.Length <= 0)
			{
				throw new MIRORELException("PostgreSQL", "You must provide a server to connect.");
			}
			safeStringBuilder.Append("Host=").Append(host).Append(';');

			Object portObj = connProps.Get2("port");
			if (!(portObj is String) || ((String)portObj).Length <= 0)
			{
				throw new MIRORELException("PostgreSQL", "To connect please provide a value for port.");
			}
			safeStringBuilder.Append("Port=").Append((String)(portObj)).Append(';');

			Object catalogObj = connProps.Get2("database");
			if (catalogObj is String && ((String)catalogObj).Length > 0)
			{
				safeStringBuilder.Append("Database=").Append(catalogObj as String).Append(';');
			}

			Object userObj = connProps.Get2("userid");
			if ((userObj is String) && ((String)userObj).Length > 0)
			{
				safeStringBuilder.Append("UserName=").Append(userObj).Append(';');
			}
			Object passwordObj = connProps.Get2("password");
			if (passwordObj != null && ((String)passwordObj).Length > 0)
			{
				safeStringBuilder.Append("Password=").Append(passwordObj).Append(';');
			}
			return safeStringBuilder.ToString();
		}

		protected internal override ColumnInfo GetColumnInfo(SafeResultSet rs, TypedList<string> pKeys, string catalog, string schema, string table)
		{
			Object obj = base.GetColumnInfo(rs, pKeys, catalog, schema, table);
			// Numeric columns are reported as decimal with type code 7, the code the DDL modifier
			// maps back to decimal.
			bool flag = String.Equals(rs.GetString("data_type"), "numeric");
			bool flag2 = String.Equals(((ColumnInfo)obj).GetColumnName(), this.identitySequenceName);
			// Only when one of the two flags is set is a copy built, with every other value taken
			// from the base result. The identity match goes into the constructor argument after
			// the key flag; a non-numeric identity column keeps its own type. With no identity
			// column the field is null, so flag2 stays false for every named column.
			if (flag2 || flag)
			{
				/* get the same ColumnInfo except for some values */
				String dataType = flag ? "decimal"                        : ((ColumnInfo)obj).GetDataTypeName();
				int dataTypeCode = flag ? 7 /* decimal */                  : ((ColumnInfo)obj).GetDataType();
				return new ColumnInfo(((ColumnInfo)obj).GetOrdinal(), ((ColumnInfo)obj).GetId(), ((ColumnInfo)obj).GetCatalogName(), ((ColumnInfo)obj).GetSchemaName(), ((ColumnInfo)obj).GetTableName(), ((ColumnInfo)obj).GetTableAlias(), ((ColumnInfo)obj).GetColumnName(), ((ColumnInfo)obj).GetColumnAlias(), dataTypeCode, ((ColumnInfo)obj).GetColumnSize(), ((ColumnInfo)obj).GetPrecision(), ((ColumnInfo)obj).GetScale(), dataType, ((ColumnInfo)obj).GetIsDbGenerated(), ((ColumnInfo)obj).GetIsOwnedByDB(), ((ColumnInfo)obj).GetIsHidden(), ((ColumnInfo)obj).GetIsNullable(), ((ColumnInfo)obj).GetIsReadonly(), ((ColumnInfo)obj).GetIsKey(), flag2, ((ColumnInfo)obj).GetDescription(), ((ColumnInfo)obj).GetReference(), ((ColumnInfo)obj).GetExtraInfo());
			}
			return (ColumnInfo)obj;
		}

		private string getIdentitySequenceName(string table)
		{
			// Matches columns whose default calls nextval, as serial columns do, or that are
			// marked identity; it filters on table_name only, across all schemas.
			String query = "SELECT column_name, column_default FROM information_schema.columns WHERE table_name = @table AND (column_default LIKE 'nextval%' OR is_identity = 'YES')";
			QueryParameterCollection queryParameterCollection = new QueryParameterCollection();
			queryParameterCollection.Add(new QueryParameter("table", table));
			object obj = null;
			try
			{
				obj = this.ExecuteSimpleQuery(query, queryParameterCollection);
				// Only the first row is read, so this returns the first serial or identity column of
				// the table, from any schema; null when the table has none.
				if (((SafeResultSet)obj).Next())
				{
					return ((SafeResultSet)obj).GetString("column_name");
				}
			}
			catch (Exception ex)
			{
				// Failures are rethrown as a MIRORELException tagged GetIdentityColumn.
				throw new MIRORELException("GetIdentityColumn", MimeCodecException.GetExceptionText(ex));
			}
			finally
			{
				if (obj != null)
				{
					((SafeResultSet)obj).Close();
				}
			}
			return null;
		}

		protected internal override string GetIdentityValueSql(string identityColumn, string catalog, string schema, string table)
		{
			// Example: column id and table orders give SELECT MAX("id") AS id FROM "orders";
			// catalog and schema are not used.
			String query = "SELECT MAX(\"{0}\") AS {1} FROM \"{2}\"";
			string result = String.Format(query, new String[]
			{
				identityColumn,
				identityColumn,
				table
			});
			return result;
		}

		protected internal override object NormalizeValue(object value, int dbType, int options)
		{
			if (value is FlexDate)
			{
				// FlexDate values are passed to the provider as DateTime, converted from a clone.
				return ((FlexDate)value).Clone().ToDateTime();
			}
			// For type code 3, the code the DDL modifier writes as boolean, a non-bool value
			// becomes true only when it equals a boxed int 1. So 1 gives true, while 0, the string
			// "1" or the long 1L give false.
			if (3 == dbType && !(value is bool))
			{
				return Object.Equals(value, 1);
			}
			return value;
		}

		protected internal override object GetValueWithType(IDataReader reader, int columnIndex, int dataType)
		{
			object obj;
			// For type code 6, written as timestamp in DDL, a DateTime keeps its ticks and is
			// marked Utc without shifting: 10:00 stays 10:00 with Kind Utc. Other values pass
			// through unchanged.
			if (6 == dataType)
			{
				object value = reader.GetValue(columnIndex);
				if (value is DateTime)
				{
					DateTime dateTime = (DateTime)value;
					obj = new DateTime(dateTime.Ticks, DateTimeKind.Utc);
					return obj;
				}
				obj = value;
				return obj;
			}
			obj = base.GetValueWithType(reader, columnIndex, dataType);
			return obj;
		}

		/// <summary>
		/// Checks if the specified provider is for postgresql.
		/// </summary>
		/// <param name="provider">The provider.</param>
		public static bool ProviderEquals(string provider)
		{
			return !String.IsNullOrEmpty(provider) && (String.Equals(provider, "postgresql", StringComparison.OrdinalIgnoreCase) || String.Equals(provider, "Npgsql", StringComparison.OrdinalIgnoreCase));
		}

		protected internal override int GetTypeCode(string dataType)
		{
			// Maps Postgres short integer names to this layer's codes: int2 (smallint) to 10,
			// int4 (integer) to 11, int8 (bigint) to 12.
			if (String.Equals(dataType, "int2", StringComparison.OrdinalIgnoreCase))
			{
				return 10;
			}
			if (String.Equals(dataType, "int4", StringComparison.OrdinalIgnoreCase))
			{
				return 11;
			}
			if (String.Equals(dataType, "int8", StringComparison.OrdinalIgnoreCase))
			{
				return 12;
			}
			return base.GetTypeCode(dataType);
		}

		private String getMergeSQL(SqlTable source, SqlTable destination)
		{
			// Collects every destination column name and the positions of key columns, and gives
			// both to dbFactory.BuildIndexStatement. Example: columns id (key), name and qty give
			// names [id, name, qty] and pkArray [0].
			ColumnInfo[] columns = this.GetColumns(destination.GetCatalog(), destination.GetSchema(), destination.GetName());
			TypedList<string> columnNames = new TypedList<string>();
			TypedList<int> keys = new TypedList<int>();
			int i = 0;
			int num = columns.Length;
			while (i < num)
			{
				object obj = columns[i];
				columnNames.Add(((ColumnInfo)obj).GetColumnName());
				if (((ColumnInfo)obj).GetIsKey())
				{
					keys.Add(i);
				}
				i++;
			}
			int[] pkArray = new int[keys.GetCount()];
			i = 0;
			while (i < pkArray.Length)
			{
				pkArray[i] = keys.Get(i);
				i++;
			}

			String queryMerge = dbFactory.BuildIndexStatement(BuildTableName(destination), BuildTableName(source), columnNames, pkArray);

			return queryMerge;
		}

		private string getNonMergeSQL(SqlTable source, SqlTable destination)
		{
			ColumnInfo[] columns = this.GetColumns(destination.GetCatalog(), destination.GetSchema(), destination.GetName());

			// The UPDATE comes first and changes only rows whose keys already match; the INSERT
			// then adds source rows whose keys the destination lacks.
			string updateQuery = BuildUpdateQuery(columns, source, destination);
			string insertQuery = BuildInsertQuery(columns, source, destination);

			string queryMerge = String.Concat(updateQuery, insertQuery);

			return queryMerge;
		}

		/// <summary>
		/// Sets every destination column, keys included, from the matching source column, and joins
		/// one A.key=B.key term per key column with AND in the WHERE. Example: key id plus name
		/// give UPDATE dest AS A SET id=B.id,name=B.name FROM src AS B WHERE A.id=B.id; with names
		/// quoted by QuoteColumnName.
		/// </summary>
		private string BuildUpdateQuery(ColumnInfo[] columns, SqlTable source, SqlTable destination)
		{
			StringBuilder stringBuilder = new StringBuilder();
			StringBuilder stringBuilder2 = new StringBuilder();
			stringBuilder.Append("UPDATE ").Append(BuildTableName(destination)).Append(" AS A");
			stringBuilder.Append(" SET ");
			for (int i = 0; i < columns.Length; i++)
			{
				object obj = columns[i];
				string columnName = ((ColumnInfo)obj).GetColumnName();
				if (i > 0)
				{
					stringBuilder.Append(",");
				}
				
				stringBuilder.Append(QuoteColumnName(columnName)).Append("=").Append("B.").Append(QuoteColumnName(columnName));

				if (((ColumnInfo)obj).GetIsKey())
				{
					if (stringBuilder2.Length > 0)
					{
						stringBuilder2.Append(" AND ");
					}
					stringBuilder2.Append("A.").Append(QuoteColumnName(columnName)).Append("=");
					stringBuilder2.Append("B.").Append(QuoteColumnName(columnName));
				}
			}
			stringBuilder.Append(" FROM ").Append(BuildTableName(source)).Append(" AS B");
			stringBuilder.Append(" WHERE ").Append(stringBuilder2.ToString()).Append(";");

			return stringBuilder.ToString();
		}

		/// <summary>
		/// Builds INSERT INTO dest (columns) SELECT columns FROM src WHERE key NOT IN (SELECT key
		/// FROM dest), with one NOT IN test per key column joined by AND. The text has no trailing
		/// semicolon and follows the UPDATE's.
		/// </summary>
		private string BuildInsertQuery(ColumnInfo[] columns, SqlTable source, SqlTable destination)
		{
			StringBuilder stringBuilder = new StringBuilder();
			StringBuilder stringBuilder2 = new StringBuilder();
			StringBuilder stringBuilder3 = new StringBuilder();
			stringBuilder.Append("INSERT INTO ").Append(BuildTableName(destination));
			stringBuilder.Append(" (");
			stringBuilder2.Append("SELECT ");
			for (int i = 0; i < columns.Length; i++)
			{
				object obj = columns[i];
				string columnName = ((ColumnInfo)obj).GetColumnName();
				if (i > 0)
				{
					stringBuilder.Append(",");
					stringBuilder2.Append(",");
				}
				stringBuilder.Append(QuoteColumnName(columnName));
				stringBuilder2.Append(QuoteColumnName(columnName));
				
				if (((ColumnInfo)obj).GetIsKey())
				{
					if (stringBuilder3.Length > 0)
					{
						stringBuilder3.Append(" AND ");
					}
					stringBuilder3.Append(QuoteColumnName(columnName)).Append(" NOT IN ")
						.Append(" (SELECT ").Append(QuoteColumnName(columnName)).Append(" FROM ")
						.Append(BuildTableName(destination)).Append(")");
				}
			}
			stringBuilder2.Append(" FROM ").Append(BuildTableName(source));
			stringBuilder2.Append(" WHERE ").Append(stringBuilder3.ToString());
			stringBuilder.Append(") ").Append(stringBuilder2.ToString());
			string result = stringBuilder.ToString();
			return result;
		}

		internal sealed partial class PostgreSqlDdlModifier : RealDbModifier {
			/// <summary>
			/// Upper bounds for the precision and scale written for decimal columns.
			/// </summary>
			private const int MAX_NUMERIC_PRECISION = 31;

			private const int MAX_NUMERIC_SCALE = 31;

			public PostgreSqlDdlModifier(bool convertBoolToShort, bool avoidRealType)
			: base(convertBoolToShort, avoidRealType)
			{
			}

			/// <summary>
			/// Returns the type name, then the length or precision, then the scale, with an empty
			/// string for each unused part; unknown type codes throw.
			/// </summary>
			protected override string[] ConvertColumnDefinitionTypeInfos(string dataType, String characterMaximumLength, String numericPrecision, bool isNullable)
			{
				string[] array = new string[]
				{
					"",
					"",
					""
				};
				int typeCode = RealDbDataAccess.ConvertSQLTypeToTypeCode(dataType);
				int myLength = ToInt(characterMaximumLength, -1);
				// characterMaximumLength serves as decimal precision and numericPrecision as
				// decimal scale; null or non-numeric text becomes -1.
				int myScale = ToInt(numericPrecision, -1);
				switch (typeCode)
				{
				case 16:
					// Code 16 becomes varchar(n) when the length is known and the column is
					// nullable or at most 4000 long. Otherwise it becomes text, so a non-nullable
					// length of 5000 gives text while a nullable one gives varchar(5000).
					if (myLength != -1 && (isNullable || myLength <= 4000))
					{
						array[0] = "varchar";
						array[1] = myLength.ToString();
						return array;
					}
					array[0] = "text";
					return array;
				case 11:
					array[0] = "integer";
					return array;
				case 8:
					array[0] = "float";
					return array;
				case 6:
					array[0] = "timestamp";
					return array;
				case 17:
					array[0] = "time";
					return array;
				case 12:
					array[0] = "bigint";
					return array;
				case 5:
					array[0] = "date";
					return array;
				case 7:
					array[0] = "decimal";
					// Precision is clamped to 1..31 and scale to 0..31, then to no more than the
					// precision. Example: length -1 and scale 5 give decimal(1,1); length 40 and
					// scale 35 give decimal(31,31).
					if (myLength < 1)
					{
						myLength = 1;
					}
					if (myLength > MAX_NUMERIC_PRECISION)
					{
						myLength = MAX_NUMERIC_PRECISION;
					}
					if (myScale < 0)
					{
						myScale = 0;
					}
					if (myScale > MAX_NUMERIC_SCALE)
					{
						myScale = MAX_NUMERIC_SCALE;
					}
					if (myScale > myLength)
					{
						myScale = myLength;
					}
					array[1] = myLength.ToString();
					array[2] = myScale.ToString();
					return array;
				case 1:
					array[0] = "bytea";
					return array;
				case 3:
					array[0] = "boolean";
					return array;
				case 15:
					array[0] = "float";
					// Code 15 is written as float(24).
					array[1] = "24";
					return array;
				case 10:
					array[0] = "smallint";
					return array;
				// Codes 2 and 10 both become smallint; codes 11 and 12 give integer and bigint,
				// the reverse of GetTypeCode's int4 and int8 mapping.
				case 2:
					array[0] = "smallint";
					return array;
				}
				string method = "PostgreSQLDataAccess";
				string format = "The data type {0} is not supported in DDL statement.";
				object[] list1 = new object[]
				{
					dataType
				};
				throw RealDbExceptions.Exception(method, format, list1);
			}

			private static int ToInt(string value, int defaultValue)
			{
				int result;
				// int.TryParse returns false for null, so a missing value also yields the default.
				return int.TryParse(value, out result) ? result : defaultValue;
			}
		}
	}
}
