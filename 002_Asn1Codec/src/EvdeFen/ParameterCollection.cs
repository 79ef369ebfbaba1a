/*
 * Stores parameter values keyed by EEC in an nn map and reads them back as typed values with
 * fallbacks. Add keeps the first value written for a key, because SetValue ignores keys already
 * present, whereas SetParameterCollection copies every entry of another collection over existing
 * ones. A typed getter returns the stored value only when its runtime type matches, and otherwise
 * returns the default.
 */
using kwo170n;
using System;
using System.Collections;
using System.Data.Common;

namespace EvdeFen
{
	public class ParameterCollection {
		private nn<EEC, object> values;

		public ParameterCollection() {
			values = new nn<EEC, object>();
		}

		/// <summary>
		/// Returns this so calls can be chained; adding a key a second time leaves its first value
		/// in place.
		/// </summary>
		public ParameterCollection Add(EEC key, object value) {
			SetValue(key, value);
			return this;
		}

		public string GetString(EEC key) {
			object val = GetString(key, "");
			return (string)val; 
		}

		public string GetString(EEC key, string defaultValue) {
			object val = GetValue(key);
			if (val is string) {
				return (string)val;
			}
			else {
				val = defaultValue;
			}
			return (string)val; 
		}

		public string[] GetStringArray(EEC key) {
			object val = GetStringArray(key, new string[0]);
			return (string [])val; 
		}

		public string[] GetStringArray(EEC key, string[] defaultValue) {
			object val = GetValue(key);
			if (val is string[])
			{
				return (string[])val;
			}
			else
			{
				val = defaultValue;
			}
			return (string [])val;
		}

		public bool GetBoolean(EEC key) {
			bool val = GetBoolean(key, false);
			return val; 
		}

		public bool GetBoolean(EEC key, bool defaultValue) {
			object val = GetValue(key);
			if (val is bool)
			{
				return (bool)val;
			}
			else
			{
				return defaultValue;
			}
		}

		/// <summary>
		/// Without a default, a missing or non-int value gives -1, while GetString gives an empty
		/// string, GetStringArray an empty array and GetBoolean false.
		/// </summary>
		public int GetInteger(EEC key) {
			int val = GetInteger(key, -1);
			return val; 
		}

		public int GetInteger(EEC key, int defaultValue) {
			object val = GetValue(key);
			if (val is int)
			{
				return (int)val;
			}
			else
			{
				return defaultValue;
			}
		}

		public EEX CreateWrapper() {
			EEX wrapper = new EEX(this);
			return wrapper;
		}

		public void Clear() {
			values.Clear();
		}

		public void SetParameterCollection(ParameterCollection newCollection) {
			IDictionaryEnumerator enu = newCollection.values.GetEnumerator();
			while (enu.MoveNext()) {
				values[(object)enu.Key] = enu.Value;
			}
		}

		void SetValue(EEC key, object value) {
			if(!values.Contains(key)) {
				values[key] = value;
			}
		}

		/// <summary>
		/// A missing key gives null, which no getter's type test matches, so the caller's default
		/// is used.
		/// </summary>
		object GetValue(EEC key) {
			if(values.Contains(key)) {
				return values[key];
			}
			return null;
		}
	}
}
