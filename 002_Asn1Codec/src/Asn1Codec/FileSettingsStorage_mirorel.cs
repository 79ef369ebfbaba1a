/*
 * Provides three settings stores, backed by an INI file, an app_settings database table and
 * deployment app settings, plus a static holder for license state. All three stores derive from
 * ApiSession and expose the same calls: GetLength, Open, Close, Load, LoadFiltered, Update, Add
 * and Remove. Each Load passes straight to LoadFiltered with key-name stripping on. The file store
 * reads the whole INI file on every call and writes it back after every change, coordinating
 * through an optional HybridLock. The database store needs Open before any statement, and the
 * deployment store is read-only. LicenseManager keeps edition level, flags and named settings in
 * static fields, and its setters change them under one monitor.
 */
using System;
using System.Security;
using System.IO;
using System.Data;
using MelmeTro;
using MelmeTro.Formatters;
using System.Threading;
using System.Xml.Serialization;
using System.Configuration;
namespace Asn1Codec
{
#pragma warning disable 1591, 1574, 618, 114


	#region Classes
	#region FileSettingsStorage
	
	/// <summary>
	/// No parsed content is kept between calls: every operation reloads the INI file, and every
	/// edit is saved at once. New instances start case-sensitive.
	/// </summary>
	internal sealed class FileSettingsStorage : Asn1Codec.ApiSession
	{
		#region Constructors
		/// <summary>
		/// The lock may be null, in which case loads and saves run without locking.
		/// </summary>
		public FileSettingsStorage(string filePath, Asn1Codec.HybridLock setting)
		{
			caseInsensitive = false;
			this.filePath = filePath;
			settingsLock = setting;
        }
		#endregion
		
		#region Methods

		/// <summary>
		/// Returns the FileItem's last-write ticks when the file exists and -1 otherwise; no byte
		/// length is computed.
		/// </summary>
		public long GetLength()
		{
			if(Asn1Codec.StringUtil.FileExists(filePath))
				return new Asn1Codec.FileItem(filePath).GetLastWriteTicks();
			else
				return -1;
		}

		/// <summary>
		/// There is nothing to open or close, because each operation opens the file itself through
		/// LoadIniFile and SaveIniFile.
		/// </summary>
		public void Open()
		{
		}

		public void Close()
		{
		}

		public Asn1Codec.TypedHashtable<string, string> Load(string name)
		{
			return LoadFiltered(name, true);
		}

		/// <summary>
		/// Reads every key of the resolved section with its value and skips keys whose value is
		/// null. A null key stack, as for a missing section, yields an empty table. With
		/// stripKeyNames, each key passes through ToKeyName before it is stored.
		/// </summary>
		public Asn1Codec.TypedHashtable<string, string> LoadFiltered(string name, bool stripKeyNames)
		{
			Asn1Codec.IniFile fileStorage = LoadIniFile();
			name = ResolveSection(name);
			Asn1Codec.TypedHashtable<string, string> settings = new Asn1Codec.TypedHashtable<string, string>();
			Asn1Codec.TypedStack<string> storeSettings = fileStorage.GetKeys(name);
			for (int i = 0; storeSettings != null && i < storeSettings.GetCount(); i++)
			{
				string settingName = storeSettings.ReadAt(i);
				string value = fileStorage.GetValue(name, settingName);
				if (value != null)
					settings.Put(stripKeyNames ? Asn1Codec.StringUtil.ToKeyName(settingName) : settingName, value);
			}
			return settings;
		}

		/// <summary>
		/// The whole file is loaded, changed and rewritten for a single value. SetValue is also the
		/// call Add uses to create a key, so Update does not need the key to exist already.
		/// </summary>
		public void Update(string name, string setting, string value)
		{
			Asn1Codec.IniFile fileStorage = LoadIniFile();
			fileStorage.SetValue(ResolveSection(name), setting, value);
			SaveIniFile(fileStorage);
		}

