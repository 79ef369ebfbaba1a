/*
 * Adapts the shared data-access base class to SQL Server. It reads catalogs, schemas, columns,
 * procedures and procedure parameters from SQL Server system views, INFORMATION_SCHEMA and the
 * connection's schema collections. It also writes T-SQL for merge, empty temp-table copies and
 * renames. When the caller gives no schema, GetProcedures, GetProcedureParameters and
 * CreateTableInfo drop rows in the sys and INFORMATION_SCHEMA schemas. Rows from the GetColumns
 * query feed CreateColumnInfo, which relies on MapSqlTypeNameToCode and GetSearchableFlag.
 * UnwrapValue checks date values against the static bounds, and the nested ColumnTypeMapper turns
 * type codes into SQL Server DDL type parts.
 */
namespace SqlFunctions {
  using System;
  using System.Data;
  using System.Data.Common;
  using EvdeFen;
  using EvdeFen.Sql;
  using StatementType = EvdeFen.Sql.StatementType;

  internal class SqlServerSchemaProvider : DataAccessBase3 {
    private static TextHolder dateTimeFormat;
    /// <summary>
    /// Upper bound that UnwrapValue checks; a DateTime after it is either rejected or turned into
    /// null.
    /// </summary>
    private static DateTime maxDateTime;
    /// <summary>
    /// Lower bound, 1753-01-01, the earliest value of SQL Server's datetime type; UnwrapValue
    /// rejects or nulls earlier dates.
    /// </summary>
    private static DateTime minDateTime;

    static SqlServerSchemaProvider() {
      dateTimeFormat = new TextHolder("yyyy/MM/dd HH:mm:ss");
      maxDateTime = new DateTime(9999, 12, 31, 23, 59, 59, 0);
      minDateTime = new DateTime(1753, 1, 1, 0, 0, 0, 0);
    }

    public SqlServerSchemaProvider() : base() {
    }

    /// <summary>
    /// Reads the ADO.NET "DataBases" schema collection of the open connection and returns its
    /// database_name values in row order, logging each one. A row whose value is not a string
    /// leaves null in its slot because of the "as string" cast.
    /// </summary>
    public override string[] GetCatalogs() {
      EnsureOpen();
      LogMessage("Invoking getCatalogs()", DataAccessBase3.InfoLogLevel);
      DataTable table = dbConnection.GetSchema("DataBases");
      string[] stringArray = new string[table.Rows.Count];
      string[] strArray;
      int i = 0;
      while (i < table.Rows.Count) {
        DataRow row = table.Rows[i];
        stringArray[i] = row["database_name"] as string;
        string e = "CatalogInfo Catalog:{0}";
        string[] strArray1 = new string[1];
        strArray1[0] = stringArray[i];
        LogMessage(Utilities.FormatWith(e, strArray1), DataAccessBase3.InfoLogLevel);
        i++;
      }
      LogMessage("Success getCatalogs. CatalogCount:" + stringArray.Length, DataAccessBase3.InfoLogLevel);
      strArray = stringArray;
      return strArray;
    }

    public override SchemaInfo[] GetSchemas(string catalog) {
      EnsureOpen();
      string s = "Invoking getSchemas({0})";
      SchemaInfo[] schemaInfoArray;
      string[] strArray = new string[1];
      strArray[0] = catalog;
      LogMessage(Utilities.FormatWith(s, strArray), DataAccessBase3.InfoLogLevel);
      schemaInfoArray = GetSchemaInfos(ExecuteQueryReader(BuildSchemaQuery(catalog, null), null), catalog);
      return schemaInfoArray;
    }

    public override SpInfo[] GetProcedures(string catalog, string schemaPattern, string procedurePattern) {
      SpInfo[] procedures = base.GetProcedures(catalog, schemaPattern, procedurePattern);
      TypedList<SpInfo> list = new TypedList<SpInfo>();
      SpInfo[] spInfoArray;
      int j = 0;
      while (j < procedures.Length) {
        SpInfo spInfo = procedures[j];
        // This parses as A || (B && C). With a non-empty schemaPattern every procedure is kept.
        // With none, procedures whose schema is sys or INFORMATION_SCHEMA in any case are dropped,
        // e.g. sys.sp_help goes while dbo.GetOrders stays.
        bool include = !Utilities.IsNullOrEmpty(schemaPattern) || !Utilities.EqualsIgnoreCase2("sys", spInfo.GetSchemaName()) && !Utilities.EqualsIgnoreCase2("INFORMATION_SCHEMA", spInfo.GetSchemaName());
        if (!include) {
        } else {
          // A new SpInfo is built so that the procedure name goes through StripProcedureSuffix;
          // every other field is copied as read.
          list.Add(new SpInfo(spInfo.GetCatalogName(), spInfo.GetSchemaName(), StripProcedureSuffix(spInfo.GetProcedureName()), spInfo.GetProcedureType(), spInfo.GetDescription(), spInfo.GetExtraInfo()));
        }
        j++;
      }
      spInfoArray = (SpInfo[])(object)list.ToArray(typeof(SpInfo));
      return spInfoArray;
    }

