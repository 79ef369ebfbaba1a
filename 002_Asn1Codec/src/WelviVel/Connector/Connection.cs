/*
 * Holds HTTP connection settings (URL, port, user, password, encryption, default-credential use
 * and two integer scheme codes) and derives an Authorization header value from them. The user and
 * password setters rebuild that value, while changing the authentication scheme clears it and
 * setting it directly overrides it. Static helpers read the current user's Internet Settings
 * registry entries for the proxy switch, the proxy server and the bypass list.
 */
using System;

namespace WelviVel.Connector
{
   internal sealed class Connection : ConnectionBase {
   	public const int CRED_PASS = 0;
   	public const int CRED_EXT = 1;
   	public const int CRED_NEGOTIATE = 2;
   	public const int CRED_NONE = 3;
   	public const int CRED_NTLM = 4;
   	public const int CRED_SPNEGO = 5;
   	public const int CRED_AUTO = 6;

   	public const string HTTP_AUTH_SCHEME_BASIC = "Basic";
   	public const string HTTP_AUTH_SCHEME_DIGEST = "Digest";
   	public const string HTTP_AUTH_SCHEME_PROPRIETARY = "Proprietary";
   	public const string HTTP_AUTH_SCHEME_NONE = "None";
   	public const string HTTP_AUTH_SCHEME_NTLM = "NTLM";
   	public const string HTTP_AUTH_SCHEME_NEGOTIATE = "Negotiate";
   	public const string HTTP_AUTH_SCHEME_AUTO = "Automatic";

   	public string AuthorizationValue;

   	private int _credentialScheme;
   	private string _httpUser;
   	private int _authScheme;
   	private HttpOptions _options;

   	public Connection(){
   		_options = new HttpOptions();
   		AuthorizationValue = "";

   		_options.Password = "";

   		_options.Port = 80;
   		URL = "";

   		_credentialScheme = CRED_PASS;
   		_httpUser = "";

   		_authScheme = CRED_PASS;
   		_options.Encrypt = false;
   		_options.UseDefaultCredentials = true;

   	}

   	public Connection(string inputURL, int inputPort) : this(inputURL, inputPort, "", "", CRED_PASS, false) {}

   	public Connection(string inputURL, int inputPort, string credsUserNameOrSubscriptionKey, string credsPasswordOrSubscriptionPassword) : this(inputURL, inputPort, credsUserNameOrSubscriptionKey, credsPasswordOrSubscriptionPassword, CRED_PASS, false) {}

   	public Connection(string inputURL, int inputPort, string credsUserName, string credsPassword, int authScheme, bool inputEncrypt) {
   		_options = new HttpOptions();
   		AuthorizationValue = "";

   		_options.Password = "";

   		_options.Port = 80;
   		URL = "";

   		_credentialScheme = CRED_PASS;
   		_httpUser = "";

   		_authScheme = CRED_PASS;
   		_options.Encrypt = false;
   		_options.UseDefaultCredentials = true;

   		// The user is set after the password, so the Basic value is built once both are known. It
   		// uses the default CRED_PASS for _authScheme, because authScheme here sets only the
   		// credential scheme.
   		setURL(inputURL);
   		setHTTPPassword(credsPassword);
   		setHTTPPort(inputPort);
   		setCredentialScheme(authScheme);
   		setHTTPUser(credsUserName);
   		setEncrypt(inputEncrypt);

   	}

   	public string getAuthenticationSchemeName() {
   		return AuthenticationSchemeValueToString(_authScheme);
   	}

   	public int getAuthenticationScheme() {
   		return _authScheme;
   	}

   	public string getAuthorizationValue() {
   		return AuthorizationValue;
   	}

   	public string getHTTPPassword() {
   		return _options.Password;
   	}

   	public int getHTTPPort() {
   		return _options.Port;
   	}

   	public string getURL() {
   		return URL;
   	}

   	public int getCredentialScheme() {
   		return _credentialScheme;
   	}

   	/// <summary>
   	/// With noneIfUnset, the default CRED_PASS is reported as CRED_NONE; any other code is returned
   	/// as stored.
   	/// </summary>
   	public int getCredentialScheme(bool noneIfUnset) {
   		if (_credentialScheme == CRED_PASS && noneIfUnset) {
   			return CRED_NONE;
   		}
   		return _credentialScheme;
   	}

   	public string getHTTPUser() {
   		return _httpUser;
   	}

   	public bool getEncrypt() {
   		return _options.Encrypt;
   	}

