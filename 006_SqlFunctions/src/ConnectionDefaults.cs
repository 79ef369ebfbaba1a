using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.CData.MySQL;

namespace SqlFunctions {
    /// <summary>
    /// The MySQL provider's static connection settings (the part 002's Asn1Codec.ProviderSettings
    /// plays for its provider): the provider name the cache connections are made with, the supported
    /// feature keys, the supported operators, the secret settings and the settings metadata.
    /// </summary>
    internal sealed class ConnectionDefaults {
        /// <summary>
        /// The provider name the pooled cache connections are made with (their edition).
        /// </summary>
        public static string l = "MySQL";

        private static Dictionary<string, bool> supportedFeatures;

        private static string[] operators;

        /// <summary>
        /// Whether the feature key is supported; only membership counts.
        /// </summary>
        public static bool W(string feature) {
            if (supportedFeatures == null) {
                supportedFeatures = new Dictionary<string, bool>();
                supportedFeatures.Add("transactions", true);
                supportedFeatures.Add("assignedid", true);
            }
            return feature != null && supportedFeatures.ContainsKey(feature.ToLowerInvariant());
        }

        /// <summary>
        /// The operators the provider adds to the SQL ones; there are none, so the array is empty.
        /// </summary>
        public static string[] J() {
            if (operators == null) {
                operators = new List<string>().ToArray();
            }
            return operators;
        }

        /// <summary>
        /// Names of the settings whose values are secret (masked in logged connection strings).
        /// </summary>
        public static string[] W() {
            List<string> names = new List<string>();
            names.Add("Password");
            return names.ToArray();
        }

        /// <summary>
        /// The settings metadata: one row per documented setting of MySQLConnectionStringBuilder, in
        /// the ten fields of ConnectionPropertyCollection.KnownPropertyNames (display name,
        /// description, type, values, default, category, required, value, session flag, property
        /// name).
        /// </summary>
        public static ConnectionPropertyCollection h() {
            List<string> values = new List<string>();
            foreach (PropertyDescriptor property in TypeDescriptor.GetProperties(typeof(MySQLConnectionStringBuilder))) {
                DisplayNameAttribute display = (DisplayNameAttribute)property.Attributes[typeof(DisplayNameAttribute)];
                if (display == null || String.IsNullOrEmpty(display.DisplayName) || property.ComponentType != typeof(MySQLConnectionStringBuilder)) {
                    continue;
                }
                DefaultValueAttribute defaultValue = (DefaultValueAttribute)property.Attributes[typeof(DefaultValueAttribute)];
                string type = property.PropertyType == typeof(bool) ? "bool" : (property.PropertyType == typeof(int) ? "int" : "string");
                string value = (defaultValue == null || defaultValue.Value == null) ? "" : Convert.ToString(defaultValue.Value, System.Globalization.CultureInfo.InvariantCulture);
                if (type == "bool") {
                    value = value.ToLowerInvariant();
                }
                values.Add(display.DisplayName);
                values.Add(property.Description);
                values.Add(type);
                values.Add("");
                values.Add(value);
                values.Add(property.Category);
                values.Add("false");
                values.Add("");
                values.Add("false");
                values.Add(property.Name);
            }
            return new ConnectionPropertyCollection(values.ToArray());
        }
    }
}
