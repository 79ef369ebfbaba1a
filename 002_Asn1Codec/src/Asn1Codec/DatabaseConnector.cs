using System;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using EvdeFen.Sql;
using MelmeTro;

namespace Asn1Codec
{
	/// <summary>
	/// Where the app's own data lives: the settings store (users, connections, allowed IPs), the
	/// local SQLite databases of the data folder (app_data) and the OData helpers the AppOps
	/// queries run through. A store named in the configuration (connection strings AppDb, AppUsers,
	/// AppLogs, each with its provider name) is used where one is set; otherwise the settings are
	/// the INI file app_data/settings.cfg and the logs the SQLite file app_data/app_logs.db.
	/// </summary>
	public static class DatabaseConnector
	{
		/// <summary>The provider of the local databases of the data folder.</summary>
		private const string SqliteProvider = SqliteAdoDialect.SqliteProviderName;

		private const string SettingsFile = "settings.cfg";

		/// <summary>The product's major version ("EvdeFen APIServer 17.0"), which IsKind* compare.</summary>
		private const int ProductKind = 17;

		private static HybridLock settingsLock = new HybridLock();

		/// <summary>The settings store: the AppDb database's app_settings table, or settings.cfg.</summary>
		public static ApiSession CreateStorage(MIRORELContext context)
		{
			ServerBootstrap.Initialize(context);
			return CreateStorage(context, ServerBootstrap.GetDbConnectionString(), ServerBootstrap.GetDbProviderName());
		}

		/// <summary>
		/// The users store: the AppUsers database (its app_users table), or settings.cfg. The port
		/// id only names a store in Connect mode, which this server never runs in.
		/// </summary>
		public static ApiSession CreateStorage(MIRORELContext context, string portId)
		{
			ServerBootstrap.Initialize(context);
			return CreateStorage(context, ServerBootstrap.GetUsersConnectionString(), ServerBootstrap.GetUsersProviderName());
		}

		private static ApiSession CreateStorage(MIRORELContext context, string connectionString, string providerName)
		{
			if (ServerBootstrap.IsPublishEnabled())
			{
				return new DeploySettingsStorage(context);
			}
			if (!StringUtil.IsNullOrEmpty(connectionString) && !StringUtil.IsNullOrEmpty(providerName))
			{
				return new DatabaseSettingsStorage(connectionString, providerName);
			}
			return new FileSettingsStorage(Path.Combine(ServerBootstrap.GetDbDirectory(), SettingsFile), settingsLock);
		}

		public static string GetPortId(MIRORELContext context)
		{
			return ServerBootstrap.IsConnectEnabled() ? context.GetMetaItem().GetAttr("ds:portid") : null;
		}

		/// <summary>The AppLogs database when one is configured, else null.</summary>
		public static DbConnection2 GetUserDatabase()
		{
			if (StringUtil.IsNullOrEmpty(ServerBootstrap.GetLogsConnectionString()) || StringUtil.IsNullOrEmpty(ServerBootstrap.GetLogsProviderName()))
			{
				return null;
			}
			return OpenDatabase(ServerBootstrap.GetLogsProviderName(), ServerBootstrap.GetLogsConnectionString());
		}

		/// <summary>A SQLite database file of the data folder, made on first use.</summary>
		public static DbConnection2 CreateSqliteDatabase(MIRORELContext context, string databaseFile)
		{
			ServerBootstrap.Initialize(context);
			return OpenDatabase(GetProviderName(), BuildConnectionString(ServerBootstrap.GetDbDirectory(), databaseFile));
		}

		private static DbConnection2 OpenDatabase(string providerName, string connectionString)
		{
			DbConnection2 connection = new DbConnection2(8);
			connection.SetAutoCommit(false);
			connection.SetConnectionInfo(providerName, connectionString, null, null);
			connection.SetAutoCommit(true);
			return connection;
		}

		/// <summary>The AppDb database (app_scripts, app_settings) when one is configured, else null.</summary>
		public static DbConnection2 CreateLocalDatabase()
		{
			if (StringUtil.IsNullOrEmpty(ServerBootstrap.GetDbConnectionString()) || StringUtil.IsNullOrEmpty(ServerBootstrap.GetDbProviderName()))
			{
				return null;
			}
			return OpenDatabase(ServerBootstrap.GetDbProviderName(), ServerBootstrap.GetDbConnectionString());
		}