    public override SpParameterInfo[] GetProcedureParameters(string catalog, string schemaPattern, string procedureNamePattern) {
      SpParameterInfo[] procedureParameters = base.GetProcedureParameters(catalog, schemaPattern, procedureNamePattern);
      TypedList<SpParameterInfo> list = new TypedList<SpParameterInfo>();
      SpParameterInfo[] spParameterInfoArray;
      int j = 0;
      while (j < procedureParameters.Length) {
        SpParameterInfo spParameterInfo = procedureParameters[j];
        string str;
        // Same schema rule as in GetProcedures, so parameters are kept exactly for the procedures
        // that method keeps.
        bool include = !Utilities.IsNullOrEmpty(schemaPattern) || !Utilities.EqualsIgnoreCase2("sys", spParameterInfo.GetSchemaName()) && !Utilities.EqualsIgnoreCase2("INFORMATION_SCHEMA", spParameterInfo.GetSchemaName());
        if (!include) {
        } else {
          // A leading "@" is removed, so "@CustomerId" becomes "CustomerId"; names without it stay
          // as they are.
          str = spParameterInfo.GetParameterName().StartsWith("@") ? spParameterInfo.GetParameterName().Substring(1) : spParameterInfo.GetParameterName();
          // The procedure name is cut at ';' the same way as in GetProcedures, so the parameters
          // match the procedure names returned there.
          list.Add(new SpParameterInfo(spParameterInfo.GetOrdinal(), spParameterInfo.GetId(), spParameterInfo.GetCatalogName(), spParameterInfo.GetSchemaName(), StripProcedureSuffix(spParameterInfo.GetProcedureName()), str, spParameterInfo.GetParamType(), spParameterInfo.GetDataType(), spParameterInfo.GetColumnSize(), spParameterInfo.GetPrecision(), spParameterInfo.GetScale(), spParameterInfo.GetIsNullable(), spParameterInfo.GetDataTypeName(), spParameterInfo.GetDescription(), spParameterInfo.GetExtraInfo()));
        }
        j++;
      }
      spParameterInfoArray = (SpParameterInfo[])(object)list.ToArray(typeof(SpParameterInfo));
      return spParameterInfoArray;
    }

    public override ColumnInfo[] GetColumns(string catalog, string schemaPattern, string tableName) {
      EnsureOpen();
      // Prefix for every system view in the query below. With catalog "Sales" it is "[Sales].", so
      // the views read are [Sales].INFORMATION_SCHEMA.COLUMNS and [Sales].sys.*. With no catalog,
      // the connection's current database views are used.
      string str = string.IsNullOrEmpty(catalog) ? "" : QuoteCatalogName(catalog) + ".";
      string e = "Invoking getColumns({0}, {1}, {2})";
      QueryParameterCollection query;
      DataRowReader reader;
      ColumnInfo[] columnInfoArray;
      string[] strArray = new string[3];
      strArray[0] = catalog;
      strArray[1] = schemaPattern;
      strArray[2] = tableName;
      LogMessage(Utilities.FormatWith(e, strArray), DataAccessBase3.InfoLogLevel);
      // Each filter is bound as a parameter, and the WHERE clause pairs it with "or @X is null",
      // so a null catalog, schema or table name matches all rows.
      query = new QueryParameterCollection();
      query.Add(new QueryParameter("TABLE_CATALOG", (object)catalog));
      query.Add(new QueryParameter("TABLE_SCHEMA", (object)schemaPattern));
      query.Add(new QueryParameter("TABLE_NAME", (object)tableName));
      strArray = new string[9];
      // The LEFT JOIN gives IS_IDENTITY and IS_KEY = 1 only to columns in a primary key
      // constraint. These are matched by column name and by OBJECT_ID of the bracketed three-part
      // table name; all other columns get NULL in both.
      strArray[0] = "SELECT *, pk.IS_IDENTITY as IS_IDENTITY, pk.IS_KEY  FROM ";
      strArray[1] = str;
      strArray[2] = "INFORMATION_SCHEMA.COLUMNS c LEFT JOIN (SELECT c.object_id as TABLE_ID, c.name as COLUMN_NAME, c.is_identity as IS_IDENTITY, 1 as IS_KEY FROM ";
      strArray[3] = str;
      strArray[4] = "sys.key_constraints kc  INNER JOIN ";
      strArray[5] = str;
      strArray[6] = "sys.index_columns ic ON kc.parent_object_id = ic.object_id  and kc.unique_index_id = ic.index_id  INNER JOIN ";
      strArray[7] = str;
      strArray[8] = "sys.columns c ON ic.object_id = c.object_id AND ic.column_id = c.column_id WHERE kc.type = 'PK') as pk on pk.COLUMN_NAME = c.COLUMN_NAME AND pk.TABLE_ID = OBJECT_ID(QUOTENAME(TABLE_CATALOG) + '.' + QUOTENAME(TABLE_SCHEMA) + '.' + QUOTENAME(TABLE_NAME)) where (TABLE_CATALOG=@TABLE_CATALOG or @TABLE_CATALOG is null) and (TABLE_SCHEMA=@TABLE_SCHEMA or @TABLE_SCHEMA is null) and (TABLE_NAME=@TABLE_NAME or @TABLE_NAME is null)";
      reader = ExecuteQueryReader(string.Concat(strArray), query);
      // Each row goes through the CreateColumnInfo override below, with an empty column-name list.
      columnInfoArray = GetColumnInfos(reader, new ExpressionList<string>(), catalog, schemaPattern, tableName);
      return columnInfoArray;
    }

