/*
 * Keeps one status row per sync key in a table it creates on demand. Callers set syncKey and the
 * public fields, and Save then inserts or updates the row; Load copies a stored row back into the
 * fields. Both run under one static lock shared by every instance. Save makes sure the table and
 * its AffectedRows column exist first, and Load does not.
 */
using EvdeFen.Sql;
using System;

namespace SqlFunctions {
   sealed class SyncStatusStore {
      IDataAccess dataAccess;
      /// <summary>
      /// Row key for Save and Load; Load overwrites it with the stored value.
      /// </summary>
      public string syncKey;

      /// <summary>
      /// When this is null, Save leaves the column out, so an update keeps the stored time.
      /// </summary>
      public DateValue LastModTime;

      public DateValue LastRunTime;

      public string Status;

      public string Info;

      public int AffectedRows = 0;

      /// <summary>
      /// Table and column names are written into the SQL text in brackets; only values go through
      /// parameters.
      /// </summary>
      string statusTable = "EVDEFEN_SYNC_STATUS";

      string keyColumn = "TableName";

      string lastModTimeColumn = "LastModTime";

      string lastRunTimeColumn = "LastRunTime";

      string statusColumn = "Status";

      string infoColumn = "Info";

      string affectedRowsColumn = "AffectedRows";

      public SyncStatusStore(IDataAccess dataAccess) {
         this.dataAccess = dataAccess;
      }

      /// <summary>
      /// On update every field but the key is written; LastRunTime, Status and Info are written
      /// even when null.
      /// </summary>
      public void Save() {
         object lockObj = SyncStatusStore.syncLock;
         System.Threading.Monitor.Enter(lockObj);
         try {
            // Runs before the existence check, so a first Save creates the table and then takes
            // the insert path.
            this.EnsureTable();
            QueryParameterCollection parameters = new QueryParameterCollection();
            SqlStatement statement = null;
            // Exists swallows query errors and reports false, so a failed lookup also leads to an
            // insert.
            bool test = !this.Exists(this.syncKey);
            if (!test) {
               statement = new SqlUpdateStatement((Dialect)null);
               statement.SetTable(new SqlTable(this.statusTable));
               SqlCollection<SqlColumn> columns = new SqlCollection<SqlColumn>();
               test = this.LastModTime == null;
               if (!test) {
                  // Parameter names are fixed per column, so a null LastModTime drops @p1 while
                  // @p2 to @p6 keep their names.
                  columns.Add((SqlColumn)(new SqlGeneralColumn(this.lastModTimeColumn, (SqlExpression)(new SqlValueExpression("@p1")))));
               }
               columns.Add((SqlColumn)(new SqlGeneralColumn(this.lastRunTimeColumn, (SqlExpression)(new SqlValueExpression("@p2")))));
               columns.Add((SqlColumn)(new SqlGeneralColumn(this.statusColumn, (SqlExpression)(new SqlValueExpression("@p3")))));
               columns.Add((SqlColumn)(new SqlGeneralColumn(this.infoColumn, (SqlExpression)(new SqlValueExpression("@p4")))));
               columns.Add((SqlColumn)(new SqlGeneralColumn(this.affectedRowsColumn, (SqlExpression)(new SqlValueExpression("@p5")))));
               statement.SetColumns(columns);
               // Matches on the key alone; in the table EnsureTable creates, the key is the
               // primary key, so at most one row is touched.
               SqlCriteria criteria = new SqlCriteria((SqlExpression)(new SqlGeneralColumn(this.keyColumn)), ComparisonType.EQUAL, (SqlExpression)(new SqlValueExpression("@p6")));
               statement.SetCriteria(criteria);
               test = this.LastModTime == null;
               if (!test) {
                  parameters.Add(new QueryParameter("p1", 6, this.LastModTime));
               }
               parameters.Add(new QueryParameter("p2", 6, this.LastRunTime));
               parameters.Add(new QueryParameter("p3", 16, this.Status));
               parameters.Add(new QueryParameter("p4", 16, this.Info));
               parameters.Add(new QueryParameter("p5", 11, this.AffectedRows));
               parameters.Add(new QueryParameter("p6", 16, this.syncKey));
            } else {
               // On the insert path the key goes in as @p1, and each other column's parameter name
               // is one higher than on the update.
               statement = new SqlInsertStatement((Dialect)null);
               statement.SetTable(new SqlTable(this.statusTable));
               SqlCollection<SqlColumn> columns = new SqlCollection<SqlColumn>();
               columns.Add((SqlColumn)(new SqlGeneralColumn(this.keyColumn, (SqlExpression)(new SqlValueExpression("@p1")))));
               test = this.LastModTime == null;
               if (!test) {
                  columns.Add((SqlColumn)(new SqlGeneralColumn(this.lastModTimeColumn, (SqlExpression)(new SqlValueExpression("@p2")))));
               }
               columns.Add((SqlColumn)(new SqlGeneralColumn(this.lastRunTimeColumn, (SqlExpression)(new SqlValueExpression("@p3")))));
               columns.Add((SqlColumn)(new SqlGeneralColumn(this.statusColumn, (SqlExpression)(new SqlValueExpression("@p4")))));
               columns.Add((SqlColumn)(new SqlGeneralColumn(this.infoColumn, (SqlExpression)(new SqlValueExpression("@p5")))));
               columns.Add((SqlColumn)(new SqlGeneralColumn(this.affectedRowsColumn, (SqlExpression)(new SqlValueExpression("@p6")))));
               statement.SetColumns(columns);
               parameters.Add(new QueryParameter("p1", 16, this.syncKey));
               test = this.LastModTime == null;
               if (!test) {
                  parameters.Add(new QueryParameter("p2", 6, this.LastModTime));
               }
               parameters.Add(new QueryParameter("p3", 6, this.LastRunTime));
               parameters.Add(new QueryParameter("p4", 16, this.Status));
               parameters.Add(new QueryParameter("p5", 16, this.Info));
               parameters.Add(new QueryParameter("p6", 11, this.AffectedRows));
            }
            SqlBuilder bld = SqlBuilder.CreateBuilder();
            bld.SetStatement(statement);
            IResultSet rs = null;
            try {
               // The statement is built to text by SqlBuilder and parsed back into a SQLQuery
               // before it runs; its result set is closed even when the call throws.
               rs = this.dataAccess.ExecuteQuery(new SQLQuery(SqlParser.Parse(bld.Build()), 1), parameters, 0);
            } finally {
               test = rs == null;
               if (!test) {
                  rs.Close();
               }
            }
         } finally {
            System.Threading.Monitor.Exit(lockObj);
         }
      }

