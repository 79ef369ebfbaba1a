/*
 * Turns an option string into a CacheOptions object and back. Parse has ParseOptions collect the
 * top-level entries into one nn collection, then feeds the values under "cacheoptions" and
 * "syncoptions" to ParseCacheOptions, which fills a second collection. The Get helpers read typed
 * values from those collections, each with its own default. ToOptionsString writes most settings
 * back as a comma-separated list of Key or Key=Value entries, and GetReplicateIntervalMinutes
 * scales ReplicateInterval by a factor picked from ReplicateIntervalUnit. The public fields carry
 * their own initial values, so an instance built with new already has defaults without calling
 * Parse.
 */
using System.Collections;

namespace kwo170n
{
	public class CacheOptions
	{
		/// <summary>
		/// Each of the six Fwa.K checks runs, and every check that passes overwrites num, so the
		/// last passing check decides the factor. If none passes, num stays 0 and the result is 0.
		/// For example, ReplicateInterval 180 with only the "d" check passing gives 180 * 1440 =
		/// 259200.
		/// </summary>
		public int GetReplicateIntervalMinutes()
		{
			// The unit goes through the same Http2ConnectionState.T step that GetString applies to
			// option names, and all six checks below then use that result.
			object obj = Http2ConnectionState.T<string>(this.ReplicateIntervalUnit, 941, 'Ί');
			int num = 0;
			bool flag = Fwa.K<string, string>((string)obj, "min", 'Ȋ', 585);
			if (flag)
			{
				num = 1;
			}
			flag = Fwa.K<string, string>((string)obj, "h", 'Ȫ', 617);
			if (flag)
			{
				num = 60;
			}
			// The larger factors are multiples of 1440, which is 24 * 60: 10080 is 7 * 1440, 43200
			// is 30 * 1440 and 525600 is 365 * 1440.
			flag = Fwa.K<string, string>((string)obj, "d", '\r', 78);
			if (flag)
			{
				num = 1440;
			}
			flag = Fwa.K<string, string>((string)obj, "w", '%', 102);
			if (flag)
			{
				num = 10080;
			}
			flag = Fwa.K<string, string>((string)obj, "mon", 'ɪ', 553);
			if (flag)
			{
				num = 43200;
			}
			flag = Fwa.K<string, string>((string)obj, "y", 'Ń', 256);
			if (flag)
			{
				num = 525600;
			}
			// This is plain int multiplication, so with the 525600 factor any interval above 4085
			// exceeds int.MaxValue.
			int result = this.ReplicateInterval * num;
			return result;
		}

