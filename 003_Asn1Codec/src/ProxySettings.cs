using nsoftware.core;
using System;

namespace Asn1Codec {
	/// <summary>Holds the configuration data for an HTTP proxy server.</summary>
	/// <remarks>
	/// This class contains properties for storing the configuration data for an HTTP proxy server.
	/// It also provides methods for processing registry settings for Internet Explorer, creating an Authorization
	/// value from the username and password, as well as checking that a host matches the bypass list of an
	/// Internet Explorer proxy.
	/// </remarks>
	internal sealed class ProxySettings : ConnectionBase {
		/// <summary>
		/// Authentication scheme codes; GetSchemeName maps each to its name and any other value to
		/// an empty string.
		/// </summary>
		public const int AuthTypeBasic = 0;

		public const int AuthTypeDigest = 1;

		public const int AuthTypeProprietary = 2;

		public const int AuthTypeNone = 3;

		public const int AuthTypeNtlm = 4;

		public const int AuthTypeNegotiate = 5;

		public const int AuthTypeAutomatic = 6;

		public const string BasicScheme = "Basic";

		public const string DigestScheme = "Digest";

		public const string ProprietaryScheme = "Proprietary";

		public const string NoneScheme = "None";

		public const string NtlmScheme = "NTLM";

		public const string NegotiateScheme = "Negotiate";

		public const string AutomaticScheme = "Automatic";

		/// <summary>
		/// Rebuilt by SetUserName and SetPassword, emptied when the scheme changes, and set
		/// directly by SetRawAuthorization.
		/// </summary>
		public string AuthorizationHeader;

		private string password;

		private int port;

		private string host;

		private string userName;

		private int authType;

		private bool proxyEnabled;
		private bool allowDirect;
		/// <summary>Constructs a new instance with default values.</summary>
		public ProxySettings() {
			this.AuthorizationHeader = "";
			this.password = "";
			this.port = 80;
			this.host = "";
			// Zero attempts means unset; GetRetryCountOrDefault reports 3 in its place when asked
			// to fall back.
			this.Attempts = 0;
			this.userName = "";
			this.authType = 0;
			this.proxyEnabled = false;
			// Direct connections are allowed unless SetAllowDirect turns them off.
			this.allowDirect = true;
		}

		/// <summary>Constructs a new instance with the server and port defined.</summary>
		/// <param name="host">The hostname of the proxy server.</param>
		/// <param name="port">The port the proxy uses.</param>
		public ProxySettings(string host, int port) : this(host, port, "", "", 0, false) {
		}

		/// <summary>
		/// Constructs a new instance with the server and port defined, and the specified username and password.
		/// </summary>
		/// <param name="host">The hostname of the proxy server.</param>
		/// <param name="port">The port the proxy uses.</param>
		/// <param name="userName">Username to log into the proxy.</param>
		/// <param name="password">Password to the account on the proxy server.</param>
		public ProxySettings(string host, int port, string userName, string password) : this(host, port, userName, password, 0, false) {
		}

		/// <summary>
		/// Constructs a new instance with the server and port defined, the specified username and password, and the remaining settings.
		/// </summary>
		/// <param name="host">The hostname of the proxy server.</param>
		/// <param name="port">The port the proxy uses.</param>
		/// <param name="userName">Username to log into the proxy.</param>
		/// <param name="password">Password to the account on the proxy server.</param>
		/// <param name="retryCount">The retry count setting.</param>
		/// <param name="proxyEnabled">Whether the proxy is enabled.</param>
		public ProxySettings(string host, int port, string userName, string password, int retryCount, bool proxyEnabled) {
			this.AuthorizationHeader = "";
			this.password = "";
			this.port = 80;
			this.host = "";
			this.Attempts = 0;
			this.userName = "";
			this.authType = 0;
			this.proxyEnabled = false;
			this.allowDirect = true;
			// Host and port must be set before user name and password because each of those
			// setters rebuilds the authorization header from the current fields.
			this.SetHost(host);
			this.SetPassword(password);
			this.SetPort(port);
			this.SetRetryCount(retryCount);
			this.SetUserName(userName);
			this.SetProxyEnabled(proxyEnabled);
		}