		public void Add(string name, string setting, string value)
		{
			Asn1Codec.IniFile fileStorage = LoadIniFile();
			name = ResolveSection(name);
			// A duplicate key is refused before any write, so the file stays untouched when this
			// exception is raised.
			if (fileStorage.HasKey(name, setting))
				throw new MelmeTro.MIRORELException("Add", setting + " already exists");
			fileStorage.SetValue(name, setting, value);
			SaveIniFile(fileStorage);
		}

		public void Remove(string name, string setting)
		{
			Asn1Codec.IniFile fileStorage = LoadIniFile();
			name = ResolveSection(name);
			// Removing an absent key skips the save, so the file is not rewritten.
			if (fileStorage.HasKey(name, setting))
			{
				fileStorage.RemoveValue(name, setting);
				SaveIniFile(fileStorage);
			}
		}

		public bool IsCaseInsensitive()
		{
			return caseInsensitive;
		}

		public void SetCaseInsensitive(bool state)
		{
			caseInsensitive = state;
		}

		/// <summary>
		/// With case-insensitive mode on, every operation addresses a null section instead of the
		/// given name; otherwise the name is used as given.
		/// </summary>
		string ResolveSection(string name)
		{
			return caseInsensitive ? null : name;
		}

		Asn1Codec.IniFile LoadIniFile()
		{
			// The path is checked before the lock is taken, so an empty path fails without
			// touching the lock.
			if (Asn1Codec.StringUtil.IsNullOrEmpty(filePath))
				throw new MelmeTro.MIRORELException("FileStorage", "FilePath must not be empty.");
			try
			{
				// Loading holds the read lock (shared) while saving holds the write lock, so loads
				// may overlap but a save runs alone; the file is looked for under the lock too,
				// since a save deletes it before moving the new one in.
				if (settingsLock != null)
					settingsLock.AcquireReadLock();
				if (Asn1Codec.StringUtil.FileExists(filePath))
					return Asn1Codec.IniFile.Load(filePath);
			}
			finally
			{
				if (settingsLock != null)
					settingsLock.ReleaseReadLock();
			}
            // This is reached only when the file is missing. The parent directory is created so
            // that a later save has a place to write, and an empty IniFile is returned, so Load
            // gives an empty table.
            Asn1Codec.StringUtil.CreateDirectory(System.IO.Path.GetDirectoryName(filePath));
			return new Asn1Codec.IniFile();
		}

		/// <summary>
		/// SafeSave runs under the write lock, which keeps LoadIniFile's readers out while it runs.
		/// The lock is released in finally even if the save throws.
		/// </summary>
		void SaveIniFile(Asn1Codec.IniFile fileStorage)
		{
			try
			{
				if (settingsLock != null)
					settingsLock.AcquireWriteLock();
				fileStorage.SafeSave(filePath);
			}
			finally
			{
				if (settingsLock != null)
					settingsLock.ReleaseWriteLock();
			}
		}
		#endregion

		#region Fields
		string filePath;
		Asn1Codec.HybridLock settingsLock;
		/// <summary>
		/// This flag is read only through ResolveSection, so toggling it changes which section
		/// every later call uses.
		/// </summary>
		bool caseInsensitive;
		#endregion
	}
	#endregion
	
	#region DatabaseSettingsStorage
	
	public partial class DatabaseSettingsStorage : Asn1Codec.ApiSession
	{
		#region Constructors
		/// <summary>
		/// Only the connection details are stored here; the connection itself is created on the
		/// first Open.
		/// </summary>
		public DatabaseSettingsStorage(string connectionString, string providerName)
		{
			connection = null;
			this.connectionString = connectionString;
			this.providerName = providerName;
		}
		
		/// <summary>
		/// An existing connection is wrapped here, so Open keeps it until Close drops it. The
		/// stored details are taken from the connection's GetPassword and GetUser results.
		/// </summary>
		public DatabaseSettingsStorage(Asn1Codec.DbConnection2 stg)
		{
			connection = stg;
			this.connectionString = stg.GetPassword();
			this.providerName = stg.GetUser();
		}
		#endregion
		