    public override void MergeTables(SqlTable sourceTable, SqlTable targetTable) {
      ColumnInfo[] columns;
      ExpressionList<string> strs;
      ExpressionList<int> keyColumns;
      int index, count;
      ColumnInfo columnInfo;
      int[] keyColumnInts;
      string sql;
      // Merge requires IsServerVersionNewer to return true; otherwise a MetaQueryException naming
      // the provider is thrown before any query runs.
      bool n = IsServerVersionNewer();
      if (!n) {
        string s = "The merge operation is not supported in {0} data base.";
        object[] objArray = new object[1];
        objArray[0] = GetProviderName();
        throw new MetaQueryException(ResourceMessages.Format(s, objArray));
      }
      // Column metadata comes from the target table, so the target's columns and primary key drive
      // the statement. For example, target columns (Id as key, Name) give names [Id, Name] and key
      // positions [0].
      columns = GetColumns(targetTable.GetCatalog(), targetTable.GetSchema(), targetTable.GetName());
      strs = new ExpressionList<string>();
      keyColumns = new ExpressionList<int>();
      index = 0;
      count = columns.Length;
      while (index < count) {
        columnInfo = columns[index];
        strs.Add(columnInfo.GetColumnName());
        n = !columnInfo.GetIsKey();
        if (!n) {
          keyColumns.Add(index);
        }
        index++;
      }
      // The key positions are copied from the ExpressionList into a plain int array for
      // BuildIndexSql.
      keyColumnInts = new int[keyColumns.GetCount()];
      index = 0;
      while (index < keyColumnInts.Length) {
        keyColumnInts[index] = keyColumns.GetAt(index);
        index++;
      }
      // The schema factory builds the statement from the target name, source name, column names
      // and key positions. That text runs once through ExecuteQuery with no parameters.
      sql = schemaFactory.BuildIndexSql(BuildTableName(targetTable), BuildTableName(sourceTable), strs, keyColumnInts);
      ExecuteQuery(new SQLQuery(new SqlParser(sql, (SqlStatement)null, StatementType.UNKNOWN), 1), null, 0);
    }

    /// <summary>
    /// Runs one T-SQL batch that copies sourceTable's column layout, without rows, into tempTable
    /// and then gives the copy the source's primary key columns. The tempTable argument is returned
    /// unchanged.
    /// </summary>
    public override SqlTable CreateTempTable(SqlTable sourceTable, SqlTable tempTable, bool forceNew) {
      TextBuilder sBuilder = new TextBuilder();
      sBuilder.TO("DECLARE @column_name nvarchar(255), @query nvarchar(max), @table_name nvarchar(255), @temp_table_name nvarchar(255), @primarykeys nvarchar(max), @force_new BIT\n");
      // Both table names are placed inside T-SQL string literals, so EscapeQuotes doubles any
      // single quote in them first.
      sBuilder.TO("SET @table_name = '").TO(EscapeQuotes(BuildTableName(sourceTable))).TO("'\n");
      sBuilder.TO("SET @temp_table_name = '").TO(EscapeQuotes(BuildTableName(tempTable))).TO("'\n");
      sBuilder.TO("SET @force_new = ").TO(forceNew ? "1" : "0").TO("\n");
      sBuilder.TO("\n");
      // With forceNew, an existing user table under the temp name is dropped first; without it,
      // nothing is dropped.
      sBuilder.TO("IF (@force_new = 1) AND (OBJECT_ID(@temp_table_name, 'U') IS NOT NULL)\n");
      sBuilder.TO("BEGIN\n");
      sBuilder.TO("   SET @query = N'DROP TABLE ' + @temp_table_name\n");
      sBuilder.TO("   EXEC sp_executesql @query;\n");
      sBuilder.TO("END\n");
      sBuilder.TO("\n");
      // WHERE 1=0 makes SELECT INTO create the columns and types while copying no rows.
      sBuilder.TO("SET @query = N'SELECT * INTO ' + @temp_table_name + ' FROM ' + @table_name + ' WHERE 1=0'\n");
      sBuilder.TO("EXEC sp_executesql @query;\n");
      sBuilder.TO("\n");
      // The cursor walks the source table's primary key columns and joins their names with commas,
      // e.g. OrderId then LineNo gives "OrderId,LineNo".
      sBuilder.TO("DECLARE contact_cursor CURSOR FOR\n");
      sBuilder.TO("SELECT c.name as COLUMN_NAME FROM sys.key_constraints kc\n");
      sBuilder.TO("  INNER JOIN sys.index_columns ic ON kc.parent_object_id = ic.object_id  and kc.unique_index_id = ic.index_id\n");
      sBuilder.TO("  INNER JOIN sys.columns c ON ic.object_id = c.object_id AND ic.column_id = c.column_id WHERE kc.type = 'PK' and c.object_id = OBJECT_ID(@table_name);\n");
      sBuilder.TO("\n");
      sBuilder.TO("OPEN contact_cursor;\n");
      sBuilder.TO("FETCH NEXT FROM contact_cursor\n");
      sBuilder.TO("INTO @column_name;\n");
      sBuilder.TO("\n");
      sBuilder.TO("SET @primarykeys = NULL\n");
      sBuilder.TO("WHILE @@FETCH_STATUS = 0\n");
      sBuilder.TO("BEGIN\n");
      // These pieces carry no newline; their leading spaces keep the T-SQL keywords apart once
      // joined.
      sBuilder.TO("  IF @primarykeys IS NULL");
      sBuilder.TO("  BEGIN");
      sBuilder.TO("    SET @primarykeys = @column_name");
      sBuilder.TO("  END");
      sBuilder.TO("  ELSE");
      sBuilder.TO("  BEGIN");
      sBuilder.TO("    SET @primarykeys = @primarykeys + ',' + @column_name");
      sBuilder.TO("  END");
      sBuilder.TO("  FETCH NEXT FROM contact_cursor\n");
      sBuilder.TO("    INTO @column_name;\n");
      sBuilder.TO("END\n");
      sBuilder.TO("\n");
      sBuilder.TO("CLOSE contact_cursor;\n");
      sBuilder.TO("DEALLOCATE contact_cursor;");
      // The collected key list is spliced into ALTER TABLE ... ADD PRIMARY KEY on the new table.
      sBuilder.TO("SET @query = N'ALTER TABLE ' + @temp_table_name + ' ADD PRIMARY KEY (' + @primarykeys + ')'\n");
      sBuilder.TO("EXEC sp_executesql @query;\n");
      ExecuteQuery(new SQLQuery(new SqlParser(sBuilder.ToString(), (SqlStatement)null, StatementType.UNKNOWN), 1), null, 0);
      SqlTable sqlTable = tempTable;
      return sqlTable;
    }

