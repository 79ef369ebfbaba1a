/*
 * Supplies the provider's static setting tables: the recognised keys, the password property names
 * and a metadata collection describing each connection property. The key dictionary and the
 * empty-name array are built on first use and cached in static fields. The password list and the
 * metadata are rebuilt on every call, so each caller gets its own arrays.
 */
using System;
using MelmeTro;
using System.Collections.Generic;

namespace Asn1Codec
{
    internal sealed class ProviderSettings
    {
        /// <summary>
        /// The dictionary is created on the first call and reused after that. The input is not
        /// looked up as given: the value returned by GetPathPart is what gets matched.
        /// </summary>
        public static bool IsSupportedKey(string c)
        {
            if (ProviderSettings.supportedKeys == null)
            {
                ProviderSettings.supportedKeys = new Dictionary<string, bool>();
                // The dictionary uses its default comparer, so matching is case-sensitive, and
                // "Transactions" would not be found.
                ProviderSettings.supportedKeys.Add("transactions", true);
                ProviderSettings.supportedKeys.Add("assignedid", true);
            }
            return ProviderSettings.supportedKeys.ContainsKey(MelmeTro.includes.infoModal_rst.GetPathPart<string>(c, 462, 505));
        }

        /// <summary>
        /// Returns a cached zero-length array, so every caller after the first receives the same
        /// instance.
        /// </summary>
        public static string[] GetEmptyNames()
        {
            if (ProviderSettings.emptyNames == null)
            {
                object value = new List<string>();
                ProviderSettings.emptyNames = (value as List<string>).ToArray();
            }
            return ProviderSettings.emptyNames as string[];
        }

        /// <summary>
        /// These names match the last field of the Firewall Password and Proxy Password rows in
        /// BuildSettingsMetadata.
        /// </summary>
        public static string[] GetPasswordPropertyNames()
        {
            object obj = new List<string>();
            (obj as List<string>).Add("FirewallPassword");
            (obj as List<string>).Add("ProxyPassword");
            return (obj as List<string>).ToArray();
        }

