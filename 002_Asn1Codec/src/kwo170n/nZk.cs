/*
 * Keeps a status table, named by W, in each catalog/schema, with one row per tracked table holding
 * a last modification time, last run time, status and info text. The database connection comes
 * from the owner's cache provider. The constructor opens the connection at once, and
 * EnsureConnection sets the parameter-name format and the adapter-specific column names that every
 * later statement relies on. Reads (P, a, u) and the upsert T first make sure the status table
 * exists, creating it when the probe query fails; D drops tracked tables and then their status
 * tables. Statements are built as strings with positional parameters p1, p2, ... that
 * ExecuteStatement binds in list order.
 */
using System;
using System.Web;
using System.Data;
using System.Data.Common;
namespace kwo170n
{
   internal  class nZk
    {
       public nZk(nuT owner)
       {
          state = new RMp.Q();
          // Column names start as plain identifiers; EnsureConnection passes each through the
          // adapter's nA().P before any statement uses them, while ReadStatus still looks columns
          // up by these literal names.
          tableNameColumn = "TableName";
          lastModTimeColumn = "LastModTime";
          lastRunTimeColumn = "LastRunTime";
          statusColumn = "Status";
          // state.E holds the info column name and is rewritten along with the other column names.
          state.E = "Info";
          cacheProvider = owner.S();
          state.t = owner;
          // K marks an open connection; clearing it here makes EnsureConnection do the full setup
          // on the call below.
          state.K = false;
          // Needs cacheProvider from the line above; if no connection can be built, the exception
          // leaves the constructor.
          this.EnsureConnection();
       }
       /// <summary>
       /// Used only by Yx.Q to render both times as text.
       /// </summary>
       private const string DateFormat = "yyyy-MM-dd HH:mm:ss";
       /// <summary>
       /// Name of the status table in every catalog/schema; it also appears in the TableExists log
       /// message.
       /// </summary>
       public const string W = "EVDEFEN_SYNC_STATUS";
       private DbConnection connection;
       private string tableNameColumn;
       private string lastModTimeColumn;
       private string lastRunTimeColumn;
       private string statusColumn;
       private nug cacheProvider;
       private RMp.Q state;

       /// <summary>
       /// Deletes status rows: every row of the default status table when table is null, otherwise
       /// the rows for that table's name in its own catalog/schema. ExecuteStatement either returns
       /// true or throws, so the result is never false.
       /// </summary>
       public bool f(StatementTable table)
       {
           StatementTable statusTable = this.GetStatusTable(table);
           ng<Ya> parameters = new ng<Ya>();
           if (table != null)
               parameters.Add(new Ya(tableNameColumn, table.N()));
           bool deleted = this.ExecuteStatement("DELETE FROM " + cacheProvider.Du(statusTable) + (table != null ? " WHERE " + tableNameColumn + " = " + this.FormatParameterName("p1") : ""), parameters);
           return deleted;
       }

       public bool v()
       {
           ng<string[]> tables = new ng<string[]>();
           tables.Add(new string[2]);
           bool dropped = this.D(tables);
           return dropped;
       }

       public ng<Yx> O()
       {
           ng<Yx> statuses = this.u(new ng<string[]>());
           return statuses;
       }

       /// <summary>
       /// Looks up the status row for table's name in the status table of table's catalog/schema,
       /// creating that table if missing; returns null when no row matches.
       /// </summary>
       public Yx P(StatementTable table)
       {
           if (!this.EnsureStatusTable(table.y(), table.v()))
               return null;
           // ReadStatus replaces this object on a match and null replaces it otherwise, so this
           // instance is never returned.
           Yx status = new Yx();
           status.e = table;
           string query = "SELECT * FROM " + this.GetStatusTableName(table) + " WHERE " + this.tableNameColumn + " = " + this.FormatParameterName("p1");
           DbDataReader reader = null;
           try
           {
               DbCommand command = this.connection.CreateCommand();
               command.CommandText = query;
               DbParameter parameter = command.CreateParameter();
               parameter.ParameterName = this.FormatParameterName("p1");
               // A null name binds DBNull rather than null.
               parameter.Value = (object)table.N() ?? DBNull.Value;
               nug.Q(this.state.f, parameter);
               command.Parameters.Add(parameter);
               reader = command.ExecuteReader();
               if (reader.Read())
               {
                   // Only the first row is read; the primary key on the name column (see
                   // EnsureStatusTable) allows at most one.
                   status = this.ReadStatus(reader, table.y(), table.v());
               }
               else
               {
                   status = null;
               }
           }
           catch (Exception ex)
           {
               throw ex;
           }
           finally
           {
               // Closes the reader whether the read succeeded or threw.
               if (reader != null) reader.Close();
           }
           return status;
       }

