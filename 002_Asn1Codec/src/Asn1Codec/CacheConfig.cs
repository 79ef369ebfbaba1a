/*
 * Turns a connection string into a CacheConfig, and a CacheConfig back into an option list.
 * ParseConfig runs ParseOptions over the whole string to build a settings table. It then feeds the
 * values found there under cacheoptions and syncoptions through ParseListOptions into a second
 * options table. Each field is then filled from one of the two tables through the GetString
 * family, with each call passing its own default. BuildOptionString writes the fields back as a
 * comma-separated list with one name per setting, and ComputeReplicateMinutes turns the replicate
 * interval and its unit name into minutes.
 */
namespace Asn1Codec
{
	using System.Collections;
	using MelmeTro;
	using MelmeTro.includes;
	using MelmeTro.help.odata;

	public partial class CacheConfig
	{
		/// <summary>
		/// Names of entries in the comma-separated option list. Several settings accept two or
		/// three alias names, and ParseConfig passes some of them as these constants and others as
		/// the same literal text.
		/// </summary>
		private const string AlterSchemaKey = "AlterSchema";
		private const string AutoCommitKey = "AutoCommit";
		private const string AutoTruncateStringsKey = "AutoTruncateStrings";
		private const string ArchiveModeKey = "ArchiveMode";
		private const string BatchSizeKey = "BatchSize";
		private const string BytesPerCharacterKey = "BytesPerCharacter";
		private const string ContinueOnErrorKey = "ContinueOnError";
		private const string ConvertDateToDateTimeKey = "ConvertDateToDateTime";
		private const string ClockSkewIntervalKey = "ClockSkewInterval";
		private const string ColumnNameIncludeVowelsKey = "ColumnNameIncludeVowels";
		private const string ColumnNameMaxSizeKey = "ColumnNameMaxSize";
		private const string CommandTimeoutKey = "CommandTimeout";
		private const string DropExistingKey = "DropExisting";
		private const string DropTableKey = "DropTable";
		private const string EnforcePrimaryKeysKey = "EnforcePrimaryKeys";
		private const string IgnoreDeletedErrorsKey = "IgnoreDeletedErrors";
		private const string ReplicateIntervalUnitKey = "ReplicateIntervalUnit";
		private const string ReplaceInvalidDatesWithNullKey = "ReplaceInvalidDatesWithNull";
		private const string ReplicateIgnoreDeletedErrorsKey = "ReplicateIgnoreDeletedErrors";
		private const string ReplicateIntervalKey = "ReplicateInterval";
		private const string ReplicateStartDateKey = "ReplicateStartDate";
		private const string ReplicateEndDateKey = "ReplicateEndDate";
		private const string StartIntervalKey = "StartInterval";
		private const string StartIntervalUnitKey = "StartIntervalUnit";
		private const string StoresUpperCaseIdentifiersKey = "StoresUpperCaseIdentifiers";
		private const string StoreUpperCaseIdentifiersKey = "StoreUpperCaseIdentifiers";
		private const string StoresLowerCaseIdentifiersKey = "StoresLowerCaseIdentifiers";
		private const string StoreLowerCaseIdentifiersKey = "StoreLowerCaseIdentifiers";
		private const string SkipDeletedKey = "SkipDeleted";
		private const string TruncateTableDataKey = "TruncateTableData";
		private const string TransactionSizeKey = "TransactionSize";
		private const string TempKey = "Temp";
		private const string TemporaryKey = "Temporary";
		private const string UseTempTableKey = "UseTempTable";
		private const string WithTruncateKey = "WithTruncate";
		private const string Separator = ",";