		#region Methods
		public long GetLength()
		{
			return -1;
		}

		/// <summary>
		/// A connection is built only when none is held, so repeated calls keep the existing one.
		/// Any failure while configuring it is rethrown as a MIRORELException carrying the original
		/// text.
		/// </summary>
		public void Open()
		{
			if (connection == null)
			{
				try
				{
					connection = new Asn1Codec.DbConnection2(8);
					connection.SetAutoCommit(false);
					connection.SetConnectionInfo(providerName, connectionString, null, null);
					connection.SetAutoCommit(true);
				}
				catch(Exception e)
				{
					throw new MelmeTro.MIRORELException("DbSettingsStorage", Asn1Codec.MimeCodecException.GetExceptionText(e));
				}
			}
		}

		/// <summary>
		/// Clearing the field after closing lets a later Open build a fresh connection, and
		/// GetConnection throws until that happens.
		/// </summary>
		public void Close()
		{
			if (connection != null)
			{
				connection.Close();
				connection = null;
			}
		}

		public Asn1Codec.TypedHashtable<string, string> Load(string name)
		{
			return LoadFiltered(name, true);
		}

		public Asn1Codec.TypedHashtable<string, string> LoadFiltered(string name, bool stripKeyNames)
		{
			Asn1Codec.DbConnection2 stg = GetConnection();
			stg.EndConnectionUse();

            string sql = "SELECT [name], [value] FROM [app_settings]";
            if (name != null)
			{
			    sql = sql + " WHERE [section] = " + ParamName("section");
				stg.AddParameter("section", name, 1);
			}
			// An exception from QueryRows itself is raised before the try, so it is not rewrapped;
			// errors while reading rows are.
			Asn1Codec.DataNode results = stg.QueryRows(sql);
			try
			{
				Asn1Codec.TypedHashtable<string, string> settings = new Asn1Codec.TypedHashtable<string, string>();
				// Columns are read by position, 0 as the name and 1 as the value, through
				// Convert.ToString, which turns a DBNull value into an empty string.
				while (results != null && results.Read())
					settings.Put(stripKeyNames ? Asn1Codec.StringUtil.ToKeyName(Convert.ToString(results.GetValue(0))) : Convert.ToString(results.GetValue(0)), Convert.ToString(results.GetValue(1)));
				return settings;
			}
			catch (Exception e)
			{
				throw new MelmeTro.MIRORELException("DbSettingsStorage", Asn1Codec.MimeCodecException.GetExceptionText(e));
			}
			finally
			{
				// The results are closed on every path, including after a rewrapped error.
				if (results != null)
				    results.Close();
			}
		}

		/// <summary>
		/// A null value counts as deletion and is forwarded to Remove. Being an UPDATE, this
		/// changes only existing rows and inserts nothing when no row matches.
		/// </summary>
		public void Update(string name, string setting, string value)
		{
			if (Asn1Codec.StringUtil.IsNullOrEmpty(setting))
				throw new MelmeTro.MIRORELException("DbSettingsStorage", "Name must be set.");
			if (value == null)
			{
				Remove(name, setting);
				return;
			}
			Asn1Codec.DbConnection2 stg = GetConnection();
			stg.EndConnectionUse();
			string sql = "UPDATE [app_settings] SET [value] = " + ParamName("value") + " WHERE [name] = " + ParamName("name");
			stg.AddParameter("value", value, 1);
			stg.AddParameter("name", setting, 1);
			// Without a section, the statement changes every row with this name in any section.
			// With name "mail" the WHERE becomes [name] = @name and [section] = @section.
			if (name != null)
			{
				sql = sql + " and [section] = " + ParamName("section");
				stg.AddParameter("section", name, 1);
			}
			stg.ExecuteNonQuery(sql);
		}

