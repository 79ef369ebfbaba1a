/*
 * Builds one configuration object from a connection string by reading top-level key/value pairs
 * and then the comma-separated lists inside the cacheoptions and syncoptions values. Typed getters
 * then copy each setting into a public field, falling back to the field's default when the key is
 * absent. For every key, the first occurrence seen wins, so earlier values are never overwritten.
 * GetIntervalMinutes later converts the stored replication interval and unit into minutes.
 */
using System;

namespace SqlFunctions
{
    /// <summary>
    /// Merged connection and replication configuration
    /// </summary>
    internal class ProviderOptions
    {
        public ProviderOptions()
        {
        }

        /// <summary>
        /// Gets cache remote start interval
        /// </summary>
        /// <returns>Returns value of cache remote start interval in minutes.</returns>
        public int GetIntervalMinutes()
        {
            // The unit is matched by prefix, and each later test overrides an earlier one. With
            // the defaults, 180 days gives 180 × 1440 = 259200 minutes. A unit that matches no
            // prefix, such as a bare "m", leaves the factor at 0, so the result is 0. The unit
            // must not be null.
            var units = ReplicateIntervalUnit.ToLower();
            var factor = 0;

            if (units.StartsWith("min"))
            {
                factor = 1;
            }

            if (units.StartsWith("h"))
            {
                factor = 60;
            }

            if (units.StartsWith("d"))
            {
                factor = 1440;
            }

            if (units.StartsWith("w"))
            {
                factor = 10080;
            }

            // Both "min" and "mon" are checked because a plain "m" prefix cannot tell minutes from
            // months. A month counts as 30 days, which is 43200 minutes.
            if (units.StartsWith("mon"))
            {
                factor = 43200;
            }

            if (units.StartsWith("y"))
            {
                factor = 525600;
            }

            // The product is an int, so a large interval in weeks, months or years can go past the
            // int range.
            var remote = ReplicateInterval;
            remote = remote * factor;
            return remote;
        }

        public string CacheProvider;
        public string CacheDriver;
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
        public int ColumnNameMaxSize = -1;

        public bool DropExisting = false;
        public bool EnforcePrimaryKeys = true;
        public bool ReplaceInvalidDatesWithNull = false;
        public bool IgnoreDeletedErrors = false;
        /// <summary>
        /// The defaults here match the defaults passed to the getters in FromConnectionString, so a
        /// new object and one parsed from an empty string agree.
        /// </summary>
        public int ReplicateInterval = 180;
        public string ReplicateIntervalUnit = "days";

        public bool StoresUpperCaseIdentifiers = false;
        public bool StoresLowerCaseIdentifiers = false;
        public bool SkipDeleted = false;
        /// <summary>
        /// TransactionSizeHint stays -1 when no TransactionSize key was given, while
        /// TransactionSize falls back to 50000. Together they let a caller tell an explicit value
        /// apart from the default.
        /// </summary>
        public int TransactionSizeHint = -1;

        public bool UseTempTable = true;
        public bool WithTruncate = false;
        /// <summary>
        /// The override flags record whether an identifier-case setting was supplied at all,
        /// separately from its true or false value.
        /// </summary>
        public bool StoresUpperCaseOverride = false;
        public bool StoresLowerCaseOverride = false;
        public int TransactionSize = 50000;
        /// <summary>
        /// BatchSizeFallback is read from the same BatchSize key as BatchSize, with the same
        /// default.
        /// </summary>
        public int BatchSizeFallback = 100;