		/// <summary>
		/// CacheProvider, CacheLocation, CacheStatusProvider and CacheStatusConnection come from
		/// the top-level settings table; the other fields that ParseConfig fills come from the
		/// option list.
		/// </summary>
		public string CacheProvider;
		public string CacheDriver;
		public string CacheLocation;
		public string CacheStatusProvider;
		public string CacheStatusConnection;
		public string ReplicateStartDateValue;
		public string ReplicateEndDateValue;
		/// <summary>
		/// Initial values equal the defaults ParseConfig passes for the same options. The
		/// exceptions are the two replicate date strings, which start null here and become "" after
		/// parsing when no date is given.
		/// </summary>
		public bool AlterSchemaEnabled = true;
		public bool AutoCommitEnabled = false;
		public bool AutoTruncateStringsEnabled = false;
		public int BatchSizeLimit = 100;
		public int CharacterWidth = 1;
		public bool ColumnNameIncludesVowels = true;
		public bool ContinueOnErrorEnabled = true;
		public bool ConvertDatesEnabled = false;
		public int CommandTimeoutSeconds = 300;
		public int ClockSkewSeconds = 300;
		/// <summary>
		/// -1 stands for unset here; BuildOptionString leaves ColumnNameMaxSize out when the value
		/// is -1.
		/// </summary>
		public int ColumnNameMaxLength = -1;
		public bool DropExistingEnabled = false;
		public bool EnforcePrimaryKeysEnabled = true;
		public bool ReplaceInvalidDatesEnabled = false;
		public bool ReplicateIgnoreDeletedEnabled = false;
		public int ReplicateIntervalValue = 180;
		public string ReplicateIntervalUnitName = "days";
		public bool StoresUpperCaseIdentifiersEnabled = false;
		public bool StoresLowerCaseIdentifiersEnabled = false;
		public bool SkipDeletedEnabled = false;
		/// <summary>
		/// Read from TransactionSize with default -1, while TransactionSizeDefault reads the same
		/// key with default 50000; only TransactionSizeDefault is written by BuildOptionString.
		/// </summary>
		public int TransactionSizeLimit = -1;
		public bool TempTableEnabled = true;
		public bool WithTruncateEnabled = false;
		/// <summary>
		/// Set by ParseConfig from the raw text of the identifier-case aliases through
		/// StringUtil.aR, separately from the parsed booleans above.
		/// </summary>
		public bool UpperCaseIdentifiersSet = false;
		public bool LowerCaseIdentifiersSet = false;
		public int TransactionSizeDefault = 50000;
		/// <summary>
		/// Reads the same BatchSize key with the same default as BatchSizeLimit; BuildOptionString
		/// writes this one.
		/// </summary>
		public int BatchSizeDefault = 100;

		/// <summary>
		/// Leaves every field at its initializer; ParseConfig creates instances through this and
		/// then overwrites the option fields it reads.
		/// </summary>
		public CacheConfig()
		{
		}

		/// <summary>
		/// The unit name goes through infoModal_rst.GetPathPart and is then tested against "min",
		/// "h", "d", "w", "mon" and "y" in that order. Every match overwrites the multiplier, so a
		/// later matching check wins; with no match the multiplier stays 0 and the result is 0.
		/// Example: if only the "d" check matches, the default interval 180 gives 180 * 1440 =
		/// 259200 minutes.
		/// </summary>
		public int ComputeReplicateMinutes()
		{
			string unit = infoModal_rst.GetPathPart<string>(this.ReplicateIntervalUnitName, 43, 28);
			int minutesPerUnit = 0;
			if (CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(unit, "min", 591, 615))
			{
				minutesPerUnit = 1;
			}
			if (CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(unit, "h", 609, 585))
			{
				minutesPerUnit = 60;
			}
			if (CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(unit, "d", 481, 457))
			{
				minutesPerUnit = 60 * 24;
			}
			if (CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(unit, "w", 210, 250))
			{
				minutesPerUnit = 60 * 24 * 7;
			}
			if (CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(unit, "mon", 551, 527))
			{
				minutesPerUnit = 60 * 24 * 30;
			}
			if (CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(unit, "y", 818, 794))
			{
				minutesPerUnit = 60 * 24 * 365;
			}
			// Plain int multiplication: one year unit is 525600 minutes, so an interval of 4086 or
			// more years exceeds int range and wraps unless the build checks overflow.
			int minutes = ReplicateIntervalValue;
			minutes *= minutesPerUnit;
			return minutes;
		}