       /// <summary>
       /// Each entry of tables is a two-element array of catalog then schema. It drops every
       /// tracked table recorded in those status tables, then the status tables themselves, and
       /// returns false only when EnsureConnection reports no open connection.
       /// </summary>
       public bool D(ng<string[]> tables)
       {
           if (!this.EnsureConnection())
               return false;
           // u creates any missing status table before reading it, so a status table absent at the
           // start is created here and then dropped below.
           ng<Yx> statuses = this.u(tables);
           if (statuses != null)
           {
               // The enumerator is disposed in the finally block only if it implements
               // IDisposable, as foreach would do.
               nS<Yx> enumerator = statuses.x();
               try
               {
                   while (enumerator.MoveNext())
                   {
                       Yx status = enumerator.i;
                       // Checked first so a tracked table that is already gone is skipped instead
                       // of making ExecuteStatement throw.
                       if (this.TableExists(status.e))
                           this.ExecuteStatement("DROP TABLE " + cacheProvider.Du(status.e), new ng<Ya>());
                   }
               }
               finally
               {
                   IDisposable disposable = enumerator as IDisposable;
                   if (disposable != null)
                       disposable.Dispose();
               }
           }
           for (int index = 0; index < tables.h(); index++)
           {
               // A table reference with an empty name, built only to carry catalog and schema into
               // GetStatusTable.
               StatementTable table = new StatementTable(tables.Get(index)[0], tables.Get(index)[1], "");
               if (this.TableExists(this.GetStatusTable(table)))
                   this.ExecuteStatement("DROP TABLE " + this.GetStatusTableName(table), new ng<Ya>());
           }
           return true;
       }

       /// <summary>
       /// Upserts the status row for table: an INSERT with all five values when P finds no row,
       /// otherwise an UPDATE that sets only the non-null values. Returns false when the connection
       /// or status table is unavailable or when there is nothing to write.
       /// </summary>
       public bool T(StatementTable table, EHa lastModTime, EHa lastRunTime, string status, string info)
       {
           var entry = new Yx(table, lastModTime, lastRunTime, status, info);
           bool ready = this.EnsureConnection() && this.EnsureStatusTable(entry.e.y(), entry.e.v());
           if (!ready)
               return false;
           string statement = "";
           // hasChanges needs a table plus at least one non-null time, or a status or info string
           // for which jd is false; when it is false the statement below is built but not
           // executed.
           bool hasChanges = (entry.b != null || entry.a != null || !StringTools.jd(entry.j) ||
               !StringTools.jd(entry.t)) && entry.e != null;
           ng<Ya> parameters = new ng<Ya>();
           if (this.P(entry.e) == null)
           {
               // The placeholder order p1..p5 must follow the order of the parameters.Add calls
               // below, since ExecuteStatement names parameters by list position.
               string values = FormatParameterName("p1") + "," + FormatParameterName("p2") + "," + FormatParameterName("p3") + "," + FormatParameterName("p4") + "," + FormatParameterName("p5");
               statement = "INSERT INTO " + this.GetStatusTableName(entry.e) + " (" + tableNameColumn + ", " + lastModTimeColumn + ", " + lastRunTimeColumn + ", " + statusColumn + ", " + state.E + ") VALUES (" + values + ")";
               parameters.Add(new Ya(tableNameColumn, entry.e.N()));
               parameters.Add(new Ya(lastModTimeColumn, entry.b));
               parameters.Add(new Ya(lastRunTimeColumn, entry.a));
               parameters.Add(new Ya(statusColumn, entry.j));
               parameters.Add(new Ya(state.E, entry.t));
           }
           else
           {
               // AddParameter skips null values and names each placeholder from parameters.h()
               // after adding. Example: lastModTime null with lastRunTime, status and info set
               // gives LastRunTime=p1,Status=p2,Info=p3 WHERE TableName=p4, matching
               // ExecuteStatement's index+1 naming.
               EF builder = new EF();
               this.AppendParameter(builder, parameters, lastModTimeColumn, entry.b);
               this.AppendParameter(builder, parameters, lastRunTimeColumn, entry.a);
               this.AppendParameter(builder, parameters, statusColumn, entry.j);
               this.AppendParameter(builder, parameters, state.E, entry.t);
               builder.l(" WHERE ");
               // skipComma keeps a comma out of the WHERE clause even though the builder already
               // holds text.
               AddParameter(builder, parameters, tableNameColumn, entry.e.N(), true);
               // The UPDATE ... SET prefix is given at position 0 only after the SET list and
               // WHERE clause are built.
               builder.S(0, ("UPDATE " + GetStatusTableName(entry.e) + " SET "));
               statement = builder.ToString();
           }
           // && short-circuits, so ExecuteStatement is not called when hasChanges is false.
           bool saved = hasChanges && this.ExecuteStatement(statement, parameters);
           return saved;
       }