    public override BatchResult ExecuteBulkCopy(IResultSet resultSet, SqlTable table, ExecutionOptions options) {
      string catalog = table.GetCatalog();
      string schema = table.GetSchema();
      BatchResult result;
      // A table with neither catalog nor schema is passed on as it is. Once either one is set, the
      // missing part is filled in: the connection's current Database for the catalog and dbo for
      // the schema. For example, (null, "sales", "T") becomes (current database, "sales", "T").
      bool c = !Utilities.IsNullOrEmpty(catalog) || !Utilities.IsNullOrEmpty(schema);
      if (!c) {
      } else {
        c = !Utilities.IsNullOrEmpty(catalog);
        if (!c) {
          catalog = dbConnection.Database;
        }
        c = !Utilities.IsNullOrEmpty(schema);
        if (!c) {
          schema = "dbo";
        }
        table = new SqlTable(catalog, schema, table.GetName());
      }
      result = base.ExecuteBulkCopy(resultSet, table, options);
      return result;
    }

    protected internal override string GetProviderName() {
      string s = "SQLServer";
      return s;
    }

    protected internal override ProviderBase CreateSchemaFactory(string providerName, string connectionString, TypedHashtable<string, string> properties) {
      // The arguments are not used; the factory returned here is the one registered under
      // System.Data.SqlClient.
      ProviderBase provider = ProviderBase.ForProviderName("System.Data.SqlClient");
      return provider;
    }

    protected internal override DdlTypeMapper CreateQueryProcessor() {
      DdlTypeMapper mapper = new SqlServerSchemaProvider.ColumnTypeMapper(true, true);
      return mapper;
    }

    protected internal override TableInfo CreateTableInfo(DataRowReader reader, string catalog, string schema, bool flag) {
      TableInfo tableInfo = base.CreateTableInfo(reader, catalog, schema, flag);
      TableInfo tableInfo1;
      // Same rule as for procedures: with no schema given, a table in sys or INFORMATION_SCHEMA
      // yields null instead of a TableInfo.
      bool keep = !Utilities.IsNullOrEmpty(schema) || !Utilities.EqualsIgnoreCase2("sys", tableInfo.GetSchemaName()) && !Utilities.EqualsIgnoreCase2("INFORMATION_SCHEMA", tableInfo.GetSchemaName());
      if (!keep) {
        tableInfo1 = null;
      } else {
        tableInfo1 = tableInfo;
      }
      return tableInfo1;
    }