		/// <summary>
		/// Missing keys never throw, because each setting falls back to the default passed beside
		/// it. Most of those defaults equal the field initializers, but ReplicateStartDate and
		/// ReplicateEndDate get "" here while the fields start as null.
		/// </summary>
		public static CacheOptions Parse(string options)
		{
			// obj collects the top-level entries such as cacheprovider. obj2 collects the entries
			// nested in cacheoptions or syncoptions, and every setting from AlterSchema down is
			// read from obj2 only.
			object obj = new nn<string, string>();
			CacheOptions.ParseOptions(options, (nn<string, string>)obj);
			object obj2 = new nn<string, string>();
			// Both nested lists are parsed into the same obj2, with "cacheoptions" first. The
			// order matters when both lists carry the same key, because ParseCacheOptions skips t
			// for a key whose OrdinalKeyList.b check passes.
			foreach (object obj3 in new string[]
			{
				"cacheoptions",
				"syncoptions"
			})
			{
				string text = (string)obj3;
				bool flag = OrdinalKeyList.b<object, Hashtable>((nn<string, string>)obj, text, 372, 'Ű');
				if (flag)
				{
					CacheOptions.ParseCacheOptions(((nn<string, string>)obj).e(text), (nn<string, string>)obj2);
				}
			}
			CacheOptions cacheOptions = new CacheOptions();
			cacheOptions.CacheProvider = CacheOptions.GetString((nn<string, string>)obj, "cacheprovider", null);
			// When StringTools.jd passes on the cacheprovider value, "cachedriver" is tried as a
			// second spelling.
			bool flag2 = StringTools.jd(cacheOptions.CacheProvider);
			if (flag2)
			{
				cacheOptions.CacheProvider = CacheOptions.GetString((nn<string, string>)obj, "cachedriver", null);
			}
			cacheOptions.CacheLocation = CacheOptions.GetString((nn<string, string>)obj, "cachelocation", null);
			cacheOptions.CacheStatusProvider = CacheOptions.GetString((nn<string, string>)obj, "cachestatusprovider", null);
			cacheOptions.CacheStatusConnection = CacheOptions.GetString((nn<string, string>)obj, "cachestatusconnection", null);
			cacheOptions.AlterSchema = CacheOptions.GetBool((nn<string, string>)obj2, "AlterSchema", true);
			cacheOptions.AutoCommit = CacheOptions.GetBool((nn<string, string>)obj2, "AutoCommit", false);
			cacheOptions.AutoTruncateStrings = CacheOptions.GetBool((nn<string, string>)obj2, "AutoTruncateStrings", false);
			cacheOptions.BatchSize = CacheOptions.GetInt((nn<string, string>)obj2, "BatchSize", 100);
			cacheOptions.BytesPerCharacter = CacheOptions.GetInt((nn<string, string>)obj2, "BytesPerCharacter", 1);
			cacheOptions.ColumnNameIncludeVowels = CacheOptions.GetBool((nn<string, string>)obj2, "ColumnNameIncludeVowels", true);
			cacheOptions.CommandTimeout = CacheOptions.GetInt((nn<string, string>)obj2, "CommandTimeout", 300);
			cacheOptions.ColumnNameMaxSize = CacheOptions.GetInt((nn<string, string>)obj2, "ColumnNameMaxSize", -1);
			cacheOptions.ClockSkewInterval = CacheOptions.GetInt((nn<string, string>)obj2, "ClockSkewInterval", 300);
			cacheOptions.ConvertDateToDateTime = CacheOptions.GetBool((nn<string, string>)obj2, "ConvertDateToDateTime", false);
			cacheOptions.ContinueOnError = CacheOptions.GetBool((nn<string, string>)obj2, "ContinueOnError", true);
			CacheOptions cacheOptions2 = cacheOptions;
			nn<string, string> dictionary = (nn<string, string>)obj2;
			string[] array = new string[2];
			array[0] = "DropExisting";
			array[1] = "DropTable";
			// GetFirstBool tries the names in order, so the first name found decides. DropTable is
			// not looked at once DropExisting is present, even if the DropExisting value leads FV
			// back to the default.
			cacheOptions2.DropExisting = CacheOptions.GetFirstBool(dictionary, array, false);
			cacheOptions.EnforcePrimaryKeys = CacheOptions.GetBool((nn<string, string>)obj2, "EnforcePrimaryKeys", true);
			cacheOptions.ReplaceInvalidDatesWithNull = CacheOptions.GetBool((nn<string, string>)obj2, "ReplaceInvalidDatesWithNull", false);
			cacheOptions.ReplicateStartDate = CacheOptions.GetString((nn<string, string>)obj2, "ReplicateStartDate", "");
			cacheOptions.ReplicateEndDate = CacheOptions.GetString((nn<string, string>)obj2, "ReplicateEndDate", "");
			CacheOptions cacheOptions3 = cacheOptions;
			nn<string, string> dictionary2 = (nn<string, string>)obj2;
			string[] array2 = new string[2];
			array2[0] = "ReplicateIgnoreDeletedErrors";
			array2[1] = "IgnoreDeletedErrors";
			cacheOptions3.IgnoreDeletedErrors = CacheOptions.GetFirstBool(dictionary2, array2, false);
			// ReplicateInterval and its unit also accept the StartInterval and StartIntervalUnit
			// spellings, which are checked second.
			cacheOptions.ReplicateInterval = CacheOptions.GetFirstInt((nn<string, string>)obj2, new string[]
			{
				"ReplicateInterval",
				"StartInterval"
			}, 180);
			cacheOptions.ReplicateIntervalUnit = CacheOptions.GetFirstString((nn<string, string>)obj2, new string[]
			{
				"ReplicateIntervalUnit",
				"StartIntervalUnit"
			}, "days");
			// ArchiveMode is accepted as a second spelling of SkipDeleted.
			cacheOptions.SkipDeleted = CacheOptions.GetFirstBool((nn<string, string>)obj2, new string[]
			{
				"SkipDeleted",
				"ArchiveMode"
			}, false);
			CacheOptions cacheOptions4 = cacheOptions;
			nn<string, string> dictionary3 = (nn<string, string>)obj2;
			string[] array3 = new string[2];
			array3[0] = "StoresUpperCaseIdentifiers";
			array3[1] = "StoreUpperCaseIdentifiers";
			cacheOptions4.StoresUpperCaseIdentifiers = CacheOptions.GetFirstBool(dictionary3, array3, false);
			CacheOptions cacheOptions5 = cacheOptions;
			nn<string, string> dictionary4 = (nn<string, string>)obj2;
			string[] array4 = new string[2];
			array4[0] = "StoresLowerCaseIdentifiers";
			array4[1] = "StoreLowerCaseIdentifiers";
			cacheOptions5.StoresLowerCaseIdentifiers = CacheOptions.GetFirstBool(dictionary4, array4, false);
			cacheOptions.TransactionSize = CacheOptions.GetInt((nn<string, string>)obj2, "TransactionSize", -1);
			CacheOptions cacheOptions6 = cacheOptions;
			nn<string, string> dictionary5 = (nn<string, string>)obj2;
			string[] array5 = new string[3];
			array5[0] = "Temp";
			array5[1] = "Temporary";
			array5[2] = "UseTempTable";
			// There are three spellings, with Temp checked first. Unlike most bools here,
			// UseTempTable defaults to true.
			cacheOptions6.UseTempTable = CacheOptions.GetFirstBool(dictionary5, array5, true);
			CacheOptions cacheOptions7 = cacheOptions;
			nn<string, string> dictionary6 = (nn<string, string>)obj2;
			string[] array6 = new string[2];
			array6[0] = "WithTruncate";
			array6[1] = "TruncateTableData";
			// Parse checks WithTruncate before TruncateTableData, and ToOptionsString writes the
			// WithTruncate spelling.
			cacheOptions7.TruncateTableData = CacheOptions.GetFirstBool(dictionary6, array6, false);
			CacheOptions cacheOptions8 = cacheOptions;
			nn<string, string> dictionary7 = (nn<string, string>)obj2;
			string[] array7 = new string[2];
			array7[0] = "StoresUpperCaseIdentifiers";
			array7[1] = "StoreUpperCaseIdentifiers";
			// This flag is derived from the raw string rather than from the bool above.
			// StoresUpperCaseIdentifiers is false both when no spelling is present and when FV
			// turns the value into false. This flag, in contrast, depends only on what
			// GetFirstString returns, checked with StringTools.jd.
			cacheOptions8.UpperCaseIdentifiersSpecified = !StringTools.jd(CacheOptions.GetFirstString(dictionary7, array7, null));
			CacheOptions cacheOptions9 = cacheOptions;
			nn<string, string> dictionary8 = (nn<string, string>)obj2;
			string[] array8 = new string[2];
			array8[0] = "StoresLowerCaseIdentifiers";
			array8[1] = "StoreLowerCaseIdentifiers";
			cacheOptions9.LowerCaseIdentifiersSpecified = !StringTools.jd(CacheOptions.GetFirstString(dictionary8, array8, null));
			// This uses the same key as TransactionSize but a different default. With no
			// TransactionSize given, TransactionSize stays -1 while TransactionSizeOrDefault
			// becomes 50000, and ToOptionsString writes this second value.
			cacheOptions.TransactionSizeOrDefault = CacheOptions.GetInt((nn<string, string>)obj2, "TransactionSize", 50000);
			cacheOptions.BatchSizeOrDefault = CacheOptions.GetInt((nn<string, string>)obj2, "BatchSize", 100);
			return cacheOptions;
		}

