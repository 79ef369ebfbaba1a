using System;
using System.Data;
using System.Text;
using EvdeFen.Sql;
using MelmeTro;
using Asn1Codec;

namespace dbops
{
	/// <summary>
	/// MySQL and MariaDB adapter over RealDbDataAccess, reached through the MySql.Data.MySqlClient
	/// provider. A MySQL schema is a database; every database sits in the one catalog "def".
	/// </summary>
	public class MySQLDataAccess : RealDbDataAccess
	{
		private const string dbDriverName = "MySql.Data.MySqlClient";

		public override string[] GetCatalogs()
		{
			this.CheckConnection();
			this.Log("Invoking getCatalogs()", RealDbDataAccess.VERBOSITY_INFO);
			return GetCatalogsFromResultSet(ExecuteSimpleQuery("SELECT DISTINCT CATALOG_NAME AS TABLE_CATALOG FROM information_schema.SCHEMATA", null));
		}

		public override SchemaInfo[] GetSchemas(string catalog)
		{
			this.CheckConnection();
			this.Log(String.Format("Invoking getSchemas({0})", catalog), RealDbDataAccess.VERBOSITY_INFO);
			return GetSchemaInfosFromResultSet(ExecuteSimpleQuery("SELECT CATALOG_NAME AS TABLE_CATALOG, SCHEMA_NAME AS TABLE_SCHEMA FROM information_schema.SCHEMATA", null), catalog);
		}

		/// <summary>
		/// The provider's Procedures collection takes no restrictions, so the routines are read
		/// from information_schema; schema and procedure may hold SQL wildcards.
		/// </summary>
		public override SpInfo[] GetProcedures(string catalog, string schema, string procedure)
		{
			this.CheckConnection();
			this.Log(String.Format("Invoking getProcedures({0}, {1})", catalog, schema), RealDbDataAccess.VERBOSITY_INFO);
			string query = "SELECT ROUTINE_CATALOG AS specific_catalog, ROUTINE_SCHEMA AS specific_schema, ROUTINE_NAME AS specific_name, ROUTINE_TYPE AS routine_type FROM information_schema.ROUTINES WHERE 1=1";
			QueryParameterCollection queryParameterCollection = new QueryParameterCollection();
			if (!String.IsNullOrEmpty(schema))
			{
				query += " AND ROUTINE_SCHEMA LIKE @schema";
				queryParameterCollection.Add(new QueryParameter("schema", schema));
			}
			if (!String.IsNullOrEmpty(procedure))
			{
				query += " AND ROUTINE_NAME LIKE @procedure";
				queryParameterCollection.Add(new QueryParameter("procedure", procedure));
			}
			query += " ORDER BY ROUTINE_SCHEMA, ROUTINE_NAME";
			return GetSpInfosFromResultSet(ExecuteSimpleQuery(query, queryParameterCollection), catalog, schema);
		}

		/// <summary>
		/// A function's return value is listed by the server as a parameter without a mode; it is
		/// left out, as it is no parameter a caller passes.
		/// </summary>
		public override SpParameterInfo[] GetProcedureParameters(string catalog, string schema, string procedure)
		{
			this.CheckConnection();
			this.Log(String.Format("Invoking getProcedureParameters({0}, {1}, {2})", catalog, schema, procedure), RealDbDataAccess.VERBOSITY_INFO);
			string query = "SELECT SPECIFIC_CATALOG AS specific_catalog, SPECIFIC_SCHEMA AS specific_schema, SPECIFIC_NAME AS specific_name, PARAMETER_NAME AS parameter_name, PARAMETER_MODE AS parameter_mode, DATA_TYPE AS data_type, ORDINAL_POSITION AS ordinal_position, CHARACTER_MAXIMUM_LENGTH AS character_maximum_length, NUMERIC_PRECISION AS numeric_precision, NUMERIC_SCALE AS numeric_scale, DATETIME_PRECISION AS datetime_precision FROM information_schema.PARAMETERS WHERE PARAMETER_MODE IS NOT NULL";
			QueryParameterCollection queryParameterCollection = new QueryParameterCollection();
			if (!String.IsNullOrEmpty(schema))
			{
				query += " AND SPECIFIC_SCHEMA LIKE @schema";
				queryParameterCollection.Add(new QueryParameter("schema", schema));
			}
			if (!String.IsNullOrEmpty(procedure))
			{
				query += " AND SPECIFIC_NAME LIKE @procedure";
				queryParameterCollection.Add(new QueryParameter("procedure", procedure));
			}
			query += " ORDER BY SPECIFIC_SCHEMA, SPECIFIC_NAME, ORDINAL_POSITION";
			return GetSpParameterInfosFromResultSet(ExecuteSimpleQuery(query, queryParameterCollection), catalog, schema, procedure);
		}

