/*
 * Collects option values keyed by DbOptions and hands them to DbOption, which reads them through
 * the typed getters here when Build is called. Config stores a value only the first time an option
 * is set, while Copy overwrites with values from another builder. Each typed getter returns the
 * stored value only when it has exactly that runtime type, and otherwise returns a fallback.
 */
using System;
using SqlFunctions;

namespace EvdeFen.Sql
{
    public class DbOptionBuilder
    {
        private TypedHashtable<DbOptions, object> _options = new TypedHashtable<DbOptions, object>();

        /// <summary>
        /// Returns this builder so calls can be chained. A later Config for the same option is
        /// ignored, so Config(IsJoinSupport, true).Config(IsJoinSupport, false) leaves true.
        /// </summary>
        public DbOptionBuilder Config(DbOptions option, object val)
        {
            SetOption(option, val);
            return this;
        }

        public string GetConfigAsString(DbOptions configName)
        {
            return GetConfigAsString(configName, "");
        }

        /// <summary>
        /// The type test uses is, so a stored null or a value of another type, such as an Int32 for
        /// a string option, yields nullValue.
        /// </summary>
        public string GetConfigAsString(DbOptions configName, string nullValue)
        {
            object obj = GetOption(configName);
            if (obj is System.String) {
                return (string) obj;
            }
            return nullValue;
        }

        public string[] GetConfigAsStringArray(DbOptions configName)
        {
            return GetConfigAsStringArray(configName, new string[0]);
        }

        public string[] GetConfigAsStringArray(DbOptions configName, string[] nullValue)
        {
            object obj = GetOption(configName);
            if (obj is System.String[]) {
                return (string[]) obj;
            }
            return nullValue;
        }

        public bool GetConfigAsBoolean(DbOptions configName)
        {
            return GetConfigAsBoolean(configName, false);
        }

        public bool GetConfigAsBoolean(DbOptions configName, bool nullValue)
        {
            object obj = GetOption(configName);
            if (obj is System.Boolean) {
                return (bool) obj;
            }
            return nullValue;
        }

        public int GetConfigAsInteger(DbOptions configName)
        {
            // An unset integer option reads as -1.
            return GetConfigAsInteger(configName, -1);
        }

        public int GetConfigAsInteger(DbOptions configName, int nullValue)
        {
            object obj = GetOption(configName);
            if (obj is System.Int32) {
                return (int) obj;
            }
            return nullValue;
        }

        public object GetConfigAsObject(DbOptions configName)
        {
            return GetOption(configName);
        }

        /// <summary>
        /// DbOption reads every value in its constructor, so later Config or Clear calls on this
        /// builder do not change an already built DbOption.
        /// </summary>
        public DbOption Build()
        {
            return new DbOption(this); 
        }

        public void Clear()
        {
            _options.Clear();
        }

        /// <summary>
        /// Every option in obj overwrites the one stored here, unlike Config; options set only here
        /// are kept.
        /// </summary>
        public void Copy(DbOptionBuilder obj)
        {
            ListEnumerator keys = obj._options.GetKeyList();
            while (keys.HasMore())
            {
                DbOptions key = (DbOptions) keys.NextItem();
                _options.Replace(key, obj._options.Get(key));
            }
        }

        private void SetOption(DbOptions configName, object configValue)
        {
            if (!_options.ContainsKey(configName))
            {
                _options.Replace(configName, configValue);
            }
        }

        private object GetOption(DbOptions configName)
        {
            if (_options.ContainsKey(configName))
            {
                return _options.Get(configName);
            }
            return null;
        }
    }
}