		public static CacheConfig ParseConfig(string connectionString)
		{
			var settings = new TypedHashtable<string, string>();
			ParseOptions(connectionString, settings);
			var options = new TypedHashtable<string, string>();
			// cacheoptions is parsed before syncoptions, and ParseListOptions adds a key only when
			// the HasKey check on the target fails, so an option named in both sections keeps its
			// cacheoptions value.
			foreach (string section in new string[2] { "cacheoptions", "syncoptions" })
			{
				if (uiInputBox_rst.HasKey<Hashtable, object>(settings, section, 59, 4))
				{
					ParseListOptions(settings.Get2(section), options);
				}
			}
			var config = new CacheConfig();
			// cacheprovider is read first; when StringUtil.aR holds for its value, the cachedriver
			// entry replaces it.
			config.CacheProvider = GetString(settings, "cacheprovider", null);
			if (StringUtil.aR(config.CacheProvider))
			{
				config.CacheProvider = GetString(settings, "cachedriver", null);
			}
			config.CacheLocation = GetString(settings, "cachelocation", null);
			config.CacheStatusProvider = GetString(settings, "cachestatusprovider", null);
			config.CacheStatusConnection = GetString(settings, "cachestatusconnection", null);
			config.AlterSchemaEnabled = GetBool(options, AlterSchemaKey, true);
			config.AutoCommitEnabled = GetBool(options, AutoCommitKey, false);
			config.AutoTruncateStringsEnabled = GetBool(options, "AutoTruncateStrings", false);
			config.BatchSizeLimit = GetInt(options, BatchSizeKey, 100);
			config.CharacterWidth = GetInt(options, "BytesPerCharacter", 1);
			config.ColumnNameIncludesVowels = GetBool(options, "ColumnNameIncludeVowels", true);
			config.CommandTimeoutSeconds = GetInt(options, CommandTimeoutKey, 300);
			config.ColumnNameMaxLength = GetInt(options, "ColumnNameMaxSize", -1);
			config.ClockSkewSeconds = GetInt(options, "ClockSkewInterval", 300);
			config.ConvertDatesEnabled = GetBool(options, "ConvertDateToDateTime", false);
			config.ContinueOnErrorEnabled = GetBool(options, "ContinueOnError", true);
			// For each alias array, GetBoolAny and its siblings take the first name that has a
			// value and never look at the later ones. So DropExisting=false together with
			// DropTable=true yields false.
			config.DropExistingEnabled = GetBoolAny(options, new string[2] { "DropExisting", "DropTable" }, false);
			config.EnforcePrimaryKeysEnabled = GetBool(options, EnforcePrimaryKeysKey, true);
			config.ReplaceInvalidDatesEnabled = GetBool(options, "ReplaceInvalidDatesWithNull", false);
			config.ReplicateStartDateValue = GetString(options, ReplicateStartDateKey, "");
			config.ReplicateEndDateValue = GetString(options, ReplicateEndDateKey, "");
			config.ReplicateIgnoreDeletedEnabled = GetBoolAny(options, new string[2] { "ReplicateIgnoreDeletedErrors", "IgnoreDeletedErrors" }, false);
			config.ReplicateIntervalValue = GetIntAny(options, new string[2] { "ReplicateInterval", "StartInterval" }, 180);
			config.ReplicateIntervalUnitName = GetStringAny(options, new string[2] { "ReplicateIntervalUnit", "StartIntervalUnit" }, "days");
			config.SkipDeletedEnabled = GetBoolAny(options, new string[2] { "SkipDeleted", "ArchiveMode" }, false);
			config.StoresUpperCaseIdentifiersEnabled = GetBoolAny(options, new string[2] { "StoresUpperCaseIdentifiers", "StoreUpperCaseIdentifiers" }, false);
			config.StoresLowerCaseIdentifiersEnabled = GetBoolAny(options, new string[2] { "StoresLowerCaseIdentifiers", "StoreLowerCaseIdentifiers" }, false);
			// TransactionSize and BatchSize are each read twice with different defaults: the Limit
			// fields get -1 and 100, the Default fields further down get 50000 and 100. With no
			// TransactionSize option the two transaction fields therefore differ.
			config.TransactionSizeLimit = GetInt(options, TransactionSizeKey, -1);
			config.TempTableEnabled = GetBoolAny(options, new string[3] { "Temp", "Temporary", "UseTempTable" }, true);
			config.WithTruncateEnabled = GetBoolAny(options, new string[2] { "WithTruncate", "TruncateTableData" }, false);
			// These flags come from the raw text, not from the parsed boolean, so
			// StoresUpperCaseIdentifiers=false still hands a non-null string to StringUtil.aR
			// while the field above gets whatever StringUtil.rg returns.
			config.UpperCaseIdentifiersSet = !StringUtil.aR(GetStringAny(options, new string[2] { "StoresUpperCaseIdentifiers", "StoreUpperCaseIdentifiers" }, null));
			config.LowerCaseIdentifiersSet = !StringUtil.aR(GetStringAny(options, new string[2] { "StoresLowerCaseIdentifiers", "StoreLowerCaseIdentifiers" }, null));
			config.TransactionSizeDefault = GetInt(options, TransactionSizeKey, 50000);
			config.BatchSizeDefault = GetInt(options, BatchSizeKey, 100);
			return config;
		}

