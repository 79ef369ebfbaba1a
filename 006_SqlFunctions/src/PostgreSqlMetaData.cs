/*
 * Supplies the PostgreSQL behavior of DataAccessBase3: metadata lookups against information_schema
 * and pg_catalog, type-code mapping and value unwrapping, and connection-string assembly. It also
 * generates the SQL that copies a table's structure and merges one table's rows into another.
 * Connect must run first, since it stores the database name used as the only catalog and caches
 * which merge path the server takes. GetColumns stores the table's identity column in a field
 * before building column infos, and CreateColumnInfo reads that field to flag the identity column
 * and to recode numeric columns as decimal. MergeTables reads the key columns through GetColumns
 * and then runs one generated statement.
 */
namespace SqlFunctions
{
    using System;
    using System.Data;
    using System.Data.Common;
    using System.Data.OleDb;
    using System.Text;

    using EvdeFen.Sql;

    internal partial class PostgreSqlMetaData : DataAccessBase3
    {
      /// <summary>
      /// Set by GetColumns for the table being described and read by CreateColumnInfo. Holds null
      /// when the table has no nextval default and no identity column.
      /// </summary>
      private string identityColumn;
      /// <summary>
      /// Taken from the open connection in Connect. Serves as the single catalog and as the catalog
      /// filter for procedure parameters.
      /// </summary>
      private string databaseName;
      /// <summary>
      /// Cached in Connect and used by MergeTables to choose between the upsert statement and the
      /// UPDATE plus INSERT pair.
      /// </summary>
      private bool isServerVersionNewer;

      public override string[] GetCatalogs()
      {
        EnsureOpen();
        LogMessage("Invoking getCatalogs()", DataAccessBase3.InfoLogLevel);

        LogMessage("Single Catalog:" + databaseName, DataAccessBase3.InfoLogLevel);
        // No catalog query is run; the connected database is reported as the only catalog.
        string[] catalogs = new string[] { databaseName };
        return catalogs;
      }

      public override SchemaInfo[] GetSchemas(string catalog)
      {
        EnsureOpen();
        LogMessage(Utilities.FormatWith("Invoking getSchemas({0})", catalog), DataAccessBase3.InfoLogLevel);
        
        // The query has no filter; the catalog argument is only passed on to GetSchemaInfos along
        // with every schema row.
        string sql = "select catalog_name as TABLE_CATALOG, schema_name as TABLE_SCHEMA from information_schema.schemata";
        
        SchemaInfo[] schemaArray = GetSchemaInfos(ExecuteQueryReader(sql, null), catalog);

        return schemaArray;
      }

      public override SpInfo[] GetProcedures(string catalog, string schemaPattern, string procedureNamePattern)
      {
          EnsureOpen();

          LogMessage(Utilities.FormatWith("Invoking getProcedures({0}, {1})", catalog, schemaPattern), DataAccessBase3.InfoLogLevel);
                    
          // The catalog column is NULL in every row, and GetSpCatalogFromRow supplies databaseName
          // instead. The left joins keep functions that have no description, leaving REMARKS null.
          string sql = "SELECT NULL AS specific_catalog, n.nspname AS specific_schema, p.proname AS specific_name, d.description AS REMARKS, 'Function' AS routine_type " +
                        " FROM pg_catalog.pg_namespace n, pg_catalog.pg_proc p " +
                        " LEFT JOIN pg_catalog.pg_description d ON (p.oid=d.objoid) " +
                        " LEFT JOIN pg_catalog.pg_class c ON (d.classoid=c.oid AND c.relname='pg_proc') " +
                        " LEFT JOIN pg_catalog.pg_namespace pn ON (c.relnamespace=pn.oid AND pn.nspname='pg_catalog') " +
                        " WHERE p.pronamespace=n.oid ";

          QueryParameterCollection parms = new QueryParameterCollection();
          // An empty schema pattern keeps all schemas. Otherwise the pattern goes through LIKE, so
          // % and _ act as wildcards; for example "pub%" matches public.
          if (!String.IsNullOrEmpty(schemaPattern))
          {
              sql += " AND n.nspname LIKE @schema ";
              parms.Add(new QueryParameter("schema", schemaPattern));
          }

          sql += " ORDER BY specific_schema, specific_name ";

          DataRowReader resultSet = ExecuteQueryReader(sql, parms);
          SpInfo[] spArray = GetSpInfos(resultSet, catalog, schemaPattern);
          return spArray;
      }