       /// <summary>
       /// Returns the stored last modification time for tableName from the status table of table's
       /// catalog/schema. It returns null when that table can't be ensured or no row matches.
       /// Unlike P, the query comes from BuildStatusQuery with tableName as a literal and goes
       /// through the adapter's Wp before nuZ.a runs it.
       /// </summary>
       public EHa a(StatementTable table, string tableName)
       {
           if (!this.EnsureStatusTable(table.y(), table.v()))
               return null;
           string query = BuildStatusQuery(table, tableName);
           query = state.f.Wp(EFX.m(query)) as string;
           DbDataReader reader = null;
           Yx status = null;
           try
           {
               reader = nuZ.a(connection, query) as DbDataReader;
               if (reader.Read())
               {
                   status = this.ReadStatus(reader, table.y(), table.v());
               }
               else
               {
                   status = null;
               }
           }
           catch (Exception ex)
           {
               throw ex;
           }
           finally
           {
               if (reader != null) reader.Close();
           }
           if (status == null)
               return null;
           return status.b;
       }

       /// <summary>
       /// Returns at once once a connection is open; otherwise builds one from the cache provider's
       /// adapter (state.f) and connection string, and throws when either is missing.
       /// </summary>
       private bool EnsureConnection()
       {
           if (this.state.K)
               return true;
           state.f = cacheProvider.uk();
           object connectionString = cacheProvider.u();
           if (this.state.f != null && !StringTools.jd(connectionString as string))
           {
               try
               {
                   // Pooling is turned off first; if rewriting the string or creating the
                   // connection with it throws, the original string is used unchanged.
                   connection = state.f.WU(SetConnectionProperty(connectionString as string, "Pooling", "False"));
               }
               catch (Exception)
               {
                   connection = state.f.WU(connectionString as string);
               }
               connection.Open();
               // If the connection does not end up Open, K stays false and the next call repeats
               // this setup, including the column-name mapping below.
               state.K = connection.State == ConnectionState.Open;
           }
           if (connection == null || state.f == null)
               throw new Exception("Couldn't create a cache connection, please make sure you have set the cache settings properly.");
           // state.l is the format string that FormatParameterName fills with names like p1, so
           // every statement depends on this line having run.
           state.l = state.f.nx();
           // Column names are mapped through the adapter once it is known, so SQL built elsewhere
           // uses the adapter's form.
           tableNameColumn = state.f.nA().P(tableNameColumn);
           lastModTimeColumn = state.f.nA().P(lastModTimeColumn);
           lastRunTimeColumn = state.f.nA().P(lastRunTimeColumn);
           statusColumn = state.f.nA().P(statusColumn);
           state.E = state.f.nA().P(state.E);
           return state.K;
       }

       /// <summary>
       /// Returns false without probing when there is no connection or adapter. Otherwise it runs a
       /// query whose WHERE 0=1 returns no rows, so any exception is read as the table being
       /// absent, and the error is logged at level 4 through the owner.
       /// </summary>
       private bool TableExists(StatementTable table)
       {
           if (connection == null || state.f == null)
               return false;
           var tableName = cacheProvider.Du(table);
           var query = "SELECT * FROM " + tableName + " WHERE 0=1";
           bool exists;
           string error = null;
           DbDataReader reader = null;
           try
           {
               using (DbCommand command = connection.CreateCommand())
               {
                   command.CommandText = query;
                   reader = command.ExecuteReader();
               }
               exists = true;
           }
           catch (Exception ex)
           {
               exists = false;
               error = ex.Message;
           }
           finally
           {
               if (reader != null)
                   reader.Close();
           }
           if (error != null)
               state.t.i(StringTools.RO("The table [{0}] might not exist, check failed with: [{1}].", new string[] { W, error }), 4);
           return exists;
       }