      public void Load() {
         object lockObj = SyncStatusStore.syncLock;
         System.Threading.Monitor.Enter(lockObj);
         try {
            TextBuilder expr = new TextBuilder();
            // The same lookup as Exists, by key as @p1.
            expr.TO("SELECT * FROM [" + this.statusTable + "] WHERE [" + this.keyColumn + "] = @p1");
            IResultSet rs = null;
            QueryParameterCollection parameters = new QueryParameterCollection();
            parameters.Add(new QueryParameter("p1", 16, this.syncKey));
            try {
               // Any error while querying or reading is swallowed and leaves the fields as they
               // were; a missing table ends up here too, because Load never creates it.
               try {
                  rs = this.dataAccess.ExecuteQuery(new SQLQuery(SqlParser.Parse(expr.ToString()), 1), parameters, 0);
                  bool found = rs.Next();
                  // When no row is found, every field stays unchanged.
                  if (found) {
                     ColumnInfoCollection rsmd = new ColumnInfoCollection(rs.GetMetadata());
                     int lind = rsmd.FindColumnIndex(this.lastModTimeColumn, null);
                     // Columns are found by name, so a column the table lacks is just skipped.
                     bool test = lind > -1;
                     if (test) {
                        object lastModValue = rs.GetValue(lind, 6);
                        // Dates and AffectedRows are copied only when not null, while Info and
                        // Status below are copied as read, null included.
                        test = lastModValue == null;
                        if (!test) {
                           this.LastModTime = (DateValue)lastModValue;
                        }
                     }
                     lind = rsmd.FindColumnIndex(this.lastRunTimeColumn, null);
                     test = lind > -1;
                     if (test) {
                        object lastRunValue = rs.GetValue(lind, 6);
                        test = lastRunValue == null;
                        if (!test) {
                           this.LastRunTime = (DateValue)lastRunValue;
                        }
                     }
                     lind = rsmd.FindColumnIndex(this.affectedRowsColumn, null);
                     test = lind > -1;
                     if (test) {
                        // AffectedRows is unboxed to int, so the stored value must come back as an
                        // int.
                        object affectedValue = rs.GetValue(lind, 11);
                        test = affectedValue == null;
                        if (!test) {
                           this.AffectedRows = (int)affectedValue;
                        }
                     }
                     lind = rsmd.FindColumnIndex(this.infoColumn, null);
                     test = lind > -1;
                     if (test) {
                        this.Info = (string)rs.GetValue(lind, 16);
                     }
                     lind = rsmd.FindColumnIndex(this.statusColumn, null);
                     test = lind > -1;
                     if (test) {
                        this.Status = (string)rs.GetValue(lind, 16);
                     }
                     lind = rsmd.FindColumnIndex(this.keyColumn, null);
                     test = lind > -1;
                     if (test) {
                        this.syncKey = (string)rs.GetValue(lind, 16);
                     }
                  }
               } catch (Exception) {
               }
            } finally {
               bool opened = rs != null;
               if (opened) {
                  // Close errors are swallowed as well.
                  try {
                     rs.Close();
                  } catch (Exception) {
                  }
               }
            }
         } finally {
            System.Threading.Monitor.Exit(lockObj);
         }
      }

