/*
 * Keeps the settings of one OAuth 1.0 or 2.0 client session and runs its token requests over
 * HttpRequest2. Setters fill plain fields and a shared state object. Each request method adds
 * default parameters to one shared parameter list, but only those not already present, and then
 * sends through SendRequest. ParseResponse then replaces that list with the name/value pairs from
 * the response and copies any token and token secret back into the session. OAuth 1.0 requests
 * carry a signed header from BuildOAuthHeader, which signs the text from BuildSignatureBaseString.
 * Request parameters build up across calls until a response clears the list or ClearParameters is
 * called.
 */
using System;
using System.Collections;
using System.Security.Cryptography;
using System.Text;
using MelmeTro;

namespace Asn1Codec
{
	public class OAuthSession
	{
		/// <summary>
		/// When context is null no item is created, so SetAttribute and the log setters do nothing,
		/// and the log getters fall into their catch blocks and return null or false. The defaults
		/// are set here and then again in Reset.
		/// </summary>
		public OAuthSession(MIRORELContext context)
		{
			this.state = new XCh.SessionState2();
			this.parameters = new ObjectStack2();
			this.state.P = 0;
			this.state.C = 1;
			this.state.S = false;
			this.parameterLocation = 0;
			this.grantType = 0;
			this.state.V = 0;
			this.jsonWriter = new JsonDocumentWriter();
			this.xmlReader = new ConnectionOptions6();
			if (context != null)
			{
				this.item = context.CreateItem();
				StringUtil.Wd(context.GetInputItem(), this.item, false);
			}
			// Reset gives the credential, token and redirect fields empty strings, so their
			// getters return "" rather than null before they are set. Realm, scope, assertion and
			// the RSA fields are not touched.
			this.Reset();
		}

		public void SetAttribute(string name, string value)
		{
			if (this.item != null)
			{
				this.item.SetAttr(name, value);
			}
		}

		public string GetClientId()
		{
			return this.clientId;
		}

		public void SetClientId(string value)
		{
			this.clientId = value;
		}

		public string GetClientSecret()
		{
			return this.clientSecret;
		}

		public void SetClientSecret(string value)
		{
			this.clientSecret = value;
		}

		public ObjectStack2 GetParameters()
		{
			return this.parameters;
		}

		public int GetParameterCount()
		{
			return this.parameters.GetCount();
		}

		/// <summary>
		/// Entries are cast to OAuthParameter, so the index must address an entry of the shared
		/// list, which after a request holds the parsed response pairs.
		/// </summary>
		public string GetParameterName(int index)
		{
			return ((OAuthParameter)this.parameters.ReadAt(index)).F();
		}

		public string GetParameterValue(int index)
		{
			return ((OAuthParameter)this.parameters.ReadAt(index)).d();
		}

		public int GetSignatureMethodIndex()
		{
			return this.state.P;
		}

		public string GetLastResponse()
		{
			return this.lastResponse;
		}

		public string GetSignatureMethodName()
		{
			string name;
			// Index 0 is HMAC-SHA1, 1 is RSA-SHA1 and 2 is PLAINTEXT. Any other index stored
			// through SetSignatureMethodIndex throws here, and also in BuildOAuthHeader, which
			// calls this method.
			switch (this.state.P)
			{
			case 0:
				name = "HMAC-SHA1";
				break;
			case 1:
				name = "RSA-SHA1";
				break;
			case 2:
				name = "PLAINTEXT";
				break;
			default:
				throw new LocalizedException(ErrorFactory.M("Unknown signature method.", new object[0]));
			}
			return name;
		}

		/// <summary>
		/// The name is normalized before it is compared. Null, or any name that matches none of the
		/// three methods, throws and leaves the current index unchanged.
		/// </summary>
		public void SetSignatureMethodFromName(string name)
		{
			if (name != null)
			{
				name = MelmeTro.unauth_rst.NormalizeName<string>(name, 616, 574);
				if (MelmeTro.unauth_rst.StringsEqual<string, string>(name, "HMAC-SHA1", 12, 113))
				{
					this.state.P = 0;
					return;
				}
				if (MelmeTro.unauth_rst.StringsEqual<string, string>(name, "RSA-SHA1", 377, 260))
				{
					this.state.P = 1;
					return;
				}
				if (MelmeTro.unauth_rst.StringsEqual<string, string>(name, "PLAINTEXT", 555, 598))
				{
					this.state.P = 2;
					return;
				}
			}
			throw new LocalizedException(ErrorFactory.M("Unknown signature method.", new object[0]));
		}

		/// <summary>
		/// No range check is made here. An out-of-range index is only caught later, by
		/// GetSignatureMethodName.
		/// </summary>
		public void SetSignatureMethodIndex(int index)
		{
			this.state.P = index;
		}

		public byte[] GetRsaKey()
		{
			return this.rsaKey;
		}

		public void SetRsaKey(byte[] value)
		{
			this.rsaKey = value;
		}

		public string GetRealm()
		{
			return this.state.u;
		}

		public void SetRealm(string value)
		{
			this.state.u = value;
		}

		public string GetPrivateKeyPem()
		{
			return this.privateKeyPem;
		}

		public void SetPrivateKeyPem(string value)
		{
			this.privateKeyPem = value;
		}

		public string GetSigningSubject()
		{
			return this.signingSubject;
		}

		public void SetSigningSubject(string value)
		{
			this.signingSubject = value;
		}

		public string GetTokenHint()
		{
			return this.tokenHint;
		}

		public void SetTokenHint(string value)
		{
			this.tokenHint = value;
		}

		public string GetToken()
		{
			return this.state.y;
		}

		public void SetToken(string value)
		{
			this.state.y = value;
		}

		public string GetTokenSecret()
		{
			return this.tokenSecret;
		}

		public void SetTokenSecret(string value)
		{
			this.tokenSecret = value;
		}

		public string GetOAuthVersion()
		{
			// Any stored version other than 1 reports "2.0".
			return (this.state.C == 1) ? "1.0" : "2.0";
		}

		public void SetOAuthVersionFromString(string version)
		{
			// Any text that HasPrefix says starts with "1" selects version 1, and anything else
			// selects 2. For example, "1.0a" gives 1 and "2.0" gives 2.
			this.state.C = (MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(version, "1", 283, 307) ? 1 : 2);
		}

		public bool GetUseJwtBearer()
		{
			return this.state.S;
		}

		public void SetUseJwtBearer(bool value)
		{
			this.state.S = value;
		}

		public string GetAssertion()
		{
			return this.state.i;
		}

		public void SetAssertion(string value)
		{
			this.state.i = value;
		}

		public void SetRedirectUri(string value)
		{
			this.redirectUri = value;
		}

		public string GetRedirectUri()
		{
			return this.redirectUri;
		}

