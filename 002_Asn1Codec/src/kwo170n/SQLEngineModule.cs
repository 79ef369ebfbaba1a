/*
 * Serves rows from a module's database through OData-style options. InitCommand must run before
 * GetCount or Select, because it sets the conn field they use. It takes the shared log connection
 * while the ServerInfo allows logging, otherwise creates a connection from its connection string,
 * then runs InitDatabase once per ServerInfo under that ServerInfo's lock. ODataSelect chains
 * these steps: it reads the options, optionally counts, selects, streams each row to the context,
 * and closes conn in finally. Subclasses supply GetServerInfo and InitDatabase.
 */
namespace kwo170n
{
	using System;
	using System.Data;
	using System.Reflection;

	public abstract class SQLEngineModule 
	{
		/// <summary>
		/// Set by InitCommand and closed, though not cleared, by ODataSelect; a later InitCommand
		/// without logging reuses it.
		/// </summary>
		protected internal DbConnectionExt conn = null;
		
		public const string CommandTimeout = "commandtimeout";
		/// <summary>
		/// Declares the inputs that ODataSelect reads from the command properties.
		/// </summary>
		protected internal const string ODataInputs = "<input name='select' desc='Selected column'/><input name='filter' desc='Filter'/><input name='top' desc='top'/><input name='skip' desc='skip'/><input name='orderby' desc='orderby'/>";
		/// <summary>
		/// Applied to every connection in InitCommand. Because it is a mutable static, changing it
		/// affects all modules.
		/// </summary>
		public static int DEFAULT_TIMEOUT = 60; 

		protected internal abstract ServerInfo GetServerInfo(IOperationContext properties);

		protected internal virtual void InitCommand(IOperationContext cmd)
		{
			object serverInfo = GetServerInfo(cmd);
			// When no log connection is available, the flag is cleared on the shared ServerInfo,
			// so later commands go straight to a connection of their own.
			if((serverInfo as ServerInfo).allowLogging)
			{
				conn = SQLEngineOps.GetLogConnection();
				if(conn == null)
					(serverInfo as ServerInfo).allowLogging = false;
			}
			if(conn == null)
				conn = SQLEngineOps.CreateConnection(cmd, (serverInfo as ServerInfo).connectionString);
			conn.StartTimer(-1);
			conn.SetTimeout(DEFAULT_TIMEOUT);
			// The flag is set only after InitDatabase returns, so a throw leaves it unset and the
			// next command retries. The lock keeps concurrent commands from running setup twice.
			lock((serverInfo as ServerInfo).thisLock)
			{
				if(!(serverInfo as ServerInfo).databaseInitialized)
				{
					InitDatabase();
					(serverInfo as ServerInfo).databaseInitialized = true;
				}
			}
		}

		protected internal abstract void InitDatabase();

		protected internal int GetCount(string count, string entity, string select, string wh, string groupby, string having, string params_cmd, T<string> visibleColumns, nn<string, string> visibleColumnsMap)
		{
			try
			{
				object countCommand = SQLCommand.CreateCommand(count, entity, select, wh, groupby, having, params_cmd, visibleColumns, visibleColumnsMap); 
				object countSql = SQLEngineOps.BuildSql((countCommand as SQLCommand).commandText);
				// Parameters are passed along with the SQL here, whereas Select attaches them to
				// conn before running the query.
				return SQLEngineOps.GetCount(conn, (string)countSql, (countCommand as SQLCommand).commandParameters, (countCommand as SQLCommand).parameterTypes, (countCommand as SQLCommand).parameterSize);
			}
			catch(Exception e) 
			{
				// Only the message is kept; the original exception is not attached.
				throw new ApiException("GetCount", ApiException.GetMessage(e));
			}
		}

		protected internal T<DataItem> Select(IOperationContext cmd, string entity, string select, string wh, string groupby, string having, string sqlquery, string distinct, T<string> visibleColumns, nn<string, string> visibleColumnsMap)
		{
			try
			{
				object cmdSelect = SQLCommand.CreateCommand(entity, select, wh, groupby, having, sqlquery, distinct, visibleColumns, visibleColumnsMap);
				object selectSql = SQLEngineOps.BuildSql((cmdSelect as SQLCommand).commandText);
				SQLEngineOps.AddParameters(conn, (cmdSelect as SQLCommand).commandParameters, (cmdSelect as SQLCommand).parameterTypes, (cmdSelect as SQLCommand).parameterSize);
				return SQLEngineOps.ReadRows(cmd, conn.ExecuteQuery((string)selectSql));
			}
			catch(Exception e) 
			{
				throw new ApiException("Select", ApiException.GetMessage(e));
			}
		}