		/// <summary>The folder of the API scripts (~/api/).</summary>
		public static string GetPublicPath(MIRORELContext context)
		{
			ServerBootstrap.Initialize(context);
			return ServerBootstrap.GetApiDirectory();
		}

		public static string BuildConnectionString(string directory, string databaseFile)
		{
			return "Data Source=" + Path.Combine(directory, databaseFile);
		}

		public static string GetProviderName()
		{
			return SqliteProvider;
		}

		/// <summary>The SQL dialect of the connection's provider.</summary>
		public static ConnectionProvider GetDbFactory(DbConnection2 connection)
		{
			return ConnectionProvider.Create(connection.GetUser());
		}

		/// <summary>Adds the column to the table unless a query finds it there.</summary>
		public static void EnsureColumn(DbConnection2 connection, ConnectionProvider provider, string table, string column, string type)
		{
			try
			{
				connection.QueryRows("SELECT " + provider.GetRebuildOptions().QuoteIdentifier(column) + " FROM " + provider.GetRebuildOptions().QuoteIdentifier(table) + " WHERE 0=1").Close();
			}
			catch (Exception)
			{
				connection.ExecuteNonQuery("ALTER TABLE " + provider.GetRebuildOptions().QuoteIdentifier(table) + " ADD " + provider.GetRebuildOptions().QuoteIdentifier(column) + " " + type);
			}
		}

		/// <summary>
		/// A stored password encrypted (or decrypted) with the data protection of this machine,
		/// or of the current user where machineScope is off, as base64 text.
		/// </summary>
		public static string ProtectPassword(bool encrypt, string value, bool machineScope)
		{
			if (StringUtil.IsNullOrEmpty(value))
			{
				return value;
			}
			DataProtectionScope scope = machineScope ? DataProtectionScope.LocalMachine : DataProtectionScope.CurrentUser;
			if (encrypt)
			{
				return Convert.ToBase64String(ProtectedData.Protect(Encoding.UTF8.GetBytes(value), null, scope));
			}
			return Encoding.UTF8.GetString(ProtectedData.Unprotect(Convert.FromBase64String(value), null, scope));
		}

		public static bool IsKindAtMost(int kind)
		{
			return ProductKind <= kind;
		}

		public static bool IsKindEqual(int kind)
		{
			return ProductKind == kind;
		}

		public static bool IsKindNotEqual(int kind)
		{
			return ProductKind != kind;
		}

		public static bool IsKindGreater(int kind)
		{
			return kind > ProductKind;
		}

		public static bool IsKindAtLeast(int kind)
		{
			return kind >= ProductKind;
		}

		public static bool IsKindLess(int kind)
		{
			return kind < ProductKind;
		}

		/// <summary>
		/// "key1:value1,key2:value2" as a table (separator ',', delimiter ':'); a piece without the
		/// delimiter is a key with an empty value; trim trims keys and values.
		/// </summary>
		public static TypedHashtable<string, string> ParseKeyValuesCore(string text, char separator, char delimiter, bool trim)
		{
			TypedHashtable<string, string> values = new TypedHashtable<string, string>();
			if (string.IsNullOrEmpty(text))
			{
				return values;
			}
			foreach (string piece in text.Split(separator))
			{
				int at = piece.IndexOf(delimiter);
				string key = at < 0 ? piece : piece.Substring(0, at);
				string value = at < 0 ? "" : piece.Substring(at + 1);
				if (trim)
				{
					key = key.Trim();
					value = value.Trim();
				}
				if (key.Length > 0)
				{
					values[key] = value;
				}
			}
			return values;
		}

		/// <summary>$count, $inlinecount=allpages or a count-only request.</summary>
		public static bool IsCountRequested(MIRORELContext context)
		{
			MIRORELItem meta = context.GetMetaItem();
			return StringUtil.ToBoolean(meta.GetAttr("odata:countonly"), false) || StringUtil.ToBoolean(meta.GetAttr("odata:count"), false) || StringUtil.EqualsIgnoreCase(meta.GetAttr("odata:inlinecount"), "allpages");
		}