		/// <summary>
		/// Emits an entry for each written setting in a fixed order, each followed by ",".
		/// AlterSchema, UseTempTable, ColumnNameIncludeVowels and EnforcePrimaryKeys default to
		/// true, so they are written bare when true and as Key=False when false. ContinueOnError
		/// also has both forms, and SkipDeleted, AutoTruncateStrings and the remaining written
		/// bools appear only when true. The provider, location and status strings and
		/// IgnoreDeletedErrors are not written.
		/// </summary>
		public string ToOptionsString()
		{
			object obj = new EF();
			((EF)obj).l("UseTempTable").l(this.UseTempTable ? "" : "=False").l(",");
			((EF)obj).l("ColumnNameIncludeVowels").l(this.ColumnNameIncludeVowels ? "" : "=False").l(",");
			((EF)obj).l("EnforcePrimaryKeys").l(this.EnforcePrimaryKeys ? "" : "=False").l(",");
			((EF)obj).l("AlterSchema").l(this.AlterSchema ? "" : "=False").l(",");
			((EF)obj).l("BytesPerCharacter").l("=").l((object)this.BytesPerCharacter).l(",");
			((EF)obj).l("ClockSkewInterval").l("=").l((object)this.ClockSkewInterval).l(",");
			bool flag = this.SkipDeleted;
			if (flag)
			{
				((EF)obj).l("SkipDeleted").l(",");
			}
			flag = this.AutoTruncateStrings;
			if (flag)
			{
				((EF)obj).l("AutoTruncateStrings").l(",");
			}
			flag = this.AutoCommit;
			if (flag)
			{
				((EF)obj).l("AutoCommit").l(",");
			}
			flag = this.TruncateTableData;
			if (flag)
			{
				((EF)obj).l("WithTruncate").l(",");
			}
			flag = this.ContinueOnError;
			if (flag)
			{
				((EF)obj).l("ContinueOnError").l(",");
			}
			else
			{
				((EF)obj).l("ContinueOnError").l("=False").l(",");
			}
			flag = this.ReplaceInvalidDatesWithNull;
			if (flag)
			{
				((EF)obj).l("ReplaceInvalidDatesWithNull").l(",");
			}
			flag = this.DropExisting;
			if (flag)
			{
				((EF)obj).l("DropExisting").l(",");
			}
			flag = this.StoresUpperCaseIdentifiers;
			if (flag)
			{
				((EF)obj).l("StoresUpperCaseIdentifiers").l(",");
			}
			flag = this.StoresLowerCaseIdentifiers;
			if (flag)
			{
				((EF)obj).l("StoresLowerCaseIdentifiers").l(",");
			}
			// A value of -1 marks these ints as unset, so they are skipped. With the Parse
			// defaults, ColumnNameMaxSize is left out while ReplicateInterval=180 and
			// CommandTimeout=300 are written.
			flag = this.ColumnNameMaxSize != -1;
			if (flag)
			{
				((EF)obj).l("ColumnNameMaxSize").l("=").l((object)this.ColumnNameMaxSize).l(",");
			}
			flag = this.ReplicateInterval != -1;
			if (flag)
			{
				((EF)obj).l("ReplicateInterval").l("=").l((object)this.ReplicateInterval).l(",");
			}
			flag = !StringTools.jd(this.ReplicateIntervalUnit);
			if (flag)
			{
				((EF)obj).l("ReplicateIntervalUnit").l("=").l(this.ReplicateIntervalUnit).l(",");
			}
			// The OrDefault fields are written under the plain TransactionSize and BatchSize keys.
			// After a Parse without TransactionSize, this writes TransactionSize=50000 even though
			// the TransactionSize field itself is -1.
			flag = this.TransactionSizeOrDefault != -1;
			if (flag)
			{
				((EF)obj).l("TransactionSize").l("=").l((object)this.TransactionSizeOrDefault).l(",");
			}
			flag = this.BatchSizeOrDefault != -1;
			if (flag)
			{
				((EF)obj).l("BatchSize").l("=").l((object)this.BatchSizeOrDefault).l(",");
			}
			flag = this.CommandTimeout != -1;
			if (flag)
			{
				((EF)obj).l("CommandTimeout").l("=").l((object)this.CommandTimeout).l(",");
			}
			flag = this.ConvertDateToDateTime;
			if (flag)
			{
				((EF)obj).l("ConvertDateToDateTime").l(",");
			}
			flag = !StringTools.jd(this.ReplicateStartDate);
			if (flag)
			{
				((EF)obj).l("ReplicateStartDate").l("=").l(this.ReplicateStartDate).l(",");
			}
			flag = !StringTools.jd(this.ReplicateEndDate);
			if (flag)
			{
				((EF)obj).l("ReplicateEndDate").l("=").l(this.ReplicateEndDate).l(",");
			}
			// Every entry ends with ",". When the FRC.F check on the text from nXk.Y passes, B is
			// called with x - 1 and x before ToString runs.
			flag = FRC.F<string, string>(nXk.Y<object>((EF)obj, 129, 'Ì'), ",", 560, 522);
			if (flag)
			{
				((EF)obj).B(((EF)obj).x - 1, ((EF)obj).x);
			}
			string result = ((EF)obj).ToString();
			return result;
		}

