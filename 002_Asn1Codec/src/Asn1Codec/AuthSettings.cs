using System;
using Microsoft.Win32;

namespace Asn1Codec {
internal sealed class AuthSettings : KeyBase {
    public const int SchemeBasicId = 0;
    public const int SchemeDigestId = 1;
    public const int SchemeProprietaryId = 2;
    public const int SchemeNoneId = 3;
    public const int SchemeNtlmId = 4;
    public const int SchemeNegotiateId = 5;
    public const int SchemeAutomaticId = 6;
    public const string BasicSchemeName = "Basic";
    public const string DigestSchemeName = "Digest";
    public const string ProprietarySchemeName = "Proprietary";
    public const string NoneSchemeName = "None";
    public const string NtlmSchemeName = "NTLM";
    public const string NegotiateSchemeName = "Negotiate";
    public const string AutomaticSchemeName = "Automatic";

    public string ProxyAddress;
    private string password;
    private string hostName;
    private int scheme;
    private bool enabled;
    private HttpTransport.ConnectionSettings Settings;

    /// <summary>
    /// Defaults are port 80, scheme Basic, enabled, and empty strings everywhere so later length
    /// checks never meet null.
    /// </summary>
    public AuthSettings() {
        Settings = new HttpTransport.ConnectionSettings();
        ProxyAddress = "";
        password = "";
        Port = 80;
        hostName = "";
        Settings.OptionsMode = 0;
        Settings.UserName = "";
        scheme = SchemeBasicId;
        Settings.OptionsFlag = false;
        enabled = true;
    }

    public AuthSettings(string host, int port) : this(host, port, "", "", 0, false) {
    }

    public AuthSettings(string host, int port, string user, string pass) : this(host, port, user, pass, 0, false) {
    }

    /// <summary>
    /// Order matters: the user name is set after the password, so the authorization header is
    /// recomputed once both are present.
    /// </summary>
    public AuthSettings(string host, int port, string user, string pass, int mode, bool flag) : this() {
        SetHostName(host);
        SetPassword(pass);
        SetPort(port);
        SetOptionsMode(mode);
        SetUserName(user);
        SetOptionsFlag(flag);
    }

    public string GetSchemeName() {
        return GetSchemeNameById(scheme);
    }

    public int GetScheme() {
        return scheme;
    }

    public string GetProxyAddress() {
        return ProxyAddress;
    }

    public string GetPassword3() {
        return password;
    }

    /// <summary>
    /// Despite the name, this returns the port.
    /// </summary>
    public int GetPassword() {
        return Port;
    }

    public string GetHostName() {
        return hostName;
    }

    public int GetOptionsMode() {
        return Settings.OptionsMode;
    }

    /// <summary>
    /// With mode 0 and useDefault set, the value 3 is returned, which equals SchemeNoneId.
    /// </summary>
    public int ResolveScheme(bool useDefault) {
        if (Settings.OptionsMode == 0 && useDefault) {
            return 3;
        }
        return Settings.OptionsMode;
    }

    public string GetUserName() {
        return Settings.UserName;
    }

    public bool IsOptionsFlagSet() {
        return Settings.OptionsFlag;
    }

    /// <summary>
    /// Changing the scheme always clears ProxyAddress, and switching to None also clears the
    /// credentials; setting the same scheme again keeps everything.
    /// </summary>
    public void SetScheme(int value) {
        if (scheme != value) {
            ProxyAddress = "";
            if (value == SchemeNoneId) {
                password = "";
                Settings.UserName = "";
            }
        }
        scheme = value;
    }

    /// <summary>
    /// An explicitly set address forces the Proprietary scheme, so a later SetScheme to another
    /// value clears it again.
    /// </summary>
    public void SetProxyAddress(string value) {
        ProxyAddress = value == null ? "" : value;
        scheme = SchemeProprietaryId;
    }

    public void SetPassword(string value) {
        password = BufferHelper.U(value);
        UpdateAuthorization();
    }

    public void SetPort(int value) {
        Port = value;
    }

    public void SetHostName(string value) {
        hostName = value != null ? value : "";
    }

    public void SetOptionsMode(int value) {
        Settings.OptionsMode = value;
    }

    public void SetUserName(string value) {
        Settings.UserName = BufferHelper.U(value);
        UpdateAuthorization();
    }

    public void SetEnabled(bool value) {
        enabled = value;
    }

    public bool IsEnabled() {
        return enabled;
    }

    public void SetOptionsFlag(bool value) {
        Settings.OptionsFlag = value;
    }

    public static string GetSchemeNameById(int id) {
        switch (id) {
        case SchemeBasicId:
            return BasicSchemeName;
        case SchemeDigestId:
            return DigestSchemeName;
        case SchemeProprietaryId:
            return ProprietarySchemeName;
        case SchemeNoneId:
            return NoneSchemeName;
        case SchemeNtlmId:
            return NtlmSchemeName;
        case SchemeNegotiateId:
            return NegotiateSchemeName;
        case SchemeAutomaticId:
            return AutomaticSchemeName;
        default:
            return "";
        }
    }

