using System;
using System.Data;
using System.Data.Common;
using EvdeFen;
using EvdeFen.Sql;
using Asn1Codec;

namespace dbops {
  public class CommunitySqliteDataAccess : RealDbDataAccess {

    /// <summary>
    /// Provider type name used both to create the connection factory and to recognise the provider
    /// in ProviderEquals.
    /// </summary>
    private const string SqliteConnectionName = "Community.CsharpSqlite.SQLiteClient.SqliteConnection";

    /// <summary>
    /// Builds the option object on the first call and returns that same instance afterwards, with
    /// multiple connections turned off.
    /// </summary>
    public override DbOption GetDbOption() {
      if (dbOption == null) {
        dbOption = new DbOption(new DbOptionBuilder());
        dbOption.AllowMultipleConnections = false;
      }
      return dbOption;
    }

    public override void Connect() {
      base.Connect();
      ExecuteQuery(new EvdeFen.Sql.SQLQuery(new EvdeFen.Sql.SqlParser("PRAGMA journal_mode = OFF;", (EvdeFen.Sql.SqlStatement)null, EvdeFen.Sql.StatementType.UNKNOWN), 1), new EvdeFen.Sql.QueryParameterCollection(), 0);
      ExecuteQuery(new EvdeFen.Sql.SQLQuery(new EvdeFen.Sql.SqlParser("PRAGMA synchronous = OFF;", (EvdeFen.Sql.SqlStatement)null, EvdeFen.Sql.StatementType.UNKNOWN), 1), new EvdeFen.Sql.QueryParameterCollection(), 0);
      ExecuteQuery(new EvdeFen.Sql.SQLQuery(new EvdeFen.Sql.SqlParser("PRAGMA auto_vacuum = 1;", (EvdeFen.Sql.SqlStatement)null, EvdeFen.Sql.StatementType.UNKNOWN), 1), new EvdeFen.Sql.QueryParameterCollection(), 0);
      ExecuteQuery(new EvdeFen.Sql.SQLQuery(new EvdeFen.Sql.SqlParser("PRAGMA count_changes = 0;", (EvdeFen.Sql.SqlStatement)null, EvdeFen.Sql.StatementType.UNKNOWN), 1), new EvdeFen.Sql.QueryParameterCollection(), 0);
    }

    /// <summary>
    /// Returns the same catalog name whichever file is open, matching GetCatalogNameFromResultSet.
    /// </summary>
    public override string[] GetCatalogs() {
      this.CheckConnection();
      this.Log("Invoking getCatalogs()", RealDbDataAccess.VERBOSITY_INFO);

      // For SQLite, we can default to one catalog as it typically represents the single
      // SQLite database file connected.
      this.Log("Single Catalog:EvdeFen", RealDbDataAccess.VERBOSITY_INFO);
      return new string[] { "EvdeFen" };
    }


    public override DbCommand PrepareUpsertStatement(EvdeFen.Sql.SqlTable table, EvdeFen.Sql.ColumnInfo[] tableSchema, out DataTable dataTable)
    {
      var rebuildOptions = this.rebuildOptions;

      var finalColumnNames   = new TextBuilder();
      var valuesPlaceholders = new TextBuilder();

      for (int i = 0; i < tableSchema.Length; i++)
      {
        var columnInfo = tableSchema[i];

        // Adds a comma before every column except the first, in both lists at once, so names and
        // placeholders stay paired.
        if (finalColumnNames.Length > 0)
        {
          finalColumnNames.Append(",");
          valuesPlaceholders.Append(",");
        }

        finalColumnNames.Append(rebuildOptions.QuoteIdentifierWithDot(columnInfo.GetColumnAlias()));
        valuesPlaceholders.Append(new EvdeFen.Sql.SqlValueExpression($"@p{i+1}").GetValueAsNamedParameter(rebuildOptions));
      }

      var fullTableName = this.BuildTableName(table);

      string sql = "REPLACE INTO " + fullTableName + " (" + finalColumnNames + ") VALUES (" + valuesPlaceholders + ")";

      var returnValue = this.GetRebuildOptions();
      var cmd = this.GetDbConnection().CreateCommand();
      cmd.CommandText = sql;
      // No output values are copied back into the DataTable row after the command runs.
      cmd.UpdatedRowSource = UpdateRowSource.None;

      // Each parameter's SourceColumn names a DataTable column of the same alias, so a row's
      // values map onto the parameters by name.
      dataTable = new DataTable();

      // Add Parameters and DataTable columns
      for (int i = 0; i < tableSchema.Length; ++i) {
        var columnInfo = tableSchema[i];
        var parameter = cmd.CreateParameter();

        parameter.SourceColumn = columnInfo.GetColumnAlias();
        parameter.ParameterName = new EvdeFen.Sql.SqlValueExpression($"@p{i+1}").GetValueAsNamedParameter(returnValue);

        cmd.Parameters.Add(parameter);
        dataTable.Columns.Add(new DataColumn(columnInfo.GetColumnAlias(), typeof(object)));
      }

      return cmd;
    }