		/// <summary>
		/// After GetPathPart, code maps to 0, password to 1, implicit to 2, client to 3, refresh to
		/// 4 and web_server to 5. A name that matches none of these leaves the grant type as it
		/// was. The web_server test uses plain Equals.
		/// </summary>
		public void SetGrantTypeFromName(string name)
		{
			name = MelmeTro.includes.infoModal_rst.GetPathPart<string>(name, 482, 469);
			if (MelmeTro.unauth_rst.StringsEqual<string, string>(name, "code", 501, 392))
			{
				this.grantType = 0;
			}
			else if (MelmeTro.unauth_rst.StringsEqual<string, string>(name, "implicit", 714, 695))
			{
				this.grantType = 2;
			}
			else if (MelmeTro.unauth_rst.StringsEqual<string, string>(name, "password", 668, 737))
			{
				this.grantType = 1;
			}
			else if (MelmeTro.unauth_rst.StringsEqual<string, string>(name, "client", 281, 356))
			{
				this.grantType = 3;
			}
			else if (MelmeTro.unauth_rst.StringsEqual<string, string>(name, "refresh", 763, 646))
			{
				this.grantType = 4;
			}
			else if (name.Equals("web_server"))
			{
				this.grantType = 5;
			}
		}

		public string GetGrantTypeName()
		{
			string name;
			switch (this.grantType)
			{
			case 0:
				name = "Code";
				break;
			case 1:
				name = "Password";
				break;
			case 2:
				name = "Implicit";
				break;
			case 3:
				name = "Client";
				break;
			case 4:
				name = "Refresh";
				break;
			default:
				name = "Unknown";
				break;
			}
			return name;
		}

		/// <summary>
		/// Only bearer (0) and mac (1) are recognized. Any other name leaves the token type
		/// unchanged.
		/// </summary>
		public void SetTokenTypeFromName(string name)
		{
			name = MelmeTro.includes.infoModal_rst.GetPathPart<string>(name, 47, 24);
			if (MelmeTro.unauth_rst.StringsEqual<string, string>(name, "bearer", 322, 319))
			{
				this.state.V = 0;
			}
			else if (MelmeTro.unauth_rst.StringsEqual<string, string>(name, "mac", 514, 639))
			{
				this.state.V = 1;
			}
		}

		public string GetTokenTypeName()
		{
			string name;
			switch (this.state.V)
			{
			case 0:
				name = "Bearer";
				break;
			case 1:
				name = "MAC";
				break;
			default:
				name = "Unknown";
				break;
			}
			return name;
		}

		public string GetParameterLocationName()
		{
			return (this.parameterLocation == 0) ? "Header" : "URL";
		}

		public void SetParameterLocationFromName(string name)
		{
			if (name != null)
			{
				// Only "url" after GetPathPart selects location 1 (URL). Any other non-null name
				// selects 0 (header), and null leaves the setting alone.
				this.parameterLocation = (MelmeTro.unauth_rst.StringsEqual<string, string>(MelmeTro.includes.infoModal_rst.GetPathPart<string>(name, 262, 305), "url", 808, 853) ? 1 : 0);
			}
		}

		public string GetScope()
		{
			return this.state.G;
		}

		public void SetScope(string value)
		{
			this.state.G = value;
		}

		/// <summary>
		/// An exception from the item, including the case where no item exists, gives null. A
		/// non-string attribute also gives null through the as-cast.
		/// </summary>
		public string GetLogFile()
		{
			object result;
			try
			{
				result = this.item.GetAttr("logfile");
			}
			catch (Exception)
			{
				result = null;
			}
			return result as string;
		}

		public void SetLogFile(string value)
		{
			if (this.item != null)
			{
				try
				{
					this.item.SetAttr("logfile", value);
				}
				catch (Exception)
				{
				}
			}
		}

		public string GetVerbosity()
		{
			object result;
			try
			{
				result = this.item.GetAttr("verbosity");
			}
			catch (Exception)
			{
				result = null;
			}
			return result as string;
		}

		public void SetVerbosity(string value)
		{
			if (this.item != null)
			{
				try
				{
					this.item.SetAttr("verbosity", value);
				}
				catch (Exception)
				{
				}
			}
		}

		/// <summary>
		/// The stored text is read through StringUtil.rg with false as the fallback, and any
		/// exception also gives false.
		/// </summary>
		public bool GetHideRequestFromLog()
		{
			try
			{
				return StringUtil.rg(this.item.GetAttr("hiderequestfromlogfile"), false);
			}
			catch (Exception)
			{
				return false;
			}
		}

		public void SetHideRequestFromLog(bool value)
		{
			if (this.item != null)
			{
				try
				{
					// The flag is stored as the text "true" or "false", which is the form the
					// getter reads back.
					this.item.SetAttr("hiderequestfromlogfile", value ? "true" : "false");
				}
				catch (Exception)
				{
				}
			}
		}

		public long GetUnixTimestamp()
		{
			// This is the time between the clock value and 1970-01-01, in seconds. The long cast
			// drops the fractional part.
			return (long)PgpKeyRing.GetElapsedSpan(SystemClock.i('Π', 950), new DateTime(1970, 1, 1), 915, 911).TotalSeconds;
		}

		/// <summary>
		/// Public entry to the same text that the HMAC path signs, for checking a signature by
		/// hand.
		/// </summary>
		public string GetSignatureBaseString(string method, string url)
		{
			return this.BuildSignatureBaseString(method, url);
		}

		private void Reset()
		{
			this.redirectUri = "";
			this.clientId = "";
			this.clientSecret = "";
			// The parameter list is emptied, so any SetParameter values and leftover response
			// pairs are dropped.
			TableInfoCollection.ClearList<ArrayList>(this.parameters, 365, 330);
			this.state.P = 0;
			this.state.y = "";
			this.tokenSecret = "";
			this.state.C = 1;
			this.parameterLocation = 0;
			this.grantType = 0;
			this.state.V = 0;
		}

		/// <summary>
		/// This is a linear scan that returns the index of the first entry whose x() equals
		/// isOAuthParameter and whose name matches after the GetPathPart transform, or -1 if there
		/// is none.
		/// </summary>
		private int FindParameter(string name, bool isOAuthParameter)
		{
			name = MelmeTro.includes.infoModal_rst.GetPathPart<string>(name, 860, 875);
			for (int i = 0; i < this.parameters.GetCount(); i++)
			{
				OAuthParameter parameter = (OAuthParameter)this.parameters.ReadAt(i);
				if (parameter.x() == isOAuthParameter && MelmeTro.unauth_rst.StringsEqual<string, string>(parameter.F(), name, 34, 95))
				{
					return i;
				}
			}
			return -1;
		}

		private void AddParameterIfMissing(string name, string value)
		{
			// An existing entry is never overwritten, so a value set earlier through SetParameter
			// wins over these defaults. A value failing the StringUtil.aR test, the same test that
			// rejects a missing client Id or URL, adds nothing.
			bool skip = this.FindParameter(name, true) >= 0 || StringUtil.aR(value);
			if (!skip)
			{
				EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(this.parameters, new OAuthParameter(name, value), 618, 'ɼ');
			}
		}

