/*
 * Holds proxy settings (host, port, credentials, authentication scheme) and keeps an authorization
 * header value in step with them. Static helpers read the current user's Windows Internet Settings
 * proxy values through RegistryReader and test a scheme, port or host against a
 * semicolon-separated bypass list. Setting the username or password rebuilds the header, while
 * changing the scheme clears it, so after a scheme change the header comes back only from a later
 * credential setter or SetPreAuthorization.
 */
namespace SqlFunctions {
	using System;
	
	internal sealed class ProxyConfig : CloneableBase
	{
		/// <summary>
		/// Header value, where empty means none; it is public, so callers can also assign it
		/// directly.
		/// </summary>
		public String Authorization = "";
		private String password = "";
		private int port = 80;
		private String host = "";
		/// <summary>
		/// Scheme the caller requires; GetDefaultScheme treats 0 here as unset.
		/// </summary>
		private int forcedScheme = 0;
		private String username = "";
		/// <summary>
		/// Current scheme code, numbered as in SchemeToString; it starts at 0 (Basic), the only
		/// code for which UpdateAuthorization builds a value.
		/// </summary>
		private int scheme = 0;
		private bool bypassOnLocal = false;
		private bool sendCredentials = true;
		
		public ProxyConfig() {
}
		
		public ProxyConfig(String host, int port) : this(host, port, "", "", 0, false) {
}
		
		/// <summary>
		/// Password is stored before username, so the SetUsername call is the one that can build
		/// the header, once both stored values are non-empty.
		/// </summary>
		public ProxyConfig(String host, int port, String username, String password, int forcedScheme, bool bypassOnLocal) {
this.SetHost(host);
this.SetPassword(password);
this.SetPort(port);
this.SetForcedScheme(forcedScheme);
this.SetUsername(username);
this.SetBypassOnLocal(bypassOnLocal);
}
		
		public String GetSchemeName() {
String result = ProxyConfig.SchemeToString(this.scheme);
return result;
}
		
		public int GetScheme() {
int result = this.scheme;
return result;
}
		
		public String GetAuthorization() {
String result = this.Authorization;
return result;
}
		
		public String GetPassword() {
String result = this.password;
return result;
}
		
		public int GetPort() {
int result = this.port;
return result;
}
		
		public String GetHost() {
String result = this.host;
return result;
}
		
		public int GetForcedScheme() {
int result = this.forcedScheme;
return result;
}
		
		/// <summary>
		/// With no forced scheme (0) and the flag set, returns 3, which SchemeToString names None.
		/// Otherwise forcedScheme comes back as is: forced 0 with the flag false gives 0 (Basic),
		/// and forced 4 gives 4 either way.
		/// </summary>
		public int GetDefaultScheme(bool useNoneWhenUnset) {
int result = 0;
if (((this.forcedScheme == 0) && useNoneWhenUnset)) {
result = 3;
}
else {
result = this.forcedScheme;
}
return result;
}
		
		public String GetUsername() {
String result = this.username;
return result;
}
		
		public bool GetBypassOnLocal() {
bool result = this.bypassOnLocal;
return result;
}
		
		public void SetScheme(int newScheme) {
// Only an actual change clears the header, and moving to 3 (None) also drops the stored
// credentials.
if ((this.scheme != newScheme)) {
this.Authorization = "";
if ((newScheme == 3)) {
this.password = "";
this.username = "";
}
}
this.scheme = newScheme;
}
		
		/// <summary>
		/// Sets scheme 2 (Proprietary) directly rather than through SetScheme, so the header just
		/// installed is not cleared.
		/// </summary>
		public void SetPreAuthorization(String value) {
this.Authorization = ((value == null) ? "" : value);
this.scheme = 2;
}
		
		public void SetPassword(String value) {
this.password = ByteUtils.C(value);
this.UpdateAuthorization();
}
		
		public void SetPort(int value) {
this.port = value;
}
		
		public void SetHost(String value) {
this.host = ((null != value) ? value : "");
}
		
		public void SetForcedScheme(int value) {
this.forcedScheme = value;
}
		
		public void SetUsername(String value) {
this.username = ByteUtils.C(value);
this.UpdateAuthorization();
}
		
		public void SetSendCredentials(bool value) {
this.sendCredentials = value;
}
		
		public void SetBypassOnLocal(bool value) {
this.bypassOnLocal = value;
}
		
		/// <summary>
		/// Codes outside 0 to 6 give an empty name, not null.
		/// </summary>
		public static String SchemeToString(int scheme) {
String name = null;
switch (scheme) {
case 0:
name = "Basic";
break;
case 1:
name = "Digest";
break;
case 2:
name = "Proprietary";
break;
case 3:
name = "None";
break;
case 4:
name = "NTLM";
break;
case 5:
name = "Negotiate";
break;
case 6:
name = "Automatic";
break;
default:
name = "";
break;
}
return name;
}
		