      public override SpParameterInfo[] GetProcedureParameters(string catalog, string schemaPattern, string procedureNamePattern)
      {
          EnsureOpen();
          LogMessage(Utilities.FormatWith("Invoking getProcedureParameters({0}, {1}, {2})", catalog, schemaPattern, procedureNamePattern), DataAccessBase3.InfoLogLevel);
                   
          // Parameters are joined to routines by specific_name to report the routine's plain name.
          // The outer join keeps parameter rows that have no matching routine.
          string sql = "select information_schema.PARAMETERS.ordinal_position as ordinal_position, information_schema.PARAMETERS.specific_catalog as specific_catalog, information_schema.PARAMETERS.specific_schema as specific_schema, " +
                       "information_schema.PARAMETERS.parameter_mode as parameter_mode, information_schema.PARAMETERS.parameter_name as parameter_name, information_schema.PARAMETERS.data_type as data_type, information_schema.routines." +
                       "routine_name as specific_name from information_schema.PARAMETERS LEFT OUTER JOIN information_schema.routines ON information_schema.PARAMETERS.specific_name = information_schema.routines.specific_name " +
                       "Where information_schema.PARAMETERS.specific_catalog = @catalog";

          QueryParameterCollection parms = new QueryParameterCollection();
          // Filters by the connected database, not by the catalog argument, which is only passed
          // on to GetSpParameterInfos.
          parms.Add(new QueryParameter("catalog", databaseName));

          bool nullOrWhitespace = Utilities.IsNullOrEmpty(schemaPattern);
          if (!nullOrWhitespace)
          {
              sql += " AND information_schema.PARAMETERS.specific_schema LIKE @schema ";
              parms.Add(new QueryParameter("schema", schemaPattern));
          }

          nullOrWhitespace = Utilities.IsNullOrEmpty(procedureNamePattern);
          if (!nullOrWhitespace)
          {
              sql += " AND information_schema.routines.routine_name LIKE @procedure ";
              parms.Add(new QueryParameter("procedure",procedureNamePattern));
          }

          DataRowReader resultSet = ExecuteQueryReader(sql, parms);
          SpParameterInfo[] spParams = this.GetSpParameterInfos(resultSet, catalog, schemaPattern, procedureNamePattern);
          return spParams;
      }

      public override ColumnInfo[] GetColumns(string catalog, string schemaPattern,string tableName)
      {
          EnsureOpen();
          LogMessage(Utilities.FormatWith("Invoking getColumns({0}, {1}, {2})", catalog, schemaPattern, tableName), DataAccessBase3.InfoLogLevel);

          // CreateColumnInfo reads the identityColumn field, so the key list and identity column
          // are looked up here before GetColumnInfos runs.
          ExpressionList<string> pkList = this.CreateNameSet(catalog, schemaPattern, tableName);
          identityColumn = this.GetIdentityColumn(tableName);
          // The column rows come from the connection's ADO.NET schema collection rather than from
          // a query. They are restricted by catalog, schema and table and wrapped in a
          // DataRowReader over the returned DataTable.
          DataRowReader resultSet = new DataRowReader(dbConnection.GetSchema("Columns",new string[] { catalog, schemaPattern, tableName }));
          ColumnInfo[] colInfoArray = GetColumnInfos(resultSet, pkList, catalog, schemaPattern, tableName);
          return colInfoArray;
      }