    /// <summary>
    /// Reads lower-case keys in this order: server or else datasource (required), database or else
    /// initialcatalog, integratedsecurity, user or else userid, and password. Each non-empty value
    /// adds one "Key=value;" piece.
    /// </summary>
    protected internal override string BuildConnectionString(TypedHashtable<string, string> dffString) {
      string item;
      string item1;
      string item2;
      string item3;
      string item4;
      string str;
      TextBuilder builder = new TextBuilder();
      item = dffString.Get("server");
      // The fallback key is read only when the first key is absent (null). An empty value under
      // the first key is kept, and for the server it then fails the required check.
      bool length = !(item == null);
      if (!length) {
        item = dffString.Get("datasource");
      }
      length = !Utilities.IsNullOrEmpty(item);
      if (!length) {
        throw CreateDataAccessException("You must provide a database to connect.");
      }
      // Values go in as given: server "srv1" and database "Shop" produce "Data Source=srv1;Initial
      // Catalog=Shop;".
      builder.TO("Data Source=").TO(item).TO(";");
      item1 = dffString.Get("database");
      length = !(item1 == null);
      if (!length) {
        item1 = dffString.Get("initialcatalog");
      }
      length = Utilities.IsNullOrEmpty(item1);
      if (!length) {
        builder.TO("Initial Catalog=").TO(item1).TO(";");
      }
      item2 = dffString.Get("integratedsecurity");
      length = Utilities.IsNullOrEmpty(item2);
      if (!length) {
        builder.TO("Integrated Security=").TO(item2).TO(";");
      }
      item3 = dffString.Get("user");
      length = !(item3 == null);
      if (!length) {
        item3 = dffString.Get("userid");
      }
      length = Utilities.IsNullOrEmpty(item3);
      if (!length) {
        builder.TO("User Id=").TO(item3).TO(";");
      }
      item4 = dffString.Get("password");
      length = Utilities.IsNullOrEmpty(item4);
      if (!length) {
        builder.TO("Password=").TO(item4).TO(";");
      }
      str = builder.ToString();
      return str;
    }

    protected internal override ColumnInfo CreateColumnInfo(DataRowReader reader, ExpressionList<string> columnNames, string catalog, string schema, string table) {
      // Catalog, schema and table come from the row when it has them, otherwise from the caller's
      // arguments.
      string tableCatalog = reader.GetStringOrDefault("table_catalog", catalog);
      string tableSchema = reader.GetStringOrDefault("table_schema", schema);
      string tableName = reader.GetStringOrDefault("table_name", table);
      string columnName = reader.GetString("column_name");
      string dataTypeName = reader.GetString("data_type");
      int dataType = MapSqlTypeNameToCode(dataTypeName);
      bool isIdentity;
      int columnSize;
      bool isKey;
      bool isReadOnly;
      string searchable;
      ExtraInfoMap extraInfo;
      ColumnInfo columnInfo;
      // For uniqueidentifier, the mapped type code is overridden with 9.
      bool flag = !Utilities.EqualsIgnoreCase("uniqueidentifier", dataTypeName);
      if (!flag) {
        dataType = 9;
      }
      isIdentity = reader.GetIntOrDefault("is_identity", 0) > 0;
      // The size is the first of datetime_precision, numeric_precision and
      // character_maximum_length that the row supplies, falling back to 2000.
      columnSize = reader.GetIntOrDefault("datetime_precision", reader.GetIntOrDefault("numeric_precision", reader.GetIntOrDefault("character_maximum_length", 2000)));
      isKey = reader.GetIntOrDefault("IS_KEY", 0) == 1;
      // A size of 16 or a negative size, such as that of nvarchar(max), becomes 4000.
      flag = columnSize != 16 && !(columnSize < 0);
      if (!flag) {
        columnSize = 4000;
      }
      isReadOnly = reader.GetBoolOrFalse("ISREADONLY");
      // Identity columns are always read-only, whatever ISREADONLY says.
      flag = !isIdentity;
      if (!flag) {
        isReadOnly = true;
      }
      searchable = GetSearchableFlag(-99, reader.GetString("data_type"));
      extraInfo = new ExtraInfoMap();
      extraInfo.a("isSearchable", searchable);
      // Type code 3, which MapSqlTypeNameToCode gives to bit, gets size 1.
      flag = !(dataType == 3);
      if (!flag) {
        columnSize = 1;
      }
      int ordinalPosition = reader.GetInt("ordinal_position");
      // Each name part is placed in brackets, e.g. [Shop].[dbo].[Orders].[Id].
      string sqlTableName = "[{0}].[{1}].[{2}].[{3}]";
      string[] strArray = new string[4];
      strArray[0] = tableCatalog;
      strArray[1] = tableSchema;
      strArray[2] = tableName;
      strArray[3] = columnName;
      // The is_nullable text goes through Utilities.ParseBool with false as its fallback. The
      // identity and key flags come from the primary-key join in GetColumns.
      columnInfo = new ColumnInfo(ordinalPosition, Utilities.FormatWith(sqlTableName, strArray), tableCatalog, tableSchema, tableName, (string)null, columnName, (string)null, dataType, columnSize, SchemaHelper2.AdjustLength(dataType, columnSize), reader.GetInt("numeric_scale"), DataAccessBase3.MapCodeToTypeName(dataType), false, true, false, Utilities.ParseBool(reader.GetString("is_nullable"), false), isReadOnly, isKey, isIdentity, (string)null, (string)null, extraInfo);
      return columnInfo;
    }

