/*
 * Supplies fixed provider metadata: a name string, a flag, a lookup of supported feature keys, an
 * empty table list, the names of two password properties and a table of 32 connection properties.
 * r builds its feature dictionary on the first call and then only checks whether a key is present.
 * w builds an empty array once and keeps it. Q and C build fresh arrays on every call. C hands npO
 * a flat string array with ten fields per property, so any edit must keep whole records in field
 * order.
 */
using System;
using System.Collections.Generic;
namespace kwo170n {
internal sealed class FBZ {
public static string jyr = "OData Provider .NET 3.5";
public static bool v = true;
/// <summary>
/// Filled once by w and then shared; it stays empty because nothing is ever added to the list it is
/// built from.
/// </summary>
private static string[] tableNames;
/// <summary>
/// Null until the first call to r, which fills it with two keys; later calls reuse the same
/// dictionary.
/// </summary>
private static Dictionary<string, bool> supportedFeatures;
/// <summary>
/// Returns whether the key, after passing through Http2ConnectionState.T, names a supported feature; the value
/// stored with it is never read, so only membership counts.
/// </summary>
public static bool r(string key) {
// Builds the dictionary once; every later call skips straight to the lookup.
if (supportedFeatures == null) {
supportedFeatures = new Dictionary<string, bool>();
supportedFeatures.Add("transactions", true);
supportedFeatures.Add("assignedid", true);
}
// The key is passed through Http2ConnectionState.T before lookup, so the raw argument is not what gets matched
// against "transactions" or "assignedid".
bool lic = supportedFeatures.ContainsKey(Http2ConnectionState.T<string>(key, 646, '\u02A1'));
return lic;
}
/// <summary>
/// Returns a zero-length array; the first call stores it in tableNames, so every later call returns
/// that same instance rather than a new one.
/// </summary>
public static string[] w() {
if (tableNames == null) {
List<string> tables = new List<string>();
tableNames = tables.ToArray();
}
return tableNames;
}
/// <summary>
/// Builds a new array on each call, so a caller can change it without affecting others; the two
/// names equal the last field of the Firewall Password and Proxy Password records in C.
/// </summary>
public static string[] Q() {
List<string> list = new List<string>();
list.Add("FirewallPassword");
list.Add("ProxyPassword");
return list.ToArray();
}
/// <summary>
/// Each property takes ten consecutive strings: display name, an empty field, the type name ("bool"
/// or "string"), a comma-separated list of allowed values or empty, the default value, the category
/// or empty, "false", an empty field, "false", and the key written without spaces. Inserting or
/// removing a single string shifts every later record out of alignment.
/// </summary>
public static npO C() {
List<string> list = new List<string>();
list.Add(@"Auto Cache");
list.Add(@"");
list.Add(@"bool");
list.Add(@"");
list.Add(@"false");
list.Add(@"Caching");
list.Add(@"false");
list.Add(@"");
list.Add(@"false");
list.Add(@"AutoCache");
list.Add(@"Cache Connection");
list.Add(@"");
list.Add(@"string");
list.Add(@"");
list.Add(@"");
list.Add(@"Caching");
list.Add(@"false");
list.Add(@"");
list.Add(@"false");
list.Add(@"CacheConnection");
list.Add(@"Cache Location");
list.Add(@"");
list.Add(@"string");
list.Add(@"");
list.Add(@"");
list.Add(@"Caching");
list.Add(@"false");
list.Add(@"");
list.Add(@"false");
list.Add(@"CacheLocation");
list.Add(@"Cache Metadata");
list.Add(@"");
list.Add(@"bool");
list.Add(@"");
list.Add(@"false");
list.Add(@"Caching");
list.Add(@"false");
list.Add(@"");
list.Add(@"false");
list.Add(@"CacheMetadata");
list.Add(@"Cache Provider");
list.Add(@"");
list.Add(@"string");
list.Add(@"");
list.Add(@"");
list.Add(@"Caching");
list.Add(@"false");
list.Add(@"");
list.Add(@"false");
list.Add(@"CacheProvider");
list.Add(@"Cache Query Result");
list.Add(@"");
list.Add(@"bool");
list.Add(@"");
list.Add(@"false");
list.Add(@"Caching");
list.Add(@"false");
list.Add(@"");
list.Add(@"false");
list.Add(@"CacheQueryResult");
list.Add(@"Firewall Password");
list.Add(@"");
list.Add(@"string");
list.Add(@"");
list.Add(@"");
list.Add(@"Firewall");
list.Add(@"false");
list.Add(@"");
list.Add(@"false");
list.Add(@"FirewallPassword");
list.Add(@"Firewall Port");
list.Add(@"");
list.Add(@"string");
list.Add(@"");
list.Add(@"");
list.Add(@"Firewall");
list.Add(@"false");
list.Add(@"");
list.Add(@"false");
list.Add(@"FirewallPort");
list.Add(@"Firewall Server");
list.Add(@"");
list.Add(@"string");
list.Add(@"");
list.Add(@"");
list.Add(@"Firewall");
list.Add(@"false");
list.Add(@"");
list.Add(@"false");
list.Add(@"FirewallServer");
list.Add(@"Firewall Type");
list.Add(@"");
list.Add(@"string");
// Where the fourth field lists allowed values, the default in the fifth field is one of them, here
// NONE.
list.Add(@"NONE,TUNNEL,SOCKS4,SOCKS5");
list.Add(@"NONE");
list.Add(@"Firewall");
list.Add(@"false");
list.Add(@"");
list.Add(@"false");
list.Add(@"FirewallType");
list.Add(@"Firewall User");
list.Add(@"");
list.Add(@"string");
list.Add(@"");
list.Add(@"");
list.Add(@"Firewall");
list.Add(@"false");
list.Add(@"");
list.Add(@"false");
list.Add(@"FirewallUser");
list.Add(@"Location");
list.Add(@"");
list.Add(@"string");
list.Add(@"");
list.Add(@"");
list.Add(@"Schema");
list.Add(@"false");
list.Add(@"");
list.Add(@"false");
list.Add(@"Location");
list.Add(@"Logfile");
list.Add(@"");
list.Add(@"string");
list.Add(@"");
list.Add(@"");
list.Add(@"Logging");
list.Add(@"false");
list.Add(@"");
list.Add(@"false");
list.Add(@"Logfile");
list.Add(@"Max Log File Size");
list.Add(@"");
list.Add(@"string");
list.Add(@"");
list.Add(@"");
list.Add(@"Logging");
list.Add(@"false");
list.Add(@"");
list.Add(@"false");
list.Add(@"MaxLogFileSize");
list.Add(@"Offline");
list.Add(@"");
list.Add(@"bool");
list.Add(@"");
list.Add(@"false");
list.Add(@"Caching");
list.Add(@"false");
list.Add(@"");
list.Add(@"false");
list.Add(@"Offline");
list.Add(@"Other");
list.Add(@"");
list.Add(@"string");
list.Add(@"");
list.Add(@"");
list.Add(@"");
list.Add(@"false");
list.Add(@"");
list.Add(@"false");
list.Add(@"Other");
list.Add(@"Proxy Auth Scheme");
list.Add(@"");
list.Add(@"string");
list.Add(@"BASIC,DIGEST,NONE,NEGOTIATE,NTLM,PROPRIETARY");
list.Add(@"BASIC");
list.Add(@"Proxy");
list.Add(@"false");
list.Add(@"");
list.Add(@"false");
list.Add(@"ProxyAuthScheme");
list.Add(@"Proxy Auto Detect");
list.Add(@"");
list.Add(@"bool");
list.Add(@"");
// This bool default is written "True", while the other bool records use "false".
list.Add(@"True");
list.Add(@"Proxy");
list.Add(@"false");
list.Add(@"");
list.Add(@"false");
list.Add(@"ProxyAutoDetect");
list.Add(@"Proxy Exceptions");
list.Add(@"");
list.Add(@"string");
list.Add(@"");
list.Add(@"");
list.Add(@"Proxy");
list.Add(@"false");
list.Add(@"");
list.Add(@"false");
list.Add(@"ProxyExceptions");
list.Add(@"Proxy Password");
list.Add(@"");
list.Add(@"string");
list.Add(@"");
list.Add(@"");
list.Add(@"Proxy");
list.Add(@"false");
list.Add(@"");
list.Add(@"false");
list.Add(@"ProxyPassword");
list.Add(@"Proxy Port");
list.Add(@"");
list.Add(@"string");
list.Add(@"");
// Numeric settings such as this port, Timeout and Verbosity are typed "string" and keep their
// defaults as text.
list.Add(@"80");
list.Add(@"Proxy");
list.Add(@"false");
list.Add(@"");
list.Add(@"false");
list.Add(@"ProxyPort");
list.Add(@"Proxy Server");
list.Add(@"");
list.Add(@"string");
list.Add(@"");
list.Add(@"");
list.Add(@"Proxy");
list.Add(@"false");
list.Add(@"");
list.Add(@"false");
list.Add(@"ProxyServer");
list.Add(@"Proxy SSL Type");
list.Add(@"");
list.Add(@"string");
list.Add(@"AUTO,ALWAYS,NEVER,TUNNEL");
list.Add(@"AUTO");
list.Add(@"Proxy");
list.Add(@"false");
list.Add(@"");
list.Add(@"false");
list.Add(@"ProxySSLType");
list.Add(@"Proxy User");
list.Add(@"");
list.Add(@"string");
list.Add(@"");
list.Add(@"");
list.Add(@"Proxy");
list.Add(@"false");
list.Add(@"");
list.Add(@"false");
list.Add(@"ProxyUser");
list.Add(@"Pseudo Columns");
list.Add(@"");
list.Add(@"string");
list.Add(@"");
list.Add(@"");
list.Add(@"");
list.Add(@"false");
list.Add(@"");
list.Add(@"false");
list.Add(@"PseudoColumns");
list.Add(@"Readonly");
list.Add(@"");
list.Add(@"bool");
list.Add(@"");
list.Add(@"false");
list.Add(@"");
list.Add(@"false");
list.Add(@"");
list.Add(@"false");
list.Add(@"Readonly");
list.Add(@"RTK");
list.Add(@"");
list.Add(@"string");
list.Add(@"");
list.Add(@"");
list.Add(@"");
list.Add(@"false");
list.Add(@"");
list.Add(@"false");
list.Add(@"RTK");
list.Add(@"SSL Server Cert");
list.Add(@"");
list.Add(@"string");
list.Add(@"");
list.Add(@"");
list.Add(@"");
list.Add(@"false");
list.Add(@"");
list.Add(@"false");
list.Add(@"SSLServerCert");
list.Add(@"Tables");
list.Add(@"");
list.Add(@"string");
list.Add(@"");
list.Add(@"");
list.Add(@"Schema");
list.Add(@"false");
list.Add(@"");
list.Add(@"false");
list.Add(@"Tables");
list.Add(@"Timeout");
list.Add(@"");
list.Add(@"string");
list.Add(@"");
list.Add(@"60");
list.Add(@"");
list.Add(@"false");
list.Add(@"");
list.Add(@"false");
list.Add(@"Timeout");
list.Add(@"Verbosity");
list.Add(@"");
list.Add(@"string");
list.Add(@"");
list.Add(@"1");
list.Add(@"Logging");
list.Add(@"false");
list.Add(@"");
list.Add(@"false");
list.Add(@"Verbosity");
list.Add(@"Views");
list.Add(@"");
list.Add(@"string");
list.Add(@"");
list.Add(@"");
list.Add(@"Schema");
list.Add(@"false");
list.Add(@"");
list.Add(@"false");
list.Add(@"Views");
// The array holds 320 strings, which is 32 records of ten, in the order they were added above.
return new npO(list.ToArray());
}
}
}