		/// <summary>Returns the name of the current authentication scheme.</summary>
		/// <returns>Returns a string containing the AuthScheme.</returns>
		public string GetAuthTypeName() {
			string reference = Convert.ToString(ProxySettings.GetSchemeName(this.authType));
			return (string)reference;
		}

		/// <summary>Gets the authentication scheme to be used by the proxy server object.</summary>
		/// <returns>Returns an integer corresponding to the given AuthScheme.</returns>
		public int GetAuthType() {
			int result = this.authType;
			return result;
		}

		/// <summary>The authorization string sent in a request. (Read-only)</summary>
		public string GetAuthorizationHeader() {
			object reference;
			ICloneable reference2 = this.AuthorizationHeader;
			reference = reference2 as string;

			return (string)reference;
		}

		/// <summary>Gets the password for the proxy server.</summary>
		public string GetPassword() {
			string text = this.password;
			string reference = Convert.ToString(text);
			return (string)reference;
		}

		/// <summary>Gets the port number of the proxy server.</summary>
		/// <returns>Returns an integer port.</returns>
		public int GetPort() {
			int result = this.port;
			return result;
		}

		/// <summary>The hostname of the proxy server.</summary>
		public string GetHost() {
			object reference;
			string text = this.host;
			reference = text;

			return (string)reference;
		}

		public int GetRetryCount() {
			int @result = this.Attempts;
			return @result;
		}

		public int GetRetryCountOrDefault(bool useFallback) {
			int result;
			// Falls back to 3 only when no count was set and the caller asks for the fallback; an
			// explicit count, including a negative one, is returned as is.
			bool reference = this.Attempts != 0 || !useFallback;
			if (!reference) {
				result = 3;
			} else {
				result = this.Attempts;
			}
			return (int)result;
		}

		/// <summary>
		/// Gets the username for authentication with the proxy server.
		/// </summary>
		public string GetUserName() {
			object reference;
			string text = this.userName;
			reference = text;

			return (string)reference;
		}

		public bool GetOsMajor() {
			bool result = this.proxyEnabled;
			return result;
		}

		/// <summary>Sets the integer for the authentication scheme to be used by the proxy server connection component.</summary>
		/// <param name="authType">The integer corresponding to the AuthScheme used.</param>
		/// <remarks>
		/// The proxy server connection component supports the following authentication schemes:
		/// <list type='table'>
		/// <listheader><term>Value</term><description>Scheme</description></listheader>
		/// <item><term>0</term><description>Basic</description></item>
		/// <item><term>1</term><description>Digest</description></item>
		/// <item><term>2</term><description>Proprietary</description></item>
		/// <item><term>3</term><description>None</description></item>
		/// <item><term>4</term><description>NTLM</description></item>
		/// <item><term>5</term><description>Negotiate</description></item>
		/// <item><term>6</term><description>Automatic</description></item>
		/// </list>
		/// </remarks>
		public void SetAuthType(int authType) {
			// Setting the same scheme again keeps the existing header and credentials.
			bool reference = this.authType == authType;
			if (!reference) {
				// A header built for the old scheme is dropped; note it is not rebuilt here, so
				// credentials set earlier yield no header until the user name or password is set
				// again.
				this.AuthorizationHeader = "";
				// Switching to None (3) also forgets the stored user name and password.
				reference = !(authType == 3);
				if (!reference) {
					this.userName = "";
					this.password = "";
				}
			}

			this.authType = authType;
		}

		/// <summary>Sets the "Authorization" value to be sent to the proxy server.</summary>
		/// <param name="authorization">The "Authorization" value to send to the proxy server.</param>
		/// <remarks>This method sets the value of "Authorization" and switches to the proprietary scheme.</remarks>
		public void SetRawAuthorization(string authorization) {
			// Null is stored as empty; the scheme becomes Proprietary (2) so the header is used as
			// given rather than rebuilt.
			this.AuthorizationHeader = ((authorization != null) ? authorization : "");
			this.authType = 2;
		}

