/*
 * Keeps a status table in a cache database. For each synchronized table it records the last
 * modification time, last run time, status and info text. The constructor takes a CacheDataAccess
 * and keeps its QueryConnection for dialect and table naming, and the CacheDataAccess itself for
 * logging. It then opens a separate connection through EnsureConnection, which also quotes every
 * column name used in later statements. Public methods first make sure the status table exists for
 * the catalog and schema in question, creating it when a probe query fails. They then read rows
 * into SyncEntry objects, or write them through Execute, which binds values as parameters numbered
 * p1, p2 and so on in list order.
 */
using EvdeFen.Sql;
using System;
using System.Data;
using System.Data.Common;

namespace Asn1Codec
{
	public partial class SyncStatusTable
	{
		/// <summary>
		/// Pairs a column name with the value bound for it; in the list passed to Execute the
		/// position decides the parameter number, so the first item becomes p1.
		/// </summary>
		internal sealed class ColumnValue
		{
			/// <summary>
			/// The name.
			/// </summary>
			public string Name;
			/// <summary>
			/// The value.
			/// </summary>
			public object Value;
			public ColumnValue(string name, object value)
			{
				this.Name = name;
				this.Value = value;
			}
		}
		/// <summary>
		/// One entry of the status table.
		/// </summary>
		public partial class SyncEntry
		{
			public SqlTable Table;
			public FlexDate LastModTime;

			/// <summary>
			/// The last run time, synchronized on
			/// </summary>
			public FlexDate LastRunTime;
			public string Status;
			public string Info;
			/// <summary>
			/// Used by ReadEntry, which fills the fields from a result row afterwards; the times
			/// start null and the strings empty.
			/// </summary>
			public SyncEntry() : this((SqlTable)null, (FlexDate)null, (FlexDate)null, "", "")
			{
			}
			public SyncEntry(SqlTable table, FlexDate lastModTime, FlexDate lastRunTime, string status, string info)
			{
				this.Table = table;
				this.LastModTime = lastModTime;
				this.LastRunTime = lastRunTime;
				this.Status = status;
				this.Info = info;
			}
			/// <summary>
			/// Returns five strings in column order: table name, modification time, run time,
			/// status and info. Null times stay null instead of becoming empty strings. Table must
			/// be non-null because its name is read first.
			/// </summary>
			public string[] ToValues()
			{
				string[] values = new string[5];
				values[0] = this.Table.GetName();
				values[1] = this.LastModTime == null ? null : this.LastModTime.FormatWith("yyyy-MM-dd HH:mm:ss");
				values[2] = this.LastRunTime == null ? null : this.LastRunTime.FormatWith("yyyy-MM-dd HH:mm:ss");
				values[3] = this.Status;
				values[4] = this.Info;
				return values;
			}
			internal sealed class BufferState
			{
				internal byte[] Buffer;

				internal int Position;

				internal long Length;