    /// <summary>
    /// Builds a one-row SELECT of IDENT_CURRENT, given the table's full name as a string literal
    /// and aliased as columnAlias, with the same table set as the source.
    /// </summary>
    protected internal override string GetIdentitySql(string columnAlias, string catalog, string schema, string table) {
      SqlBuilder sqlBuilder = SqlBuilder.CreateBuilder("Sqlite");
      sqlBuilder.SetBuildOptions(RebuildOptions.SQL);
      sqlBuilder.SetStatement(new SqlSelectStatement(sqlBuilder.GetDialectProcessor()));
      sqlBuilder.SetLimitOrTop(new SqlValueExpression(SqlValueType.NUMBER, "1"), (SqlExpression)null);
      SqlCollection<SqlColumn> sqlCollections = new SqlCollection<SqlColumn>();
      SqlCollection<SqlExpression> sqlExpressions = new SqlCollection<SqlExpression>();
      SqlTable sqlTable = new SqlTable(catalog, schema, table);
      sqlExpressions.Add((SqlExpression)(new SqlValueExpression(SqlValueType.STRING, sqlTable.GetFullName())));
      SqlFormulaColumn sqlFormulaColumn = new SqlFormulaColumn("IDENT_CURRENT", columnAlias, sqlExpressions);
      sqlCollections.Add((SqlColumn)sqlFormulaColumn);
      sqlBuilder.SetColumns(sqlCollections);
      sqlBuilder.SetTable(sqlTable);
      string str = sqlBuilder.Build();
      return str;
    }

    protected internal override string GetSearchableFlag(int dataType, string typeName) {
      string s;
      // xml columns are reported as "false" for searchable; every other type uses the base rule.
      bool e = !Utilities.EqualsIgnoreCase("xml", typeName);
      if (!e) {
        s = "false";
      } else {
        s = base.GetSearchableFlag(dataType, typeName);
      }
      return s;
    }

    /// <summary>
    /// Overrides a few SQL Server type names, matched case-insensitively: bit to 3; datetimeoffset,
    /// datetime2 and smalldatetime to 6; money and smallmoney to 7; varbinary and binary to 1. Any
    /// other name goes to the base mapping.
    /// </summary>
    protected internal override int MapSqlTypeNameToCode(string typeName) {
      int num;
      bool e = !Utilities.EqualsIgnoreCase2(typeName, "bit");
      if (!e) {
        num = 3;
      } else {
        e = !Utilities.EqualsIgnoreCase2(typeName, "datetimeoffset");
        if (!e) {
          num = 6;
        } else {
          e = !Utilities.EqualsIgnoreCase2(typeName, "datetime2");
          if (!e) {
            num = 6;
          } else {
            e = !Utilities.EqualsIgnoreCase2(typeName, "smalldatetime");
            if (!e) {
              num = 6;
            } else {
              e = !Utilities.EqualsIgnoreCase2(typeName, "money");
              if (!e) {
                num = 7;
              } else {
                e = !Utilities.EqualsIgnoreCase2(typeName, "smallmoney");
                if (!e) {
                  num = 7;
                } else {
                  e = !Utilities.EqualsIgnoreCase2(typeName, "varbinary");
                  if (!e) {
                    num = 1;
                  } else {
                    e = !Utilities.EqualsIgnoreCase2(typeName, "binary");
                    if (!e) {
                      num = 1;
                    } else {
                      num = base.MapSqlTypeNameToCode(typeName);
                    }
                  }
                }
              }
            }
          }
        }
      }
      return num;
    }

    protected internal override object UnwrapValue(object value, int dataType, int options) {
      DateTime dateTime;
      object obj1;
      // The base conversion runs first, and its result is returned unless one of the cases below
      // replaces it.
      object obj = base.UnwrapValue(value, dataType, options);
      int num = dataType;
      bool e;
      switch (num) {
        case 5:
        case 6:
        case 27:
          // Only DateTime values are range-checked against minDateTime and maxDateTime; for
          // example, 1700-01-01 lies before the lower bound.
          e = !(value is DateTime);
          if (!e) {
            dateTime = (DateTime)value;
            e = !Utilities.IsAfter(dateTime, maxDateTime) && !Utilities.IsBefore(dateTime, minDateTime);
            if (!e) {
              // When options has the ReplaceInvalidDateValue bit set, an out-of-range date becomes
              // null. Otherwise an exception carrying the value's text is thrown.
              e = (options & DataAccessBase3.ReplaceInvalidDateValue) <= 0;
              if (e) {
                string e1 = "RealDbException";
                string str = "Data time [{0}] does not fall within the expected range.";
                object[] d = new object[1];
                d[0] = value.ToString();
                throw ResourceMessages.CreateException(e1, str, d);
              } else {
                obj = (object)null;
              }
            }
          }
          break;
        case 3:
          e = !(value is bool);
          if (!e) {
            // The original value, not the base result, is used here: true becomes the int 1 and
            // false becomes 0.
            obj = (bool)value ? 1 : 0;
          }
          break;
      }
      obj1 = obj;
      return obj1;
    }