       /// <summary>
       /// Creates the status table for catalog/schema when the probe fails. Returns true when it
       /// already exists or the CREATE succeeds, and false only without a connection or adapter.
       /// </summary>
       private bool EnsureStatusTable(string catalog, string schema)
       {
           if (connection == null || state.f == null)
               return false;
           StatementTable table = new StatementTable(catalog, schema, W);
           if (!this.TableExists(table))
           {
               // Placeholders 4-8 are the column names and 0-3 their adapter-supplied types: the
               // name column uses {0} and is the primary key, both time columns share {1}, status
               // uses {2} and info {3}.
               var statement = "CREATE TABLE " + cacheProvider.Du(table) + " ({4} {0}, {5} {1}, {6} {1}, {7} {2}, {8} {3}, PRIMARY KEY ({4}))";
               statement = StringTools.RO(statement, new string[] { state.f.ce(true, 250), state.f.pG(), state.f.ce(false, 1), state.f.pd(), 
                                    tableNameColumn, lastModTimeColumn, lastRunTimeColumn, statusColumn, state.E });
               return this.ExecuteStatement(statement, new ng<Ya>());
           }
           return true;
       }

       private bool AppendAssignment(bool addComma, string column, string value, EF builder)
       {
           if (!StringTools.jd(column))
           {
               if (addComma)
                   builder.l(", ");
               builder.l(column).l(" = '").l(value).l("'");
               return true;
           }
           return false;
       }

       /// <summary>
       /// Binds parameters by list position as p1, p2, ... and runs the statement without reading
       /// results. On any failure it throws a new Exception that carries the statement text, so
       /// callers never get false from here.
       /// </summary>
       private bool ExecuteStatement(string statement, ng<Ya> parameters)
       {
           try
           {
               using (DbCommand command = this.connection.CreateCommand())
               {
                   command.CommandText = statement;
                   for (int index = 0; index < parameters.O; ++index)
                   {
                       DbParameter parameter = command.CreateParameter();
                       parameter.ParameterName = FormatParameterName("p" + (index + 1));
                       // EHa values are replaced by their yI() form in the caller's list itself,
                       // not only in the bound parameter.
                       if (parameters[index].K is EHa)
                           parameters[index].K = (parameters[index].K as EHa).yI();
                       // A null value becomes DBNull.Value, which providers need for SQL NULL.
                       parameter.Value = parameters[index].K == null ? DBNull.Value : parameters[index].K;
                       nug.Q(this.state.f, parameter);
                       command.Parameters.Add(parameter);
                   }
                   command.ExecuteNonQuery();
                   return true;
               }
           }
           catch (Exception ex)
           {
               throw new Exception("Query: [" + statement + "] failed. Details: " + ex.Message);
           }
       }

       private void AppendParameter(EF builder, ng<Ya> parameters, string column, object value)
       {
           AddParameter(builder, parameters, column, value, false);
       }

       /// <summary>
       /// A null value adds neither a parameter nor SQL text; a comma goes before each pair only
       /// when the builder already holds text and skipComma is false.
       /// </summary>
       private void AddParameter(EF builder, ng<Ya> parameters, string column, object value, bool skipComma)
       {
           if (value != null)
           {
               if (builder.x > 0 && !skipComma)
                   builder.l(",");
               parameters.Add(new Ya(column, value));
               builder.l(column).l("=").l(this.FormatParameterName("p" + parameters.h()));
           }
       }

       private bool IsConnected()
       {
           bool connected = this.state.K;
           return connected;
       }

       private string GetStatusTableName(StatementTable table)
       {
           string tableName = cacheProvider.Du(this.GetStatusTable(table));
           return tableName;
       }

       /// <summary>
       /// A null table gives null catalog and schema, the default location used by f(null).
       /// </summary>
       private StatementTable GetStatusTable(StatementTable table)
       {
           string catalog = table != null ? table.y() : null;
           string schema = table != null ? table.v() : null;
           StatementTable statusTable = new StatementTable(catalog, schema, W, W);
           return statusTable;
       }

