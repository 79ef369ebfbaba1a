/*
 * Keeps the settings for reaching a proxy server and answers questions about the system proxy
 * configuration. An instance holds host, port (base.LineNumber, 80 by default), timeout
 * (base.Count, 0 by default), user, password, a scheme number (scheme.Offset, 0 by default) and an
 * Authorization header derived from them. Setting the user or password rebuilds that header, and
 * changing the scheme clears it. Static members read the current user's Internet Settings registry
 * values ProxyEnable, ProxyServer and ProxyOverride through RegistryReader. They also match a
 * host, port or scheme against a semicolon-separated bypass list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using Microsoft.Win32;
using nsoftware.Sys.Internal.Public;

namespace Ciphers
{
    internal sealed class ProxySettings : CommandBase
    {
        /// <summary>
        /// Set true by both constructors; only SetEnabled changes it.
        /// </summary>
        private bool enabled;

        /// <summary>
        /// Scheme numbers stored in scheme.Offset. SchemeNameFor maps each one to the matching name
        /// constant below.
        /// </summary>
        public const int BasicScheme = 0;
        public const int DigestScheme = 1;
        public const int ProprietaryScheme = 2;
        public const int NoneScheme = 3;
        public const int NtlmScheme = 4;
        public const int NegotiateScheme = 5;
        public const int AutomaticScheme = 6;
        
        public const string BasicName = "Basic";
        public const string DigestName = "Digest";
        public const string ProprietaryName = "Proprietary";
        public const string NoneName = "None";
        public const string NtlmName = "NTLM";
        public const string NegotiateName = "Negotiate";
        public const string AutomaticName = "Automatic";
        
        /// <summary>
        /// Empty unless BuildAuthorizationHeader produced a Basic header or SetProprietaryHeader
        /// supplied one. SetScheme clears it whenever the scheme actually changes.
        /// </summary>
        public string AuthorizationHeader;
        private string proxyPassword;
        private string proxyHost;
        
        private string proxyUser;
        private bool authenticate;
        /// <summary>
        /// Only its Offset is used, and it holds the current scheme number.
        /// </summary>
        private BerSegment.Frame scheme;
        
        public ProxySettings()
        {
            this.AuthorizationHeader = "";
            this.proxyPassword = "";
            // The port lives in base.LineNumber and the timeout in base.Count; GetPort and
            // GetDotNetFrameworkLabel read them back.
            base.LineNumber = 80;
            this.proxyHost = "";
            base.Count = 0;
            this.proxyUser = "";
            int i0 = 0;
            this.scheme.Offset = i0;
            this.authenticate = false;
            this.enabled = true;
        }
        
        public ProxySettings(string host, int port) : this(host, port, "", "", 0, false)
        {
        }
        
        public ProxySettings(string host, int port, string user, string password) : this(host, port, user, password, 0, false)
        {
        }

        /// <summary>
        /// Resets every field to the defaults of the parameterless constructor before applying the
        /// arguments. SetPassword runs before SetUserName, so the header built on the password call
        /// sees an empty user and stays empty. The later SetUserName call builds it once both are
        /// present, so with scheme 0, user "u" and password "p" a Basic header results.
        /// </summary>
        public ProxySettings(string host, int port, string user, string password, int timeout, bool authenticate)
        {
            this.AuthorizationHeader = "";
            this.proxyPassword = "";
            base.LineNumber = 80;
            this.proxyHost = "";
            base.Count = 0;
            this.proxyUser = "";
            int i0 = 0;
            this.scheme.Offset = i0;
            this.authenticate = false;
            this.enabled = true;
            this.SetHost(host);
            this.SetPassword(password);
            this.SetPort(port);
            this.SetTimeout(timeout);
            this.SetUserName(user);
            this.SetAuthenticate(authenticate);
        }
        
        public String SchemeName()
        {
            // Unknown scheme numbers map to an empty name.
            System.Collections.IEnumerable vs0 = ProxySettings.SchemeNameFor(this.scheme.Offset);
            return vs0 as string;
        }
        
        public int SchemeId()
        {
            int i0 = this.scheme.Offset;
            return i0;
        }
        
        public String GetAuthorizationHeader()
        {
            System.IComparable s0 = this.AuthorizationHeader;
            return s0 as string;
        }

        public string GetPassword()
        {
            System.IConvertible s0 = this.proxyPassword;
            return s0 as string;
        }
        
        public int GetPort()
        {
            int i0 = base.LineNumber;
            return i0;
        }
        
        public String GetHost()
        {
            System.Collections.IEnumerable s0 = this.proxyHost;
            return s0 as string;
        }
        
        /// <summary>
        /// Returns the value stored by SetTimeout.
        /// </summary>
        public int GetDotNetFrameworkLabel()
        {
            int i0 = base.Count;
            return i0;
        }

        /// <summary>
        /// Returns 3 only when s0 is true and base.Count is zero; otherwise returns base.Count
        /// itself. With Count 0, s0 true gives 3 and s0 false gives 0. With Count 30, either value
        /// of s0 gives 30.
        /// </summary>
        public int ResolveScheme(bool s0)
        {
            int i0 = 0;
            bool bo0 = !(!(base.Count != 0) & s0);
            if (!bo0)
            {
                i0 = 3;
            }
            else
            {
                i0 = base.Count;
            }

            return i0;
        }
        
        public String GetUserName()
        {
            System.Collections.Generic.IEnumerable<System.Char> ec0 = this.proxyUser;
            return ec0 as System.String;
        }
        
        public bool GetAuthenticate()
        {
            bool b0 = this.authenticate;
            return b0;
        }

        public void SetScheme(int authScheme)
        {
            // Only a real change of scheme clears the header; setting the current scheme again
            // keeps it.
            bool bo0 = !(this.scheme.Offset == authScheme);
            if (bo0)
            {
                this.AuthorizationHeader = "";
                // Switching to scheme 3 also clears user and password. BuildAuthorizationHeader
                // then yields an empty header until both are set again.
                bo0 = !(authScheme == 3);
                if (!bo0)
                {
                    this.proxyPassword = "";
                    this.proxyUser = System.String.Empty;
                }
            }

            // The header is not rebuilt here; it is recomputed only on the next SetUserName or
            // SetPassword.
            this.scheme.Offset = authScheme;
        }
        
        /// <summary>
        /// Sets scheme 2 directly, so the header and credentials are not cleared the way SetScheme
        /// would clear them on a change.
        /// </summary>
        public void SetProprietaryHeader(string s)
        {
            this.AuthorizationHeader = (s == null) ? "" : s;
            int i0 = 2;
            this.scheme.Offset = i0;
        }
        
        public void SetPassword(string s)
        {
            // Stores the normalized password and rebuilds the header, which stays empty unless
            // both user and password are non-empty.
            this.proxyPassword = Asn1Codec.PemEncodingHelper.NullToEmptyString(s);
            this.BuildAuthorizationHeader();
        }

        public void SetPort(int i)
        {
            base.LineNumber = i;
        }
        
        public void SetHost(string s)
        {
            // Null is stored as an empty string.
            this.proxyHost = s != null ? s : "";
        }
        
        public void SetTimeout(int i)
        {
            base.Count = i;
        }
        
        public void SetUserName(string s)
        {
            this.proxyUser = Asn1Codec.PemEncodingHelper.NullToEmptyString(s);
            this.BuildAuthorizationHeader();
        }

        public void SetEnabled(bool d)
        {
            this.enabled = d;
        }
        
        public bool IsEnabled()
        {
            bool b0 = this.enabled;
            return b0;
        }

        public void SetAuthenticate(bool b)
        {
            // Only records the flag; the header does not depend on it.
            this.authenticate = b;
        }
        
        /// <summary>
        /// Turns integer representation for AuthScheme into its String representation.
        /// </summary>
        /// <param name="authScheme">The integer to convert into String.</param>
        /// <returns>The proxy AuthScheme in its String representation</returns>
        public static string SchemeNameFor(int authScheme)
        {
            // Any number outside 0 to 6 gives an empty string rather than an error.
            int i0 = authScheme;
            switch (i0)
            {
                case 0:
                    return ProxySettings.BasicName;
                case 1:
                    return ProxySettings.DigestName;
                case 2:
                    return ProxySettings.ProprietaryName;
                case ProxySettings.NoneScheme:
                    return ProxySettings.NoneName;
                case 4:
                    return ProxySettings.NtlmName;
                case 5:
                    return ProxySettings.NegotiateName;
                case ProxySettings.AutomaticScheme:
                    return ProxySettings.AutomaticName;
                default:
                    return "";
            }
        }
        
        /// <summary>
        /// Tells whether the system is set to use a proxy server
        /// </summary>
        /// <param name="z0">Whether to raise an error when the setting cannot be read</param>
        public static bool IsProxyEnabled(bool z0)
        {
            bool bo0;
            
            try
            {
                // True only when the ProxyEnable value read as a string equals "1". A key that
                // cannot be opened yields an empty string from RegistryReader, and so false.
                bo0 = ObjectStack.AreStringsEqual<string, string>(RegistryReader.ReadCurrentUserValue("Software\\Microsoft\\Windows\\CurrentVersion\\Internet Settings", "ProxyEnable"), "1", 437, 459);
            }
            catch (System.Exception ex)
            {
                // With z0 false, any failure is swallowed and the proxy is reported as disabled.
                // With z0 true, it is rethrown as a CodecException with code 0.
                bool bo1 = !z0;
                if (!bo1)
                {
                    throw new CodecException(0, CodecException.GetMessage(ex));
                }
                
                bo0 = false;
            }
            
            return bo0;
        }

        /// <summary>
        /// Returns the proxy server configured for the system
        /// </summary>
        /// <param name="z0">Whether to raise an error when the setting cannot be read</param>
        public static string ReadProxyServer(bool z0)
        {
            System.Collections.IEnumerable vs0;
            
            try
            {
                vs0 = RegistryReader.ReadCurrentUserValue("Software\\Microsoft\\Windows\\CurrentVersion\\Internet Settings", "ProxyServer");
            }
            catch (System.Exception ex)
            {
                bool bo0 = !z0;
                if (!bo0)
                {
                    throw new CodecException(0, CodecException.GetMessage(ex));
                }
                
                // When z0 is false, a failure yields an empty server string.
                vs0 = "";
            }
            
            return vs0 as System.String;
        }       
        
        /// <summary>
        /// Tells whether the system's proxy bypass list covers the given host, port or scheme
        /// </summary>
        public static bool IsHostBypassed(string host, int port, string scheme)
        {
            System.IComparable<string> ic0;
            
            try
            {
                ic0 = RegistryReader.ReadCurrentUserValue("Software\\Microsoft\\Windows\\CurrentVersion\\Internet Settings", "ProxyOverride");
                // The ProxyOverride string goes unchanged to MatchesBypassList. Any exception
                // makes the host count as not bypassed.
                return ProxySettings.MatchesBypassList((object)ic0 as System.String, host, port, scheme);
            }
            catch (System.Exception)
            {
                return false;
            }
        }
        
        /// <summary>
        /// Tells whether a semicolon separated bypass list covers the given host, port or scheme
        /// </summary>
        public static bool MatchesBypassList(string bypassListString, string remoteHostString, int remotePort, string remoteScheme)
        {
            int i0;
            bool nm0;
            string remaining;
            string pattern;
            string literal;
            int i2;
            int i3;
            
            try
            {
                // A null or blank list bypasses nothing.
                bool bo1 = bypassListString != null && AtomFeedWriter3.GetStringLength<string>(ValidateTag.TrimText<string>(bypassListString, 652, '˯'), 'í', 145) != 0;
                if (!bo1)
                {
                    return false;
                }
                
                char[] delim = new char[1];
                delim[0] = ';';

                // Empty pieces, such as those from ";;" or a trailing ';', are dropped. Each
                // remaining entry is trimmed and passed through TransformValue once, and all later
                // comparisons use that prepared form.
                string[] al0 = (string[])FormatTemplate.SplitString<string>(bypassListString, delim, System.StringSplitOptions.RemoveEmptyEntries, 437, 'ƚ');
                
                for (i0 = 0; i0 < al0.Length; i0++)
                {
                    al0[i0] = CsvWriter.TransformValue<string>(ValidateTag.TrimText<string>(al0[i0], 281, 'ź'), 596, 590);
                }
                
                // A list made only of separators, such as ";;", leaves no entries and matches
                // nothing.
                if (al0.Length == 0)
                {
                    return false;
                }
                
                // The scheme check runs only for a non-blank scheme. The scheme is trimmed and
                // transformed like the entries, gets "://" appended when the h check against "://"
                // is false, and is then compared for equality with each entry.
                bo1 = remoteScheme == null || !(AtomFeedWriter3.GetStringLength<string>(ValidateTag.TrimText<string>(remoteScheme, 936, 'ϋ'), 'ŧ', 283) > 0);
                if (!bo1)
                {
                    remoteScheme = CsvWriter.TransformValue<string>(ValidateTag.TrimText<string>(remoteScheme, 472, 'ƻ'), 875, 881);
                    bo1 = TransformHost.h<string, string>(remoteScheme, "://", 4, 99);
                    if (!bo1)
                    {
                        remoteScheme = MelmeTro.BeldeVio.ListFeeds.ConcatStrings<string, string>(remoteScheme, "://", 367, 276);
                    }
            
                    for (i0 = 0; i0 < al0.Length; i0++)
                    {
                        if (ObjectStack.AreStringsEqual<string, string>(al0[i0], remoteScheme, 391, 505))
                        {
                            return true;
                        }
                    }
                }
                
                // Non-positive ports skip this check. Otherwise each entry is compared with the
                // port joined to an empty string by ConcatPair.
                if (remotePort > 0)
                {
                    for (i0 = 0; i0 < al0.Length; i0++)
                    {
                        if (ObjectStack.AreStringsEqual<string, string>(al0[i0], Sha256Hash.ConcatPair<object, object>((object)remotePort, "", 'Ĥ', 'œ'), 408, 486))
                        {
                            return true;
                        }
                    }
                }
                
                // Without a non-blank host nothing more can match, so the result is false.
                bo1 = remoteHostString == null || !(AtomFeedWriter3.GetStringLength<string>(ValidateTag.TrimText<string>(remoteHostString, 625, 'Ȓ'), 'Ş', 290) > 0);
                if (bo1)
                {
                    return false;
                }
                
                remoteHostString = CsvWriter.TransformValue<string>(ValidateTag.TrimText<string>(remoteHostString, 378, 'ę'), 110, 116);
                
                for (i0 = 0; i0 < al0.Length; i0++)
                {
                    // Tries an exact match first, passing the entry through TransformValue again
                    // before comparing.
                    if (ObjectStack.AreStringsEqual<string, string>(CsvWriter.TransformValue<string>(al0[i0], 938, 944), remoteHostString, 766, 640))
                    {
                        return true;
                    }
                    
                    // Entries that pass the "*" condition are then tried as patterns by the loop
                    // below.
                    if (ZipEntryMetadata.EvaluateStringCondition<string, string>(al0[i0], "*", 399, 511))
                    {
                        nm0 = false;
                        
                        remaining = remoteHostString;
                        pattern = al0[i0];
                        
                        // Consumes pattern and host from the left. A run of leading '*' is
                        // skipped, and remaining is moved to the first place where the following
                        // literal (the text up to the next '*') occurs. A literal segment at the
                        // front of the pattern must equal the same-length prefix of remaining.
                        // Only the first occurrence is tried; there is no backtracking.
                        while (remaining.Length > 0 && pattern.Length > 0)
                        {
                            // A lone "*" left in the pattern matches whatever is left of the host.
                            if (ObjectStack.AreStringsEqual<string, string>(pattern, "*", 122, 5))
                            {
                                nm0 = true;
                                break;
                            }
                            
                            if (KeyParser.GetCharAt<string>(pattern, 0, 599, 'ɑ') == '*')
                            {
                                while (AtomFeedWriter3.GetStringLength<string>(pattern, 'ˆ', 698) > 0 && KeyParser.GetCharAt<string>(pattern, 0, 895, '\u0379') == '*')
                                {
                                    pattern = ByteConverter.SubstringFromIndex(pattern, 1);
                                }
                                
                                if (AtomFeedWriter3.GetStringLength<string>(pattern, '£', 223) == 0)
                                {
                                    nm0 = true;
                                    break;
                                }
                                
                                // CompareText's result is used as the index of the next '*', where
                                // a negative value means none. So literal is the text before that
                                // '*', or the whole rest of the pattern.
                                i2 = CatchKeyword.CompareText<string, string>(pattern, "*", 269, 313);
                                literal = i2 < 0 ? pattern : ByteConverter.Substring(pattern, 0, i2);
                                
                                i3 = CatchKeyword.CompareText<string, string>(remaining, literal, 519, 563);
                                if (i3 < 0)
                                {
                                    break;
                                }
                                
                                // remaining keeps the literal at its front, so the non-star branch
                                // then checks and consumes it. For pattern "*.corp.local" and host
                                // "a.corp.local", remaining becomes ".corp.local", and the next
                                // pass finds no further '*' and compares it as a whole.
                                remaining = ByteConverter.SubstringFromIndex(remaining, i3);
                            }
                            else
                            {
                                i2 = CatchKeyword.CompareText<string, string>(pattern, "*", 461, 505);
                                if (i2 < 0)
                                {
                                    // With no more '*', the rest of the pattern must equal the
                                    // rest of the host exactly.
                                    nm0 = pattern.Equals(remaining);
                                    break;
                                }
            
                                if (!ByteConverter.Substring(remaining, 0, i2).Equals(ByteConverter.Substring(pattern, 0, i2)))
                                {
                                    break;
                                }
                                
                                remaining = ByteConverter.SubstringFromIndex(remaining, i2);
                                pattern = ByteConverter.SubstringFromIndex(pattern, i2);
                            }
                        }
            
                        // If the host runs out while some pattern remains, nm0 stays false and the
                        // entry does not match. For example, "abc*" against "abc" leaves "*"
                        // unmatched.
                        if (nm0)
                        {
                            return true;
                        }
                    }
                }
            
                return false;
            }
            catch (System.Exception)
            {
                // Any exception while matching counts as no match.
                return false;
            }
        }
        
        /// <summary>
        /// Builds the authorization header from the values provided for the scheme, user and password
        /// </summary>
        private void BuildAuthorizationHeader()
        {
            // The header is built only when both user and password are non-empty; otherwise it is
            // cleared.
            bool bo0 = AtomFeedWriter3.GetStringLength<string>(this.proxyUser, 'ʇ', 763) != 0 && AtomFeedWriter3.GetStringLength<string>(this.proxyPassword, 'ˠ', 668) != 0;
            if (!bo0)
            {
                this.AuthorizationHeader = "";
                return;
            }

            int i0 = this.scheme.Offset;
            switch(i0)
            {
                case 0:
                {
                    // Only scheme 0 produces a header: "Basic " followed by TransformUtf8Text of
                    // "user:password". For schemes 1 to 4 and any unlisted number, the previous
                    // header value is left as it was.
                    this.AuthorizationHeader = "Basic " + Asn1Codec.PemEncodingHelper.TransformUtf8Text(1, (this.proxyUser + ":") + this.proxyPassword);
                    break;
                }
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
        
        public override System.Object Clone()
        {
            // MemberwiseClone gives a shallow copy, including the base-class fields that hold port
            // and timeout. The copy shares the same string instances.
            object clone = base.MemberwiseClone();
            return clone;
        }

        internal static System.IntPtr GetCertChainElement(System.IntPtr handle, int key1, int key2)
        {
            // The call is chosen by (key1 XOR key2) minus 75. Zero asks CertMgrLib for the
            // certificate context, one asks for the next chain element, and any other value
            // returns handle unchanged.
            switch ((key1 ^ key2) - 75)
            {
                case 0:
                    return CertMgrLib.GetCertContext(handle);
                case 1:
                    return CertMgrLib.GetNextChainElem(handle);
                default:
                    return handle;
            }
        }

        internal static bool TryParsePort<T0, T1>(T0 value, System.Globalization.NumberStyles styles, T1 provider, ref int result, int key1, char key2) where T0 : class where T1 : System.IFormatProvider
        {
            // A value that is not a string becomes null under 'as', for which int.TryParse returns
            // false and sets result to 0. key1 and key2 play no part.
            return int.TryParse(value as string, styles, provider, out result);
        }
    }
}