		protected internal void ODataSelect(IOperationContext cmd, string entity, string source, T<string> visibleColumns, nn<string, string> visibleColumnsMap)
		{
			try
			{
				InitCommand(cmd);
				object item = cmd.GetItem();
				// Each option is taken from the command property first, and from the item's odata:
				// value when that property is empty.
				object odata_select = StringOps.IfNullOrEmpty(cmd.GetProperty("select"), (item as DataItem).GetValue("odata:select"));
				object odata_filter = StringOps.IfNullOrEmpty(cmd.GetProperty("filter"), (item as DataItem).GetValue("odata:filter"));
				object odata_top = StringOps.IfNullOrEmpty(cmd.GetProperty("top"), (item as DataItem).GetValue("odata:top"));
				object odata_skip = StringOps.IfNullOrEmpty(cmd.GetProperty("skip"), (item as DataItem).GetValue("odata:skip"));
				object odata_orderby = StringOps.IfNullOrEmpty(cmd.GetProperty("orderby"), (item as DataItem).GetValue("odata:orderby"));
				// With no order given, rows come newest first by timestamp.
				if(StringOps.IsNullOrEmpty((string)odata_orderby))
				{
					odata_orderby = "timestamp desc"; 
				}
				object navigation = StringOps.IfNullOrEmpty((item as DataItem).GetValue("odata:navigation"), entity);
				object columns = SQLEngineOps.GetColumns(item as DataItem);
				// An empty column list from the item falls back to all visible columns.
				if((columns as T<string>).Count <= 0)
					columns = visibleColumns;
				// -1 marks that no count was requested.
				int total = -1;
				if(SQLEngineOps.IsCountRequested(cmd))
				{
					// The count uses only the filter, not top, skip or ordering.
					total = GetCount(source + "/$count", source, null, (string)odata_filter, null, null, null, null, visibleColumnsMap);
					if(SQLEngineOps.IsCountOnly(cmd))
					{
						// Count-only requests return a single row holding the count and skip the
						// select.
						cmd.AddProperty("count", "" + total);
						cmd.ReturnRow();
						return;
					}
				}
				try
				{
					// Example: a top of 0 skips the select and returns only a count row, and only
					// when a count was requested.
					if(StringOps.ToInteger((string)odata_top, 1) > 0) 
					{
						object data = Select(cmd, StringOps.IfNull((string)navigation, entity, source), source, (string)odata_select, (string)odata_filter, (string)odata_top, (string)odata_skip, (string)odata_orderby, (T<string>)columns, visibleColumnsMap);
						Streaming(cmd, data as T<DataItem>, total);
					}
					else
					{
						if(total > -1)
						{
							cmd.AddProperty("count", "" + total);
							cmd.ReturnRow();
						}
					}
				}
				catch(Exception e)
				{
					throw new ApiException("ODataSelect", ApiException.GetMessage(e));
				}
			}
			finally
			{
				// Closes on success and failure alike.
				if(conn != null)
				{
					conn.Close();
				}
			}
		}

		protected internal void Streaming(IOperationContext cmd, T<DataItem> rows, int total)
		{
			// Every column of a row is added, then the count when it is above zero, and then the
			// row is emitted. The count repeats on each row, and a count of 0 or -1 is left out.
			foreach(DataItem rowInfo in rows)
			{
				object columns = rowInfo.GetNames();
				foreach(string column in (columns as string[]))
				{
					cmd.AddProperty(column, rowInfo.GetValue(column) as string);
				}
				if(total > 0)
				{
					cmd.AddProperty("count", StringOps.FromInt(total));
				}
				cmd.ReturnRow();
			}
		}

		protected internal static string GenerateIndexSqlString(AdoOps logSet, string tablename, string columnname)
		{
			// Example: app_logs and timestamp give CREATE INDEX named app_logs_timestamp on
			// app_logs(timestamp), with each identifier qualified by the provider's syntax.
			string[] str_cmd =
				{
					"CREATE INDEX ", logSet.GetSyntax().AddQualifier(tablename + "_" + columnname), " ON ", logSet.GetSyntax().AddQualifier(tablename), "(", logSet.GetSyntax().AddQualifier(columnname), ")"
				};
			return (String.Concat(str_cmd));
		}

		/// <summary>
		/// Shared across commands through GetServerInfo. thisLock guards databaseInitialized, while
		/// any command may clear allowLogging.
		/// </summary>
		public class ServerInfo
		{
			public string connectionString;
			public bool allowLogging = true;
			public bool databaseInitialized = false;
			public object thisLock = new object();

			public ServerInfo(string connectionString)
			{
				this.connectionString = connectionString;
			}
		}
	}
}