		/// <summary>
		/// Settings that default to true are written as a bare name when true and as name=False
		/// when false; settings that default to false appear, as a bare name, only when true.
		/// ParseListOptions reads a bare name back as "true", and integers are written as
		/// name=value unless they are -1. With every default, the list starts
		/// "UseTempTable,ColumnNameIncludeVowels,EnforcePrimaryKeys,AlterSchema,BytesPerCharacter=1,ClockSkewInterval=300,ContinueOnError,ReplicateInterval=180".
		/// </summary>
		public string BuildOptionString()
		{
			var builder = new TextBuilder();
			builder.Append("UseTempTable").Append(this.TempTableEnabled ? "" : "=False").Append(",");
			builder.Append("ColumnNameIncludeVowels").Append(this.ColumnNameIncludesVowels ? "" : "=False").Append(",");
			builder.Append("EnforcePrimaryKeys").Append(this.EnforcePrimaryKeysEnabled ? "" : "=False").Append(",");
			builder.Append("AlterSchema").Append(this.AlterSchemaEnabled ? "" : "=False").Append(",");
			builder.Append("BytesPerCharacter").Append("=").Append((object)this.CharacterWidth).Append(",");
			builder.Append("ClockSkewInterval").Append("=").Append((object)this.ClockSkewSeconds).Append(",");
			if (this.SkipDeletedEnabled)
			{
				builder.Append("SkipDeleted").Append(",");
			}
			if (this.AutoTruncateStringsEnabled)
			{
				builder.Append("AutoTruncateStrings").Append(",");
			}
			if (this.AutoCommitEnabled)
			{
				builder.Append("AutoCommit").Append(",");
			}
			if (this.WithTruncateEnabled)
			{
				builder.Append("WithTruncate").Append(",");
			}
			if (this.ContinueOnErrorEnabled)
			{
				builder.Append("ContinueOnError").Append(",");
			}
			else
			{
				builder.Append("ContinueOnError").Append("=False").Append(",");
			}
			if (this.ReplaceInvalidDatesEnabled)
			{
				builder.Append("ReplaceInvalidDatesWithNull").Append(",");
			}
			// Only one name per setting is written, so a config parsed from DropTable or
			// ArchiveMode comes back out as DropExisting or SkipDeleted.
			if (this.DropExistingEnabled)
			{
				builder.Append("DropExisting").Append(",");
			}
			if (this.StoresUpperCaseIdentifiersEnabled)
			{
				builder.Append("StoresUpperCaseIdentifiers").Append(",");
			}
			if (this.StoresLowerCaseIdentifiersEnabled)
			{
				builder.Append("StoresLowerCaseIdentifiers").Append(",");
			}
			if (this.ColumnNameMaxLength != -1)
			{
				builder.Append("ColumnNameMaxSize").Append("=").Append((object)this.ColumnNameMaxLength).Append(",");
			}
			if (this.ReplicateIntervalValue != -1)
			{
				builder.Append("ReplicateInterval").Append("=").Append((object)this.ReplicateIntervalValue).Append(",");
			}
			if (!StringUtil.aR(this.ReplicateIntervalUnitName))
			{
				builder.Append("ReplicateIntervalUnit").Append("=").Append(this.ReplicateIntervalUnitName).Append(",");
			}
			if (this.TransactionSizeDefault != -1)
			{
				builder.Append("TransactionSize").Append("=").Append((object)this.TransactionSizeDefault).Append(",");
			}
			if (this.BatchSizeDefault != -1)
			{
				builder.Append("BatchSize").Append("=").Append((object)this.BatchSizeDefault).Append(",");
			}
			if (this.CommandTimeoutSeconds != -1)
			{
				builder.Append("CommandTimeout").Append("=").Append((object)this.CommandTimeoutSeconds).Append(",");
			}
			if (this.ConvertDatesEnabled)
			{
				builder.Append("ConvertDateToDateTime").Append(",");
			}
			if (!StringUtil.aR(this.ReplicateStartDateValue))
			{
				// Date values are appended exactly as they were read, without quoting.
				builder.Append("ReplicateStartDate").Append("=").Append(this.ReplicateStartDateValue).Append(",");
			}
			if (!StringUtil.aR(this.ReplicateEndDateValue))
			{
				builder.Append("ReplicateEndDate").Append("=").Append(this.ReplicateEndDateValue).Append(",");
			}
			// Every entry ends with a comma. When the CheckSuffix test on the built text against
			// "," passes, the last character is removed, leaving the entries joined by commas with
			// none at the end.
			if (AuthenticatedAesStream.CheckSuffix<string, string>(ValueHelper2.ConvertToString<object>(builder, 'Ʃ', 394), ",", 272, 303))
			{
				builder.RemoveBetween(builder.Length - 1, builder.Length);
			}
			return builder.ToString();
		}