		public void Add(string name, string setting, string value)
		{
			if (Asn1Codec.StringUtil.IsNullOrEmpty(setting))
				throw new MelmeTro.MIRORELException("DbSettingsStorage", "Name must be set.");
			// A null value makes Add do nothing, whereas Update turns a null value into a removal.
			if (value != null)
			{
				Asn1Codec.DbConnection2 stg = GetConnection();
				stg.EndConnectionUse();
				// With a section, the statement becomes INSERT INTO [app_settings] ([name],
				// [value], [section]) VALUES (@name,@value, @section). The column list and the
				// VALUES list both branch on name == null, so they gain the section together.
				string sql = "INSERT INTO [app_settings] ([name], [value]" + (name == null ? "" : ", [section]") + ")";
			    sql = sql + " VALUES (" + ParamName("name") + "," + ParamName("value");
				stg.AddParameter("name", setting, 1);
				stg.AddParameter("value", value, 1);
				if (name != null)
				{
					sql = sql + ", " + ParamName("section");
					stg.AddParameter("section", name, 1);
				}
				sql = sql + ")";
				stg.ExecuteNonQuery(sql);
			}
		}

		/// <summary>
		/// As with Update, a null section deletes the name from every section.
		/// </summary>
		public void Remove(string name, string setting)
		{
			if (Asn1Codec.StringUtil.IsNullOrEmpty(setting))
				throw new MelmeTro.MIRORELException("DbSettingsStorage", "Name must be set.");

			Asn1Codec.DbConnection2 stg = GetConnection();
			stg.EndConnectionUse();

			string sql = "DELETE FROM [app_settings] WHERE [name] = " + ParamName("name");
			stg.AddParameter("name", setting, 1);
			if (name != null)
			{
				sql = sql + " AND [section] = " + ParamName("section");
				stg.AddParameter("section", name, 1);
			}
			stg.ExecuteNonQuery(sql);
		}

		/// <summary>
		/// Every statement method goes through here, so calling one before Open or after Close
		/// throws "Storage is not opened."
		/// </summary>
		public Asn1Codec.DbConnection2 GetConnection()
		{
			if (connection == null)
				throw new MelmeTro.MIRORELException("DbSettingsStorage", "Storage is not opened.");
			return connection;
		}

		public void ExecuteUpdate(string cmdText, EvdeFen.Sql.QueryParameterCollection param)
		{
			Asn1Codec.DbConnection2 store = GetConnection();
			store.EndConnectionUse();
			BindParameters(store, param);
			store.ExecuteNonQuery(cmdText);
		}

		/// <summary>
		/// The DataNode is returned open, so the caller owns the results and has to close them.
		/// </summary>
		public Asn1Codec.DataNode ExecuteReader(string cmdText, EvdeFen.Sql.QueryParameterCollection param)
		{
			Asn1Codec.DbConnection2 store = GetConnection();
			BindParameters(store, param);
 			Asn1Codec.DataNode results = store.QueryRows(cmdText);
			return results;
		}