        /// <summary>
        /// Use the new connection string format.
        /// </summary>
        /// <param name="conn">String containing new connection string.</param>
        public static ProviderOptions FromConnectionString(string conn)
        {

            // Parse base connection string options.
            var values = new TypedHashtable<string, string>();

            // Connection-level keys, including the nested "other" string, all go into one table
            // before any typed value is read.
            ParseOptions(conn, values);

            // Parse other defined optional settings.
            var values2 = new TypedHashtable<string, string>();

            // The cacheoptions list is merged first, so if both lists name the same key, the
            // cacheoptions value is kept.
            foreach (var key in new [] {"cacheoptions", "syncoptions"})
            {
                if (values.ContainsKey(key))
                {
                    ParseSubOptions(values.Get(key), values2);
                }
            }

            // Define configuration instance
            var configuration = new ProviderOptions();

            // If cacheprovider is missing or empty, cachedriver is used in its place.
            configuration.CacheProvider = GetString(values, "cacheprovider", null);
            if (Utilities.IsNullOrEmpty(configuration.CacheProvider))
            {
                configuration.CacheProvider = GetString(values, "cachedriver", null);
            }

            configuration.CacheLocation = GetString(values, "cachelocation", null);

            configuration.CacheStatusProvider = GetString(values, "cachestatusprovider", null);

            configuration.CacheStatusConnection = GetString(values, "cachestatusconnection", null);

            // From here on, every setting is read from the merged sub-option table rather than
            // from the top-level keys.
            configuration.AlterSchema = GetBool(values2, "AlterSchema", true);

            configuration.AutoCommit = GetBool(values2, "AutoCommit", false);

            configuration.AutoTruncateStrings = GetBool(values2, "AutoTruncateStrings", false);

            configuration.BatchSize = GetInt(values2, "BatchSize", 100);

            configuration.BytesPerCharacter = GetInt(values2, "BytesPerCharacter", 1);

            configuration.ColumnNameIncludeVowels = GetBool(values2, "ColumnNameIncludeVowels", true);

            configuration.CommandTimeout = GetInt(values2, "CommandTimeout", 300);

            configuration.ColumnNameMaxSize = GetInt(values2, "ColumnNameMaxSize", -1);

            configuration.ClockSkewInterval = GetInt(values2, "ClockSkewInterval", 300);

            configuration.ConvertDateToDateTime = GetBool(values2, "ConvertDateToDateTime", false);

            configuration.ContinueOnError = GetBool(values2, "ContinueOnError", true);

            // When a setting has more than one name, the names are tried in the order listed, and
            // the first one present decides the value.
            configuration.DropExisting = GetFirstBool(values2, new [] {"DropExisting", "DropTable"}, false);

            configuration.EnforcePrimaryKeys = GetBool(values2, "EnforcePrimaryKeys", true);

            configuration.ReplaceInvalidDatesWithNull = GetBool(values2, "ReplaceInvalidDatesWithNull", false);

            configuration.ReplicateStartDate = GetString(values2, "ReplicateStartDate", "");
            configuration.ReplicateEndDate = GetString(values2, "ReplicateEndDate", "");

            configuration.IgnoreDeletedErrors = GetFirstBool(values2, new [] {"ReplicateIgnoreDeletedErrors", "IgnoreDeletedErrors"}, false);

            configuration.ReplicateInterval = GetFirstInt(values2, new [] {"ReplicateInterval", "StartInterval"}, 180);

            configuration.ReplicateIntervalUnit = GetFirstString(values2, new [] {"ReplicateIntervalUnit", "StartIntervalUnit"}, "days");

            configuration.SkipDeleted = GetFirstBool(values2, new [] {"SkipDeleted", "ArchiveMode"}, false);

            configuration.StoresUpperCaseIdentifiers = GetFirstBool(values2, new [] {"StoresUpperCaseIdentifiers", "StoreUpperCaseIdentifiers"}, false);

            configuration.StoresLowerCaseIdentifiers = GetFirstBool(values2, new [] {"StoresLowerCaseIdentifiers", "StoreLowerCaseIdentifiers"}, false);

            // TransactionSize is read twice on purpose, once with -1 and once with 50000 as the
            // default.
            configuration.TransactionSizeHint = GetInt(values2, "TransactionSize", -1);

            configuration.UseTempTable = GetFirstBool(values2, new [] {"Temp", "Temporary", "UseTempTable"}, true);

            configuration.WithTruncate = GetFirstBool(values2, new [] {"WithTruncate", "TruncateTableData"}, false);

            // This tests whether either spelling has a non-empty value, not what that value means,
            // so the override can be set even when the setting itself is false.
            configuration.StoresUpperCaseOverride = !Utilities.IsNullOrEmpty(GetFirstString(values2, new [] {"StoresUpperCaseIdentifiers", "StoreUpperCaseIdentifiers"}, null));

            configuration.StoresLowerCaseOverride = !Utilities.IsNullOrEmpty(GetFirstString(values2, new [] {"StoresLowerCaseIdentifiers", "StoreLowerCaseIdentifiers"}, null));

            configuration.TransactionSize = GetInt(values2, "TransactionSize", 50000);

            configuration.BatchSizeFallback = GetInt(values2, "BatchSize", 100);

            return configuration;
        }