		/// <summary>
		/// Reads tokens from npQ until Q returns null, skipping tokens whose u is null. A key that
		/// passes the StringEqualsProxy.Q check against "other" is not stored itself; instead its
		/// value t is parsed recursively into the same collection. Other keys are stored, with a
		/// null t turned into "", only when the OrdinalKeyList.b check on the key fails; GetString
		/// runs the same check before reading.
		/// </summary>
		private static void ParseOptions(string text, nn<string, string> values)
		{
			npQ tokenizer = new npQ(text);
			KeyValueToken token = tokenizer.Q();
			while (token != null)
			{
				string key = token.u;
				bool flag = key != null;
				if (flag)
				{
					flag = StringEqualsProxy.Q<string, string>(key, "other", 287, 293);
					if (flag)
					{
						CacheOptions.ParseOptions(token.t, values);
					}
					else
					{
						flag = OrdinalKeyList.b<object, Hashtable>(values, key, 878, '\u036A');
						if (!flag)
						{
							values.t(key, (token.t == null) ? "" : token.t);
						}
					}
				}
				token = tokenizer.Q();
			}
		}

		/// <summary>
		/// Unlike ParseOptions, the tokenizer is set up with N(',') and T(true) before the first Q,
		/// and there is no "other" recursion. A key with no value is stored from "true", so a bare
		/// AutoCommit entry is stored just as AutoCommit=true would be. Every stored value passes
		/// through Asn1Codec.StringUtil.aI.
		/// </summary>
		private static void ParseCacheOptions(string text, nn<string, string> values)
		{
			npQ tokenizer = new npQ(text);
			tokenizer.N(',');
			tokenizer.T(true);
			KeyValueToken token = tokenizer.Q();
			while (token != null)
			{
				bool flag = token.u != null;
				if (flag)
				{
					string key;
					string arg;
					bool flag2 = token.t == null;
					if (flag2)
					{
						key = token.u;
						arg = "true";
					}
					else
					{
						key = token.u;
						arg = token.t;
					}
					flag = OrdinalKeyList.b<object, Hashtable>(values, key, 537, 'ȝ');
					if (!flag)
					{
						values.t(key, Asn1Codec.StringUtil.aI(arg));
					}
				}
				token = tokenizer.Q();
			}
		}