    /// <summary>
    /// A null catalog or "EvdeFen" yields one schema named by GetName, which is "SQLite". Any other
    /// catalog yields an empty array.
    /// </summary>
    public override EvdeFen.Sql.SchemaInfo[] GetSchemas(string catalog) {
      this.CheckConnection();
      this.Log(string.Format("Invoking getSchemas({0})", catalog), RealDbDataAccess.VERBOSITY_INFO);
      if (catalog != null && !catalog.Equals("EvdeFen")) {
        return new EvdeFen.Sql.SchemaInfo[0]; // No other catalogs exist
      }
      this.Log(string.Format("Single Schema. Catalog:{0}, Schema:{1}", "EvdeFen", this.GetName()), RealDbDataAccess.VERBOSITY_INFO);
      return new EvdeFen.Sql.SchemaInfo[] { new EvdeFen.Sql.SchemaInfo("EvdeFen", this.GetName(), null) };
    }

    protected internal override EvdeFen.Sql.TableInfo[] GetTables(string catalog, string schema, bool isTableOnly) {
      this.CheckConnection();
      this.Log(string.Format("Invoking getTables({0}, {1})", catalog, schema), RealDbDataAccess.VERBOSITY_INFO);
      // For ADO.NET SQLite, getSchema("Tables") typically doesn't require catalog/schema restrictions.
      SafeResultSet rs = new SafeResultSet(connection.GetSchema(isTableOnly ? "Tables" : "Views", new string[1]));
      // isTableOnly chooses the "Tables" or "Views" collection. The single null restriction leaves
      // it unfiltered, and catalog and schema reach only the helper.
      return this.GetTableInfosFromResultSet(rs, catalog, schema, isTableOnly);
    }

    public override EvdeFen.Sql.ColumnInfo[] GetColumns(string catalog, string schema, string table) {
      this.CheckConnection();
      this.Log(string.Format("Invoking getColumns({0}, {1}, {2})", catalog, schema, table), RealDbDataAccess.VERBOSITY_INFO);
      // The first restriction slot filters the Columns collection by table name. An empty key list
      // is passed because the pk flag is read from each row instead.
      object rs = new SafeResultSet(connection.GetSchema("Columns", new string[] { table }));
      return GetColumnInfosFromResultSet(rs as SafeResultSet, new TypedList<string>(), catalog, schema, table);
    }

    /// <summary>
    /// Returns an empty array after checking the connection and never queries the database.
    /// </summary>
    public override EvdeFen.Sql.SpInfo[] GetProcedures(string catalog, string schema, string procedure) {
      this.CheckConnection();
      this.Log(string.Format("Invoking getProcedures({0}, {1})", catalog, schema), RealDbDataAccess.VERBOSITY_INFO);
      return new EvdeFen.Sql.SpInfo[0]; // SQLite does not support stored procedures
    }

    public override EvdeFen.Sql.SpParameterInfo[] GetProcedureParameters(string catalog, string schema, string procedure) {
      this.CheckConnection();
      this.Log(string.Format("Invoking getProcedureParameters({0}, {1}, {2})", catalog, schema, procedure), RealDbDataAccess.VERBOSITY_INFO);
      return new EvdeFen.Sql.SpParameterInfo[0]; // SQLite does not support stored procedures
    }


    protected internal override string GetName() {
      return "SQLite";
    }

    /// <summary>
    /// Ignores provider, connectionString and connProps and always creates the factory from the
    /// fixed type name.
    /// </summary>
    protected internal override ConnectionProvider GetDbFactory(string provider, string connectionString, TypedHashtable<string, string> connProps) {
      return ConnectionProvider.Create(SqliteConnectionName);
    }

    protected internal override RealDbModifier GetRealDbModifier() {
      return new RealDbModifier(false, false);
    }

    /// <summary>
    /// Ignores the row, so every table and column reports catalog "EvdeFen".
    /// </summary>
    protected internal override string GetCatalogNameFromResultSet(SafeResultSet rs) {
      return "EvdeFen";
    }

    protected internal override string GetSchemaNameFromResultSet(SafeResultSet rs) {
      return GetName();
    }

    /// <summary>
    /// "database" wins over "datasource". If both are missing or empty, or the file is not
    /// accessible, it throws. For example, database=app.db gives "Data Source=app.db", and no other
    /// property is added.
    /// </summary>
    protected internal override string BuildConnectionString(TypedHashtable<string, string> connProps) {
      string db = connProps.Get2("database");
      if (db == null) {
        db = connProps.Get2("datasource");
      }
      // The type test is false for null, so a missing value fails here as well.
      if (!(db is string) || db.Length <= 0) {
        throw new MelmeTro.MIRORELException("SQLite", "You must provide a value for the database to connect to.");
      } 

      if (!new FileItem(db).IsAccessible()) {
        throw new MelmeTro.MIRORELException("SQLite", "The specified database could not be found: " + db + ".");
      }
      var builder = new TextBuilder();

      builder.Append("Data Source=").Append(db);

      return builder.ToString();
    }