      void EnsureTable() {
         ColumnInfo[] colInfo;
         try {
            // A failing column lookup counts as no table.
            colInfo = this.dataAccess.GetColumns(null, null, this.statusTable);
         } catch (Exception) {
            colInfo = null;
         }
         // With no columns, or no answer, the table is created with the key as primary key; an
         // error from CREATE TABLE leaves Save, and its finally still releases the lock.
         bool missing = colInfo == null || colInfo.Length == 0;
         if (missing) {
            string sql = string.Concat(new string[] {
               "CREATE TABLE [",
               this.statusTable,
               "] (",
               "[" + this.keyColumn + "] VARCHAR(250) PRIMARY KEY, ",
               "[" + this.lastModTimeColumn + "] TIMESTAMP,",
               "[" + this.lastRunTimeColumn + "] TIMESTAMP, ",
               "[" + this.statusColumn + "] VARCHAR(1), ",
               "[" + this.infoColumn + "] VARCHAR(4000), ",
               "[" + this.affectedRowsColumn + "] INTEGER)"
            });
            this.dataAccess.ExecuteQuery(new SQLQuery(SqlParser.Parse(sql), 1), null, 0);
         } else {
            // An existing table may lack AffectedRows, and this adds it.
            this.EnsureAffectedRowsColumn(colInfo);
         }
      }

      /// <summary>
      /// Opens and closes its own result set; any error gives false.
      /// </summary>
      bool Exists(string key) {
         string sql = "SELECT * FROM [" + this.statusTable + "] WHERE [" + this.keyColumn + "] = @p1";
         QueryParameterCollection parameters = new QueryParameterCollection();
         parameters.Add(new QueryParameter("p1", 16, key));
         IResultSet rs = null;
         bool result;
         try {
            rs = this.dataAccess.ExecuteQuery(new SQLQuery(SqlParser.Parse(sql), 1), parameters, 0);
            result = rs.Next();
         } catch (Exception) {
            result = false;
         } finally {
            bool test = rs == null;
            if (!test) {
               rs.Close();
            }
         }
         return result;
      }

      void EnsureAffectedRowsColumn(ColumnInfo[] columns) {
         bool found = false;
         for (int i = 0; i < columns.Length; i++) {
            // Names are compared without regard to case, so "affectedrows" counts as present.
            bool matches = Utilities.EqualsIgnoreCase(this.affectedRowsColumn, columns[i].GetColumnName());
            if (matches) {
               found = true;
            }
         }
         bool missing = !found;
         if (missing) {
            string sql = string.Concat(new string[] {
               "ALTER TABLE [",
               this.statusTable,
               "] ADD COLUMN [",
               this.affectedRowsColumn,
               "] INT"
            });
            // Only a table that already exists reaches this, by way of EnsureTable.
            this.dataAccess.ExecuteQuery(new SQLQuery(SqlParser.Parse(sql), 1), null, 0);
         }
      }

      /// <summary>
      /// Static, so Save and Load calls across all instances run one at a time.
      /// </summary>
      static object syncLock = new object();
   }
}