		/// <summary>Sets the password to connect to a proxy server.</summary>
		/// <param name="password">The password for the proxy server.</param>
		public void SetPassword(string password) {
			this.password = TextCodec3.NullToEmptyText(password);
			this.UpdateAuthorization();
		}

		/// <summary>Sets the port number of the proxy server.</summary>
		/// <param name="port">The port number of the proxy server.</param>
		public void SetPort(int port) {
			this.port = port;
		}

		/// <summary>Sets the proxy server's hostname.</summary>
		/// <param name="host">The hostname of the proxy server.</param>
		public void SetHost(string host) {
			this.host = ((host != null) ? host : "");
		}

		public void SetRetryCount(int retryCount) {
			this.Attempts = retryCount;
		}

		/// <summary>Sets the username of the account on the proxy server.</summary>
		/// <param name="userName">The username on the proxy server.</param>
		public void SetUserName(string userName) {
			this.userName = TextCodec3.NullToEmptyText(userName);
			this.UpdateAuthorization();
		}

		public void SetAllowDirect(bool allowDirect) {
			this.allowDirect = allowDirect;
		}

		public bool GetNetVersion() {
			return this.allowDirect;
		}

		public void SetProxyEnabled(bool proxyEnabled) {
			this.proxyEnabled = proxyEnabled;
		}

		/// <summary>Returns the string for the given AuthScheme.</summary>
		/// <param name="authType">The AuthScheme to be used.</param>
		/// <returns>Returns a string containing the AuthScheme.</returns>
		public static string GetSchemeName(int authType) {
			object result;
			int value = authType;
			switch (value) {
			case 0:
				result = "Basic";
				break;
			case 1:
				result = "Digest";
				break;
			case 2:
				result = "Proprietary";
				break;
			case 3:
				result = ProxySettings.NoneScheme;
				break;
			case 4:
				result = ProxySettings.NtlmScheme;
				break;
			case 5:
				result = "Negotiate";
				break;
			case 6:
				result = "Automatic";
				break;
			default:
				result = "";
				break;
			}
			return (string)result;
		}