   	/// <summary>
   	/// Any change of scheme discards the Authorization value, and CRED_NONE also clears the user
   	/// and password; nothing is rebuilt here, only on the next setHTTPUser or setHTTPPassword.
   	/// </summary>
   	public void setAuthenticationScheme(int inputScheme) {
   		if (_authScheme != inputScheme) {
   			AuthorizationValue = "";
   			if (inputScheme == CRED_NONE) {
   				_options.Password = "";
   				_httpUser = "";
   			}
   		}
   		_authScheme = inputScheme;
   	}

   	/// <summary>
   	/// An explicit value switches the scheme to CRED_NEGOTIATE, whose name is "Proprietary".
   	/// </summary>
   	public void setAuthorizationValue(string inputValue) {
   		AuthorizationValue = inputValue == null ? "" : inputValue;
   		_authScheme = CRED_NEGOTIATE;
   	}

   	public void setHTTPPassword(string inputPassword) {
   		_options.Password = StringUtil.Normalize(inputPassword);

   		updateAuthorizationValue();
   	}

   	public void setHTTPPort(int inputPort) {
   		_options.Port = inputPort;
   	}

   	public void setURL(string inputURL) {
   		URL = inputURL != null ? inputURL : "";
   	}

   	public void setCredentialScheme(int inputScheme) {
   		_credentialScheme = inputScheme;
   	}

   	public void setHTTPUser(string inputUser) {
   		_httpUser = StringUtil.Normalize(inputUser);

   		updateAuthorizationValue();
   	}

   	public void setUseDefaultCredentials(bool useDefaultCredentials) {
   		_options.UseDefaultCredentials = useDefaultCredentials;
   	}

   	public bool getUseDefaultCredentials() {
   		return _options.UseDefaultCredentials;
   	}

   	public void setEncrypt(bool inputEncrypt) {
   		_options.Encrypt = inputEncrypt;
   	}

   	public static string AuthenticationSchemeValueToString(int authSchemeVal) {
   		switch (authSchemeVal) {
   			case CRED_PASS:
   				return HTTP_AUTH_SCHEME_BASIC;
   			case CRED_EXT:
   				return HTTP_AUTH_SCHEME_DIGEST;
   			case CRED_NEGOTIATE:
   				return HTTP_AUTH_SCHEME_PROPRIETARY;
   			case CRED_NONE:
   				return HTTP_AUTH_SCHEME_NONE;
   			case CRED_NTLM:
   				return HTTP_AUTH_SCHEME_NTLM;
   			case CRED_SPNEGO:
   				return HTTP_AUTH_SCHEME_NEGOTIATE;
   			case CRED_AUTO:
   				return HTTP_AUTH_SCHEME_AUTO;
   			default:
   				return "";
   		}
   	}

   	/// <summary>
   	/// A value of "1" means enabled; a missing key or value reads as empty and gives false. Errors
   	/// are rethrown as ConnectionException with code 0 only when throwOnError is set.
   	/// </summary>
   	public static bool GetHTTPProxyEnable(bool throwOnError) {
   		try {
   			return Capabilities.OSHelper.GetCurrentUserValue
   			("Software\\Microsoft\\Windows\\CurrentVersion\\Internet Settings", "ProxyEnable")
   			.Equals("1");
   		} catch (Exception e) {
   			if (throwOnError) {
   				throw new ConnectionException(0, ConnectionException.GetMessage(e));
   			}
   		}
   		return false;
   	}

   	public static string GetHTTPProxyServer(bool throwOnError) {
   		try {
   			return Capabilities.OSHelper.GetCurrentUserValue
   			("Software\\Microsoft\\Windows\\CurrentVersion\\Internet Settings", "ProxyServer");
   		} catch (Exception e) {
   			if (throwOnError) {
   				throw new ConnectionException(0, ConnectionException.GetMessage(e));
   			}
   		}
   		return "";
   	}

   	/// <summary>
   	/// Feeds the ProxyOverride list to IsInBypassList; any failure counts as not bypassed.
   	/// </summary>
   	public static bool IsHTTPProxyBypassed(string host, int port, string scheme) {
   		try {
   			return IsInBypassList(Capabilities.OSHelper.GetCurrentUserValue
   			("Software\\Microsoft\\Windows\\CurrentVersion\\Internet Settings", "ProxyOverride"),
   			host, port, scheme);
   		} catch (Exception) {
   			return false;
   		}

   	}