      public override ExpressionList<string> CreateNameSet(string catalog, string schemaPattern, string tableName)
      {
          LogMessage(Utilities.FormatWith("Invoking getPrimaryKeys({0}, {1}, {2})", catalog, schemaPattern, tableName), DataAccessBase3.InfoLogLevel);
        
          ExpressionList<string> pkList = new ExpressionList<string>();
          
          // An empty table name yields an empty key list without opening the connection or
          // querying.
          bool tnIsEmptyOrNull = Utilities.IsNullOrEmpty(tableName);
          if (tnIsEmptyOrNull)
              return pkList;
  
          EnsureOpen();
          // _pg_expandarray unnests each index's key array into (x, n) pairs, so each row is one
          // column of the primary-key index with n as its position. Ordering by key_seq keeps
          // composite keys in declared order.
          string sqlString = "SELECT n.nspname AS TABLE_SCHEM, " +
                                "  ct.relname AS TABLE_NAME, a.attname AS COLUMN_NAME, " +
                                "  (i.keys).n AS KEY_SEQ, ci.relname AS PK_NAME FROM pg_catalog.pg_class ct " +
                                "  JOIN pg_catalog.pg_attribute a ON (ct.oid = a.attrelid) " +
                                "  JOIN pg_catalog.pg_namespace n ON (ct.relnamespace = n.oid) " +
                                "  JOIN (SELECT i.indexrelid, i.indrelid, i.indisprimary, " +
                                "             information_schema._pg_expandarray(i.indkey) AS keys " +
                                "        FROM pg_catalog.pg_index i) i " +
                                "    ON (a.attnum = (i.keys).x AND a.attrelid = i.indrelid) " +
                                "  JOIN pg_catalog.pg_class ci ON (ci.oid = i.indexrelid) " +
                                "WHERE true " +
                                " AND (n.nspname=@schema or @schema is null) " +
                                " AND ct.relname = @table " +
                                " AND i.indisprimary " +
                                " ORDER BY table_name, pk_name, key_seq";
                
          DataRowReader resultSet=null;
        QueryParameterCollection parms = new QueryParameterCollection();
        // A null schemaPattern makes the @schema test true for every schema, so keys are found in
        // whichever schema holds the table. A given pattern is compared with = and not LIKE.
        parms.Add(new EvdeFen.Sql.QueryParameter("schema", schemaPattern));
        parms.Add(new EvdeFen.Sql.QueryParameter("table", tableName));
        try
        {
            resultSet = ExecuteQueryReader(sqlString, parms);
            pkList = GetPrimaryKeyNames(resultSet, catalog, schemaPattern, tableName);
        }
        catch (Exception ex)
        {
          // Any failure in the query or in GetPrimaryKeyNames is rethrown as a NamedException
          // tagged GetPrimaryKeysMetaData.
          throw new NamedException("GetPrimaryKeysMetaData", ErrorFormatter.k(ex));
        }
        finally
        {
          if (resultSet != null)
            resultSet.Release();
        }

        return pkList;
      }

      public override void MergeTables(SqlTable tableFrom, SqlTable tableTo)
      {
          string stmt;
          // Newer servers get one statement from BuildUpsertStatement. Older ones get an UPDATE
          // followed by an INSERT of missing rows, sent together as one query.
          if (this.isServerVersionNewer)
          {
            stmt = this.BuildUpsertStatement(tableFrom, tableTo);  
          }
          else
          {
            stmt = this.BuildUpdateInsertStatement(tableFrom, tableTo);
          }
        this.ExecuteQuery(new SQLQuery(new SqlParser(stmt), 1), null,0);
      }

      public override SqlTable CreateTempTable(SqlTable tableFrom, SqlTable tableTo, bool dropTable)
      {
          // With dropTable false an existing target is kept, and the CREATE TABLE below then fails
          // on the server.
          if (dropTable)
          {
              string drop = this.BuildTableName(tableTo);
              string dropStmt;
              dropStmt = Utilities.FormatWith("DROP TABLE IF EXISTS {0};\n", drop);
              this.ExecuteQuery(new SQLQuery(new SqlParser(dropStmt), 1), null,0);
          }

          {
              string create = this.BuildTableName(tableTo);
              string ctasStmt;
              string from = this.BuildTableName(tableFrom);
              // LIKE ... INCLUDING ALL copies the source's column definitions, defaults, check
              // constraints and indexes but none of its rows, so the result is an empty table
              // shaped like tableFrom.
              ctasStmt = Utilities.FormatWith("CREATE TABLE {0} ( LIKE {1} INCLUDING ALL);", create, from);
              this.ExecuteQuery(new SQLQuery(new SqlParser(ctasStmt), 1), null,0);
              return tableTo;
          }
      }

      protected internal override string GetProviderName()
      {
          string str = "PostGreSQL";
          return str;
      }

      protected internal override ProviderBase CreateSchemaFactory(string catl, string schm, TypedHashtable<string, string> osdtm)
      {
          ProviderBase provider = ProviderBase.ForProviderName("");
          return provider;
      }

    public override void Connect()
    {
        base.Connect();
        // Read after base.Connect has opened the connection; an empty value aborts with a
        // data-access exception.
        databaseName = this.dbConnection.Database;

        // throw an error if user does not specify database.
        bool nullOrWhitespace = Utilities.IsNullOrEmpty(databaseName);
        if (nullOrWhitespace)
        {
            throw CreateDataAccessException("The database name is empty.");
        }
        // Checked once per connect and reused by every MergeTables call.
        isServerVersionNewer = this.IsServerVersionNewer();
    }