		/// <summary>Checks whether an HTTP proxy is enabled in the Windows registry.</summary>
		/// <param name="throwOnError">If set to true, exceptions will be thrown if errors occur.</param>
		/// <returns>True if an HTTP proxy is enabled, false otherwise.</returns>
		public static bool IsProxyEnabledInRegistry(bool throwOnError) {
			bool result;
			try {
				// Only the exact string "1" counts as enabled; a missing key or value reads as
				// empty and gives false.
				result = XmlName.AreEqual<string, string>(RegistryReader.ReadCurrentUserValue("Software\\Microsoft\\Windows\\CurrentVersion\\Internet Settings", "ProxyEnable"), "1", 144, 231);
			} catch (Exception ex) {
				if (throwOnError) {
					// Wrapped so callers see one exception type; without throwOnError any failure
					// reads as "no proxy".
					throw new PgpException(0, PgpException.Y(ex));
				}
				result = false;
			}
			return result;
		}
		public static string GetRegistryProxyServer(bool throwOnError) {
			string reference;
			try {
				reference = RegistryReader.ReadCurrentUserValue("Software\\Microsoft\\Windows\\CurrentVersion\\Internet Settings", "ProxyServer");
			} catch (Exception ex) {
				if (throwOnError) {
					throw new PgpException(0, PgpException.Y(ex));
				}
				// Any read failure without throwOnError gives an empty server string, as a missing
				// value also does.
				reference = "";
			}
			return (string)reference;
		}
		/// <summary>Checks whether the specified host matches the proxy bypass list in the registry.</summary>
		/// <param name="host">The host to check against the bypass list.</param>
		/// <param name="port">The port to check against the bypass list.</param>
		/// <param name="scheme">The scheme to check against the bypass list.</param>
		/// <returns>True if the host matches the proxy bypass list, false otherwise.</returns>
		public static bool IsBypassedByRegistry(string host, int port, string scheme) {
			bool result;
			try {
				string text = RegistryReader.ReadCurrentUserValue("Software\\Microsoft\\Windows\\CurrentVersion\\Internet Settings", "ProxyOverride");
				// Errors are never thrown here; a failed registry read or match reads as "not
				// bypassed".
				result = ProxySettings.IsHostBypassed(text, host, port, scheme);
			} catch (Exception) {
				result = false;
			}
			return result;
		}
		/// <summary>Checks whether the specified host matches the specified proxy bypass list.</summary>
		/// <param name="bypassList">The semicolon-separated bypass list.</param>
		/// <param name="host">The host to check against the bypass list.</param>
		/// <param name="port">The port to check against the bypass list.</param>
		/// <param name="scheme">The scheme to check against the bypass list.</param>
		/// <returns>True if the host matches the proxy bypass list, false otherwise.</returns>
		public static bool IsHostBypassed(string bypassList, string host, int port, string scheme) {
			bool result;
			try {
				// A null or blank list bypasses nothing.
				bool reference = bypassList != null && StringLengthHelper.LengthOf<string>(CHTTPContextWrapper.TrimString<string>(bypassList, 'ʙ', 688), 282, 313) != 0;
				if (!reference) {
					result = false;
					return result;
				}
				string stringToSplit = bypassList;
				char[] separators = new char[1];
				separators[0] = ';';
				// Empty entries from doubled or trailing semicolons are dropped, then each entry
				// is trimmed and lower-cased so matching ignores case and surrounding spaces.
				string[] entries = ExtensionCollection.SplitString<string>(stringToSplit, separators, StringSplitOptions.RemoveEmptyEntries, 127, 'W');
				for (int i = 0; i < entries.Length; i++) {
					entries[i] = FileServer.ToLowerText<string>(CHTTPContextWrapper.TrimString<string>(entries[i], 'Ƒ', 440), 925, 'Α');
				}
				reference = entries.Length == 0;
				if (reference) {
					result = false;
					return result;
				}
				reference = scheme != null && StringLengthHelper.LengthOf<string>(CHTTPContextWrapper.TrimString<string>(scheme, '£', 138), 131, 160) > 0;
				if (reference) {
					scheme = FileServer.ToLowerText<string>(CHTTPContextWrapper.TrimString<string>(scheme, 'ɍ', 612), 175, '£');
					reference = Poly1305Mac.EndsWithText<string, string>(scheme, "://", 'è', 'À');
					if (!reference) {
						scheme = AtomFeed.ConcatValues<string, string>(scheme, "://", 872, 849);
					}
					for (int i = 0; i < entries.Length; i++) {
						reference = XmlName.AreEqual<string, string>(entries[i], scheme, 893, 778);
						if (reference) {
							result = true;
							return result;
						}
					}
				}
				// A port is bypassed when an entry is exactly its decimal text, for example the
				// entry "8080" for port 8080.
				reference = port > 0;
				if (reference) {
					for (int i = 0; i < entries.Length; i++) {
						reference = XmlName.AreEqual<string, string>(entries[i], NumberBlock.JoinPair<object, object>((object)port, "", 624, 565), 357, 274);
						if (reference) {
							result = true;
							return result;
						}
					}
				}
				reference = host != null && StringLengthHelper.LengthOf<string>(CHTTPContextWrapper.TrimString<string>(host, 'Ϭ', 965), 184, 155) > 0;
				if (reference) {
					host = FileServer.ToLowerText<string>(CHTTPContextWrapper.TrimString<string>(host, 'ɭ', 580), 364, 'Š');
					for (int i = 0; i < entries.Length; i++) {
						// An exact match on the trimmed, lower-cased host wins before any wildcard
						// test.
						reference = XmlName.AreEqual<string, string>(FileServer.ToLowerText<string>(entries[i], 612, 'ɨ'), host, 96, 23);
						if (reference) {
							result = true;
							return result;
						}
						// Only entries containing '*' are wildcard patterns; others can match only
						// exactly.
						reference = TripleDesHelper.MatchStrings<string, string>(entries[i], "*", 717, 764);
						if (reference) {
							bool flag = false;
							string text = host;
							string pattern = entries[i];
							// Matches the pattern against the host piece by piece; each literal
							// run is consumed from the front of the remaining host text.
							while (text.Length > 0 && pattern.Length > 0) {
								// A pattern reduced to just "*" matches whatever host text is
								// left.
								reference = TripleDesHelper.MatchStrings<string, string>(pattern, "*", 669, 687);
								if (reference) {
									flag = true;
									break;
								}
								reference = CryptoHelpers.GetCharAt<string>(pattern, 0, 363, 320) == '*';
								if (reference) {
									// Runs of stars collapse to one; a pattern ending in stars
									// matches the rest.
									while (StringLengthHelper.LengthOf<string>(pattern, 570, 537) > 0 && CryptoHelpers.GetCharAt<string>(pattern, 0, 944, 923) == '*') {
										pattern = TextCodec3.SubstringFrom(pattern, 1);
									}
									reference = StringLengthHelper.LengthOf<string>(pattern, 612, 583) == 0;
									if (reference) {
										flag = true;
										break;
									}
									// The literal run after a star is searched for anywhere in the
									// host. For "*.corp" and host "a.corp", ".corp" is found at
									// index 1 and the text becomes ".corp".
									int num = CHTTPContextWrapper.IndexOfString<string, string>(pattern, "*", 943, '΄');
									string text2 = (num < 0) ? pattern : TextCodec3.SubstringRange(pattern, 0, num);
									int num2 = CHTTPContextWrapper.IndexOfString<string, string>(text, text2, 593, 'ɺ');
									reference = num2 < 0;
									if (reference) {
										// The literal run is absent from the host, so this entry
										// fails.
										break;
									}
									// The remaining text starts at the found run, which the next
									// pass matches literally.
									text = TextCodec3.SubstringFrom(text, num2);
								} else {
									int num = CHTTPContextWrapper.IndexOfString<string, string>(pattern, "*", 465, 'Ǻ');
									// No star left: the rest of the host must equal the rest of
									// the pattern exactly.
									if (num < 0) {
										flag = pattern.Equals(text);
										break;
									}
									// The literal prefix before the next star must match the
									// host's leading characters; a host shorter than the prefix
									// throws, which the outer catch turns into false.
									reference = TextCodec3.SubstringRange(text, 0, num).Equals(TextCodec3.SubstringRange(pattern, 0, num));
									if (!reference) {
										break;
									}
									text = TextCodec3.SubstringFrom(text, num);
									pattern = TextCodec3.SubstringFrom(pattern, num);
								}
							}
							// If the loop ends because the host text runs out first, flag stays
							// false and the entry does not match.
							if (flag) {
								result = true;
								return result;
							}
						}
					}
				}
				result = false;
			} catch (Exception) {
				result = false;
			}
			return result;
		}
		/// <summary>Configures authentication to send as the proxy credentials for a request.</summary>
		private void UpdateAuthorization() {
			// A header is built only when both user name and password are non-empty; otherwise any
			// previous header is cleared.
			bool reference = StringLengthHelper.LengthOf<string>(this.userName, 25, 58) != 0 && StringLengthHelper.LengthOf<string>(this.password, 740, 711) != 0;
			if (!reference) {
				this.AuthorizationHeader = "";
				return;
			}
			// Only Basic (0) builds a header here; other schemes leave the header as it was.
			switch (this.authType) {
			case 0:
				// Basic credentials are "user:password" encoded by TextCodec3.X and prefixed with
				// "Basic ".
				this.AuthorizationHeader = "Basic " + TextCodec3.X(1, MessageBuilder.Format<string, string, string>(this.userName, ":", this.password, 232, '\u0089'));
				break;
			}
		}

		public override object Clone() {
			// A shallow copy; strings are immutable, so the copy shares no state that can change
			// under the original.
			object clone = MemberwiseClone();
			return clone;
		}

		internal sealed class ProxyHolder {
			internal bool IsSet;

			internal ProxyHolder() {
			}
		}
	}
}