		/// <summary>
		/// Reads entries until NextEntry returns null, skipping those whose NormalizedKey is null.
		/// An entry matching "other" in the StringsEqual check has its value parsed recursively
		/// into the same table, so its entries sit beside the top-level ones. Any other key is
		/// stored only when HasKey on the target fails, so the first value seen wins. A null value
		/// is stored as "", so the key still counts as present.
		/// </summary>
		private static void ParseOptions(string text, TypedHashtable<string, string> target)
		{
			var parser = new ConnectionStringParser(text);
			ConnectionStringEntry entry;
			while ((entry = parser.NextEntry()) != null)
			{
				string key = entry.NormalizedKey;
				if (key == null)
				{
					continue;
				}
				if (unauth_rst.StringsEqual<string, string>(key, "other", 969, 948))
				{
					ParseOptions(entry.Value, target);
				}
				else if (!uiInputBox_rst.HasKey<Hashtable, object>(target, key, 20, 43))
				{
					target.Put(key, entry.Value == null ? "" : entry.Value);
				}
			}
		}

		/// <summary>
		/// Uses a comma separator with strict syntax set. A key given with no value, as in
		/// "SkipDeleted", is stored as "true", which is how the bare names written by
		/// BuildOptionString come back as enabled. Values pass through StringUtil.aI before
		/// storage, and a key already in the target is left as it was.
		/// </summary>
		private static void ParseListOptions(string text, TypedHashtable<string, string> target)
		{
			var parser = new ConnectionStringParser(text);
			parser.SetSeparator(',');
			parser.SetStrictSyntax(true);
			ConnectionStringEntry entry;
			while ((entry = parser.NextEntry()) != null)
			{
				if (entry.NormalizedKey == null)
				{
					continue;
				}
				string key;
				string value;
				if (entry.Value == null)
				{
					key = entry.NormalizedKey;
					value = "true";
				}
				else
				{
					key = entry.NormalizedKey;
					value = entry.Value;
				}
				if (!uiInputBox_rst.HasKey<Hashtable, object>(target, key, 56, 7))
				{
					target.Put(key, StringUtil.aI(value));
				}
			}
		}

		/// <summary>
		/// A missing key returns defaultValue directly; a present value goes to StringUtil.rg
		/// together with defaultValue.
		/// </summary>
		private static bool GetBool(TypedHashtable<string, string> options, string key, bool defaultValue)
		{
			string value = GetString(options, key, null);
			if (value != null)
			{
				return StringUtil.rg(value, defaultValue);
			}
			return defaultValue;
		}

		/// <summary>
		/// Walks the keys in order and returns what StringUtil.rg gives for the first key present;
		/// later keys are not consulted even if they hold values.
		/// </summary>
		private static bool GetBoolAny(TypedHashtable<string, string> options, string[] keys, bool defaultValue)
		{
			foreach (string key in keys)
			{
				string value = GetString(options, key, null);
				if (value != null)
				{
					return StringUtil.rg(value, defaultValue);
				}
			}
			return defaultValue;
		}

		/// <summary>
		/// Same pattern as GetBool, with StringUtil.rW handling the present value.
		/// </summary>
		private static int GetInt(TypedHashtable<string, string> options, string key, int defaultValue)
		{
			string value = GetString(options, key, null);
			if (value != null)
			{
				return StringUtil.rW(value, defaultValue);
			}
			return defaultValue;
		}

		private static int GetIntAny(TypedHashtable<string, string> options, string[] keys, int defaultValue)
		{
			foreach (string key in keys)
			{
				string value = GetString(options, key, null);
				if (value != null)
				{
					return StringUtil.rW(value, defaultValue);
				}
			}
			return defaultValue;
		}

		/// <summary>
		/// The key goes through infoModal_rst.GetPathPart, and the transformed form is what is
		/// looked up. A missing key and a stored null both give defaultValue, while a stored "" is
		/// returned as is.
		/// </summary>
		private static string GetString(TypedHashtable<string, string> options, string key, string defaultValue)
		{
			string normalizedKey = infoModal_rst.GetPathPart<string>(key, 468, 483);
			string value = null;
			if (uiInputBox_rst.HasKey<Hashtable, object>(options, normalizedKey, 197, 250))
			{
				value = options.Get2(normalizedKey);
			}
			return value != null ? value : defaultValue;
		}

		/// <summary>
		/// Like GetBoolAny, but the first present value goes through StringUtil.rj with
		/// defaultValue; ParseConfig passes null as the default for the identifier-set checks.
		/// </summary>
		private static string GetStringAny(TypedHashtable<string, string> options, string[] keys, string defaultValue)
		{
			foreach (string key in keys)
			{
				string value = GetString(options, key, null);
				if (value != null)
				{
					return StringUtil.rj(value, defaultValue);
				}
			}
			return defaultValue;
		}
	}
}