    protected internal override DdlTypeMapper CreateQueryProcessor()
    {
        // Both flags of the mapper are set to true; PostgreSqlDdlTypeMapper decides the type names
        // emitted in DDL.
        DdlTypeMapper mapperInst = new PostgreSqlDdlTypeMapper(true, true);

        return mapperInst;
    }

      protected internal override string GetCatalogFromRow(DataRowReader x)
      {
          // The row is ignored, so every table row reports the connected database as its catalog.
          string str = databaseName;
          return str;
      }

      protected internal override string GetSpCatalogFromRow(DataRowReader x)
      {
          // The row is ignored here too, which replaces the NULL catalog column of the procedure
          // query.
          string str = databaseName;
          return str;
      }

      protected internal override void SetCommandTimeout(DbCommand dbComand, int to)
      {
          dbComand.CommandTimeout = to;
      }
      
      /// <summary>
      /// Host and port are mandatory and throw a NamedException when missing or empty. Database,
      /// user id and password are appended only when non-empty. Keys come out in fixed order, so
      /// host db1, port 5432 and database sales give "Host=db1;Port=5432;Database=sales;".
      /// </summary>
      protected internal override string BuildConnectionString(TypedHashtable<string, string> csParams)
      {
        TextBuilder str = new TextBuilder();
        string sver = csParams.Get("host");
        
        // Here nullOrWhitespace is true when host is non-null and non-empty, and the same holds
        // for each later reuse of the flag.
        bool nullOrWhitespace = sver != null && sver.Length > 0;
        if (nullOrWhitespace)
        {
          str.TO("Host=").TO(sver).TO(";");
        }
        else
        {
          throw new NamedException("PostgreSQL", "You must provide a server to connect.");
        }

        string port = csParams.Get("port");
        
        nullOrWhitespace = port != null && port.Length > 0;
        if (nullOrWhitespace)
        {
          str.TO("Port=").TO(port).TO(";");
        }
        else
        {
          throw new NamedException("PostgreSQL", "To connect please provide a value for port.");
        }

        string dbname = csParams.Get("database");
        nullOrWhitespace = dbname != null && dbname.Length > 0;        
        if (nullOrWhitespace)
        {
          str.TO("Database=").TO(dbname).TO(";");
        }
        
        string userid = csParams.Get("userid");
        nullOrWhitespace = userid != null && userid.Length > 0;      
        if (nullOrWhitespace)
        {
          str.TO("UserName=").TO(userid).TO(";");
        }

        string pswd = csParams.Get("password");
        nullOrWhitespace = pswd != null && pswd.Length > 0;
        if (nullOrWhitespace)
        {
          str.TO("Password=").TO(pswd).TO(";");
        }

        string connectionString = str.ToString();

        return connectionString;
      }

        protected internal override ColumnInfo CreateColumnInfo(DataRowReader resultSet, ExpressionList<string> pkList, string catalog, string schemaPattern, string tableName)
        {
            ColumnInfo ci=base.CreateColumnInfo(resultSet,pkList,catalog,schemaPattern,tableName);
                        
            // data_type is read from the schema-collection row. A numeric column is recoded to
            // type code 7 with the name decimal, the code the DDL mapper turns back into
            // decimal(size, scale).
            bool isNumeric= Utilities.EqualsIgnoreCase(resultSet.GetString("data_type"), "numeric");
          // Compared against the identityColumn field set by GetColumns, ignoring case.
          bool isIdentity = Utilities.EqualsIgnoreCase(ci.GetColumnName(), identityColumn);

          // handle isIdentity
          if(isNumeric|| isIdentity)
          {
            string dataTypeName = isNumeric?"decimal":ci.GetDataTypeName();
            int dataType = isNumeric? 7:ci.GetDataType();
            
            // ColumnInfo is rebuilt rather than changed. Every other property is copied from the
            // base result, and only the type code, type name and identity flag are set here.
            ci=new ColumnInfo(ci.GetOrdinal(), ci.GetId(), ci.GetCatalogName(), ci.GetSchemaName(), ci.GetTableName(), ci.GetTableAlias(), ci.GetColumnName(), ci.GetColumnAlias(), dataType, ci.GetColumnSize(), ci.GetPrecision(), ci.GetScale(), dataTypeName, ci.GetIsDbGenerated(), ci.GetIsOwnedByDB(), ci.GetIsHidden(), ci.GetIsNullable(), ci.GetIsReadonly(), ci.GetIsKey(), isIdentity, ci.GetDescription(), ci.GetReference(), ci.GetExtraInfo());
          }        
            
            return ci;
        }