		/// <summary>
		/// Returns defaultValue when GetString finds nothing. A present value goes to
		/// StringTools.FV, which is also given defaultValue.
		/// </summary>
		private static bool GetBool(nn<string, string> values, string name, bool defaultValue)
		{
			string text = CacheOptions.GetString(values, name, null);
			bool result;
			bool flag = text != null;
			if (flag)
			{
				result = StringTools.FV(text, defaultValue);
			}
			else
			{
				result = defaultValue;
			}
			return result;
		}

		/// <summary>
		/// Names are tried in order, and the first name with a non-null string decides. Later names
		/// are not consulted, even if that value makes FV return the default.
		/// </summary>
		private static bool GetFirstBool(nn<string, string> values, string[] names, bool defaultValue)
		{
			foreach (string text in names)
			{
				string text2 = CacheOptions.GetString(values, text, null);
				bool flag = text2 != null;
				if (flag)
				{
					return StringTools.FV(text2, defaultValue);
				}
			}
			return defaultValue;
		}

		/// <summary>
		/// Follows the same shape as GetBool, using StringTools.FK for the conversion.
		/// </summary>
		private static int GetInt(nn<string, string> values, string name, int defaultValue)
		{
			string text = CacheOptions.GetString(values, name, null);
			int result;
			bool flag = text != null;
			if (flag)
			{
				result = StringTools.FK(text, defaultValue);
			}
			else
			{
				result = defaultValue;
			}
			return result;
		}