        /// <summary>
        /// Pairs with a null key are skipped, and a null value is stored as an empty string. The
        /// value of an "other" key is parsed recursively into the same table, so its pairs compete
        /// for the first-wins slot along with the outer pairs.
        /// </summary>
        private static void ParseOptions(string conn, TypedHashtable<string, string> options)
        {
            var parser = new ConnectionStringParser(conn);
            ConnectionStringToken option;
            while ((option = parser.ReadNextPair()) != null)
            {
                var key = option.Key;
                if (key == null)
                {
                    continue;
                }

                if (key.Equals("other"))
                {
                    ParseOptions(option.Value, options);
                }
                else
                {
                    // A key already stored is not replaced, so the first occurrence of a repeated
                    // key takes effect.
                    if (!options.ContainsKey(key))
                    {
                        options.Replace(key, option.Value == null ? "" : option.Value);
                    }
                }
            }
        }

        /// <summary>
        /// Sub-options are separated by commas and read in strict mode. A bare key with no value,
        /// such as AutoCommit, is stored as "true", so it works as a flag.
        /// </summary>
        private static void ParseSubOptions(string conn, TypedHashtable<string, string> options)
        {
            var parser = new ConnectionStringParser(conn);
            parser.SetPairSeparator(',');
            parser.SetStrictMode(true);
            ConnectionStringToken option;
            while ((option = parser.ReadNextPair()) != null)
            {
                if (option.Key == null)
                {
                    continue;
                }

                string key_name, key_value;
                if (option.Value == null)
                {
                    key_name = option.Key;
                    key_value = "true";
                }
                else
                {
                    key_name = option.Key;
                    key_value = option.Value;
                }

                if (!options.ContainsKey(key_name))
                {
                    // Values are trimmed before storage, and only the first occurrence of each key
                    // is kept.
                    options.Replace(key_name, Utilities.TrimOrEmpty(key_value));
                }
            }
        }

        /// <summary>
        /// A missing key returns the default. A present value is parsed with the same default
        /// passed along for use when the text is not a valid boolean.
        /// </summary>
        private static bool GetBool(TypedHashtable<string, string> parameters, string key, bool def)
        {
            string value = GetString(parameters, key, null);
            bool value_new;

            if (value != null)
            {
                value_new = Utilities.ParseBool(value, def);
            }
            else
            {
                value_new = def;
            }

            return value_new;
        }

        private static bool GetFirstBool(TypedHashtable<string, string> parameters, String[] keys, bool def)
        {
            bool value_new;

            // The first key that has any value ends the search, even if that value does not parse.
            // For example, with DropExisting absent and DropTable=true, DropExisting becomes true.
            foreach (string key in keys)
            {
                string value = GetString(parameters, key, null);

                if (value != null)
                {
                    value_new = Utilities.ParseBool(value, def);
                    return value_new;
                }
            }

            value_new = def;
            return value_new;
        }

        /// <summary>
        /// This follows the same pattern as GetBool. An absent key gives the default, and a present
        /// value is parsed with the default supplied as the fallback.
        /// </summary>
        private static int GetInt(TypedHashtable<string, string> parameters, string key, int def)
        {
            string value = GetString(parameters, key, null);
            int value_new;
            if (value != null)
            {
                value_new = Utilities.ParseInt(value, def);
            }
            else
            {
                value_new = def;
            }
            return value_new;
        }

        /// <summary>
        /// Keys are tried in order, as in GetFirstBool. A present but unparsable value does not
        /// fall through to the next name.
        /// </summary>
        private static int GetFirstInt(TypedHashtable<string, string> parameters, string[] keys, int def)
        {
            int value_new;

            foreach (string key in keys)
            {
                string value = GetString(parameters, key, null);

                if (value != null)
                {
                    value_new = Utilities.ParseInt(value, def);
                    return value_new;                    
                }
            }

            value_new = def;
            return value_new;
        }

        private static string GetString(TypedHashtable<string, string> parameters, string key, string def)
        {
            // Lookups use the lower-cased key, so a setting is found only when it is stored under
            // its lower-case name. Callers can write names such as "AutoCommit" in mixed case.
            string key_check = key.ToLower();
            string value = null;

            if (parameters.ContainsKey(key_check))
            {
                value = parameters.Get(key_check);
            }

            // A key that is present but holds null is treated the same as an absent key.
            string value_new = value != null ? value : def;
            return value_new;
        }

        private static string GetFirstString(TypedHashtable<string, string> parameters, string[] keys, string def)
        {
            string value_new;

            foreach (string key in keys)
            {
                string value = GetString(parameters, key, null);

                if (value != null)
                {
                    // The value found is passed through ValueOrDefault together with the caller's
                    // default before it is returned.
                    value_new = Utilities.ValueOrDefault(value, def);
                    return value_new;
                }
            }

            value_new = def;
            return value_new;
        }
    }
}