        private string GetIdentityColumn(string tableName)
        {
            // Matches serial-style columns, whose default calls nextval, as well as columns
            // declared as identity; only the table name is filtered.
            string keysSql = "SELECT column_name, column_default FROM information_schema.columns WHERE table_name = @table AND (column_default LIKE 'nextval%' OR is_identity = 'YES')";
            QueryParameterCollection parms = new QueryParameterCollection();
            parms.Add(new QueryParameter("table", tableName));
            DataRowReader resultSet = null;

            try
            {
                resultSet = ExecuteQueryReader(keysSql, parms);
                // Only the first matching column is returned, or null when the table has none.
                return resultSet.MoveNext()? (resultSet.GetString("column_name")) : null;
            }
            catch (Exception ex)
            {
                throw new NamedException("GetIdentityColumn", ErrorFormatter.k(ex));
            }
            finally
            {
                if (resultSet != null)
                {
                    resultSet.Release();
                }
            }
      }

      protected internal override string GetIdentitySql(string catalog, string schemaPattern, string tableName,string column)
      {
          string str1 = Utilities.FormatWith("SELECT MAX(\"{0}\") AS {1} FROM \"{2}\"", catalog, catalog, column);
          return str1;
      }

      protected internal override object UnwrapValue(object rv, int dt, int l)
      {
        rv=base.UnwrapValue(rv, dt, l);
        // Type code 3 is the boolean code in the DDL mapper. A non-bool value there becomes true
        // only when it equals int 1, so a boxed 1 gives true and 0 gives false.
        object toReturn=(dt == 3 && !(rv is bool)) ? rv.Equals(1) : rv;
        return toReturn;
      }

      public static bool IsPostgreSqlConnection(string driverName)
      {
          // Null or empty driver names are rejected before the two name comparisons.
          bool flag = !Utilities.IsNullOrEmpty(driverName) && (Utilities.EqualsIgnoreCase2(driverName, "postgresql") || Utilities.EqualsIgnoreCase2(driverName, "Npgsql"));
          return flag;
      }

        protected internal override int MapSqlTypeNameToCode(string dataType)
        {
            int type;
            // PostgreSQL's internal integer names map to 10, 11 and 12, which the DDL mapper turns
            // into smallint, integer and bigint; any other name goes to the base mapping.
            if (Utilities.EqualsIgnoreCase2(dataType, "int2"))
            {
                type = 10;
            }
            else if (Utilities.EqualsIgnoreCase2(dataType, "int4"))
            {
                type = 11;
            }
            else if (Utilities.EqualsIgnoreCase2(dataType, "int8"))
            {
                type = 12;
            }
            else
            {
                type = base.MapSqlTypeNameToCode(dataType);
            }

            return type;
        }

        private string BuildUpsertStatement(SqlTable source, SqlTable target)
        {
            // Columns are read from the target table, and the same names are used against the
            // source, so both tables must share their column names.
            ColumnInfo[] srcColumns = this.GetColumns(target.GetCatalog(), target.GetSchema(), target.GetName());

            ExpressionList<string> colList = new ExpressionList<string>();
            ExpressionList<int> keyOriginals = new ExpressionList<int>();
            int i = 0;
            int num1 = srcColumns.Length;
            while (i < num1)
            {
                ColumnInfo colInfo = srcColumns[i];
                colList.Add(colInfo.GetColumnName());
                // Key positions are recorded as indexes into colList. For columns id (key), name
                // and qty, the lists become [id, name, qty] and [0].
                if (colInfo.GetIsKey())
                    keyOriginals.Add(i);
                ++i;
            }

            int[] keys = new int[keyOriginals.GetCount()];
            int j = 0;
            int num2 = keys.Length;
            while (j < num2)
            {
                keys[j] = keyOriginals.GetAt(j);
                ++j;
            }

            // The SQL text comes from schemaFactory.BuildIndexSql, given the target name, source
            // name, column list and key positions.
            string stmt = this.schemaFactory.BuildIndexSql(this.BuildTableName(target), this.BuildTableName(source), colList, keys);

            return stmt;
        }