    public override string BuildStatementText(SqlStatement statement) {
      SqlAlterTableStatement sqlAlterTableStatement;
      ReNameTableAction reNameTableAction;
      ReNameColumnAction reNameColumnAction;
      string str;
      string str1;
      // Only ALTER TABLE statements with a rename-table or rename-column action get custom text.
      // Everything else, including null, goes to the base builder.
      bool count = statement == null || !((object)statement is SqlAlterTableStatement);
      if (!count) {
        sqlAlterTableStatement = (SqlAlterTableStatement)(object)statement;
        count = !((object)sqlAlterTableStatement.GetAlterTableAction() is ReNameTableAction);
        if (!count) {
          reNameTableAction = (ReNameTableAction)(object)(sqlAlterTableStatement.GetAlterTableAction());
          // The old name is the BuildTableName text of the statement's table, and the new name is
          // the bare target table name with single quotes doubled, e.g. EXEC sp_rename '...',
          // 'Sales'.
          string str2 = "EXEC sp_rename '{0}', '{1}'";
          string[] fullName = new string[2];
          fullName[0] = BuildTableName(sqlAlterTableStatement.GetTable());
          fullName[1] = EscapeQuotes(reNameTableAction.GetNameToTable().GetName());
          str1 = Utilities.FormatWith(str2, fullName);
          return str1;
        }
        count = !((object)sqlAlterTableStatement.GetAlterTableAction() is ReNameColumnAction);
        if (!count) {
          reNameColumnAction = (ReNameColumnAction)(object)(sqlAlterTableStatement.GetAlterTableAction());
          // The column is named as table name, a dot and the quoted column name. The third
          // argument 'COLUMN' makes sp_rename rename that column rather than an object.
          str = BuildTableName(sqlAlterTableStatement.GetTable()) + "." + rebuildOptions.QuoteIdentifierWithDot(reNameColumnAction.GetSrcColumn().GetColumnName());
          string str3 = "EXEC sp_rename '{0}', '{1}', 'COLUMN'";
          string[] strArray = new string[2];
          strArray[0] = str;
          strArray[1] = EscapeQuotes(reNameColumnAction.GetNameToColumn().GetColumnName());
          str1 = Utilities.FormatWith(str3, strArray);
          return str1;
        }
      }
      str1 = base.BuildStatementText(statement);
      return str1;
    }

    public static bool IsSqlServer(string str) {
      // Case-insensitive match of "microsoft sql server" or the ADO.NET provider name
      // "System.Data.SqlClient"; null or empty input gives false.
      bool flag = !Utilities.IsNullOrEmpty(str) && (Utilities.EqualsIgnoreCase2(str, "microsoft sql server") || Utilities.EqualsIgnoreCase2(str, "System.Data.SqlClient"));
      return flag;
    }

    /// <summary>
    /// Builds a query over sys.schemas that returns TABLE_SCHEMA and TABLE_CATALOG columns,
    /// optionally inside a bracketed catalog.
    /// </summary>
    private string BuildSchemaQuery(string tableCatalog, string tableSchema) {
      // The built-in schemas and fixed database roles; they are listed alone or given a null
      // catalog, depending on the catalog argument.
      string str = " ('guest','INFORMATION_SCHEMA','sys','db_owner', 'db_accessadmin', 'db_securityadmin', 'db_ddladmin'  ,'db_backupoperator','db_datareader','db_datawriter','db_denydatareader','db_denydatawriter') ";
      string str1 = "sys.schemas";
      string str2 = "sys.schemas.name";
      string str3;
      string str4;
      bool flag = string.IsNullOrEmpty(tableCatalog);
      if (!flag) {
        str1 = QuoteCatalogName(tableCatalog) + "." + str1;
        str2 = QuoteCatalogName(tableCatalog) + "." + str2;
      }
      str3 = "select " + str2 + " 'TABLE_SCHEMA',";
      // When the catalog equals the empty string, the query lists only these built-in names, each
      // with a null catalog. Otherwise it lists all schemas, with null for the built-in ones and,
      // for the rest, the escaped catalog literal, or DB_NAME() when the catalog is null. For
      // example, "Sales" gives CASE WHEN [Sales].sys.schemas.name IN (...) THEN null ELSE 'Sales'
      // END from [Sales].sys.schemas.
      flag = !Utilities.EqualsIgnoreCase(tableCatalog, "");
      if (!flag) {
        str3 = str3 + "null 'TABLE_CATALOG' ";
      } else {
        str3 = str3 + " CASE WHEN " + str2 + "  IN " + str + " THEN null ELSE ";
        flag = string.IsNullOrEmpty(tableCatalog);
        if (!flag) {
          str3 = str3 + "'" + EscapeQuotes(tableCatalog) + "' ";
        } else {
          str3 = str3 + " DB_NAME() ";
        }
        str3 = str3 + " END 'TABLE_CATALOG' ";
      }
      str3 = str3 + "   from " + str1;
      flag = !Utilities.EqualsIgnoreCase(tableCatalog, "");
      if (!flag) {
        // A non-null tableSchema adds a LIKE @schemaName filter, which the caller then has to bind
        // as a parameter.
        flag = null == tableSchema;
        if (!flag) {
          str3 = str3 + " where " + str2 + " like @schemaName  and ";
        } else {
          str3 = str3 + " where ";
        }
        str3 = str3 + str2 + " in " + str;
      } else {
        flag = null == tableSchema;
        if (!flag) {
          str3 = str3 + " where " + str2 + " like @schemaName  ";
        }
      }
      // Sorts by the second column, TABLE_CATALOG, then by schema name.
      str3 = str3 + " order by 2, 1";
      str4 = str3;
      return str4;
    }