		public override TypedList<string> GetPrimaryKeys(string catalog, string schema, string table)
		{
			this.Log(String.Format("Invoking getPrimaryKeys({0}, {1}, {2})", catalog, schema, table), RealDbDataAccess.VERBOSITY_INFO);
			if (String.IsNullOrEmpty(table))
			{
				return new TypedList<string>();
			}
			this.CheckConnection();
			string query = "SELECT COLUMN_NAME AS column_name FROM information_schema.KEY_COLUMN_USAGE WHERE CONSTRAINT_NAME = 'PRIMARY' AND TABLE_NAME = @table AND TABLE_SCHEMA = COALESCE(@schema, DATABASE()) ORDER BY ORDINAL_POSITION";
			QueryParameterCollection queryParameterCollection = new QueryParameterCollection();
			queryParameterCollection.Add(new QueryParameter("table", table));
			queryParameterCollection.Add(new QueryParameter("schema", String.IsNullOrEmpty(schema) ? null : schema));
			return GetPrimaryKeysFromResultSet(ExecuteSimpleQuery(query, queryParameterCollection), catalog, schema, table);
		}

		/// <summary>
		/// The provider's Columns collection tells an auto-increment column by its EXTRA text, not
		/// by is_identity, so that flag is set here.
		/// </summary>
		protected internal override ColumnInfo GetColumnInfo(SafeResultSet rs, TypedList<string> pKeys, string catalog, string schema, string table)
		{
			ColumnInfo info = base.GetColumnInfo(rs, pKeys, catalog, schema, table);
			string extra = rs.GetString("extra", "");
			if (extra.IndexOf("auto_increment", StringComparison.OrdinalIgnoreCase) < 0)
			{
				return info;
			}
			return new ColumnInfo(info.GetOrdinal(), info.GetId(), info.GetCatalogName(), info.GetSchemaName(), info.GetTableName(), info.GetTableAlias(), info.GetColumnName(), info.GetColumnAlias(), info.GetDataType(), info.GetColumnSize(), info.GetPrecision(), info.GetScale(), info.GetDataTypeName(), info.GetIsDbGenerated(), info.GetIsOwnedByDB(), info.GetIsHidden(), info.GetIsNullable(), info.GetIsReadonly(), info.GetIsKey(), true, info.GetDescription(), info.GetReference(), info.GetExtraInfo());
		}

		/// <summary>
		/// The id the last INSERT on this connection generated, under the identity column's name.
		/// </summary>
		protected internal override string GetIdentityValueSql(string identityColumn, string catalog, string schema, string table)
		{
			return "SELECT LAST_INSERT_ID() AS `" + identityColumn.Replace("`", "``") + "`";
		}

		protected internal override string GetName()
		{
			return "MySQL";
		}

		protected internal override ConnectionProvider GetDbFactory(string provider, string connectionString, TypedHashtable<string, string> connProps)
		{
			return ConnectionProvider.Create(dbDriverName);
		}

		protected internal override RealDbModifier GetRealDbModifier()
		{
			return new RealDbModifier(false, true);
		}

		protected internal override string BuildConnectionString(TypedHashtable<string, string> connProps)
		{
			StringBuilder builder = new StringBuilder();
			String host = connProps.Get2("host");
			if (null == host || host.Length <= 0)
			{
				throw new MIRORELException("MySQL", "You must provide a server to connect.");
			}
			builder.Append("Server=").Append(host).Append(';');
			String port = connProps.Get2("port");
			if (!String.IsNullOrEmpty(port))
			{
				builder.Append("Port=").Append(port).Append(';');
			}
			String database = connProps.Get2("database");
			if (!String.IsNullOrEmpty(database))
			{
				builder.Append("Database=").Append(database).Append(';');
			}
			String user = connProps.Get2("userid");
			if (!String.IsNullOrEmpty(user))
			{
				builder.Append("User ID=").Append(user).Append(';');
			}
			String password = connProps.Get2("password");
			if (!String.IsNullOrEmpty(password))
			{
				builder.Append("Password=").Append(password).Append(';');
			}
			return builder.ToString();
		}

		protected internal override object NormalizeValue(object value, int dbType, int options)
		{
			if (value is FlexDate)
			{
				return ((FlexDate)value).Clone().ToDateTime();
			}
			return value;
		}

		/// <summary>
		/// Accepts the short name "mysql" or the provider name, ignoring case.
		/// </summary>
		public static bool ProviderEquals(string provider)
		{
			return !String.IsNullOrEmpty(provider) && (String.Equals(provider, "mysql", StringComparison.OrdinalIgnoreCase) || String.Equals(provider, dbDriverName, StringComparison.OrdinalIgnoreCase));
		}
	}
}