    /// <summary>
    /// Reads ProxyEnable for the current user; only the text "1" counts as enabled. Errors give
    /// false unless throwOnError is set.
    /// </summary>
    public static bool IsProxyEnabledRegistry(bool throwOnError) {
        try {
            return MelmeTro.unauth_rst.StringsEqual<string, string>(RegistryProxy.ReadCurrentUserValue("Software\\Microsoft\\Windows\\CurrentVersion\\Internet Settings", "ProxyEnable"), "1", 303, 338);
        } catch (Exception ex) {
            if (throwOnError) {
                throw new OpmlException(0, OpmlException.GetErrorText(ex));
            }
            return false;
        }
    }

    public static string GetProxyServerRegistry(bool throwOnError) {
        try {
            return RegistryProxy.ReadCurrentUserValue("Software\\Microsoft\\Windows\\CurrentVersion\\Internet Settings", "ProxyServer");
        } catch (Exception ex) {
            if (throwOnError) {
                throw new OpmlException(0, OpmlException.GetErrorText(ex));
            }
            return "";
        }
    }

    /// <summary>
    /// Reads the ProxyOverride bypass list of the current user; a read failure means the proxy is
    /// not bypassed.
    /// </summary>
    public static bool IsProxyBypassed(string host, int port, string protocol) {
        try {
            string bypassList = RegistryProxy.ReadCurrentUserValue("Software\\Microsoft\\Windows\\CurrentVersion\\Internet Settings", "ProxyOverride");
            return MatchesBypassList(bypassList, host, port, protocol);
        } catch (Exception) {
            return false;
        }
    }

    /// <summary>
    /// Returns true when any entry of the ';'-separated bypass list matches the protocol, the port
    /// or the host; a null or empty list, or any exception, gives false.
    /// </summary>
    public static bool MatchesBypassList(string bypassList, string host, int port, string protocol) {
        try {
            if (bypassList == null || ValueHelper.MeasureStringLength<string>(MelmeTro.help.odata.IfHelpPage.NormalizeValue<string>(bypassList, 608, '\u0202'), 162, 183) == 0) {
                return false;
            }
            string[] entries = OpmlReader.SplitString<string>(bypassList, new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries, '\u03D3', '\u03AF');
            for (int i = 0; i < entries.Length; i++) {
                entries[i] = MelmeTro.includes.infoModal_rst.GetPathPart<string>(MelmeTro.help.odata.IfHelpPage.NormalizeValue<string>(entries[i], 867, '\u0301'), 384, 439);
            }
            // All entries may be removed as empty, for example with a list of ";;".
            if (entries.Length == 0) {
                return false;
            }

            if (protocol != null && ValueHelper.MeasureStringLength<string>(MelmeTro.help.odata.IfHelpPage.NormalizeValue<string>(protocol, 182, '\u00D4'), 40, 61) > 0) {
                protocol = MelmeTro.includes.infoModal_rst.GetPathPart<string>(MelmeTro.help.odata.IfHelpPage.NormalizeValue<string>(protocol, 463, '\u01AD'), 918, 929);
                if (!AuthenticatedAesStream.CheckSuffix<string, string>(protocol, "://", 673, 670)) {
                    protocol = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(protocol, "://", 832, '\u0379');
                }
                for (int i = 0; i < entries.Length; i++) {
                    if (MelmeTro.unauth_rst.StringsEqual<string, string>(entries[i], protocol, 243, 142)) {
                        return true;
                    }
                }
            }

            // A port is matched only as a whole entry consisting of its decimal text; zero or
            // negative ports are never checked.
            if (port > 0) {
                for (int i = 0; i < entries.Length; i++) {
                    if (MelmeTro.unauth_rst.StringsEqual<string, string>(entries[i], ColumnVisitor.ConcatToString<object, object>((object)port, "", 516, 584), 525, 624)) {
                        return true;
                    }
                }
            }

            if (host != null && ValueHelper.MeasureStringLength<string>(MelmeTro.help.odata.IfHelpPage.NormalizeValue<string>(host, 112, '\u0012'), 623, 634) > 0) {
                host = MelmeTro.includes.infoModal_rst.GetPathPart<string>(MelmeTro.help.odata.IfHelpPage.NormalizeValue<string>(host, 898, '\u03E0'), 914, 933);
                for (int i = 0; i < entries.Length; i++) {
                    // A plain entry matches when its path part equals the host's path part; only
                    // entries containing '*' reach the wildcard loop.
                    if (MelmeTro.unauth_rst.StringsEqual<string, string>(MelmeTro.includes.infoModal_rst.GetPathPart<string>(entries[i], 603, 620), host, 252, 129)) {
                        return true;
                    }
                    if (!DsaSubjectKey.ContainsText<string, string>(entries[i], "*", 504, 415)) {
                        continue;
                    }

                    bool matched = false;
                    string remainingHost = host;
                    string pattern = entries[i];
                    // Wildcard match of the host against an entry containing '*'; the loop ends
                    // when either the host or the pattern runs out, and matched stays false unless
                    // a branch sets it.
                    while (remainingHost.Length > 0 && pattern.Length > 0) {
                        if (MelmeTro.unauth_rst.StringsEqual<string, string>(pattern, "*", 712, 694)) {
                            matched = true;
                            break;
                        }
                        // A leading '*' run is collapsed, then the host is advanced to the first
                        // occurrence of the literal text up to the next '*'. Example: pattern
                        // "*.corp*" and host "a.corp.net" gives part ".corp" and remainingHost
                        // ".corp.net".
                        if (ColumnVisitor.ReadCharAt<string>(pattern, 0, '\u02E9', '\u0286') == '*') {
                            while (ValueHelper.MeasureStringLength<string>(pattern, 821, 800) > 0 && ColumnVisitor.ReadCharAt<string>(pattern, 0, '\u03D3', '\u03BC') == '*') {
                                pattern = BufferHelper.Substring2(pattern, 1);
                            }
                            if (ValueHelper.MeasureStringLength<string>(pattern, 411, 398) == 0) {
                                matched = true;
                                break;
                            }
                            int starIndex = StringIndexer.IndexOf<string, string>(pattern, "*", 300, 348);
                            string part = starIndex < 0 ? pattern : BufferHelper.Substring(pattern, 0, starIndex);
                            int found = StringIndexer.IndexOf<string, string>(remainingHost, part, 338, 290);
                            if (found < 0) {
                                break;
                            }
                            // Only the skipped prefix is dropped; the found literal stays at the
                            // front so the non-star branch below consumes it on the next pass.
                            remainingHost = BufferHelper.Substring2(remainingHost, found);
                        } else {
                            // No leading '*': the text before the next '*' must equal the host's
                            // prefix of the same length, or the entry does not match.
                            int starIndex = StringIndexer.IndexOf<string, string>(pattern, "*", 344, 296);
                            if (starIndex < 0) {
                                // The last literal segment must equal the rest of the host
                                // exactly, so "a.corp" does not match "a.corp.net".
                                matched = pattern.Equals(remainingHost);
                                break;
                            }
                            // Substring on a host shorter than starIndex may throw; the outer
                            // catch then turns that into false.
                            if (!BufferHelper.Substring(remainingHost, 0, starIndex).Equals(BufferHelper.Substring(pattern, 0, starIndex))) {
                                break;
                            }
                            remainingHost = BufferHelper.Substring2(remainingHost, starIndex);
                            pattern = BufferHelper.Substring2(pattern, starIndex);
                        }
                    }
                    if (matched) {
                        return true;
                    }
                }
            }
            return false;
        } catch (Exception) {
            return false;
        }
    }