        public static PropertyCollection BuildSettingsMetadata()
        {
            // Each AddRange appends one property as exactly ten strings, so the flat list stays a
            // multiple of ten and is passed in row order. Its 32 rows give 320 strings. Slot one
            // is the display name, slot three the type name and slot four a comma-separated list
            // of allowed values, or empty. Slot five is the default, slot six the category, and
            // the last slot is the name without spaces. For example, the "Proxy Port" row is type
            // string with default "80" in category Proxy.
            List<string> values = new List<string>();
            values.AddRange(new string[] { "Auto Cache", "", "bool", "", "false", "Caching", "false", "", "false", "AutoCache" });
            values.AddRange(new string[] { "Cache Connection", "", "string", "", "", "Caching", "false", "", "false", "CacheConnection" });
            values.AddRange(new string[] { "Cache Location", "", "string", "", "", "Caching", "false", "", "false", "CacheLocation" });
            values.AddRange(new string[] { "Cache Metadata", "", "bool", "", "false", "Caching", "false", "", "false", "CacheMetadata" });
            values.AddRange(new string[] { "Cache Provider", "", "string", "", "", "Caching", "false", "", "false", "CacheProvider" });
            values.AddRange(new string[] { "Cache Query Result", "", "bool", "", "false", "Caching", "false", "", "false", "CacheQueryResult" });
            values.AddRange(new string[] { "Firewall Password", "", "string", "", "", "Firewall", "false", "", "false", "FirewallPassword" });
            values.AddRange(new string[] { "Firewall Port", "", "string", "", "", "Firewall", "false", "", "false", "FirewallPort" });
            values.AddRange(new string[] { "Firewall Server", "", "string", "", "", "Firewall", "false", "", "false", "FirewallServer" });
            // Where slot four lists allowed values, the default in slot five is one of them, as
            // "NONE" is here.
            values.AddRange(new string[] { "Firewall Type", "", "string", "NONE,TUNNEL,SOCKS4,SOCKS5", "NONE", "Firewall", "false", "", "false", "FirewallType" });
            values.AddRange(new string[] { "Firewall User", "", "string", "", "", "Firewall", "false", "", "false", "FirewallUser" });
            values.AddRange(new string[] { "Location", "", "string", "", "", "Schema", "false", "", "false", "Location" });
            values.AddRange(new string[] { "Logfile", "", "string", "", "", "Logging", "false", "", "false", "Logfile" });
            values.AddRange(new string[] { "Max Log File Size", "", "string", "", "", "Logging", "false", "", "false", "MaxLogFileSize" });
            values.AddRange(new string[] { "Offline", "", "bool", "", "false", "Caching", "false", "", "false", "Offline" });
            // An empty sixth slot means no category; Other, Pseudo Columns, Readonly, RTK, SSL
            // Server Cert and Timeout have none.
            values.AddRange(new string[] { "Other", "", "string", "", "", "", "false", "", "false", "Other" });
            values.AddRange(new string[] { "Proxy Auth Scheme", "", "string", "BASIC,DIGEST,NONE,NEGOTIATE,NTLM,PROPRIETARY", "BASIC", "Proxy", "false", "", "false", "ProxyAuthScheme" });
            values.AddRange(new string[] { "Proxy Auto Detect", "", "bool", "", "True", "Proxy", "false", "", "false", "ProxyAutoDetect" });
            values.AddRange(new string[] { "Proxy Exceptions", "", "string", "", "", "Proxy", "false", "", "false", "ProxyExceptions" });
            values.AddRange(new string[] { "Proxy Password", "", "string", "", "", "Proxy", "false", "", "false", "ProxyPassword" });
            values.AddRange(new string[] { "Proxy Port", "", "string", "", "80", "Proxy", "false", "", "false", "ProxyPort" });
            values.AddRange(new string[] { "Proxy Server", "", "string", "", "", "Proxy", "false", "", "false", "ProxyServer" });
            values.AddRange(new string[] { "Proxy SSL Type", "", "string", "AUTO,ALWAYS,NEVER,TUNNEL", "AUTO", "Proxy", "false", "", "false", "ProxySSLType" });
            values.AddRange(new string[] { "Proxy User", "", "string", "", "", "Proxy", "false", "", "false", "ProxyUser" });
            values.AddRange(new string[] { "Pseudo Columns", "", "string", "", "", "", "false", "", "false", "PseudoColumns" });
            values.AddRange(new string[] { "Readonly", "", "bool", "", "false", "", "false", "", "false", "Readonly" });
            values.AddRange(new string[] { "RTK", "", "string", "", "", "", "false", "", "false", "RTK" });
            values.AddRange(new string[] { "SSL Server Cert", "", "string", "", "", "", "false", "", "false", "SSLServerCert" });
            values.AddRange(new string[] { "Tables", "", "string", "", "", "Schema", "false", "", "false", "Tables" });
            values.AddRange(new string[] { "Timeout", "", "string", "", "60", "", "false", "", "false", "Timeout" });
            values.AddRange(new string[] { "Verbosity", "", "string", "", "1", "Logging", "false", "", "false", "Verbosity" });
            values.AddRange(new string[] { "Views", "", "string", "", "", "Schema", "false", "", "false", "Views" });
            return new PropertyCollection(values.ToArray());
        }

        public ProviderSettings()
        {
        }

        /// <summary>
        /// Stays null until GetEmptyNames first runs.
        /// </summary>
        private static string[] emptyNames;

        /// <summary>
        /// Stays null until IsSupportedKey first runs.
        /// </summary>
        private static Dictionary<string, bool> supportedKeys;

        /// <summary>
        /// Public and mutable, so any code can replace this value at run time.
        /// </summary>
        public static string ProviderName = "OData Provider .NET 3.5";

        public static bool IsEnabled = true;
    }
}