       /// <summary>
       /// Fills state.l, set in EnsureConnection, with name to get the adapter's placeholder
       /// syntax; the same result is used in the SQL text and as DbParameter.ParameterName.
       /// </summary>
       private string FormatParameterName(string name)
       {
           string parameterName = StringTools.RO(this.state.l, new string[] { name });
           return parameterName;
       }

       /// <summary>
       /// Reads every status row from the status table of each catalog/schema pair, creating
       /// missing tables on the way. A null list stands for one pair of nulls, the default
       /// location. Returns null rather than an empty list when nothing is found, which D tests
       /// for.
       /// </summary>
       public ng<Yx> u(ng<string[]> tables)
       {
           if (tables == null)
           {
               tables = new ng<string[]>();
               tables.Add(new string[2]);
           }
           ng<Yx> statuses = new ng<Yx>();
           for (int index = 0; index < tables.h(); ++index)
           {
               string catalog = tables.Get(index)[0];
               string schema = tables.Get(index)[1];
               StatementTable statusTable = new StatementTable(catalog, schema, W, W);
               if (this.EnsureStatusTable(catalog, schema))
               {
                   DbDataReader reader = nuZ.a(connection, "SELECT * FROM " + this.GetStatusTableName(statusTable)) as DbDataReader;
                   while (reader.Read())
                       statuses.Add(this.ReadStatus(reader, catalog, schema));
                   reader.Close();
               }
           }
           return statuses.h() == 0 ? null : statuses;
       }

       /// <summary>
       /// Scans the whole list and keeps the last status whose table matches on catalog, schema,
       /// N() and f() by StringTools.Fb; returns null when none matches or statuses is null.
       /// </summary>
       private static Yx FindStatus(ng<Yx> statuses, StatementTable table)
       {
           Yx found = null;
           if (statuses != null)
           {
               nS<Yx> enumerator = statuses.x();
               try
               {
                   while (enumerator.MoveNext())
                   {
                       Yx status = enumerator.i;
                       if (AreSameTable(table, status.e))
                           found = status;
                   }
               }
               finally
               {
                   IDisposable disposable = enumerator as IDisposable;
                   if (disposable != null)
                       disposable.Dispose();
               }
           }
           return found;
       }

       /// <summary>
       /// Builds a status from the current row; catalog and schema are not stored in the row and
       /// come from the caller. Time columns may arrive as DateTime or as strings, which are parsed
       /// through EHa.f; DBNull leaves the time null.
       /// </summary>
       private Yx ReadStatus(DbDataReader reader, string catalog, string schema)
       {
           Yx status = new Yx();
           // Info and Status become null, not the default "", when the column is DBNull.
           status.t = (string)this.GetColumnValue(reader, "Info", false);
           status.j = (string)this.GetColumnValue(reader, "Status", false);
           object value = this.GetColumnValue(reader, "LastRunTime", true);
           if (value != null)
           {
               if (value is string)
                   value = EHa.f(value as string).yI();
               status.a = value != null ? new EHa((DateTime)value) : null;
           }
           value = this.GetColumnValue(reader, "LastModTime", true);
           if (value != null)
           {
               if (value is string)
                   value = EHa.f(value as string).yI();
               status.b = value != null ? new EHa((DateTime)value) : null;
           }
           var tableName = (string)this.GetColumnValue(reader, "TableName", false);
           status.e = new StatementTable(catalog, schema, tableName, tableName);
           return status;
       }

       /// <summary>
       /// Returns false only if Close throws, and true when there was no connection.
       /// </summary>
       public bool X()
       {
           if (connection != null)
           {
               try
               {
                   this.connection.Close();
               }
               catch (Exception)
               {
                   return false;
               }
           }
           return true;
       }

       private static bool AreSameTable(StatementTable first, StatementTable second)
       {
           bool same = StringTools.Fb(first.y(), second.y());
           same &= StringTools.Fb(first.v(), second.v());
           same &= StringTools.Fb(first.N(), second.N());
           same &= StringTools.Fb(first.f(), second.f());
           return same;
       }

       /// <summary>
       /// Adjusts the name's case to the adapter's convention (pV upper, then pz lower, so lower
       /// wins if both are set) before the lookup; null and DBNull both give null.
       /// </summary>
       private object GetColumnValue(DbDataReader reader, string column, bool nullable)
       {
           object value = null;
           if (this.state.f.pV())
               column = column.ToUpper();
           if (this.state.f.pz())
               column = column.ToLower();
           if (reader[column] != null && reader[column] != System.DBNull.Value)
           {
               value = reader[column];
           }
           return value;
       }