				internal BufferState()
				{
				}
			}
		}
		private const string DateFormat = "yyyy-MM-dd HH:mm:ss";
		/// <summary>
		/// The table to create in the database.
		/// </summary>
		public const string StatusTableName = "EVDEFEN_SYNC_STATUS";
		/// <summary>
		/// Whether the connection to the caching database is open.
		/// </summary>
		private bool enabled;
		/// <summary>
		/// The column name holding the timestamp value.
		/// </summary>
		private string lastModTimeColumn;
		/// <summary>
		/// The column name where the last run time of the etl is stored in the database.
		/// </summary>
		private string lastRunTimeColumn;
		/// <summary>
		/// The column name where the last status of the etl is stored in the database.
		/// </summary>
		private string statusColumn;
		/// <summary>
		/// The column name where the info text is stored in the database.
		/// </summary>
		private string infoColumn;
		/// <summary>
		/// The connection instance, used to talk to the caching database.
		/// </summary>
		private AesCipher.Session session;
		/// <summary>
		/// Initializes a new instance of the <see cref="SyncStatusTable" /> class.
		/// </summary>
		/// <param name="c">The connection.</param>
		public SyncStatusTable(CacheDataAccess c)
		{
			this.session = new AesCipher.Session();
			// session.Path holds the key column name; it and the four names below must be set
			// before EnsureConnection, which replaces each with its quoted form.
			this.session.Path = "TableName";
			this.lastModTimeColumn = "LastModTime";
			this.lastRunTimeColumn = "LastRunTime";
			this.statusColumn = "Status";
			this.infoColumn = "Info";
			// Reader supplies the dialect, connection string and qualified table names; Writer is
			// used by TableExists to log failed probes.
			this.session.Reader = (QueryConnection)c.GetConnection();
			this.session.Writer = c;
			this.enabled = false;
			// Opens the cache connection right away; this throws when no connection or dialect
			// context can be created.
			this.EnsureConnection();
		}
		/// <summary>
		/// Removes the status entries registered for the table provided.
		/// </summary>
		/// <param name="c">The table</param>
		/// <returns><c>True</c> if the removal was successful, otherwise <c>False</c></returns>
		public bool DeleteStatus(SqlTable c)
		{
			// The status table sits in the same catalog and schema as c. For a null c both are
			// null, so the default status table is used and the WHERE clause stays empty, deleting
			// every row.
			string tableName = this.session.Reader.GetTableName(this.NormalizeTable(c));
			string where;
			// The alias goes in as a quoted literal with its quotes doubled, so alias a'b is
			// matched as 'a''b'.
			if (c != null)
			{
				where = MelmeTro.help.odata.pg_datevalueformatters_rst.ConcatStrings(new string[] { " WHERE ", this.session.Path, " = '", EscapeLiteral(c.GetAlias()), "'" }, 162, 191);
			}
			else
			{
				where = "";
			}
			string sql = MessageFormatter.y<string, string, string>("DELETE FROM ", tableName, where, 'Å', 233);
			// No values are bound, so the empty list makes Execute run the statement text as
			// built.
			return this.Execute(sql, new TypedList<ColumnValue>());
		}
		/// <summary>
		/// Drops the tables registered in the default status table.
		/// </summary>
		/// <returns>True if the reset was successful, otherwise False.</returns>
		public bool DropAllTables()
		{
			// One pair of null catalog and null schema selects the default location, so only
			// tables registered there and that status table itself are dropped.
			TypedList<string[]> tables = new TypedList<string[]>();
			tables.Add(new string[2]);
			return this.DropTables(tables);
		}
		/// <summary>
		/// Gets the entries registered in the default status table.
		/// </summary>
		/// <returns>The entries, or null if there are none.</returns>
		public TypedList<SyncEntry> GetEntries()
		{
			// A null list makes LoadEntries read only the default status table.
			return this.LoadEntries(null);
		}
		/// <summary>
		/// Gets the status entry for this table.
		/// </summary>
		/// <param name="c">The table.</param>
		/// <returns></returns>
		public SyncEntry GetEntry(SqlTable c)
		{
			// EnsureStatusTable gives false only when there is no connection or dialect context; a
			// failing CREATE TABLE throws from Execute instead.
			if (!this.EnsureStatusTable(c.GetCatalog(), c.GetSchema()))
			{
				return null;
			}
			SyncEntry entry;
			// Selects the row whose key column equals the escaped alias of c.
			string sql = MelmeTro.help.odata.pg_datevalueformatters_rst.ConcatStrings(new string[] { "SELECT * FROM ", this.GetStatusTableName(c), " WHERE ", this.session.Path, " ='", EscapeLiteral(c.GetAlias()), "'" }, 401, 396);
			DbDataReader reader = null;
			try
			{
				reader = ColumnMapper.ExecuteReader2(this.session.Connection, sql) as DbDataReader;
				// Only the first row is read; entry stays null when the call on the reader returns
				// false.
				if (CJT.f<DbDataReader>(reader, 'Ϸ', 1022))
				{
					entry = this.ReadEntry(reader, c.GetCatalog(), c.GetSchema());
				}
				else
				{
					entry = null;
				}
			}
			finally
			{
				// The reader is closed even when reading throws.
				if (reader != null)
				{
					MelmeTro.MIRORELData.CloseReader<DbDataReader>(reader, 'ɪ', 550);
				}
			}
			return entry;
		}
		/// <summary>
		/// Drops the registered tables and the status tables of the specified catalogs and schemas.
		/// </summary>
		/// <param name="c">The catalog and schema pairs.</param>
		/// <returns>True if the reset was successful, otherwise False.</returns>
		public bool DropTables(TypedList<string[]> c)
		{
			// Nothing is dropped when the connection cannot be opened.
			if (!this.EnsureConnection())
			{
				return false;
			}
			// Entries are loaded before any status table is dropped, because the list of data
			// tables to drop comes from those rows.
			TypedList<SyncEntry> entries = this.LoadEntries(c);
			if (entries != null)
			{
				TypedEnumerator<SyncEntry> enumerator = entries.GetTypedEnumerator() as TypedEnumerator<SyncEntry>;
				try
				{
					while (enumerator.MoveNext())
					{
						SyncEntry entry = enumerator.Current;
						// Each registered table is probed first so one that is already gone is
						// skipped; a DROP that fails still throws from Execute.
						if (this.TableExists(entry.Table))
						{
							this.Execute(MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("DROP TABLE ", this.session.Reader.GetTableName(entry.Table), 174, '\u0097'), new TypedList<ColumnValue>());
						}
					}
				}
				finally
				{
					if (enumerator != null)
					{
						((IDisposable)enumerator).Dispose();
					}
				}
			}
			// Second pass drops the status table of each catalog and schema pair; NormalizeTable
			// turns the pair into the status table's name.
			for (int i = 0; i < c.GetCount(); i++)
			{
				SqlTable table = new SqlTable(c.Get(i)[0], c.Get(i)[1], "");
				if (this.TableExists(this.NormalizeTable(table)))
				{
					this.Execute(MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("DROP TABLE ", this.GetStatusTableName(table), 549, 'Ȝ'), new TypedList<ColumnValue>());
				}
			}
			return true;
		}
		/// <summary>
		/// Saves the status of this table. Inserts the entry if it doesn't exist, otherwise updates it.
		/// </summary>
		public bool SaveStatus(SqlTable c, FlexDate d, FlexDate f, string j, string k)
		{
			// c must not be null, since its catalog and schema are read right away to find the
			// status table.
			SyncEntry entry = new SyncEntry(c, d, f, j, k);
			if (!(this.EnsureConnection() && this.EnsureStatusTable(entry.Table.GetCatalog(), entry.Table.GetSchema())))
			{
				return false;
			}
			string sql;
			// The statement runs only when this is true: the table is non-null and at least one
			// time is set or one of the string checks passes. Otherwise SaveStatus returns false
			// without writing.
			bool hasChanges = (entry.LastModTime != null || entry.LastRunTime != null || !StringUtil.aR(entry.Status) || !StringUtil.aR(entry.Info)) && entry.Table != null;
			TypedList<ColumnValue> values = new TypedList<ColumnValue>();
			// An existing row is updated and a missing one inserted, so each alias keeps at most
			// one row, which the primary key on the key column also enforces.
			if (this.GetEntry(entry.Table) != null)
			{
				// Only non-null values become assignments, numbered by their place in values. For
				// a null LastModTime, a set LastRunTime and Status, and a null Info, the text
				// becomes LastRunTime=p1,Status=p2 WHERE TableName=p3 (with quoted names and the
				// dialect's placeholders) before the UPDATE prefix is put in front.
				TextBuilder builder = new TextBuilder();
				this.AddAssignment(builder, values, this.lastModTimeColumn, entry.LastModTime);
				this.AddAssignment(builder, values, this.lastRunTimeColumn, entry.LastRunTime);
				this.AddAssignment(builder, values, this.statusColumn, entry.Status);
				this.AddAssignment(builder, values, this.infoColumn, entry.Info);
				builder.Append(" WHERE ");
				// The trailing true leaves out the comma so the key condition follows WHERE
				// directly.
				this.AddAssignment(builder, values, this.session.Path, entry.Table.GetAlias(), true);
				builder.InsertString(0, MessageFormatter.y<string, string, string>("UPDATE ", this.GetStatusTableName(entry.Table), " SET ", '¿', 147));
				sql = ValueHelper2.ConvertToString<object>(builder, 'Ɯ', 447);
			}
			else
			{
				// The insert branch binds all five columns including nulls, which Execute turns
				// into DBNull.
				string placeholders = MelmeTro.help.odata.pg_datevalueformatters_rst.ConcatStrings(new string[]
				{
					this.GetParameterName("p1"), ",",
					this.GetParameterName("p2"), ",",
					this.GetParameterName("p3"), ",",
					this.GetParameterName("p4"), ",",
					this.GetParameterName("p5")
				}, 346, 327);
				sql = MelmeTro.help.odata.pg_datevalueformatters_rst.ConcatStrings(new string[]
				{
					"INSERT INTO ", this.GetStatusTableName(entry.Table), " (",
					this.session.Path, ", ",
					this.lastModTimeColumn, ", ",
					this.lastRunTimeColumn, ", ",
					this.statusColumn, ", ",
					this.infoColumn, ") VALUES (",
					placeholders, ")"
				}, 812, 817);
				// The order of these adds must match p1 to p5 in the column list above, since
				// Execute numbers parameters by list position.
				values.Add(new ColumnValue(this.session.Path, entry.Table.GetAlias()));
				values.Add(new ColumnValue(this.lastModTimeColumn, entry.LastModTime));
				values.Add(new ColumnValue(this.lastRunTimeColumn, entry.LastRunTime));
				values.Add(new ColumnValue(this.statusColumn, entry.Status));
				values.Add(new ColumnValue(this.infoColumn, entry.Info));
			}
			// Short-circuit: with no changes the built statement is never executed.
			return hasChanges && this.Execute(sql, values);
		}
		/// <summary>
		/// Retrieves the most recent modification time registered under the given name.
		/// </summary>
		/// <param name="c">The table.</param>
		/// <param name="d">The name stored in the status table.</param>
		/// <returns></returns>
		public FlexDate GetLastModTime(SqlTable c, string d)
		{
			// Returns null when there is no connection or dialect context to reach the status
			// table.
			if (!this.EnsureStatusTable(c.GetCatalog(), c.GetSchema()))
			{
				return null;
			}
			// d is matched against the key column and c only supplies catalog and schema. The
			// dialect-free query is parsed and rendered again by the dialect context before it
			// runs.
			string sql = this.session.Context.BuildStatement(EvdeFen.Sql.SqlParser.Parse(BuildSelectQuery(c, d)));
			DbDataReader reader = null;
			SyncEntry entry = null;
			try
			{
				reader = ColumnMapper.ExecuteReader2(this.session.Connection, sql) as DbDataReader;
				if (CJT.f<DbDataReader>(reader, 'Δ', 925))
				{
					entry = this.ReadEntry(reader, c.GetCatalog(), c.GetSchema());
				}
				else
				{
					entry = null;
				}
			}
			finally
			{
				if (reader != null)
				{
					MelmeTro.MIRORELData.CloseReader<DbDataReader>(reader, 'î', 162);
				}
			}
			// Null when no row matched or the stored time was null.
			return entry == null ? null : entry.LastModTime;
		}
		/// <summary>
		/// Opens the cache connection; once enabled is true, later calls return at once. enabled
		/// becomes true only when the connection state reads Open. Each run past the early return
		/// stores the parameter format and quotes the key and column names.
		/// </summary>
		private bool EnsureConnection()
		{
			if (this.enabled)
			{
				return true;
			}
			this.session.Context = (ConnectionProvider)this.session.Reader.GetDialect();
			string connectionString = this.session.Reader.GetConnectionString();
			if (this.session.Context != null && !StringUtil.aR(connectionString))
			{
				// Tries the string with Pooling set to False first; if building or creating that
				// connection throws, it falls back to the original string.
				try
				{
					this.session.Connection = (DbConnection)this.session.Context.CreateConnection2(ReplaceConnectionSetting(connectionString, "Pooling", "False"));
				}
				catch (Exception)
				{
					this.session.Connection = this.session.Context.CreateConnection2(connectionString) as DbConnection;
				}
				TomorrowLiteralHandler.OpenConnection<DbConnection>(this.session.Connection, 940, 'Ϩ');
				this.enabled = MelmeTro.src.listAvailableTables_mirorel.GetConnectionState<DbConnection>(this.session.Connection, 559, 613) == ConnectionState.Open;
			}
			if (this.session.Connection == null || this.session.Context == null)
			{
				// Also reached when the context is null or the connection string fails the check,
				// because then no connection is created.
				throw new Exception("Couldn't create a cache connection, please make sure you have set the cache settings properly.");
			}
			this.session.Name = this.session.Context.GetParameterFormat() as string;
			// Quoting replaces the stored names, so every statement built afterwards uses the
			// quoted forms.
			this.session.Path = this.session.Context.GetRebuildOptions().QuoteIdentifier(this.session.Path);
			this.lastModTimeColumn = this.session.Context.GetRebuildOptions().QuoteIdentifier(this.lastModTimeColumn);
			this.lastRunTimeColumn = this.session.Context.GetRebuildOptions().QuoteIdentifier(this.lastRunTimeColumn);
			this.statusColumn = this.session.Context.GetRebuildOptions().QuoteIdentifier(this.statusColumn);
			this.infoColumn = this.session.Context.GetRebuildOptions().QuoteIdentifier(this.infoColumn);
			return this.enabled;
		}
		/// <summary>
		/// Probes with SELECT * ... WHERE 0=1, which returns no rows but fails when the table
		/// cannot be queried. Any exception counts as absent: its message is logged at level 4 and
		/// false is returned.
		/// </summary>
		private bool TableExists(SqlTable c)
		{
			if (this.session.Connection == null || this.session.Context == null)
			{
				return false;
			}
			string sql = MessageFormatter.y<string, string, string>("SELECT * FROM ", this.session.Reader.GetTableName(c), " WHERE 0=1", 'ʢ', 654);
			bool exists;
			string error = null;
			DbDataReader reader = null;
			try
			{
				DbCommand command = MelmeTro.help.odata.pg_RSBenum_rst.BuildDbCommand<DbConnection>(this.session.Connection, 638, 533) as DbCommand;
				CompressionStream2.SetCommandText<string, DbCommand>(command, sql, 785, 864);
				reader = AesKeyStrength2.ExecuteReader<DbCommand>(command, 684, '˺') as DbDataReader;
				exists = true;
			}
			catch (Exception ex)
			{
				exists = false;
				error = OperationDispatcher.GetExceptionMessage<Exception>(ex, 'ƅ', 426);
			}
			finally
			{
				if (reader != null)
				{
					MelmeTro.MIRORELData.CloseReader<DbDataReader>(reader, '\u009C', 208);
				}
			}
			if (error != null)
			{
				this.session.Writer.Log(StringUtil.FM("The table [{0}] might not exist, check failed with: [{1}].", new string[]
				{
					StatusTableName,
					error
				}), 4);
			}
			return exists;
		}
		/// <summary>
		/// Creates the status table in catalog c and schema d when the probe fails. Returns false
		/// only without a connection or context; otherwise true, or Execute's result, which throws
		/// on failure.
		/// </summary>
		private bool EnsureStatusTable(string c, string d)
		{
			if (this.session.Connection == null || this.session.Context == null)
			{
				return false;
			}
			SqlTable table = new SqlTable(c, d, StatusTableName);
			if (!this.TableExists(table))
			{
				// Placeholders 4 to 8 are the quoted column names and 0 to 3 the column types from
				// the dialect context. Both time columns share type {1}, and the key column {4} is
				// the primary key.
				string format = MessageFormatter.y<string, string, string>("CREATE TABLE ", this.session.Reader.GetTableName(table), " ({4} {0}, {5} {1}, {6} {1}, {7} {2}, {8} {3}, PRIMARY KEY ({4}))", '\u008C', 160);
				string[] args = new string[9];
				args[0] = this.session.Context.FormatParameter(true, 250);
				args[1] = this.session.Context.GetDefaultCollation();
				args[2] = this.session.Context.FormatParameter(false, 1);
				args[3] = this.session.Context.GetSchemaQuery();
				args[4] = this.session.Path;
				args[5] = this.lastModTimeColumn;
				args[6] = this.lastRunTimeColumn;
				args[7] = this.statusColumn;
				args[8] = this.infoColumn;
				string sql = StringUtil.FM(format, args);
				return this.Execute(sql, new TypedList<ColumnValue>());
			}
			return true;
		}
		private bool AppendCondition(bool c, string z, string p, TextBuilder n)
		{
			if (!StringUtil.aR(z))
			{
				if (c)
				{
					n.Append(", ");
				}
				n.Append(z).Append(" = '").Append(p).Append("'");
				return true;
			}
			return false;
		}
		/// <summary>
		/// Runs a non-query with one parameter per ColumnValue, named p1, p2 and so on through the
		/// dialect's parameter format, so placeholders in s must follow the same numbering. Any
		/// failure is rethrown with the SQL text, so callers get true or an exception, never false.
		/// </summary>
		private bool Execute(string s, TypedList<ColumnValue> c)
		{
			try
			{
				DbCommand command = MelmeTro.help.odata.pg_RSBenum_rst.BuildDbCommand<DbConnection>(this.session.Connection, 1020, 919) as DbCommand;
				CompressionStream2.SetCommandText<string, DbCommand>(command, s, 589, 572);
				for (int i = 0; i < c.Count; i++)
				{
					DbParameter parameter = DbParameterFactory.CreateDbParameter<DbCommand>(command, 'ϛ', 'ϙ') as DbParameter;
					VarPAggregate.SetParameterName<string, DbParameter>(parameter, this.GetParameterName(ColumnVisitor.ConcatToString<object, object>("p", i + 1, 443, 503)), 503, 395);
					if (c[i].Value is FlexDate)
					{
						// The conversion writes back into c, so the caller's list holds DateTime
						// values afterwards.
						c[i].Value = ((FlexDate)c[i].Value).ToDateTime();
					}
					ColumnMetadataResolver.SetParameterValue<object, DbParameter>(parameter, (c[i].Value == null) ? DBNull.Value : c[i].Value, 'ˠ', 766);
					QueryConnection.ApplyDateParameter(this.session.Context, parameter);
					MelmeTro.Formatters.isnull.AddParameter<object, DbParameterCollection>(MelmeTro.help.odata.pg_datevalueformatters_rst.GetCommandParameters<DbCommand>(command, 'ŵ', 331), parameter, 999, '·');
				}
				command.ExecuteNonQuery();
				return true;
			}
			catch (Exception ex)
			{
				throw new Exception("Query: [" + s + "] failed. Details: " + ex.Message);
			}
		}
		private void AddAssignment(TextBuilder z, TypedList<ColumnValue> l, string p, object d)
		{
			this.AddAssignment(z, l, p, d, false);
		}
		/// <summary>
		/// A null d is skipped entirely, adding neither placeholder nor value. Otherwise the value
		/// is added first and the placeholder is named by the new count, keeping text and list in
		/// step: the third added value gets p3.
		/// </summary>
		private void AddAssignment(TextBuilder n, TypedList<ColumnValue> c, string p, object d, bool x)
		{
			if (d != null)
			{
				// A comma separates assignments, except before the first one and when x marks the
				// key condition after WHERE.
				if (n.Length > 0 && !x)
				{
					n.Append(",");
				}
				c.Add(new ColumnValue(p, d));
				n.Append(p).Append("=").Append(this.GetParameterName(ColumnVisitor.ConcatToString<object, object>("p", c.GetCount(), 175, 227)));
			}
		}
		private bool IsConnected()
		{
			return this.enabled;
		}
		/// <summary>
		/// The status table's name, qualified with the catalog and schema of c.
		/// </summary>
		private string GetStatusTableName(SqlTable c)
		{
			return this.session.Reader.GetTableName(this.NormalizeTable(c));
		}
		/// <summary>
		/// Keeps only the catalog and schema of c and uses StatusTableName as both name and alias;
		/// a null c gives null catalog and schema.
		/// </summary>
		private SqlTable NormalizeTable(SqlTable c)
		{
			string catalog = c != null ? c.GetCatalog() : null;
			string schema = c != null ? c.GetSchema() : null;
			return new SqlTable(catalog, schema, StatusTableName, StatusTableName);
		}
		/// <summary>
		/// session.Name holds the parameter format read from the dialect in EnsureConnection, so
		/// this needs that method to have run.
		/// </summary>
		private string GetParameterName(string c)
		{
			return StringUtil.FM(this.session.Name, new string[]
			{
				c
			});
		}
		/// <summary>
		/// Doubles single quotes for use inside a SQL literal: a'b becomes a''b, and null stays
		/// null.
		/// </summary>
		private static string EscapeLiteral(string value)
		{
			return value == null ? null : value.Replace("'", "''");
		}
		/// <summary>
		/// Loads the entries of the status tables in the specified catalogs and schemas.
		/// </summary>
		/// <param name="l">The catalog and schema pairs.</param>
		/// <returns>The entries, or null if there are none.</returns>
		public TypedList<SyncEntry> LoadEntries(TypedList<string[]> l)
		{
			// A null list means the default location, given as one pair of null catalog and null
			// schema.
			if (l == null)
			{
				l = new TypedList<string[]>();
				l.Add(new string[2]);
			}
			TypedList<SyncEntry> entries = new TypedList<SyncEntry>();
			for (int i = 0; i < l.GetCount(); i++)
			{
				string catalog = l.Get(i)[0];
				string schema = l.Get(i)[1];
				SqlTable table = new SqlTable(catalog, schema, StatusTableName, StatusTableName);
				// Missing status tables are created here, so the first call on a new schema reads
				// an empty table and adds nothing.
				if (this.EnsureStatusTable(catalog, schema))
				{
					DbDataReader reader = ColumnMapper.ExecuteReader2(this.session.Connection, MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("SELECT * FROM ", this.GetStatusTableName(table), 875, '͒')) as DbDataReader;
					// Every row is read and tagged with this pair's catalog and schema.
					while (CJT.f<DbDataReader>(reader, 'Ģ', 299))
					{
						entries.Add(this.ReadEntry(reader, catalog, schema));
					}
					MelmeTro.MIRORELData.CloseReader<DbDataReader>(reader, 'ƍ', 449);
				}
			}
			// An empty result is returned as null rather than as an empty list, so callers check
			// for null.
			return entries.GetCount() == 0 ? null : entries;
		}
		private static SyncEntry FindEntry(TypedList<SyncEntry> l, SqlTable t)
		{
			SyncEntry found = null;
			if (l != null)
			{
				TypedEnumerator<SyncEntry> enumerator = l.GetTypedEnumerator() as TypedEnumerator<SyncEntry>;
				try
				{
					while (enumerator.MoveNext())
					{
						SyncEntry entry = enumerator.Current;
						if (TablesMatch(t, entry.Table))
						{
							found = entry;
						}
					}
				}
				finally
				{
					if (enumerator != null)
					{
						((IDisposable)enumerator).Dispose();
					}
				}
			}
			return found;
		}
		/// <summary>
		/// Builds a SyncEntry from the reader's current row. c and n become the table's catalog and
		/// schema, and the stored key becomes both its name and alias. Time columns may come back
		/// as strings, parsed through FlexDate, or as DateTime; missing or DBNull values leave the
		/// field null.
		/// </summary>
		private SyncEntry ReadEntry(DbDataReader r, string c, string n)
		{
			SyncEntry entry = new SyncEntry();
			entry.Info = (string)this.GetColumnValue(r, "Info", false);
			entry.Status = (string)this.GetColumnValue(r, "Status", false);
			object value = this.GetColumnValue(r, "LastRunTime", true);
			if (value != null)
			{
				if (value is string)
				{
					value = FlexDate.TryParse((string)value).ToDateTime();
				}
				entry.LastRunTime = value == null ? null : new FlexDate((DateTime)value);
			}
			value = this.GetColumnValue(r, "LastModTime", true);
			if (value != null)
			{
				if (value is string)
				{
					value = FlexDate.TryParse((string)value).ToDateTime();
				}
				entry.LastModTime = value == null ? null : new FlexDate((DateTime)value);
			}
			string tableName = (string)this.GetColumnValue(r, "TableName", false);
			entry.Table = new SqlTable(c, n, tableName, tableName);
			return entry;
		}
		/// <summary>
		/// Closes and reopens the existing connection and returns false if either step throws; with
		/// no connection it returns true without testing.
		/// </summary>
		public bool TestConnection()
		{
			if (this.session.Connection != null)
			{
				try
				{
					MelmeTro.OdataOps.ExecuteOData.CloseConnection<DbConnection>(this.session.Connection, 264, 'Ē');
					TomorrowLiteralHandler.OpenConnection<DbConnection>(this.session.Connection, 940, 'Ϩ');
				}
				catch (Exception)
				{
					return false;
				}
			}
			return true;
		}
		/// <summary>
		/// Catalog, schema, alias and name must all pass the comparison; &amp;= evaluates all four
		/// before returning.
		/// </summary>
		private static bool TablesMatch(SqlTable l, SqlTable r)
		{
			bool flag = StringUtil.ru(l.GetCatalog(), r.GetCatalog());
			flag &= StringUtil.ru(l.GetSchema(), r.GetSchema());
			flag &= StringUtil.ru(l.GetAlias(), r.GetAlias());
			flag &= StringUtil.ru(l.GetName(), r.GetName());
			return flag;
		}
		/// <summary>
		/// Reads column c from the current row and returns null for a missing or DBNull value.
		/// Depending on what the dialect context supports, the name is adjusted before the lookup.
		/// </summary>
		private object GetColumnValue(DbDataReader r, string c, bool i)
		{
			object value = null;
			if (this.session.Context.SupportsMultiStatements())
			{
				c = MelmeTro.unauth_rst.NormalizeName<string>(c, 475, 397);
			}
			if (this.session.Context.SupportsStoredProcedures())
			{
				c = MelmeTro.includes.infoModal_rst.GetPathPart<string>(c, 316, 267);
			}
			// The value is read with r[c] only when the lookup yields neither null nor DBNull.
			if (BreakOutsideLoopException.LookupValue<DbDataReader, string>(r, c, 562, 560) != null && BreakOutsideLoopException.LookupValue<DbDataReader, string>(r, c, 97, 99) != DBNull.Value)
			{
				value = r[c];
			}
			return value;
		}
		/// <summary>
		/// Rebuilds a connection string from settings u. The key matching n, compared after both
		/// pass through GetPathPart, gets value p, and is left out when p is null or empty. With a
		/// non-null z the result is z followed by ?key=value and then &amp;key=value pairs;
		/// otherwise each pair goes to a CipherWriter.
		/// </summary>
		public static string BuildConnectionString(ObjectHashtable u, string z, string n, string p)
		{
			bool useUrl = z != null;
			TextBuilder builder = new TextBuilder(useUrl ? z : "");
			CipherWriter writer = new CipherWriter();
			ArrayListEnumerator keys = u.GetKeyList() as ArrayListEnumerator;
			bool first = true;
			while (keys.HasNext())
			{
				string key = ValueHelper2.ConvertToString<object>(keys.Next(), '˯', 716);
				string value = MelmeTro.unauth_rst.StringsEqual<string, string>(MelmeTro.includes.infoModal_rst.GetPathPart<string>(key, 571, 524), MelmeTro.includes.infoModal_rst.GetPathPart<string>(n, 271, 312), 567, 586) ? p : (string)u.Get(key);
				bool skip = MelmeTro.unauth_rst.StringsEqual<string, string>(MelmeTro.includes.infoModal_rst.GetPathPart<string>(key, 8, 63), MelmeTro.includes.infoModal_rst.GetPathPart<string>(n, 692, 643), 906, 1015) && (p == null || MelmeTro.unauth_rst.StringsEqual<string, string>(p, "", 116, 9));
				if (!skip)
				{
					if (useUrl)
					{
						builder.Append(first ? "?" : "&").Append(key).Append("=").Append(value);
						first = false;
					}
					else
					{
						// The value is passed along with a pattern matching a leading or trailing
						// single or double quote and an empty replacement.
						writer.F(key, StringUtil.gR(value, "^\"|\"$|^'|'$", ""));
					}
				}
			}
			return useUrl ? builder.ToString() : writer.J();
		}
		/// <summary>
		/// Parses c into settings and rebuilds it with setting d given value f.
		/// CreateConnectionSettings sets url[0] to null, so the rebuild takes the CipherWriter
		/// path.
		/// </summary>
		private static string ReplaceConnectionSetting(string c, string d, string f)
		{
			string[] url = new string[1];
			ObjectHashtable settings = CreateConnectionSettings(c, url);
			return BuildConnectionString(settings, url[0], d, f);
		}
		/// <summary>
		/// d needs at least one slot; its first element is set to null.
		/// </summary>
		public static ObjectHashtable CreateConnectionSettings(string c, string[] d)
		{
			object settings = ParameterBinder.Y(c);
			d[0] = null;
			return settings as ObjectHashtable;
		}
		/// <summary>
		/// Builds SELECT * from the status table in c's catalog and schema where the key column
		/// equals d as a string value. The statement carries no dialect; GetLastModTime renders it
		/// through the cache dialect.
		/// </summary>
		private static string BuildSelectQuery(SqlTable c, string d)
		{
			SqlBuilder builder = SqlBuilder.CreateBuilder();
			builder.SetStatement(new SqlSelectStatement((Dialect)null));
			SqlCollection<SqlColumn> columns = new SqlCollection<SqlColumn>();
			columns.Add(new SqlWildcardColumn());
			builder.SetColumns(columns);
			builder.SetTable(new SqlTable(c.GetCatalog(), c.GetSchema(), StatusTableName));
			SqlCriteria criteria = new SqlCriteria(new SqlGeneralColumn("TableName"), ComparisonType.EQUAL, new SqlValueExpression(SqlValueType.STRING, d));
			builder.SetCriteria(criteria);
			return builder.Build();
		}
		internal static void DisposeStream<T0>(T0 stream, short first, int second) where T0 : System.IO.Stream
		{
			stream.Dispose();
		}
	}
}