		/// <summary>
		/// Names or values failing the StringUtil.aR test give "". For name a: value v gives a=v;
		/// value b=c gives a="b=c"; and value x"y gives a="x\"y", because a backslash or quote
		/// forces escaping, and a semicolon, equals sign or escape forces quoting.
		/// </summary>
		private string FormatNameValuePair(string name, string value)
		{
			string text;
			if (StringUtil.aR(name) || StringUtil.aR(value))
			{
				text = "";
			}
			else
			{
				bool escape = ResponseState.FindCharIndex<string>(value, '\\', '̯', '̓') >= 0 || ResponseState.FindCharIndex<string>(value, '"', '̩', '̕') >= 0;
				bool quote = escape || ResponseState.FindCharIndex<string>(value, ';', '~', 'B') >= 0 || ResponseState.FindCharIndex<string>(value, '=', 'ʑ', 'ʭ') >= 0;
				if (escape)
				{
					TextBuilder builder = new TextBuilder();
					for (int i = 0; i < ValueHelper.MeasureStringLength<string>(value, 876, 889); i++)
					{
						if (ColumnVisitor.ReadCharAt<string>(value, i, 'ʚ', '˵') == '\\' || ColumnVisitor.ReadCharAt<string>(value, i, 'Ŭ', 'ă') == '"')
						{
							builder.Append('\\');
						}
						builder.Append(ColumnVisitor.ReadCharAt<string>(value, i, 'ǣ', 'ƌ'));
					}
					value = ValueHelper2.ConvertToString<object>(builder, 'Ƌ', 424);
				}
				text = string.Concat(new string[]
				{
					name,
					"=",
					quote ? "\"" : "",
					value,
					quote ? "\";" : ";"
				});
			}
			return text;
		}

		/// <summary>
		/// This is a bubble sort over whole "name=value" strings, ordered by RowCursor.O. Each
		/// inner pass moves the smallest remaining item down to position i. For example, [b=1, a=2]
		/// becomes [a=2, b=1]. It takes n squared comparisons.
		/// </summary>
		private void SortParameters(ObjectStack2 list)
		{
			int count = list.GetCount();
			for (int i = 0; i < count; i++)
			{
				for (int j = count - 1; j > i; j--)
				{
					string previous = (string)list.ReadAt(j - 1);
					string current = (string)list.ReadAt(j);
					if (RowCursor.O<string, string>(previous, current, 929, 902) > 0)
					{
						list.PlaceItem(current, j - 1);
						list.PlaceItem(previous, j);
					}
				}
			}
		}

		/// <summary>
		/// The parts are appended without clearing the list first, so callers that reuse a list
		/// clear it themselves. A null split result adds nothing.
		/// </summary>
		private void SplitInto(string text, string separator, ObjectStack2 list)
		{
			string[] parts = StringUtil.FA(text, separator);
			if (parts != null)
			{
				for (int i = 0; i < parts.Length; i++)
				{
					EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(list, parts[i], 695, 'ʡ');
				}
			}
		}

		private string BuildSignatureBaseString(string method, string url)
		{
			TextBuilder builder = new TextBuilder();
			builder.Append(MelmeTro.unauth_rst.NormalizeName<string>(method, 683, 765));
			builder.Append('&');
			int index = StringIndexer.N<string, string>(url, "://", 342, 294);
			if (index < 0)
			{
				url = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("http://", url, 337, 'Ũ');
				index = 4;
			}
			index += 3;
			string scheme = MelmeTro.includes.infoModal_rst.GetPathPart<string>(ByteConverter.Substring(url, 0, index), 23, 32);
			// Only http and https schemes are accepted, and anything else throws "Invalid URL.".
			if (!MelmeTro.unauth_rst.StringsEqual<string, string>(scheme, "http://", 582, 571) && !MelmeTro.unauth_rst.StringsEqual<string, string>(scheme, "https://", 643, 766))
			{
				throw ErrorFactory.K("OAuthException", "Invalid URL.", new object[0]);
			}
			builder.Append(CXl.e(scheme));
			url = ByteConverter.SubstringFrom(url, index);
			// The host ends at the first '/', or at the first '?' if there is no slash, or else at
			// the end of the URL. An empty host throws.
			index = ResponseState.FindCharIndex<string>(url, '/', 'Ǩ', 'ǔ');
			if (index < 0)
			{
				index = ResponseState.FindCharIndex<string>(url, '?', '\u001B', '\'');
			}
			if (index < 0)
			{
				index = ValueHelper.MeasureStringLength<string>(url, 7, 18);
			}
			string host = MelmeTro.includes.infoModal_rst.GetPathPart<string>(ByteConverter.Substring(url, 0, index), 397, 442);
			if (ValueHelper.MeasureStringLength<string>(host, 1012, 993) <= 0)
			{
				throw ErrorFactory.K("OAuthException", "Invalid URL.", new object[0]);
			}
			// What remains is the path plus any query, or "" when the host ran to the end.
			url = ((index < ValueHelper.MeasureStringLength<string>(url, 58, 47)) ? ByteConverter.SubstringFrom(url, index) : "");
			index = ResponseState.FindCharIndex<string>(host, ':', 'ǂ', 'Ǿ');
			if (index > 0)
			{
				bool defaultPort = (MelmeTro.unauth_rst.StringsEqual<string, string>(scheme, "http://", 663, 746) && MelmeTro.unauth_rst.StringsEqual<string, string>(ByteConverter.SubstringFrom(host, index + 1), "80", 163, 222)) || (MelmeTro.unauth_rst.StringsEqual<string, string>(scheme, "https://", 311, 330) && MelmeTro.unauth_rst.StringsEqual<string, string>(ByteConverter.SubstringFrom(host, index + 1), "443", 834, 831));
				if (defaultPort)
				{
					host = ByteConverter.Substring(host, 0, index);
				}
			}
			builder.Append(CXl.e(host));
			string query = "";
			// The path is appended after the host, and the query after '?' is kept aside to join
			// the parameters rather than being added to the path.
			if (ValueHelper.MeasureStringLength<string>(url, 124, 105) > 0)
			{
				index = ResponseState.FindCharIndex<string>(url, '?', 'Τ', 'Θ');
				if (index < 0)
				{
					builder.Append(CXl.e(url));
				}
				else
				{
					builder.Append(CXl.e(ByteConverter.Substring(url, 0, index)));
					query = ByteConverter.SubstringFrom(url, index + 1);
				}
			}
			builder.Append('&');
			ObjectStack2 pairs = new ObjectStack2();
			// Each pair is written with both name and value passed through CXl.e. Realm is
			// skipped, so a realm set as a parameter is not signed.
			for (int i = 0; i < this.parameters.GetCount(); i++)
			{
				OAuthParameter parameter = (OAuthParameter)this.parameters.ReadAt(i);
				if (parameter.x() && !MelmeTro.unauth_rst.StringsEqual<string, string>(parameter.F(), "realm", 286, 355))
				{
					EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(pairs, MessageFormatter.y<string, string, string>(CXl.e(parameter.F()), "=", CXl.e(parameter.d()), 'Ρ', 909), 547, 'ȵ');
				}
			}
			// The request body joins the query pairs only when both body and content type are set
			// and the content type is form-urlencoded after GetPathPart. This is how form fields
			// sent by RequestAccessToken become part of the signature.
			if (!StringUtil.aR(this.state.h) && !StringUtil.aR(this.contentType))
			{
				if (MelmeTro.unauth_rst.StringsEqual<string, string>(MelmeTro.includes.infoModal_rst.GetPathPart<string>(this.contentType, 1021, 970), "application/x-www-form-urlencoded", 220, 161))
				{
					if (ValueHelper.MeasureStringLength<string>(query, 592, 581) > 0)
					{
						query = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(query, "&", 428, 'ƕ');
					}
					query = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(query, this.state.h, 649, 'ʰ');
				}
			}
			// Query and body pairs are split on '&' and then '=', and are added as they stand,
			// without CXl.e. A part with no '=' such as "a" becomes "a=".
			if (ValueHelper.MeasureStringLength<string>(query, 748, 761) > 0)
			{
				ObjectStack2 queryParts = new ObjectStack2();
				this.SplitInto(query, "&", queryParts);
				ObjectStack2 nameValue = new ObjectStack2();
				for (int j = 0; j < queryParts.GetCount(); j++)
				{
					TableInfoCollection.ClearList<ArrayList>(nameValue, 214, 241);
					this.SplitInto((string)queryParts.ReadAt(j), "=", nameValue);
					if (nameValue.GetCount() >= 1)
					{
						pairs.Add(string.Concat((string)nameValue.ReadAt(0), "=", (nameValue.GetCount() < 2) ? "" : ((string)nameValue.ReadAt(1))));
					}
				}
			}
			// The pairs are sorted, '+' is rewritten as "%20", and they are joined with '&' and
			// passed through CXl.e once more as one block. With no pairs, the result ends at the
			// second '&'.
			if (pairs.GetCount() > 0)
			{
				TextBuilder parameterText = new TextBuilder();
				this.SortParameters(pairs);
				for (int k = 0; k < pairs.GetCount(); k++)
				{
					parameterText.Append(StringUtil.gh((string)pairs.ReadAt(k), "+", "%20"));
					if (k != pairs.GetCount() - 1)
					{
						parameterText.Append('&');
					}
				}
				builder.Append(CXl.e(parameterText.ToString()));
			}
			return builder.ToString();
		}