       /// <summary>
       /// Rebuilds a parsed connection string so that property, matched case-insensitively, takes
       /// value; a null or empty value drops it. Only keys already in properties are visited, so a
       /// missing property is not added. Example: Server and Pooling=True with ("pooling", "False")
       /// keeps Server and sets Pooling to False.
       /// </summary>
       public static string u(nk properties, string queryString, string property, string value)
       {
           bool hasQueryString = queryString != null;
           EF builder = new EF(hasQueryString ? queryString : "");
           npa connectionProperties = new npa();
           a keys = (a)properties.k();
           bool first = true;
           while (keys.l())
           {
               string name = keys.A().ToString();
               string propertyValue = name.ToLower() == property.ToLower() ?
                  value : properties.K(name) as string;
               bool remove = name.ToLower() == property.ToLower() &&
                 (value == null || value == "");
               if (!remove)
               {
                   if (hasQueryString)
                   {
                       builder.l(first ? "?" : "&").l(name).l("=").l(propertyValue);
                       first = false;
                   }
                   else
                   {
                       // Each value goes through StringTools.la with a pattern for a quote at
                       // either end and an empty replacement before npa collects it.
                       connectionProperties.w(name, StringTools.la(propertyValue, "^\"|\"$|^'|'$", ""));
                   }
               }
           }
           string result = hasQueryString ? builder.ToString() : connectionProperties.r();
           return result;
       }

       /// <summary>
       /// y always leaves queryString[0] null, so u here always takes the connection-properties
       /// path.
       /// </summary>
       private static string SetConnectionProperty(string connectionString, string property, string value)
       {
           string[] queryString = new string[1];
           nk properties = y(connectionString, queryString);
           string result = u(properties, queryString[0], property, value);
           return result;
       }

       /// <summary>
       /// Parses through nLj.vR and returns the result as nk, null if it is some other type; the
       /// array slot is always set to null.
       /// </summary>
       public static nk y(string connectionString, string[] queryString)
       {
           nk properties = nLj.vR(connectionString) as nk;
           queryString[0] = null;
           return properties;
       }

       /// <summary>
       /// Builds, through the statement builder, a query with one Egi column item over the status
       /// table of table's catalog/schema, filtered by the TableName column against tableName as a
       /// literal, and returns the built result cast to string.
       /// </summary>
       private static string BuildStatusQuery(StatementTable table, string tableName)
       {
           nTw builder = nTw.P();
           builder.S(new EFZ((njv)null));
           CloneableList<ERj> columns = new CloneableList<ERj>();
           columns.Add(new Egi());
           builder.xL(columns);
           builder.xD(new StatementTable(table.y(), table.v(), W));
           ERX criteria = new ERX(new EFg("TableName"), PredicateOperator.W, new EgM(SqlLiteralKind.k, tableName));
           builder.xO(criteria);
           object query = builder.L();
           return query as string;
       }

       /// <summary>
       /// Column/value pair for one statement parameter; ExecuteStatement binds only K and takes
       /// the name from the pair's position, so j is not read when binding.
       /// </summary>
       internal sealed class Ya
       {
           public string j;
           public object K;

           public Ya(string column, object value)
           {
               j = column;
               K = value;
           }
       }

       /// <summary>
       /// One status row: e the tracked table, b its last modification time, a its last run time, j
       /// the status and t the info text, in the constructor's argument order.
       /// </summary>
       public sealed class Yx
       {
            /// <summary>
            /// Gives no table or times, and empty status and info.
            /// </summary>
            public Yx() : this(null, null, null, "", "")
            {
            }
            public Yx(StatementTable table, EHa lastModTime, EHa lastRunTime, string status, string info)
            {
                e = table;
                b = lastModTime;
                a = lastRunTime;
                j = status;
                t = info;
            }

            public StatementTable e;
            public EHa b;
            public EHa a;
            public string j;
            public string t;


            /// <summary>
            /// Renders the row as five strings in column order, both times formatted with
            /// DateFormat; e, b and a must be non-null here.
            /// </summary>
            public string[] Q()
            {
                Array values = new string[] { e.f(), b.lv(DateFormat), a.lv(DateFormat), j, t };
                return values as string[];
            }
       }
    }
}