		private static int GetFirstInt(nn<string, string> values, string[] names, int defaultValue)
		{
			foreach (string name in names)
			{
				string s = CacheOptions.GetString(values, name, null);
				bool flag = s != null;
				if (flag)
				{
					return StringTools.FK(s, defaultValue);
				}
			}
			return defaultValue;
		}

		/// <summary>
		/// The name is passed through Http2ConnectionState.T, and that result is both checked with
		/// OrdinalKeyList.b and used with e. Callers pass spellings as varied as "AlterSchema" and
		/// "cacheprovider", and all of them go through this step. A stored null, like an absent
		/// key, gives defaultValue.
		/// </summary>
		private static string GetString(nn<string, string> values, string name, string defaultValue)
		{
			string key = Http2ConnectionState.T<string>(name, 577, 'ɦ');
			string result = null;
			bool flag = OrdinalKeyList.b<object, Hashtable>(values, key, 591, 'ɋ');
			if (flag)
			{
				result = values.e(key);
			}
			string text = result;
			string result2;
			bool flag2 = text != null;
			if (flag2)
			{
				result2 = text;
			}
			else
			{
				result2 = defaultValue;
			}
			return result2;
		}

		/// <summary>
		/// Unlike GetFirstBool and GetFirstInt, a found string is not converted to another type; it
		/// is passed with defaultValue to StringTools.FI.
		/// </summary>
		private static string GetFirstString(nn<string, string> values, string[] names, string defaultValue)
		{
			foreach (string name in names)
			{
				string s2 = CacheOptions.GetString(values, name, null);
				bool flag = s2 != null;
				if (flag)
				{
					return StringTools.FI(s2, defaultValue);
				}
			}
			return defaultValue;
		}

		public string CacheProvider;

		public string CacheConnection;

		public string CacheLocation;

		public string CacheStatusProvider;

		public string CacheStatusConnection;

		public string ReplicateStartDate;

		public string ReplicateEndDate;

		public bool AlterSchema = true;

		public bool AutoCommit = false;

		public bool AutoTruncateStrings = false;

		public int BatchSize = 100;

		public int BytesPerCharacter = 1;

		public bool ColumnNameIncludeVowels = true;

		public bool ContinueOnError = true;

		public bool ConvertDateToDateTime = false;

		public int CommandTimeout = 300;

		public int ClockSkewInterval = 300;

		/// <summary>
		/// Here, as for TransactionSize and the ints checked in ToOptionsString, -1 stands for no
		/// value set.
		/// </summary>
		public int ColumnNameMaxSize = -1;

		public bool DropExisting = false;

		public bool EnforcePrimaryKeys = true;

		public bool ReplaceInvalidDatesWithNull = false;

		public bool IgnoreDeletedErrors = false;

		/// <summary>
		/// GetReplicateIntervalMinutes reads this together with ReplicateIntervalUnit. The initial
		/// values 180 and "days" are also the defaults Parse uses.
		/// </summary>
		public int ReplicateInterval = 180;

		public string ReplicateIntervalUnit = "days";

		public bool StoresUpperCaseIdentifiers = false;

		public bool StoresLowerCaseIdentifiers = false;

		public bool SkipDeleted = false;

		public int TransactionSize = -1;

		public bool UseTempTable = true;

		public bool TruncateTableData = false;

		public bool UpperCaseIdentifiersSpecified = false;

		public bool LowerCaseIdentifiersSpecified = false;

		/// <summary>
		/// Parse fills these from the same keys as TransactionSize and BatchSize but with their own
		/// defaults, and ToOptionsString writes these fields, not the plain ones.
		/// </summary>
		public int TransactionSizeOrDefault = 50000;

		public int BatchSizeOrDefault = 100;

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
	}
}