		private string BuildOAuthHeader(string method, string url, int location)
		{
			// Every default is added only if missing. ParseResponse clears the list after each
			// sent request, so each request gets a fresh timestamp and nonce; otherwise earlier
			// values would be reused.
			this.AddParameterIfMissing("oauth_token", this.state.y);
			this.AddParameterIfMissing("oauth_version", this.GetOAuthVersion());
			this.AddParameterIfMissing("oauth_signature_method", this.GetSignatureMethodName());
			this.AddParameterIfMissing("oauth_consumer_key", this.GetClientId());
			this.AddParameterIfMissing("oauth_timestamp", ColumnVisitor.ConcatToString<object, object>("", this.GetUnixTimestamp(), 318, 370));
			this.AddParameterIfMissing("oauth_nonce", StringUtil.w());
			string secret = this.GetTokenSecret();
			// '+' in the token secret becomes "%2B" before the StringUtil.ac and rO calls. That
			// result follows '&' in both the PLAINTEXT signature and the HMAC key.
			string encodedSecret = StringUtil.rO(StringUtil.ac(ItemCollector2.ReplaceText<string, string, string>(secret, "+", "%2B", 816, 888)), true);
			if (this.state.P == 2)
			{
				// PLAINTEXT uses the client secret, '&' and the processed token secret directly as
				// the signature, with no base string.
				this.AddParameterIfMissing("oauth_signature", MessageFormatter.y<string, string, string>(this.GetClientSecret(), "&", encodedSecret, 'ͱ', 861));
			}
			else
			{
				// The base string is built before oauth_signature is added, so a freshly computed
				// signature is never part of the text it signs.
				byte[] data = StringUtil.cJ(this.BuildSignatureBaseString(method, url));
				if (this.state.P == 0)
				{
					byte[] key = StringUtil.cJ(MessageFormatter.y<string, string, string>(this.GetClientSecret(), "&", encodedSecret, '͚', 886));
					try
					{
						// The HMAC-SHA1 key is the same secret string that PLAINTEXT uses,
						// normalized for SHA1, and the result passes through StringUtil.cS. Any
						// exception, including a failure inside AddParameterIfMissing, is reported
						// as unavailable cryptography.
						this.AddParameterIfMissing("oauth_signature", StringUtil.cS(HmacUtil.ComputeHmac(ThisQuarterRange.CreateHashAlgorithm<string>("SHA1", 'ć', 'Ÿ'), HmacUtil.NormalizeKey(ThisQuarterRange.CreateHashAlgorithm<string>("SHA1", '˨', 'ʗ'), key), data)));
					}
					catch (Exception)
					{
						throw ErrorFactory.K("OAuthException", "Cryptographic packages not available, unable to compute HMAC.", new object[0]);
					}
				}
				else if (this.state.P == 1)
				{
					// The RSA signature bytes are computed into rsaKey unless already set, and the
					// value is cleared once used, so the next request is signed over its own base
					// string.
					if (this.GetRsaKey() == null)
					{
						CryptoFacade signer = new CryptoFacade();
						signer.WritePublicKeyText(this.GetSignatureBaseString(method, url));
						signer.WriteHashType(0);
						signer.SetDefaultOptions();
						signer.WriteCharText(this.GetRealm());
						signer.SetKeyStoreTypeByName(this.GetPrivateKeyPem());
						signer.WriteObjectText(this.GetSigningSubject());
						signer.WriteRawText(StringUtil.rj(this.GetTokenHint(), "*"));
						signer.ResetCipher();
						this.SetRsaKey(signer.ReadHashBytes());
					}
					try
					{
						this.AddParameterIfMissing("oauth_signature", StringUtil.cS(this.GetRsaKey()));
					}
					catch (Exception)
					{
						throw ErrorFactory.K("OAuthException", "Unable to set the oauth signature.", new object[0]);
					}
					finally
					{
						this.SetRsaKey(null);
					}
				}
			}
			TextBuilder header = new TextBuilder();
			string separator = "=\"";
			string terminator = "\",";
			// Location 0 gives OAuth name="value", pairs; location 1 gives name=value& pairs; any
			// other value keeps the quoted form without the "OAuth " prefix. Values pass through
			// CXl.e, names do not.
			if (location == 0)
			{
				header.Append("OAuth ");
			}
			else if (location == 1)
			{
				separator = "=";
				terminator = "&";
			}
			for (int i = 0; i < this.parameters.GetCount(); i++)
			{
				OAuthParameter parameter = (OAuthParameter)this.parameters.ReadAt(i);
				if (parameter.x())
				{
					header.Append(parameter.F());
					header.Append(separator);
					header.Append(CXl.e(parameter.d()));
					header.Append(terminator);
				}
			}
			// The last character is dropped to remove the final ',' or '&'. For example, OAuth
			// a="1", becomes OAuth a="1".
			return ByteConverter.SubstringOfBuilder(header, 0, header.Length - 1);
		}