		/// <summary>
		/// Maps each query parameter to one of three binding kinds. For data types 2, 10 and 11, a
		/// value that is not an int is taken from its string form: an empty string binds null, and
		/// other text goes through ToInt with default 0. Types 7 and 8 do the same for double, and
		/// every other type binds its string form. Example: type 2 with "42" binds 42, and with ""
		/// binds null.
		/// </summary>
		static void BindParameters(Asn1Codec.DbConnection2 store, EvdeFen.Sql.QueryParameterCollection param)
		{
			if (param != null && param.Size() > 0)
			{
				for (int i = 0; i < param.Size(); i++)
				{
					EvdeFen.Sql.QueryParameter qp = param.Get(i);
					object qpVal = qp.GetOriginalValue();
					int qpType = qp.GetDataType();
					switch (qpType)
					{
					case 2:
					case 10:
					case 11:
						if (!(qpVal is int))
						{
							string valStr = qp.GetValueAsString();
							if (Asn1Codec.StringUtil.IsNullOrEmpty(valStr))
								qpVal = null;
							else
								qpVal = Asn1Codec.StringUtil.ToInt(valStr, 0);
						}
					    store.AddParameter(qp.GetName(), qpVal, 2);
						break;
					case 7:
					case 8:
						if (!(qpVal is double))
						{
							string valStr = qp.GetValueAsString();
							if (Asn1Codec.StringUtil.IsNullOrEmpty(valStr))
								qpVal = null;
							else
								qpVal = Asn1Codec.StringUtil.ToDouble(valStr, 0d);
						}
					    store.AddParameter(qp.GetName(), qpVal, 3);
						break;
					default:
					    store.AddParameter(qp.GetName(), qp.GetValueAsString(), 1);
						break;
					}
				}
			}
		}

		static string ParamName(string name)
		{
		    return "@" + name;
		}
		#endregion

		#region Fields
		Asn1Codec.DbConnection2 connection;
		string providerName;
		string connectionString;
		#endregion
	}
	#endregion
	
	#region DeploySettingsStorage
	
	internal sealed class DeploySettingsStorage : Asn1Codec.ApiSession
	{
		#region Constructors
		/// <summary>
		/// A null context is refused. External settings are read once from the context's
		/// publish:externalsettings object and kept for every later load.
		/// </summary>
		public DeploySettingsStorage(MelmeTro.MIRORELContext context)
		{
			externalSettings = null;
			if (context == null)
				throw new MelmeTro.MIRORELException("DeploySettingsStorage", "MIRORELContext cannot be null.");
			if (context.GetObject("publish:externalsettings") != null)
			{
			    externalSettings = (Asn1Codec.TypedHashtable<string, string>)context.GetObject("publish:externalsettings");
			}
		}
		#endregion
		
		#region Methods
		public long GetLength()
		{
			return -1;
		}

		public void Open()
		{
		}

		public void Close()
		{
		}

		public Asn1Codec.TypedHashtable<string, string> Load(string name)
		{
			return LoadFiltered(name, true);
		}

		/// <summary>
		/// The name argument is unused, so every application setting is returned. Each external
		/// setting is put after them, which means the external value is put last for any key found
		/// in both. Empty keys from either source are skipped.
		/// </summary>
		public Asn1Codec.TypedHashtable<string, string> LoadFiltered(string name, bool stripKeyNames)
		{
			Asn1Codec.TypedHashtable<string, string> settings = new Asn1Codec.TypedHashtable<string, string>();
			foreach (string item in ConfigurationManager.AppSettings.AllKeys)
				if (!Asn1Codec.StringUtil.IsNullOrEmpty(item))
					settings.Put(stripKeyNames ? Asn1Codec.StringUtil.ToKeyName(item) : item, ConfigurationManager.AppSettings[item]);
			Asn1Codec.ArrayListEnumerator it1 = Asn1Codec.StringUtil.Fl<string, string>(externalSettings);
			while (it1.HasNext())
			{
				string key = (string)it1.Next();
				string value = externalSettings.Get2(key);
				if (!Asn1Codec.StringUtil.IsNullOrEmpty(key))
					settings.Put(stripKeyNames ? Asn1Codec.StringUtil.ToKeyName(key) : key, value);
			}
			return settings;
		}

		/// <summary>
		/// The store is read-only: Update, Add and Remove each throw.
		/// </summary>
		public void Update(string name, string setting, string value)
		{
			throw new MelmeTro.MIRORELException("DeploySettingsStorage", "Unsupported operation.");
		}

		public void Add(string name, string setting, string value)
		{
			throw new MelmeTro.MIRORELException("DeploySettingsStorage", "Unsupported operation.");
		}

		public void Remove(string name, string setting)
		{
			throw new MelmeTro.MIRORELException("DeploySettingsStorage", "Unsupported operation.");
		}
		#endregion