		/// <summary>
		/// A missing key or value reads as empty and so gives false. Read errors are rethrown as
		/// AuthException code 0 when throwOnError is set, and give false otherwise.
		/// </summary>
		public static bool IsSystemProxyEnabled(bool throwOnError) {
bool result = false;
try {
result = RegistryReader.ReadRegistryValue(@"Software\Microsoft\Windows\CurrentVersion\Internet Settings", "ProxyEnable").Equals("1");
}
catch (Exception ex) {
if (throwOnError) {
throw new AuthException(0, AuthException.D(ex));
}
result = false;
}
return result;
}
		
		public static String GetSystemProxyServer(bool throwOnError) {
String result;
try {
result = RegistryReader.ReadRegistryValue(@"Software\Microsoft\Windows\CurrentVersion\Internet Settings", "ProxyServer");
}
catch (Exception ex) {
if (throwOnError) {
throw new AuthException(0, AuthException.D(ex));
}
result = "";
}
return result;
}
		
		/// <summary>
		/// Unlike the two readers above, any failure here yields false with no option to throw.
		/// </summary>
		public static bool IsBypassedBySystem(String host, int port, String scheme) {
try {
String bypassList = RegistryReader.ReadRegistryValue(@"Software\Microsoft\Windows\CurrentVersion\Internet Settings", "ProxyOverride");
return ProxyConfig.MatchesBypassList(bypassList, host, port, scheme);
}
catch (Exception) {
return false;
}
}
		
		public static bool MatchesBypassList(String bypassList, String host, int port, String scheme) {
try {
if (((bypassList == null) || (bypassList.Trim().Length == 0))) {
return false;
}
// Entries are trimmed and lowercased, so comparisons with the lowered inputs ignore case.
String[] entries = bypassList.Split(new char[] {';'}, StringSplitOptions.RemoveEmptyEntries);
int index = 0;
while ((index < entries.Length)) {
entries[index] = entries[index].Trim().ToLower();
index++;
}
if ((entries.Length == 0)) {
return false;
}
if (((scheme != null) && (scheme.Trim().Length > 0))) {
scheme = scheme.Trim().ToLower();
if (!scheme.EndsWith("://")) {
scheme = (scheme + "://");
}
index = 0;
while ((index < entries.Length)) {
if (entries[index].Equals(scheme)) {
return true;
}
index++;
}
}
// Port is compared as decimal text, so 8080 matches the entry "8080"; zero or negative ports skip
// this check.
if ((port > 0)) {
index = 0;
while ((index < entries.Length)) {
if (entries[index].Equals(Convert.ToString(port))) {
return true;
}
index++;
}
}
if (((host != null) && (host.Trim().Length > 0))) {
host = host.Trim().ToLower();
index = 0;
while ((index < entries.Length)) {
if (entries[index].ToLower().Equals(host)) {
return true;
}
// A pattern reduced to stars alone matches. If the literal after a star run is not found in the
// remaining host, the walk ends unmatched, and a remainder with no star must equal the remaining
// host exactly.
if (entries[index].Contains("*")) {
bool matched = false;
String remainingHost = host;
String remainingPattern = entries[index];
while (((remainingHost.Length > 0) && (remainingPattern.Length > 0))) {
if (remainingPattern.Equals("*")) {
matched = true;
break;
}
if ((remainingPattern[0] == '*')) {
while (((remainingPattern.Length > 0) && (remainingPattern[0] == '*'))) {
remainingPattern = ByteUtils.V(remainingPattern, 1);
}
if ((remainingPattern.Length == 0)) {
matched = true;
break;
}
int starIndex = remainingPattern.IndexOf("*");
String literal = ((starIndex < 0) ? (remainingPattern) : ByteUtils.B(remainingPattern, 0, starIndex));
int foundAt = remainingHost.IndexOf(literal);
if ((foundAt < 0)) {
break;
}
remainingHost = ByteUtils.V(remainingHost, foundAt);
}
else {
int starIndex = remainingPattern.IndexOf("*");
if ((starIndex < 0)) {
matched = remainingPattern.Equals(remainingHost);
break;
}
// Text before the next star must agree on both sides before either side advances.
if (!ByteUtils.B(remainingHost, 0, starIndex).Equals(ByteUtils.B(remainingPattern, 0, starIndex))) break;
remainingHost = ByteUtils.V(remainingHost, starIndex);
remainingPattern = ByteUtils.V(remainingPattern, starIndex);
}
}
if (matched) {
return true;
}
}
index++;
}
}
}
catch (Exception) {
}
// Exceptions during matching are swallowed, so an error counts as no match.
return false;
}
		
		private void UpdateAuthorization() {
// Empty credentials clear the header and no value is built.
if (((this.username.Length == 0) || (this.password.Length == 0))) {
this.Authorization = "";
return;
}
// Scheme 0 builds "Basic " plus ByteUtils.B applied to username:password; for other codes the
// previous header is left as it was.
switch (this.scheme) {
case 0:
this.Authorization = ("Basic " + ByteUtils.B(1, ((this.username + ":") + this.password)));
break;
case 1:
break;
case 2:
break;
case 3:
break;
case 4:
break;
}
}
		
		/// <summary>
		/// Field-by-field copy; every field is a string, int or bool.
		/// </summary>
		public override Object Clone() {
Object result = this.MemberwiseClone();
return result;
}
	}
}