		/// <summary>
		/// Under OAuth 1.0 every request is signed as a POST. An MIRORELException from sending is held
		/// back so any response body can still be parsed for tokens before the exception is
		/// rethrown.
		/// </summary>
		private void SendRequest(string url, HttpRequest2 request)
		{
			MIRORELException error = null;
			try
			{
				if (this.state.C == 1)
				{
					// The header is always built in header form (location 0), whatever the
					// parameter location setting is.
					request.SetAuthorization(this.BuildOAuthHeader("POST", url, 0));
				}
				request.x(url);
			}
			catch (MIRORELException ex)
			{
				error = ex;
			}
			// The response is parsed even on success, so the token fields and the parameter list
			// are refreshed by every request.
			this.ParseResponse(error, request.ReadResponse());
		}

		private string Unquote(string value)
		{
			string result;
			// Only text that passes the StringUtil.aR test and both starts and ends with a double
			// quote is trimmed. The substring starts after the opening quote. Other values come
			// back as given.
			bool quoted = !StringUtil.aR(value) && MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(value, "\"", 172, 132) && AuthenticatedAesStream.CheckSuffix<string, string>(value, "\"", 948, 907);
			if (quoted)
			{
				result = ByteConverter.Substring(value, 1, ValueHelper.MeasureStringLength<string>(value, 784, 773) - 1);
			}
			else
			{
				result = value;
			}
			return result;
		}

		private void ParseResponse(MIRORELException error, string response)
		{
			// An error with an empty response is rethrown at once, before the list is cleared, so
			// the request parameters survive.
			if (error != null && StringUtil.aR(response))
			{
				throw error;
			}
			TableInfoCollection.ClearList<ArrayList>(this.parameters, 382, 345);
			response = MelmeTro.help.odata.IfHelpPage.NormalizeValue<string>(response, 370, 'Đ');
			// The response body is checked for a leading '{', which is read as JSON through
			// jsonWriter, or a leading '<', which is read as XML through xmlReader. Any other body
			// is read as form-encoded pairs. Both readers are fields, so they are reset before
			// each document.
			if (MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(response, "{", 866, 842))
			{
				this.jsonWriter.ResetWriter();
				this.jsonWriter.SetAutoClose(true);
				this.jsonWriter.WriteDocument(response);
				this.jsonWriter.SetRootName("/");
				for (int i = 0; i < this.jsonWriter.CountItems(); i++)
				{
					string name = this.Unquote(this.jsonWriter.GetItemName(i));
					string value = this.Unquote(this.jsonWriter.GetItemValue(i));
					// Entries from the response are built with false as the third argument, unlike
					// the two-argument constructor that request parameters use.
					EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(this.parameters, new OAuthParameter(name, value, false), 832, '͖');
				}
			}
			else if (MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(response, "<", 26, 50))
			{
				this.xmlReader.yv();
				this.xmlReader.h(true);
				this.xmlReader.hi(response);
				this.xmlReader.J("/");
				for (int j = 0; j < this.xmlReader.F(); j++)
				{
					string name = this.Unquote(this.xmlReader.Y(j));
					string value = this.Unquote(this.xmlReader.c(j));
					EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(this.parameters, new OAuthParameter(name, value, false), 221, 'Ë');
				}
			}
			else
			{
				response = StringUtil.ac(response);
				ObjectStack2 pairs = new ObjectStack2();
				this.SplitInto(response, "&", pairs);
				ObjectStack2 nameValue = new ObjectStack2();
				for (int k = 0; k < pairs.GetCount(); k++)
				{
					TableInfoCollection.ClearList<ArrayList>(nameValue, 797, 826);
					string pair = (string)pairs.ReadAt(k);
					// A pair counts as name and value only when its first '=' is neither the first
					// nor the last character. For example, "oauth_token=abc" splits into
					// oauth_token and abc, while "x" becomes the name x with an empty value.
					bool hasValue = ResponseState.FindCharIndex<string>(pair, '=', 'ˮ', '˒') > 0 && ResponseState.FindCharIndex<string>(pair, '=', 'ʼ', 'ʀ') < ValueHelper.MeasureStringLength<string>(pair, 1017, 1004) - 1;
					if (hasValue)
					{
						string name = ByteConverter.Substring(pair, 0, ResponseState.FindCharIndex<string>(pair, '=', 'ɒ', 'ɮ'));
						string value = ByteConverter.SubstringFrom(pair, ResponseState.FindCharIndex<string>(pair, '=', 'ϋ', 'Ϸ') + 1);
						EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(nameValue, name, 585, 'ɟ');
						EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(nameValue, value, 752, '˦');
					}
					else if (!StringUtil.aR(pair))
					{
						EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(nameValue, pair, 516, 'Ȓ');
						EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(nameValue, "", 642, 'ʔ');
					}
					else
					{
						EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(nameValue, "", 789, '̃');
						EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(nameValue, "", 135, '\u0091');
					}
					// Every segment adds exactly one entry, even an empty one, which becomes an
					// entry whose name and value are both "".
					EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(this.parameters, new OAuthParameter((string)nameValue.ReadAt(0), (string)nameValue.ReadAt(1), false), 344, 'Ŏ');
				}
			}
			// Of the entries for which x() returns false, oauth_token and access_token set the
			// token and oauth_token_secret sets the token secret. When one name appears more than
			// once, the last one wins.
			for (int l = 0; l < this.parameters.GetCount(); l++)
			{
				OAuthParameter parameter = (OAuthParameter)this.parameters.ReadAt(l);
				if (!parameter.x())
				{
					string name = MelmeTro.includes.infoModal_rst.GetPathPart<string>(parameter.F(), 116, 67);
					if (name.Equals("oauth_token") || name.Equals("access_token"))
					{
						this.SetToken(parameter.d());
					}
					else if (name.Equals("oauth_token_secret"))
					{
						this.SetTokenSecret(parameter.d());
					}
				}
			}
			// A held send error is rethrown only after any tokens in its body have been stored.
			if (error != null)
			{
				throw error;
			}
		}