        private string BuildUpdateInsertStatement(SqlTable tableFrom, SqlTable tableTo)
        {
            ColumnInfo[] columnInfoArray = GetColumns(tableTo.GetCatalog(), tableTo.GetSchema(), tableTo.GetName());

            // update
            string updateStmt = BuildUpdateStatement(columnInfoArray, tableFrom, tableTo);

            // and insert only records that don't already exist.
            string insertStmt = BuildInsertMissingStatement(columnInfoArray,tableFrom,tableTo);

            // The UPDATE runs first, so rows added by the INSERT are not updated again. The UPDATE
            // text ends in a semicolon, so the two form one batch.
            return updateStmt + insertStmt;
        }

        private string BuildUpdateStatement(ColumnInfo[] cols, SqlTable source, SqlTable target)
        {
            TextBuilder setStr = new TextBuilder();
            TextBuilder whereStr = new TextBuilder();
            // The target is aliased A and the source B. Every column, keys included, is assigned
            // from B, and key columns also produce A.col=B.col tests joined by AND for the WHERE
            // clause.
            setStr.TO("UPDATE ").TO(this.BuildTableName(target)).TO(" AS A");
            setStr.TO(" SET ");
            int length = cols.Length;
            for (int i = 0; i < length; ++i)
            {
                ColumnInfo colInfo = cols[i];
                string colName = colInfo.GetColumnName();

                // A comma precedes each column except the first.
                if (i != 0)
                {
                    setStr.TO(",");

                }
                    setStr.TO(QuoteIdentifier(colName)).TO("=").TO("B.").TO(QuoteIdentifier(colName));

                if (colInfo.GetIsKey())
                {
                    if (whereStr.W() > 0)
                    {
                        whereStr.TO(" AND ");
                    }

                    whereStr.TO("A.").TO(QuoteIdentifier(colName)).TO("=");
                    whereStr.TO("B.").TO(QuoteIdentifier(colName));
                }
            }

            // For columns id (key) and name, the result reads UPDATE target AS A SET
            // id=B.id,name=B.name FROM source AS B WHERE A.id=B.id; with each name passed through
            // QuoteIdentifier.
            setStr.TO(" FROM ").TO(this.BuildTableName(source)).TO(" AS B");
            setStr.TO(" WHERE ").TO(whereStr.ToString()).TO(";");

            return setStr.ToString();
        }

        private string BuildInsertMissingStatement(ColumnInfo[] cols, SqlTable source, SqlTable target)
        {
            TextBuilder str1 = new TextBuilder();
            TextBuilder selectStr = new TextBuilder();
            TextBuilder whereStr = new TextBuilder();
            // Produces INSERT INTO target (cols) SELECT cols FROM source WHERE key NOT IN (SELECT
            // key FROM target), with one NOT IN test per key column joined by AND.
            str1.TO("INSERT INTO ").TO(this.BuildTableName(target));

            str1.TO(" (");
            selectStr.TO("SELECT ");

            int length = cols.Length;
            for (int i = 0; i < length; ++i)
            {
                ColumnInfo colInfo = cols[i];
                string colName = colInfo.GetColumnName();

                if (i != 0)
                {
                    str1.TO(",");
                    selectStr.TO(",");
                }
                str1.TO(QuoteIdentifier(colName));
                selectStr.TO(QuoteIdentifier(colName));

                // Each key column is tested on its own, so for a composite key a source row is
                // inserted only when every one of its key values is absent from that column of the
                // target.
                if (colInfo.GetIsKey())
                {
                    if (whereStr.W() > 0)
                    {
                        whereStr.TO(" AND ");
                    }

                    whereStr.TO(QuoteIdentifier(colName)).TO(" NOT IN ");
                    whereStr.TO(" (SELECT ").TO(QuoteIdentifier(colName)).TO(" FROM ").TO(
                      this.BuildTableName(target)).TO(")");
                }
            }

            selectStr.TO(" FROM ").TO(this.BuildTableName(source));
            selectStr.TO(" WHERE ").TO(whereStr.ToString());

            // The column list is closed only after the loop, and the SELECT text follows it.
            str1.TO(") ");

            str1.TO(selectStr.ToString());

            string str2 = str1.ToString();

            return str2;
        }
    }
}