    /// <summary>
    /// The header is built only when both the user name and the password are non-empty; otherwise
    /// ProxyAddress is cleared. Only the Basic scheme produces a value, "Basic " plus base64 of
    /// "user:password".
    /// </summary>
    private void UpdateAuthorization() {
        if (ValueHelper.MeasureStringLength<string>(Settings.UserName, 591, 602) == 0 || ValueHelper.MeasureStringLength<string>(password, 756, 737) == 0) {
            ProxyAddress = "";
            return;
        }
        switch (scheme) {
        case SchemeBasicId:
            // Because this depends on scheme, the header built during the constructor uses scheme
            // as set by the default constructor, Basic.
            ProxyAddress = string.Concat("Basic ", BufferHelper.EncodeBase64(1, MessageFormatter.FormatMessage<string, string, string>(Settings.UserName, ":", password, '\u0355', 889)));
            break;
        }
    }

    /// <summary>
    /// A shallow copy: the clone shares the same Settings object with the original.
    /// </summary>
    public override object Clone() {
        return MemberwiseClone();
    }

    internal sealed class SettingsHolder {
        internal IConnectionEvents Events;

        internal SettingsHolder() {
        }
    }
}

internal sealed class RegistryProxy {
    public static string ReadLocalMachineValue(string keyPath, string valueName) {
        return ReadValue(Registry.LocalMachine, keyPath, valueName);
    }

    public static string ReadCurrentUserValue(string keyPath, string valueName) {
        return ReadValue(Registry.CurrentUser, keyPath, valueName);
    }

    /// <summary>
    /// A missing key or a failed read yields an empty string, never null, so callers need no null
    /// check for these cases.
    /// </summary>
    private static string ReadValue(RegistryKey root, string keyPath, string valueName) {
        RegistryKey key = DynamicTempItem.OpenSubKey<RegistryKey, string>(root, keyPath, '\u01B8', 472);
        if (key == null) {
            return string.Empty;
        }
        string result;
        try {
            result = ValueHelper2.ConvertToString<object>(SysTablesEnumerable.GetValue<object, RegistryKey, string>(key, valueName, string.Empty, 1003, '\u03DB'), 't', 87);
        } catch (Exception) {
            result = string.Empty;
        }
        return result;
    }

    public RegistryProxy() {
    }
}
}