		/// <summary>
		/// Unlike AddParameterIfMissing, this overwrites a matching entry through B. Calling it
		/// before a request lets the caller override a default such as oauth_nonce or redirect_uri.
		/// </summary>
		public void SetParameter(string name, string value)
		{
			int index = this.FindParameter(name, true);
			if (index >= 0)
			{
				((OAuthParameter)this.parameters.ReadAt(index)).B(value);
			}
			else
			{
				EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(this.parameters, new OAuthParameter(name, value), 455, 'Ǒ');
			}
		}

		/// <summary>
		/// Each hash byte is formatted with "x2", and a leading '0' is added if it comes back one
		/// character long. SHA-256 gives 32 bytes, so a normal result is 64 characters. Any
		/// exception returns "".
		/// </summary>
		public static string ComputeSha256Hex(string text)
		{
			string result;
			try
			{
				SHA256 sha = new SHA256Managed();
				byte[] hash = MelmeTro.AppOps.GetAPIRequestLogs.ComputeHashBytes<HashAlgorithm>(sha, MelmeTro.AppOps.GetAPIRequestLogs.EncodeBytes<string, Encoding>(CryptoHelper2.SelectEncoding('\u009A', 'ã'), text, 1017, 1009), 0, MinFunction.CountBytes<Encoding, string>(CryptoHelper2.SelectEncoding('˼', 'ʅ'), text, 809, 840), 712, 722);
				TextBuilder builder = new TextBuilder();
				for (int i = 0; i < hash.Length; i++)
				{
					string hex = AlgorithmWithParams.ToStringValue<string>(ref hash[i], "x2", 'Ƽ', 416);
					if (ValueHelper.MeasureStringLength<string>(hex, 97, 116) == 1)
					{
						builder.Append('0');
					}
					builder.Append(hex);
				}
				result = builder.ToString();
			}
			catch (Exception)
			{
				result = "";
			}
			return result;
		}

		public void RequestAccessToken(string url, string verifier, string refreshToken, bool useHash, bool useBasicAuth, ObjectHashtable headers, ObjectHashtable options, ObjectHashtable bodyParameters)
		{
			HttpRequest2 request = new HttpRequest2(this.item);
			// Basic authentication also sets the grant type to client (3). This setting stays on
			// the session after the call and makes the finally block clear the authorization.
			if (useBasicAuth)
			{
				request.SetAuthorization(MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("Basic ", StringUtil.aZ(MessageFormatter.y<string, string, string>(this.clientId, ":", this.clientSecret, 'ȉ', 549)), 799, '̦'));
				this.grantType = 3;
			}
			request.SetObserver(new CallbackSink());
			// The body and content type from SetRequestBody and SetContentType are applied first.
			// Under OAuth 2.0 they are followed by a second request.yw call that carries the form
			// built below.
			if (!StringUtil.aR(this.state.h))
			{
				request.yw(this.state.h);
				request.SetCredentials(this.contentType);
			}
			if (headers != null)
			{
				ArrayListEnumerator headerKeys = headers.GetKeyList();
				while (headerKeys.HasNext())
				{
					string key = ValueHelper2.ConvertToString<object>(headerKeys.Next(), 'Ɓ', 418);
					request.g(key, ValueHelper2.ConvertToString<object>(headers.Get(key), '͂', 865));
				}
			}
			if (StringUtil.aR(url))
			{
				throw ErrorFactory.K("OAuthException", "No access token URL specified.", new object[0]);
			}
			// OAuth 1.0 sends no form body here. The verifier goes into the signed header, and the
			// client Id and secret are required because they feed the consumer key and the signing
			// key.
			if (this.state.C == 1)
			{
				if (!StringUtil.aR(verifier))
				{
					this.AddParameterIfMissing("oauth_verifier", verifier);
				}
				if (StringUtil.aR(this.clientId))
				{
					throw ErrorFactory.K("OAuthException", "No client Id specified in ClientId property.", new object[0]);
				}
				if (StringUtil.aR(this.clientSecret))
				{
					throw ErrorFactory.K("OAuthException", "No client secret specified in ClientSecret property.", new object[0]);
				}
			}
			else if (this.state.C == 2)
			{
				TextBuilder body = new TextBuilder();
				// The JWT bearer path skips every grant-type check below. The client Id and secret
				// are included only when SetSendClientCredentials is true.
				if (this.state.S)
				{
					this.AddParameterIfMissing("grant_type", "urn:ietf:params:oauth:grant-type:jwt-bearer");
					this.AddParameterIfMissing("assertion", this.state.i);
					if (this.state.J)
					{
						this.AddParameterIfMissing("client_id", this.clientId);
						this.AddParameterIfMissing("client_secret", this.clientSecret);
					}
				}
				else
				{
					if (this.grantType == 2)
					{
						throw ErrorFactory.K("OAuthException", "Invalid authorization grant type.", new object[0]);
					}
					if (this.grantType == 0 && StringUtil.aR(verifier))
					{
						throw ErrorFactory.K("OAuthException", "No AuthorizationCode specified.", new object[0]);
					}
					this.AddParameterIfMissing("client_id", this.clientId);
					// With useHash, the client secret is not sent. Instead a SHA-256 hex of
					// "secret|verifier" is added, or of "secret|refreshToken" for refresh. For
					// example, secret s and verifier v hash "s|v".
					if (useHash)
					{
						if (this.grantType != 4)
						{
							this.AddParameterIfMissing("hash", OAuthSession.ComputeSha256Hex(MessageFormatter.y<string, string, string>(this.clientSecret, "|", verifier, '˰', 732)));
						}
					}
					else
					{
						this.AddParameterIfMissing("client_secret", this.clientSecret);
					}
					if (this.grantType != 4)
					{
						this.AddParameterIfMissing("code", verifier);
						// A redirect URI that fails the StringUtil.aR test is replaced by
						// urn:ietf:wg:oauth:2.0:oob. BuildAuthorizationUrl uses the same value, so
						// the two requests agree.
						if (StringUtil.aR(this.redirectUri))
						{
							this.AddParameterIfMissing("redirect_uri", "urn:ietf:wg:oauth:2.0:oob");
						}
						else
						{
							this.AddParameterIfMissing("redirect_uri", this.redirectUri);
						}
					}
					else
					{
						if (StringUtil.aR(refreshToken))
						{
							throw ErrorFactory.K("OAuthException", "RefreshToken is required to refresh the access token.", new object[0]);
						}
						this.AddParameterIfMissing("refresh_token", refreshToken);
						if (useHash)
						{
							this.AddParameterIfMissing("hash", OAuthSession.ComputeSha256Hex(MessageFormatter.y<string, string, string>(this.clientSecret, "|", refreshToken, 'ʐ', 700)));
						}
					}
					// The web_server type sends type=web_server instead of grant_type. Implicit
					// was rejected above, so it has no case here.
					switch (this.grantType)
					{
					case 0:
						this.AddParameterIfMissing("grant_type", "authorization_code");
						break;
					case 1:
						this.AddParameterIfMissing("grant_type", "password");
						break;
					case 3:
						this.AddParameterIfMissing("grant_type", "client_credentials");
						break;
					case 4:
						this.AddParameterIfMissing("grant_type", "refresh_token");
						break;
					case 5:
						this.AddParameterIfMissing("type", "web_server");
						break;
					}
				}
				// A bodyParameters entry whose key matches an encoded OAuth parameter name
				// replaces that value without being encoded. Any other entries are appended
				// unencoded, after the OAuth parameters. A null bodyParameters adds nothing.
				TypedStack<string> overridden = new TypedStack<string>();
				for (int i = 0; i < this.parameters.GetCount(); i++)
				{
					OAuthParameter parameter = (OAuthParameter)this.parameters.ReadAt(i);
					if (parameter.x())
					{
						string name = CXl.e(parameter.F());
						body.Append(name);
						body.Append('=');
						string value;
						if (bodyParameters != null && MelmeTro.includes.uiInputBox_rst.HasKey<Hashtable, object>(bodyParameters, name, 166, 153))
						{
							value = (string)bodyParameters.Get(name);
							EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(overridden, name, 294, 'İ');
						}
						else
						{
							value = CXl.e(parameter.d());
						}
						body.Append(value);
						body.Append('&');
					}
				}
				ArrayListEnumerator bodyKeys = bodyParameters == null ? null : bodyParameters.GetKeyList();
				while (bodyKeys != null && bodyKeys.HasNext())
				{
					string key = (string)bodyKeys.Next();
					if (!ResultSetAdapter.ProbeState<ArrayList, object>(overridden, key, 720, 757))
					{
						body.Append(key);
						body.Append('=');
						body.Append(bodyParameters.Get(key));
						body.Append('&');
					}
				}
				// The last '&' is trimmed, and an empty form still sets an empty body with the
				// form content type.
				if (body.Length > 0)
				{
					request.yw(ByteConverter.SubstringOfBuilder(body, 0, body.Length - 1));
				}
				else
				{
					request.yw("");
				}
				request.SetCredentials("application/x-www-form-urlencoded");
			}
			try
			{
				this.SendRequest(url, request);
			}
			finally
			{
				// The response is recorded and the request is finished even when sending throws.
				this.lastResponse = request.ReadResponse();
				if (this.grantType == 3)
				{
					request.SetAuthorization("");
				}
				request.z();
			}
		}