   	/// <summary>
   	/// Entries are split on ';', trimmed and lowercased, then tested for scheme, then port, then
   	/// host, and the first match returns true. Any exception, such as a substring running past the
   	/// end of the host, returns false.
   	/// </summary>
   	public static bool IsInBypassList(string bypassList, string host, int port, string scheme) {
   		try {
   			if (bypassList == null || bypassList.Trim().Length == 0) {
   				return false;
   			}
   			string[] bypassVals = bypassList.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
   			for (int i = 0; i < bypassVals.Length; i++) {
   				bypassVals[i] = bypassVals[i].Trim().ToLower();
   			}
   			if (bypassVals.Length == 0) {
   				return false;
   			}

   			if (scheme != null && scheme.Trim().Length > 0) {
   				scheme = scheme.Trim().ToLower();
   				if (!scheme.EndsWith("://")) {
   					scheme = scheme + "://";
   				}
   				for (int i = 0; i < bypassVals.Length; i++) {
   					if (bypassVals[i].Equals(scheme)) {
   						return true;
   					}
   				}
   			}
   			// Port 8080 matches only an entry that is exactly "8080"; zero or negative ports skip
   			// this test.
   			if (port > 0) {
   				for (int i = 0; i < bypassVals.Length; i++) {
   					if (bypassVals[i].Equals(port + "")) {
   						return true;
   					}
   				}
   			}
   			if (host != null && host.Trim().Length > 0) {
   				host = host.Trim().ToLower();
   				for (int i = 0; i < bypassVals.Length; i++) {
   					if (bypassVals[i].ToLower().Equals(host)) {
   						return true;
   					}
   					// Entries without a leading '*' match only through the exact comparison above.
   					// Starred entries are walked by the loop below, which alternates between
   					// skipping a wildcard and comparing literal text.
   					if (bypassVals[i].StartsWith("*")) {
   						bool foundMatch = false;
   						string hostVal = host;
   						string pattern = bypassVals[i];
   						while (hostVal.Length > 0 && pattern.Length > 0) {
   							// A pattern of only '*' accepts whatever is left of the host.
   							if (pattern.Trim('*').Length == 0) {
   								foundMatch = true;
   								break;
   							}
   							if (pattern[0] == '*') {
   								while (pattern.Length > 0 && pattern[0] == '*') { //trim out any multiple *
   									pattern = pattern.Substring(1);
   								}
   								if (pattern.Length == 0) {
   									foundMatch = true;
   									break;
   								}
   								int starIndex = pattern.IndexOf("*");
   								string part = starIndex < 0 ? pattern : pattern.Substring(0, starIndex);
   								// Jumps to the first occurrence of the next literal run. For
   								// example, "*.local" against host "srv.local" reduces the pattern
   								// to ".local", finds it at index 3 and leaves hostVal as ".local",
   								// which the next pass matches exactly.
   								int index = hostVal.IndexOf(part);
   								if (index < 0) {
   									break;
   								}
   								hostVal = hostVal.Substring(index);
   							} else {
   								int starIndex = pattern.IndexOf("*");
   								if (starIndex < 0) {
   									foundMatch = pattern.Equals(hostVal);
   									break;
   								}
   								// The literal text before the next '*' must match the host exactly
   								// before both sides advance to that star.
   								if (!hostVal.Substring(0, starIndex).Equals(pattern.Substring(0, starIndex))) {
   									break;
   								}
   								hostVal = hostVal.Substring(starIndex);
   								pattern = pattern.Substring(starIndex);
   							}
   						}
   						if (foundMatch == true) {
   							return true;
   						}
   					}
   				}
   			}
   		} catch (Exception) {
   			return false;
   		}
   		return false;
   	}

   	private void updateAuthorizationValue() {
   		// Without both a user and a password no header can be formed.
   		if (_httpUser.Length == 0 || _options.Password.Length == 0) {
   			AuthorizationValue = "";
   			return;
   		}
   		// Only CRED_PASS produces a value, "Basic " followed by the encoded user:password. Other
   		// schemes leave the previous value untouched.
   		switch (_authScheme) {
   			case CRED_PASS:
   				AuthorizationValue = "Basic " + StringUtil.Base64Encode(1, _httpUser + ":" + _options.Password);
   				break;
   		}
   	}

   	/// <summary>
   	/// MemberwiseClone is shallow, so the clone shares the HttpOptions instance, and a port,
   	/// password or encryption change on one shows on the other.
   	/// </summary>
   	public override object Clone() {
   		return MemberwiseClone();
   	}
   }
}