    /// <summary>
    /// Reads the rows' cid, name, notnull and pk fields. Every column gets the fixed type code 16
    /// and size 4000, whatever its declared type. Nullable is the inverse of notnull. Catalog
    /// EvdeFen, schema SQLite, table Users and column Id give "[EvdeFen].[SQLite].[Users].[Id]". A
    /// null result set yields an empty array, and a non-null one is closed after the last row.
    /// </summary>
    protected internal ColumnInfo[] GetColumnInfosFromResultSet(SafeResultSet resultSet, TypedList<string> pKeys, string catalog, string schema, string table) {
      var columnInfoCollection = new TypedList<ColumnInfo>();

      if (resultSet != null) {
        while (resultSet.Next())
        {
          var s2 = GetCatalogNameFromResultSet(resultSet);
          var s3 = GetSchemaNameFromResultSet(resultSet);
          var s4 = resultSet.GetString("name");

          var columnType = 16;
          var columnSize = 4000;

          var columnInfo = new ColumnInfo(
              resultSet.GetInt("cid"),
              string.Format("[{0}].[{1}].[{2}].[{3}]", s2, s3, table, s4),
              s2,
              s3,
              table,
              (string) null,
              s4,
              (string) null,
              columnType,
              columnSize,
              0,
              0,
              RealDbDataAccess.GetDataTypeName(columnType),
              false,
              true,
              false,
              !resultSet.GetBool("notnull"),
              false,
              resultSet.GetBool("pk"),
              false,
              (string) null,
              (string) null,
              (ObjectHashtable) null);

          if (columnInfo != null) {
            this.Log(string.Format("GetColumnInfosFromResultSet Name:{0}, Type:{1}, TypeCode:{2}", columnInfo.GetColumnName(), columnInfo.GetDataTypeName(), "" + columnInfo.GetDataType()), RealDbDataAccess.VERBOSITY_INFO);
            columnInfoCollection.Add(columnInfo);
          }
        }

        resultSet.Close();
      }

      this.Log("Success getColumns. columnCount:" + columnInfoCollection.GetCount(), RealDbDataAccess.VERBOSITY_INFO);

      return columnInfoCollection.ToArrayOf(typeof(ColumnInfo));
    }

    /// <summary>
    /// FlexDate is checked before the type codes, so a date is turned into DateTime rather than a
    /// string. Type 17 stringifies any value. Type 3 turns bools into integers, so true becomes 1.
    /// Everything else passes through unchanged.
    /// </summary>
    protected internal override object NormalizeValue(object value, int dbType, int options) {
      if (value == null) {
        return null;
      }
      if (value is FlexDate) {
        return ((FlexDate)value).Clone().ToDateTime();
      }
      if (dbType == 17) {
        return value.ToString();
      }
      if (dbType == 3 && value is bool) {
        return (bool)value ? 1 : 0;
      }
      return value;
    }

    /// <summary>
    /// For type 6 a DateTime keeps its ticks and is only marked Utc, so 10:00 stays 10:00 with no
    /// zone shift. Values that are not DateTime come back raw, and other types go to the base.
    /// </summary>
    protected internal override object GetValueWithType(IDataReader reader, int columnIndex, int dataType) {
      if (dataType == 6) {
        var value = reader.GetValue(columnIndex);
        if (value is DateTime) {
          return new DateTime(((DateTime)value).Ticks, DateTimeKind.Utc);
        }
        return value;
      }
      return base.GetValueWithType(reader, columnIndex, dataType);
    }

    /// <summary>
    /// Ignores catalog and schema. ("Id", …, "Users") gives "SELECT MAX(Id) AS Id FROM Users", the
    /// highest value in the column.
    /// </summary>
    protected internal override string GetIdentityValueSql(string identityColumn, string catalog, string schema, string table) {
      return string.Format("SELECT MAX({0}) AS {1} FROM {2}", identityColumn, identityColumn, table);
    }

    protected internal override IBulkTransfer CreateBulkTransfer() {
      var bulkTransfer = new ColumnComparer(this, this.logger);
      bulkTransfer.SetVerbose(false);
      return bulkTransfer as IBulkTransfer;
    }
    /// <summary>
    /// Null means the marker is not yet read. An empty format caches "", so the factory is asked
    /// only once.
    /// </summary>
    private string myDbParameterMarker = null;

    protected internal override string BuildParameterName(string parameterName) {
      if (myDbParameterMarker == null) {
        var sr = dbFactory.GetParameterFormat();
        if (!string.IsNullOrEmpty(sr)) {
          myDbParameterMarker = sr.Substring(0, 1);
        } else {
          myDbParameterMarker = "";
        }
      }
      return myDbParameterMarker + parameterName;
    }

    /// <summary>
    /// Exact, case-sensitive match, so "SQLite" returns false, and null or empty input returns
    /// false.
    /// </summary>
    public static bool ProviderEquals(string provider) {
      return !string.IsNullOrEmpty(provider) && (provider.Equals("sqlite") || provider.Equals(SqliteConnectionName));
    }
  }
}