		public string AppendAuthToUrl(string method, string url)
		{
			TextBuilder builder = new TextBuilder();
			// In URL mode a non-empty url is copied first, with '?' or '&' added depending on
			// whether it already has a query.
			if (this.parameterLocation == 1 && !StringUtil.aR(url))
			{
				builder.Append(url);
				builder.Append((ResponseState.FindCharIndex<string>(url, '?', '@', '|') < 0) ? '?' : '&');
			}
			if (this.state.C == 1)
			{
				// Under OAuth 1.0 the signed text covers the whole url including its query. In URL
				// mode it is appended as name=value& pairs.
				builder.Append(this.BuildOAuthHeader(method, url, this.parameterLocation));
			}
			else if (this.state.C == 2)
			{
				if (this.parameterLocation == 1)
				{
					builder.Append("access_token=");
					builder.Append(CXl.e(this.state.y));
				}
				else if (this.parameterLocation == 0)
				{
					// In header mode with a bearer token, the builder is replaced, so the url is
					// not included and the result is "Bearer " followed by the raw token. Under
					// OAuth 2.0 a MAC token in header mode returns "".
					if (this.state.V == 0)
					{
						builder = new TextBuilder();
						builder.Append("Bearer ");
						builder.Append(this.state.y);
					}
				}
			}
			return ValueHelper2.ConvertToString<object>(builder, 'ŏ', 364);
		}

		public void RequestTemporaryToken(string url)
		{
			if (StringUtil.aR(this.clientId))
			{
				throw ErrorFactory.K("OAuthException", "No client Id specified in ClientId property.", new object[0]);
			}
			if (StringUtil.aR(this.clientSecret))
			{
				throw ErrorFactory.K("OAuthException", "No client secret specified in ClientSecret property.", new object[0]);
			}
			if (StringUtil.aR(url))
			{
				throw ErrorFactory.K("OAuthException", "No request token URL specified.", new object[0]);
			}
			// The callback defaults to "oob" when no redirect URI is set. This value is signed,
			// and sent, with the other OAuth 1.0 header parameters.
			if (StringUtil.aR(this.redirectUri))
			{
				this.AddParameterIfMissing("oauth_callback", "oob");
			}
			else
			{
				this.AddParameterIfMissing("oauth_callback", this.redirectUri);
			}
			HttpRequest2 request = new HttpRequest2(this.item);
			request.SetObserver(new CallbackSink());
			try
			{
				this.SendRequest(url, request);
			}
			finally
			{
				this.lastResponse = request.ReadResponse();
				request.z();
			}
		}

		public string BuildAuthorizationUrl(string url, ObjectHashtable queryParameters)
		{
			if (StringUtil.aR(url))
			{
				throw ErrorFactory.K("OAuthException", "No authorization URL specified.", new object[0]);
			}
			TextBuilder builder = new TextBuilder();
			builder.Append(url);
			builder.Append((ResponseState.FindCharIndex<string>(url, '?', '×', 'ë') < 0) ? '?' : '&');
			// queryParameters must not be null, because GetCount is called on it directly. A
			// non-empty map is used instead of the session's own parameters.
			if (queryParameters.GetCount() > 0)
			{
				ArrayListEnumerator keys = queryParameters.GetKeyList();
				while (keys.HasNext())
				{
					object key = keys.Next();
					string value = (string)queryParameters.Get(key);
					// A "token" entry whose value is "fromresponse" is replaced by the current
					// token. Keys are written as given, and values pass through CXl.e.
					if (MelmeTro.MIRORELDataCollection.ValuesEqual<object, object>(key, "token", 541, 610) && MelmeTro.unauth_rst.StringsEqual<string, string>(value, "fromresponse", 528, 621))
					{
						value = this.state.y;
					}
					builder.Append(ColumnVisitor.ConcatToString<object, object>(key, "=", 851, 799));
					builder.Append(CXl.e(value));
					builder.Append('&');
				}
			}
			else if (this.state.C == 1)
			{
				if (StringUtil.aR(this.state.y))
				{
					throw ErrorFactory.K("OAuthException", "No token specified in Token property.", new object[0]);
				}
				builder.Append("oauth_token=");
				builder.Append(CXl.e(this.state.y));
			}
			else if (this.state.C == 2)
			{
				if (StringUtil.aR(this.clientId))
				{
					throw ErrorFactory.K("OAuthException", "No client Id specified in ClientId property.", new object[0]);
				}
				// Only the code, implicit and web_server grant types build an authorization URL.
				// response_type is "code" for code and "token" for the other two.
				if (this.grantType != 0 && this.grantType != 2 && this.grantType != 5)
				{
					throw ErrorFactory.K("OAuthException", "Invalid authorization grant type.", new object[0]);
				}
				// These defaults stay in the shared parameter list. Unless ClearParameters is
				// called, a later RequestAccessToken also sends client_id, response_type and
				// redirect_uri.
				this.AddParameterIfMissing("client_id", this.clientId);
				this.AddParameterIfMissing("response_type", (this.grantType == 0) ? "code" : "token");
				if (StringUtil.aR(this.redirectUri))
				{
					this.AddParameterIfMissing("redirect_uri", "urn:ietf:wg:oauth:2.0:oob");
				}
				else
				{
					this.AddParameterIfMissing("redirect_uri", this.redirectUri);
				}
				for (int i = 0; i < this.parameters.GetCount(); i++)
				{
					OAuthParameter parameter = (OAuthParameter)this.parameters.ReadAt(i);
					if (parameter.x())
					{
						builder.Append(CXl.e(parameter.F()));
						builder.Append('=');
						builder.Append(CXl.e(parameter.d()));
						builder.Append('&');
					}
				}
			}
			// The last '&' is trimmed, and so is the lone '?' or '&' separator when no pairs were
			// added.
			if (AuthenticatedAesStream.CheckSuffix<string, string>(ValueHelper2.ConvertToString<object>(builder, '̜', 831), "&", 329, 374))
			{
				builder.SetLength(builder.Length - 1);
			}
			return builder.ToString();
		}