    /// <summary>
    /// Brackets a catalog name for T-SQL and doubles any ']' inside it, e.g. a]b becomes [a]]b].
    /// The name must not be null; callers check for null or empty first.
    /// </summary>
    private static string QuoteCatalogName(string name) {
      return "[" + name.Replace("]", "]]") + "]";
    }

    /// <summary>
    /// Doubles single quotes for use inside a T-SQL string literal, e.g. it's becomes it''s; null
    /// comes back as null.
    /// </summary>
    private string EscapeQuotes(string value) {
      string str;
      string str1;
      bool flag = value == null || !value.Contains("'");
      if (!flag) {
        value = value.Replace("'", "''");
      }
      str1 = value;
      str = str1;
      return str;
    }

    /// <summary>
    /// When the name contains ';', the result is StringUtil.h called with the name, 0 and the index
    /// of the first ';'. Null, empty and ';'-free names come back unchanged.
    /// </summary>
    private string StripProcedureSuffix(string name) {
      int num;
      string str;
      bool flag = Utilities.IsNullOrEmpty(name);
      if (!flag) {
        num = name.IndexOf(';');
        flag = num < 0;
        if (!flag) {
          name = StringUtil.h(name, 0, num);
        }
      }
      str = name;
      return str;
    }

    internal sealed class ColumnTypeMapper : DdlTypeMapper {
      public ColumnTypeMapper(bool first, bool second)
        : base(first, second) {
      }

      /// <summary>
      /// Returns type name, length and scale, with empty strings for unused parts. Length or scale
      /// text that does not parse becomes -1 before the switch.
      /// </summary>
      protected override string[] BuildTypeDefinition(string typeName, string length, string scale, bool keepLength) {
        string[] strArray = new string[3];
        strArray[0] = "";
        strArray[1] = "";
        strArray[2] = "";
        int num = DataAccessBase3.MapStandardSqlType(typeName);
        int num1 = Utilities.ParseInt(length, -1);
        int num2 = Utilities.ParseInt(scale, -1);
        bool flag;

        switch (num) {
          case 16:
            // Types that become nvarchar use max when the length is missing or unparsable, or
            // above 4000 without keepLength. For example, "200" gives nvarchar 200, and "5000"
            // with keepLength false gives nvarchar max.
            flag = num1 != -1 && (keepLength || !(num1 > 4000));
            if (!flag) {
              strArray[0] = "nvarchar";
              strArray[1] = "max";
            } else {
              strArray[0] = "nvarchar";
              strArray[1] = num1.ToString();
            }
            break;
          case 11:
            strArray[0] = "int";
            break;
          case 8:
            strArray[0] = "float";
            strArray[1] = "53";
            break;
          case 6:
            strArray[0] = "datetime";
            break;
          case 17:
            strArray[0] = "time";
            break;
          case 12:
            strArray[0] = "bigint";
            break;
          case 5:
            strArray[0] = "date";
            break;
          case 7:
            strArray[0] = "decimal";
            // Precision is clamped to 1..38 and scale to 0..38, then scale is capped at precision.
            // Length "50" with scale "60" gives 38, 38; missing values give 1, 0.
            if (num1 < 1) {
              num1 = 1;
            }
            if (num1 > 38) {
              num1 = 38;
            }
            if (num2 < 0) {
              num2 = 0;
            }
            if (num2 > 38) {
              num2 = 38;
            }
            if (num2 > num1) {
              num2 = num1;
            }
            strArray[1] = num1.ToString();
            strArray[2] = num2.ToString();
            break;
          case 1:
            strArray[0] = "binary";
            strArray[1] = num1.ToString();
            break;
          case 3:
            strArray[0] = "bit";
            break;
          case 15:
            strArray[0] = "float";
            strArray[1] = "24";
            break;
          case 10:
            strArray[0] = "smallint";
            break;
          case 2:
            strArray[0] = "tinyint";
            break;
          // Any type code without a case throws, with the type name in the message, so no DDL text
          // is produced for it.
          default: {
            string str3 = "SQLServerDataAccess";
            string str4 = "The data type {0} is not supported in DDL statement.";
            object[] objArray = new object[1];
            objArray[0] = typeName;
            throw ResourceMessages.CreateException(str3, str4, objArray);
          }
        }
        return strArray;
      }
    }
  }
}