		#region Fields
		Asn1Codec.TypedHashtable<string, string> externalSettings;
		#endregion
	}
	#endregion
	
	#region LicenseManager
	/// <summary>
	/// License state is kept process-wide in static fields. Setters take licenseLock, while the
	/// plain getters read the fields without it.
	/// </summary>
	public class LicenseManager
	{
		#region Constants
		/// <summary>
		/// The edition levels are ordered so that the OrAbove checks can use &gt;=. Invalid (-1) is
		/// also the value level starts with.
		/// </summary>
		public const int Invalid = -1;
		public const int Free = 0;
		public const int Starter = 1;
		public const int Standard = 10;
		public const int Professional = 25;
		public const int Enterprise = 100;
		#endregion
		
		#region Methods
		public static void SetLicenseHandler(LicenseHandler handler)
		{
			object syncRoot;
			Monitor.Enter(syncRoot = licenseLock);
			try
			{
				licenseHandler = handler;
			}
			finally
			{
				Monitor.Exit(syncRoot);
			}
		}
		
		public static bool IsEvaluation()
		{
			return evaluation;
		}
		
		public static int GetSeats()
		{
			return seats;
		}
		
		public static bool IsActivated()
		{
			return activated;
		}
		
		public static bool IsLicensed()
		{
			return licensed;
		}
		
		public static bool IsUnlicensed()
		{
			return level == 0;
		}
		
		public static bool HasLicense()
		{
			return level > -1;
		}
		
		public static bool IsStarterOrAbove()
		{
			return level >= 1;
		}
		
		public static bool IsStandardOrAbove()
		{
			return level >= 10;
		}
		
		public static bool IsProfessionalOrAbove()
		{
			return level >= 25;
		}
		
		public static bool IsEnterprise()
		{
			return level >= 100;
		}
		
		/// <summary>
		/// Levels are checked from the highest down, so the first match wins. Examples: 25 and 50
		/// both give "Professional", 5 reaches the starter branch, 0 gives "Free", and -1 falls
		/// through to "No valid license".
		/// </summary>
		public static string GetEditionName()
		{
			if (IsEnterprise())
				return "Enterprise";
			if (IsProfessionalOrAbove())
				return "Professional";
			if (IsStandardOrAbove())
				return "Standard";
			if (IsStarterOrAbove())
				return Asn1Codec.DatabaseConnector.IsKindAtMost(18) ? "Express" : "Starter";
			if (IsUnlicensed())
				return "Free";
			return "No valid license";
		}
		
		public static string GetOwner()
		{
			return owner;
		}
		
		/// <summary>
		/// The name is normalized the same way SetSetting normalizes it, so both sides use one key
		/// form. An empty name or an unknown key returns null.
		/// </summary>
		public static string GetSetting(string name)
		{
			if (!Asn1Codec.StringUtil.IsNullOrEmpty(name))
			{
				name = Asn1Codec.StringUtil.Normalize(name);
				object syncRoot;
				Monitor.Enter(syncRoot = licenseLock);
				try
				{
					if (settings.ContainsKey(name))
						return settings.Get2(name);
				}
				finally
				{
					Monitor.Exit(syncRoot);
				}
			}
			return null;
		}
		
		public static bool GetBoolSetting(string name, bool def)
		{
			return Asn1Codec.StringUtil.ParseBool(GetSetting(name), def);
		}
		
		/// <summary>
		/// Any exception while parsing returns the given default.
		/// </summary>
		public static int GetIntSetting(string name, int def)
		{
			try
			{
				return Asn1Codec.StringUtil.ToInt(GetSetting(name), def);
			}
			catch(Exception)
			{
				return def;
			}
		}
		
		public static int GetLevel()
		{
			return level;
		}
		