		public void RequestPasswordToken(string url, string user, string password, string scope, ObjectHashtable extraParameters, bool useBasicAuth)
		{
			HttpRequest2 request = new HttpRequest2(this.item);
			request.SetProxyMode(true);
			TextBuilder body = new TextBuilder();
			// The body has the form grant_type=password&username=…&password=…, with &scope=… added
			// only when scope passes the StringUtil.aR test. Each value goes through
			// StringUtil.aa. The session parameter list and grant type are not used here.
			body.Append(MelmeTro.help.odata.pg_datevalueformatters_rst.ConcatStrings(new string[]
			{
				"grant_type=password&username=",
				StringUtil.aa(user),
				"&password=",
				StringUtil.aa(password),
				StringUtil.aR(scope) ? "" : MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("&scope=", StringUtil.aa(scope), 191, '\u0086')
			}, 278, 267));
			if (useBasicAuth)
			{
				request.SetAuthorization(MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("Basic ", StringUtil.aZ(MessageFormatter.y<string, string, string>(this.clientId, ":", this.clientSecret, 'f', 74)), 23, '.'));
			}
			// extraParameters must not be null. Each entry is appended as &key=value, with the key
			// as given and the value passed through StringUtil.aa.
			ArrayListEnumerator keys = extraParameters.GetKeyList();
			while (keys.HasNext())
			{
				string key = (string)keys.Next();
				body.Append(ParameterHandlerBase.ConcatStrings<string, string, string, string>("&", key, "=", StringUtil.aa((string)extraParameters.Get(key)), 'ő', 376));
			}
			request.yw(ValueHelper2.ConvertToString<object>(body, 'ʣ', 640));
			request.SetCredentials("application/x-www-form-urlencoded");
			try
			{
				// Under OAuth 1.0, SendRequest also adds a signed header. In every case
				// ParseResponse clears the parameter list once a response is parsed.
				this.SendRequest(url, request);
			}
			finally
			{
				this.lastResponse = request.ReadResponse();
				request.z();
			}
		}

		public void ClearParameters()
		{
			// Any exception from clearing is ignored.
			try
			{
				TableInfoCollection.ClearList<ArrayList>(this.parameters, 657, 694);
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// The body is sent by RequestAccessToken, and is also signed under OAuth 1.0 when the
		/// content type is form-urlencoded.
		/// </summary>
		public void SetRequestBody(string value)
		{
			this.state.h = value;
		}

		public void SetContentType(string value)
		{
			this.contentType = value;
		}

		/// <summary>
		/// This is read only on the JWT bearer path of RequestAccessToken.
		/// </summary>
		public void SetSendClientCredentials(bool value)
		{
			this.state.J = value;
		}

		public const int ReservedCode801 = 801;

		public const int ReservedCode802 = 802;

		public const int ReservedCode803 = 803;

		public const int ReservedCode804 = 804;

		public const int ReservedCode805 = 805;

		public const int ReservedCode806 = 806;

		public const int ReservedCode807 = 807;

		public const int ReservedCode808 = 808;

		public const int ReservedCode809 = 809;

		public const int ReservedCode810 = 810;

		public const int ReservedCode811 = 811;

		public const int ReservedCode812 = 812;

		/// <summary>
		/// These are names for the literal values that the methods above compare against: version 1
		/// and 2, signature methods 0 to 2, location 0 and 1, grant types 0 to 5 and token types 0
		/// and 1.
		/// </summary>
		private const int OAuthVersion1 = 1;

		private const int OAuthVersion2 = 2;

		private const int SignatureHmacSha1 = 0;

		private const int SignatureRsaSha1 = 1;

		private const int SignaturePlaintext = 2;

		private const int LocationHeader = 0;

		private const int LocationUrl = 1;

		private const int GrantCode = 0;

		private const int GrantPassword = 1;

		private const int GrantImplicit = 2;

		private const int GrantClient = 3;

		private const int GrantRefresh = 4;

		private const int GrantWebServer = 5;

		private const int TokenBearer = 0;

		private const int TokenMac = 1;

		private const string EmptyText = "";

		private string redirectUri;

		private string clientId;

		private string clientSecret;

		/// <summary>
		/// This list is shared by every request and by ParseResponse. It holds request parameters
		/// before a send and the parsed response pairs after one.
		/// </summary>
		private ObjectStack2 parameters;

		private string tokenSecret;

		private int parameterLocation;

		private int grantType;

		private JsonDocumentWriter jsonWriter;

		private ConnectionOptions6 xmlReader;

		/// <summary>
		/// This is filled and then cleared inside BuildOAuthHeader on the RSA-SHA1 path, so it is
		/// normally null between requests.
		/// </summary>
		private byte[] rsaKey;

		private string privateKeyPem;

		private string signingSubject;

		private string tokenHint;

		/// <summary>
		/// This is null when the constructor got no context. Each HttpRequest2 is built from it,
		/// and it stores the log settings as attributes.
		/// </summary>
		private MIRORELItem item;

		private string contentType;

		/// <summary>
		/// This is set in the finally block of each request method, so it is kept even when the
		/// request throws.
		/// </summary>
		private string lastResponse;

		/// <summary>
		/// This object holds the values reached through its single-letter members. The named
		/// accessors above, such as GetToken/SetToken and GetScope/SetScope, are the intended way
		/// in.
		/// </summary>
		private XCh.SessionState2 state;
	}
}