		public static bool IsCountOnly(MIRORELContext context)
		{
			return StringUtil.ToBoolean(context.GetMetaItem().GetAttr("odata:countonly"), false);
		}

		/// <summary>The key columns the request names (odata:key).</summary>
		public static TypedStack<string> GetKeys(MIRORELItem item)
		{
			TypedStack<string> keys = new TypedStack<string>();
			for (int i = 0; i < item.GetAttrCount("odata:key"); i++)
			{
				keys.Add(item.GetAttr("odata:key", i));
			}
			return keys;
		}

		/// <summary>The SQL text of a statement, with its LIMIT and OFFSET.</summary>
		public static string BuildSql(SqlStatement statement)
		{
			RebuildOptions options = new RebuildOptions("[{0}]", "@{0}", false, false, false, false, false);
			options.SetUseLimit(true);
			options.SetUseOffset(true);
			SqlBuilder builder = SqlBuilder.CreateBuilder();
			builder.SetBuildOptions(options);
			return builder.Build(statement);
		}

		/// <summary>
		/// Binds the parsed query's values as @1, @2, ...: as integers or dates where the column's
		/// type says so, else as text.
		/// </summary>
		public static void BindParameters(DbConnection2 connection, TypedStack<SqlToken> names, TypedStack<SqlToken> values, TypedHashtable<string, string> types)
		{
			connection.EndConnectionUse();
			for (int i = 0; values != null && i < values.GetCount(); i++)
			{
				string value = values.ReadAt(i).Value;
				string type = types == null ? null : types.Get2(names.ReadAt(i).Value);
				if (StringUtil.EqualsIgnoreCase(type, "int"))
				{
					connection.AddParameter((i + 1) + "", StringUtil.ToInt(value, 0), 2);
				}
				else if (StringUtil.EqualsIgnoreCase(type, "datetime"))
				{
					connection.AddParameter((i + 1) + "", FlexDate.TryParse(value).ToDateTime(), 5);
				}
				else
				{
					connection.AddParameter((i + 1) + "", value, 1);
				}
			}
		}

		public static int ExecuteCount(DbConnection2 connection, string sql, TypedStack<SqlToken> names, TypedStack<SqlToken> values, TypedHashtable<string, string> types)
		{
			BindParameters(connection, names, values, types);
			DataNode reader = connection.QueryRows(sql);
			try
			{
				return reader.Read() ? Convert.ToInt32(reader.GetValue(0)) : 0;
			}
			finally
			{
				reader.Close();
			}
		}

		/// <summary>
		/// Writes each row as an output item, a column an attribute, with the total count where
		/// one was counted.
		/// </summary>
		public static void WriteRowsLimited(MIRORELContext context, DataNode reader, int count)
		{
			TypedStack<MIRORELItem> items = ReadItems(context, reader);
			foreach (MIRORELItem item in items)
			{
				foreach (string name in item.ListAttrs())
				{
					context.SetOutput(name, item.GetAttr(name));
				}
				if (count > 0)
				{
					context.SetOutput("count", count + "");
				}
				context.PushItem();
			}
		}

		/// <summary>One item a row, an attribute a column.</summary>
		public static TypedStack<MIRORELItem> ReadItems(MIRORELContext context, DataNode reader)
		{
			TypedStack<MIRORELItem> items = new TypedStack<MIRORELItem>();
			try
			{
				while (reader.Read())
				{
					MIRORELItem item = context.CreateItem();
					for (int i = 0; i < reader.GetFieldCount(); i++)
					{
						object value = reader.GetValue(i);
						item.SetAttr(reader.GetName(i), value is DateTime ? ((DateTime)value).ToString("yyyy-MM-dd'T'HH:mm:ss", CultureInfo.InvariantCulture) : Convert.ToString(value, CultureInfo.InvariantCulture));
					}
					items.Add(item);
				}
			}
			finally
			{
				reader.Close();
			}
			return items;
		}
	}
}