		public static void SetLevel(int newLevel)
		{
			object syncRoot;
			Monitor.Enter(syncRoot = licenseLock);
			try
			{
				level = newLevel;
			}
			finally
			{
				Monitor.Exit(syncRoot);
			}
		}
		
		/// <summary>
		/// Names are matched with EqualsIgnoreCase. An unrecognised name sets level -1, for which
		/// HasLicense returns false.
		/// </summary>
		public static void SetEdition(string license)
		{
			int level = -1;
			if (Asn1Codec.StringUtil.EqualsIgnoreCase(license, "Enterprise"))
				level = 100;
			else if (Asn1Codec.StringUtil.EqualsIgnoreCase(license, "Professional"))
				level = 25;
			else if (Asn1Codec.StringUtil.EqualsIgnoreCase(license, "Standard"))
				level = 10;
			else if (Asn1Codec.StringUtil.EqualsIgnoreCase(license, "Starter"))
				level = 1;
			else if (Asn1Codec.StringUtil.EqualsIgnoreCase(license, "Free"))
				level = 0;
			SetLevel(level);
		}
		
		public static void SetLicensed(bool enable)
		{
			object syncRoot;
			Monitor.Enter(syncRoot = licenseLock);
			try
			{
				licensed = enable;
			}
			finally
			{
				Monitor.Exit(syncRoot);
			}
		}
		
		public static void SetEvaluation(bool enable)
		{
			object syncRoot;
			Monitor.Enter(syncRoot = licenseLock);
			try
			{
				evaluation = enable;
			}
			finally
			{
				Monitor.Exit(syncRoot);
			}
		}
		
		public static void SetActivated(bool allow)
		{
			object syncRoot;
			Monitor.Enter(syncRoot = licenseLock);
			try
			{
				activated = allow;
			}
			finally
			{
				Monitor.Exit(syncRoot);
			}
		}
		
		public static void SetSeats(int ver)
		{
			object syncRoot;
			Monitor.Enter(syncRoot = licenseLock);
			try
			{
				seats = ver;
			}
			finally
			{
				Monitor.Exit(syncRoot);
			}
		}
		
		public static void SetOwner(string type)
		{
			object syncRoot;
			Monitor.Enter(syncRoot = licenseLock);
			try
			{
				owner = type;
			}
			finally
			{
				Monitor.Exit(syncRoot);
			}
		}
		
		/// <summary>
		/// Empty names are ignored. A null value deletes the entry; any other value is put under
		/// the normalized name.
		/// </summary>
		public static void SetSetting(string name, string value)
		{
			if (Asn1Codec.StringUtil.IsNullOrEmpty(name))
				return;
			name = Asn1Codec.StringUtil.Normalize(name);
			object syncRoot;
			Monitor.Enter(syncRoot = licenseLock);
			try
			{
				if (value == null)
				{
					if (settings.ContainsKey(name))
						settings.RemoveAndReturn(name);
				}
				else
					settings.Put(name, value);
			}
			finally
			{
				Monitor.Exit(syncRoot);
			}
		}
		
		/// <summary>
		/// This throws until SetLicenseHandler has been called, and the handler is read here
		/// without taking licenseLock.
		/// </summary>
		public static void CheckLicense(MelmeTro.MIRORELContext context, object[] args)
		{
			if (licenseHandler == null)
				throw new MelmeTro.MIRORELException("CheckLicense", "License handler must be set.");
			licenseHandler.LicenseCheck(context, args);
		}
		#endregion
		
		#region Statics
        /// <summary>
        /// A single monitor guards all the setters.
        /// </summary>
        static object licenseLock = new object();
        static LicenseHandler licenseHandler = null;
        static bool licensed = false;
        static bool activated = false;
        static bool evaluation = false;
        static int seats = 0;
        static string owner = "";
		static Asn1Codec.TypedHashtable<string, string> settings = new Asn1Codec.TypedHashtable<string, string>();
		static int level = -1;
		#endregion
	}
	#endregion
	#endregion
#pragma warning restore 1591
}
