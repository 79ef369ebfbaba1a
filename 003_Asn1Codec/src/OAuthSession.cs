/*
 * Implements an OAuth 2.0 client on top of the FormRequestBase HTTP calls: GetAuthorizationHeader
 * picks a flow from the client profile and grant type, runs it, and returns a Bearer header built
 * from the resulting access token. Flows that need user consent build an authorization URL, can
 * start a local listener and a browser, and wait while HandleRedirect pulls the code or token out
 * of the redirect query. The device flow polls the token endpoint instead, and the JWT flow signs
 * its own assertion. Each form POST goes through PostTokenRequest, which refills the shared
 * parameters list with the response's top-level JSON fields and copies the token fields into the
 * session. ApplySetting exposes the remaining options by name, and the event overrides forward to
 * the IArchiveHandler given to the constructor, if any.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using Asn1Codec;
using nsoftware.core;

namespace Asn1Codec
{
	/// <summary>
	/// JSON O-Auth HTTP client used for making HTTP requests that require O-Auth authentication
	/// </summary>
	internal sealed class OAuthSession : FormRequestBase
	{
		/// <summary>
		/// Error codes carried by CryptoException; several throw sites below use the same numbers
		/// as literals, for example 801 when no access token came back and 809 when an
		/// authorization code is still needed.
		/// </summary>
		public const int ErrorNoAccessToken = 801;

		public const int ErrorServerAuthUrlMissing = 802;

		public const int ErrorClientIdMissing = 803;

		public const int ErrorClientSecretMissing = 804;

		public const int ErrorAuthorizationPending = 805;

		public const int ErrorUnsupportedTokenType = 806;

		public const int ErrorTimeoutRequested = 807;

		public const int ErrorInvalidRequest = 808;

		public const int ErrorAuthorizationCodeMissing = 809;

		public const int ErrorServerTokenUrlMissing = 810;

		public const int ErrorServerResponse = 811;

		public const int ErrorServiceNotFound = 812;

		public const int ErrorInvalidJwtAlgorithm = 814;

		public const int ErrorJwtSignatureFailed = 815;

		/// <summary>
		/// Client profile values held in clientProfile; GetAuthorizationHeader dispatches on them,
		/// with 0 and 3 sharing the grant-type switch and 3 differing only in that no browser
		/// command is prepared.
		/// </summary>
		private const int ProfileApplication = 0;

		private const int ProfileWeb = 1;

		private const int ProfileDevice = 2;

		private const int ProfileMobile = 3;

		private const int ProfileBrowser = 4;

		private const int ProfileJwt = 5;

		private const int ModeDefault = 0;

		private const int ModeAlternate = 1;

		/// <summary>
		/// Token type codes as SetTokenType writes them and GetTokenTypeName reads them back;
		/// GetAuthorizationHeader refuses anything but 0.
		/// </summary>
		public const int TokenTypeBearer = 0;

		public const int TokenTypeMac = 1;

		public const int TokenTypeUnknown = 2;

		/// <summary>
		/// Highest grant type: ApplySetting resets any GrantType outside 0 to 3 to 0. In the
		/// profile 0/3 switch, 1 is implicit, 2 password, 3 client credentials and 0 the
		/// authorization-code flow.
		/// </summary>
		public const int GrantTypeLast = 3;

		public const int GrantTypeCount = 3;

		/// <summary>
		/// RS256 is the only form kept internally; the JWTSignatureAlgorithm setting shows and
		/// accepts RSA-SHA256 as its alias.
		/// </summary>
		private const string JwtAlgorithmRs256 = "RS256";

		private const string JwtAlgorithmRsaSha256 = "RSA-SHA256";

		/// <summary>
		/// Queried with the bearer token in ResolveOffice365Resource to list services; the URL
		/// below is the first resource value sent when a capability and API version are set but no
		/// resource form variable exists yet.
		/// </summary>
		private const string DiscoveryServicesUrl = "https://api.office.com/discovery/v2.0/me/services";

		private const string DiscoveryUrl = "https://api.office.com/discovery/";

		/// <summary>
		/// Receives forwarded events and may rewrite URLs, commands, headers and bodies; null
		/// unless the constructor's first argument implements IArchiveHandler, and every forwarding
		/// method checks for null first.
		/// </summary>
		private IArchiveHandler handler = null;

		/// <summary>
		/// Filled by HandleRedirect from the redirect's code parameter, or with the device code in
		/// the device flow; RequestToken and PollDeviceToken send it as code.
		/// </summary>
		private string authorizationCode;

		private string scope;

		private string authorizationUrl;

		/// <summary>
		/// A non-empty AuthorizationURL setting clears this flag, so the next flow sends that URL
		/// instead of building one; each flow sets the flag back to true, so a custom URL applies
		/// once.
		/// </summary>
		private bool authorizationUrlPending = true;

		private int clientProfile = 0;

		/// <summary>
		/// Entries whose tag is true are the ones BuildAuthorizationUrl writes into the URL;
		/// response fields are stored with tag false. PostTokenRequest clears the whole list before
		/// storing a response.
		/// </summary>
		private NamespaceList parameters = new NamespaceList();

		/// <summary>
		/// The refresh token received from the authorization server.
		/// </summary>
		private string refreshToken;

		/// <summary>
		/// The URI that should be used as redirect_uri.
		/// </summary>
		private string redirectUri;

		/// <summary>
		/// The URL of the token server.
		/// </summary>
		private string serverTokenUrl;

		/// <summary>
		/// Queues redirect requests that arrive on another thread.
		/// </summary>
		private MessageQueue requestQueue = null;

		/// <summary>
		/// The JSON deserializer.
		/// </summary>
		private JsonDomNavigator jsonReader;

		/// <summary>
		/// The page sent to the browser after a successful authorization.
		/// </summary>
		private string webServerResponse;

		/// <summary>
		/// The number of seconds until the token expires.
		/// </summary>
		private int expiresIn = 1000;

		/// <summary>
		/// The grant type.
		/// </summary>
		private int grantType = 0;

		/// <summary>
		/// URL where the request will be sent to see validity of token and fetch other information about it 
		/// including the list of scopes it is associated with and its expiry.
		/// </summary>
		private string tokenInfoUrl;

		/// <summary>
		/// The type of certificate store for the SSL certificate of the web server.
		/// </summary>
		private int sslCertStoreType = 0;

		/// <summary>
		/// The password used to open the certificate store of the web server.
		/// </summary>
		private string sslCertStorePassword;

		/// <summary>
		/// The certificate store that holds the key for signing the JWT.
		/// </summary>
		private string jwtCertStore;

		/// <summary>
		/// Subject (person to invoke external APIs (one-legged OAuth)) of the JWT to be generated.
		/// </summary>
		private string jwtSubject;

		/// <summary>
		/// The algorithm used to sign the JWT.
		/// </summary>
		private string jwtSignatureAlgorithm;

		/// <summary>
		/// The number of seconds that the JWT is valid for.
		/// </summary>
		private int jwtValidityTime = 3600;

		/// <summary>
		/// Names of extra form variables sent with token requests.
		/// </summary>
		private StringList formVarNames = new StringList();

		/// <summary>
		/// Values of extra form variables sent with token requests.
		/// </summary>
		private StringList formVarValues = new StringList();

		/// <summary>
		/// Sets listener defaults, creates the listener, redirect queue and JSON reader and the two
		/// pages HandleRedirect sends, then calls ResetProperties last; that call overwrites
		/// several values set just above, so tokenInfoUrl ends up as the token info default and the
		/// JWT algorithm as RS256 rather than empty.
		/// </summary>
		public OAuthSession(object aa, object ac) : base(aa, ac)
		{
			axt = null;
			J.N = true;
			J.R = 0;
			J.k = "localhost";
			J.W = 0;
			J.g = 5;
			J.i = 0;
			J.D = 0L;
			J.e = false;
			tokenInfoUrl = "";
			J.m = new NamespaceList();
			J.j = new NamespaceList();
			J.Y = false;
			J.O = "";
			sslCertStorePassword = "";
			J.X = "*";
			J.C = 0;
			jwtCertStore = "";
			J.q = "";
			J.P = "*";
			jwtSubject = "";
			sT = "";
			J.u = "";
			jwtSignatureAlgorithm = "";
			J.F = "";
			su = "";
			sW = "";
			sK = "";
			// The owner becomes the event handler only when it implements IArchiveHandler;
			// otherwise the forwarded events and the URL and response rewrite hooks do nothing.
			if (aa is IArchiveHandler)
			{
				handler = (IArchiveHandler)aa;
			}
			// axt is the local listener: its port forms the automatic redirect URI and
			// HandleRedirect writes the browser's reply through it.
			axt = new HttpRequestHandler(this, ac);
			requestQueue = new MessageQueue(this, ac);
			jsonReader = new JsonDomNavigator(this, ac);
			// Sent by HandleRedirect when the redirect carried a code or access token, the next
			// page otherwise; both can be replaced through the WebServerResponse and
			// WebServerFailedResponse settings.
			webServerResponse = "<html><body><h3 style='color:green;margin:30px'>OAuth Get Authorization Successful!</h3></body></html>";
			axu = "<html><body><h3 style='color:red;margin:30px'>OAuth Get Authorization Failed!</h3></body></html>";
			iT(1);
			ResetProperties();
		}

		public string GetAccessToken()
		{
			return J.T;
		}

		public void SetAccessToken(string aa)
		{
			J.T = aa;
		}

		public string GetAuthorizationCode()
		{
			return authorizationCode;
		}

		public void SetAuthorizationCode(string aa)
		{
			authorizationCode = aa;
		}

		public string GetScope()
		{
			return scope;
		}

		public void SetScope(string aa)
		{
			scope = aa;
		}

		public string GetClientId()
		{
			return J.B;
		}

		public void SetClientId(string aa)
		{
			J.B = aa;
		}

		/// <summary>
		/// These accessors read and write clientProfile, the value GetAuthorizationHeader
		/// dispatches on.
		/// </summary>
		public int GetAuthState()
		{
			return clientProfile;
		}

		public void SetAuthState(int aa)
		{
			clientProfile = aa;
		}

		public string GetClientSecret()
		{
			return J.L;
		}

		public void SetClientSecret(string aa)
		{
			J.L = aa;
		}

		/// <summary>
		/// Returns the live list; PostTokenRequest clears and refills it, so its contents change
		/// after each token request.
		/// </summary>
		public NamespaceList GetParameters()
		{
			return parameters;
		}

		public string GetRefreshToken()
		{
			return refreshToken;
		}

		public void SetRefreshToken(string aa)
		{
			refreshToken = aa;
		}

		public string GetRedirectUri()
		{
			return redirectUri;
		}

		public void SetRedirectUri(string aa)
		{
			redirectUri = aa;
		}

		public string GetServerAuthUrl()
		{
			return J.h;
		}

		public void SetServerAuthUrl(string aa)
		{
			J.h = aa;
		}

		public string GetServerTokenUrl()
		{
			return serverTokenUrl;
		}

		public void SetServerTokenUrl(string aa)
		{
			serverTokenUrl = aa;
		}

		public void SetTokenType(string aa)
		{
			// Case-insensitive: "Bearer" stores 0 and "MAC" stores 1; any other text leaves the
			// previous value, so an unrecognised token_type from a server keeps the type recorded
			// before.
			aa = FileServer.ToLowerText<string>(aa, 999, 'ϫ');
			if (XmlName.AreEqual<string, string>(aa, "bearer", 370, 261))
			{
				J.W = 0;
			}
			else if (XmlName.AreEqual<string, string>(aa, "mac", 509, 394))
			{
				J.W = 1;
			}
		}

		public string GetTokenTypeName()
		{
			int bsq = J.W;
			string pV;
			if (bsq == 0)
			{
				pV = "Bearer";
			}
			else if (bsq == 1)
			{
				pV = "MAC";
			}
			else
			{
				pV = "Unknown";
			}
			return pV;
		}

		public int GetRemainingTime()
		{
			return expiresIn;
		}

		private void SetExpiresIn(string aa)
		{
			// Empty or null input keeps the current value, which starts at 1000.
			if (!IsEmpty(aa))
			{
				expiresIn = base.X(aa);
			}
		}

		public string GetPrivateKeyJson()
		{
			return J.F;
		}

		/// <summary>
		/// Reads a service account key (from a file or as JSON text) and takes over its private key and client e-mail.
		/// </summary>
		public void LoadPrivateKey(string aa)
		{
			// The argument is kept as given for GetPrivateKeyJson even if it later proves
			// unreadable.
			J.F = aa;
			string text = aa;
			FileBackedStream stream = null;
			try
			{
				// Any failure while reading or parsing is swallowed, so a bad path or malformed
				// JSON raises nothing; fields change only for keys actually found.
				try
				{
					// When FileSource2 accepts the argument as a file, its bytes, trimmed by
					// TrimNulTerminator, replace the text; otherwise the argument itself is parsed
					// as JSON.
					FileSource2 source = new FileSource2(text);
					if (source.b())
					{
						stream = new FileBackedStream(source);
						byte[] data = new byte[stream.GetLength()];
						stream.ReadRange(data, 0, data.Length);
						text = TextCodec3.TrimNulTerminator(data);
					}
					// A separate navigator is used, leaving the session's jsonReader untouched.
					JsonDomNavigator reader = new JsonDomNavigator(null, new object());
					reader.SetTreeMode(true);
					reader.SetArrayMode(true);
					reader.AppendText(text);
					string privateKey = ReadJsonValue(reader, "/json/private_key");
					// A non-empty private_key switches the JWT key source: it becomes the
					// JWTCertStore value, JWTCertStoreType reads 7, the store password is cleared
					// and the certificate subject reset to "*".
					if (StringUtil.LengthOf<string>(privateKey, 563, 528) > 0)
					{
						jwtCertStore = privateKey;
						J.C = 7;
						J.q = "";
						J.P = "*";
					}
					string clientEmail = ReadJsonValue(reader, "/json/client_email");
					// client_email becomes the value the JWTIssuer setting reads, which
					// AuthorizeJwt sends as the iss claim.
					if (StringUtil.LengthOf<string>(clientEmail, 308, 279) > 0)
					{
						sT = clientEmail;
					}
				}
				catch (Exception)
				{
				}
			}
			finally
			{
				// The stream is closed even after an error, and a failing Close is ignored.
				if (stream != null)
				{
					try
					{
						stream.Close();
					}
					catch (Exception)
					{
					}
					stream = null;
				}
			}
		}

		public void SetParameter(string aa, string ac)
		{
			// Keys are lowercased; an existing request-side entry gets its value replaced,
			// otherwise a new entry is added. Because AddParameter skips keys already present, a
			// value set here takes the place of client_id, response_type, redirect_uri or scope in
			// BuildAuthorizationUrl.
			aa = FileServer.ToLowerText<string>(aa, 962, 'ώ');
			int num = IndexOfParameter(aa, true);
			if (num >= 0)
			{
				((OAuthParameter)parameters.GetItemAt(num)).SetName(ac);
			}
			else
			{
				parameters.Add(new OAuthParameter(FileServer.ToLowerText<string>(aa, 19, '\u001F'), ac));
			}
		}

		public string GetAuthorizationHeader()
		{
			// Clears the flag OnStopping raises, so the wait and poll loops of a new flow are not
			// cut short by an earlier stop.
			J.e = false;
			// With a refresh token present no flow runs and a refresh request replaces the token.
			// Otherwise the flow follows clientProfile and, for profiles 0 and 3, grantType; e.g.
			// profile 0 with grant type 2 runs AuthorizePassword. A profile outside 0 to 5 runs
			// nothing and ends in error 801 unless a token was already set.
			if (IsEmpty(refreshToken))
			{
				switch (clientProfile)
				{
				case 0:
				case 3:
					switch (grantType)
					{
					case 1:
						AuthorizeImplicit();
						break;
					case 2:
						AuthorizePassword();
						break;
					case 3:
						AuthorizeClientCredentials();
						break;
					default:
						AuthorizeApplication();
						break;
					}
					break;
				case 1:
					AuthorizeWeb();
					break;
				case 2:
					AuthorizeDevice();
					break;
				case 4:
					AuthorizeBrowser();
					break;
				case 5:
					AuthorizeJwt();
					break;
				}
			}
			else
			{
				RequestToken(true);
			}
			// Checked after every path, including refresh, so a flow that returned without a
			// token, such as an implicit grant whose redirect never came, fails here.
			if (IsEmpty(J.T))
			{
				throw new CryptoException(801, "The server did not return an access token.");
			}
			// MAC and any other non-zero type are rejected even though SetTokenType can record
			// them.
			if (J.W != 0)
			{
				throw new CryptoException(806, "Unsupported token type. Only the Bearer token type is allowed.");
			}
			string pV = AtomFeed.ConcatValues<string, string>("Bearer ", TextCodec3.O(3, J.T), 773, 828);
			return pV;
		}

		public string BuildAuthorizationUrl()
		{
			int num;
			// Requires ServerAuthURL and ClientId. For the device profile it posts for a device
			// code instead and returns the server's verification_url, leaving user_code readable
			// through the DeviceUserCode setting.
			if (IsEmpty(J.h))
			{
				throw new CryptoException(802, "The ServerAuthURL property must be set before calling this method.");
			}
			if (IsEmpty(J.B))
			{
				throw new CryptoException(ErrorClientIdMissing, "The ClientId property must be set before calling this method.");
			}
			if (clientProfile == 2)
			{
				RequestDeviceCode();
				return GetParameter("verification_url");
			}
			object aa = new ByteBuffer();
			((ByteBuffer)aa).i(J.h);
			(aa as ByteBuffer).P(nsoftware.core.CHTTPContextWrapper.IndexOfString<string, string>(J.h, "?", 371, 'Ř') < 0 ? '?' : '&');
			// AddParameter skips empty values and keys already present, so an empty scope or
			// redirect URI is left out of the URL.
			AddParameter("client_id", J.B);
			// response_type is token for the browser profile or the implicit grant (profiles 0 and
			// 3 only), and code in every other case.
			AddParameter("response_type", clientProfile == 4 || IsGrantType(1) ? "token" : "code");
			AddParameter("redirect_uri", redirectUri);
			AddParameter("scope", scope);
			// Only request-side entries are written; response fields from an earlier call are
			// skipped.
			for (num = 0; num < parameters.ItemCount(); num++)
			{
				OAuthParameter obj = (OAuthParameter)parameters.GetItemAt(num);
				if (obj.GetTag())
				{
					((ByteBuffer)aa).Fj(obj.GetText());
					((ByteBuffer)aa).P('=');
					((ByteBuffer)aa).Fj(obj.GetName());
					((ByteBuffer)aa).P('&');
				}
			}
			((ByteBuffer)aa).jE(((ByteBuffer)aa).S() - 1);
			string pV = ((ByteBuffer)aa).Q();
			return pV;
		}

		public void StartWebServer()
		{
			// Listens on the host and port the WebServerHost and WebServerPort settings hold,
			// localhost and 0 by default.
			axt.HandleRequest(J.k, J.R);
		}

		public void StopWebServer()
		{
			axt.GetCompressionId();
		}

		/// <summary>
		/// Resets the class to its initial state.
		/// </summary>
		public override void OnReset()
		{
			ResetProperties();
			WK(BufferDefaults.v);
			WL(4);
		}

		public override void OnStopping()
		{
			// Raising this flag lets WaitInterval, PollDeviceToken and the listener wait loops
			// exit at their next check.
			J.e = true;
			base.OnStopping();
		}

		public void ValidateAccessToken()
		{
			// Sends the access token to TokenInfoURL and replaces the name and value lists read by
			// the TokenInfoField settings with the response's top-level JSON fields, names
			// lowercased.
			HashWriter.ClearArrayList<ArrayList>(J.j, 1001, 906);
			HashWriter.ClearArrayList<ArrayList>(J.m, 530, 625);
			// A request failure is held rather than thrown so an error body can still be parsed;
			// it is rethrown as it is only when no body came back.
			CryptoException p2 = null;
			try
			{
				WK(BufferDefaults.v);
				Wh(MessageFormatter.Format<string, string, string>(tokenInfoUrl, "?access_token=", GetAccessToken(), 759, 'ʖ'));
				WL(1);
			}
			catch (CryptoException ex)
			{
				p2 = ex;
			}
			string text = (string)((BufferDefaults)this).M.V(yH());
			if (p2 != null && IsEmpty(text))
			{
				throw p2;
			}
			string error = "";
			text = nsoftware.core.CHTTPContextWrapper.TrimString<string>(text, '̥', 780);
			// Anything that doesn't start with '{' after trimming is reported as error 811 with
			// the raw text.
			if (!TripleDesHelper.MatchStrings<string, string>(text, "{", 933, 918))
			{
				throw new CryptoException(811, string.Concat("Unexpected response: ", text));
			}
			JsonDomNavigator c = jsonReader;
			c.GetCompressionLevel();
			c.SetTreeMode(true);
			c.SetArrayMode(true);
			c.AppendText(text);
			c.RequireNode("/");
			for (PathNode eL = (PathNode)(object)c.currentNode.GetFirstChild(); eL != null; eL = (PathNode)(object)eL.GetNextSibling())
			{
				string name = FileServer.ToLowerText<string>(eL.GetName(), 108, '`');
				object value = eL.GetText();
				if (XmlName.AreEqual<string, string>(name, "error", 673, 726))
				{
					error = (string)value;
				}
				DavLockEntry.AddAndGetIndex<ArrayList, object>(J.m, name, 'ȋ', 539);
				DavLockEntry.AddAndGetIndex<ArrayList, object>(J.j, value as string, 'Ŵ', 356);
			}
			// After the fields are stored, the held failure is rethrown with its original code but
			// the server's error field as the message, which stays empty if the body had none.
			if (p2 != null)
			{
				throw new CryptoException(p2.r(), error);
			}
		}

		public bool GetUseSsl()
		{
			return J.Y;
		}

		public int GetSslCertStoreTypeValue()
		{
			return sslCertStoreType;
		}

		public string GetSslCertStoreValue()
		{
			return J.O;
		}

		public string GetSslCertStorePasswordValue()
		{
			return sslCertStorePassword;
		}

		public string GetSslCertSubject()
		{
			return J.X;
		}

		protected internal override string ApplySetting(ConfigReader aa)
		{
			// Each recognised name either returns its current value as text or stores the new one,
			// depending on aa.t(); writes return "" and unknown names go to the base class.
			// ValidateToken runs the validation on any access, and the TokenInfoField names and
			// Office365ServiceEndpoint ignore writes.
			if (aa.X("AuthorizationURL"))
			{
				if (aa.t())
				{
					return authorizationUrl;
				}
				// A non-empty URL makes the next flow send it instead of building one; an empty
				// one restores building.
				authorizationUrl = aa.W();
				authorizationUrlPending = IsEmpty(authorizationUrl);
			}
			else if (aa.X("WebServerPort"))
			{
				if (aa.t())
				{
					return (string)NumberBlock.JoinPair<object, object>("", J.R, 851, 790);
				}
				J.R = aa.C();
			}
			else if (aa.X("WebServerHost"))
			{
				if (aa.t())
				{
					return J.k;
				}
				J.k = aa.W();
			}
			else if (aa.X("ReUseWebServer"))
			{
				if (aa.t())
				{
					return (string)NumberBlock.JoinPair<object, object>("", J.N, 1, 68);
				}
				J.N = aa.u();
			}
			else if (aa.X("AuthorizationTokenType"))
			{
				if (aa.t())
				{
					return GetTokenTypeName();
				}
				SetTokenType(aa.W());
			}
			else if (aa.X("WebServerResponse"))
			{
				if (aa.t())
				{
					return webServerResponse;
				}
				webServerResponse = aa.W();
			}
			else if (aa.X("WebServerFailedResponse"))
			{
				if (aa.t())
				{
					return axu;
				}
				axu = aa.W();
			}
			else if (aa.X("PollingInterval"))
			{
				if (aa.t())
				{
					return (string)NumberBlock.JoinPair<object, object>("", J.g, 546, 615);
				}
				J.g = aa.C();
			}
			else if (aa.X("BrowserResponseTimeout"))
			{
				if (aa.t())
				{
					return (string)NumberBlock.JoinPair<object, object>("", J.i, 469, 400);
				}
				J.i = aa.C();
			}
			else if (aa.X("DeviceUserCode") && aa.t())
			{
				string pV = GetParameter("user_code");
				return pV;
			}
			else if (aa.X("TokenInfoURL"))
			{
				if (aa.t())
				{
					return AtomFeed.ConcatValues<string, string>("", tokenInfoUrl, 322, 379);
				}
				tokenInfoUrl = aa.b();
			}
			else if (aa.X("ValidateToken"))
			{
				ValidateAccessToken();
			}
			else if (aa.X("TokenInfoFieldCount"))
			{
				if (aa.t())
				{
					return (string)NumberBlock.JoinPair<object, object>("", J.m.ItemCount(), 978, 919);
				}
			}
			else if (aa.X("TokenInfoFieldName"))
			{
				if (aa.t())
				{
					return (string)NumberBlock.JoinPair<object, object>("", J.m.GetItemAt(aa.r()), 891, 830);
				}
			}
			else if (aa.X("TokenInfoFieldValue"))
			{
				if (aa.t())
				{
					return (string)NumberBlock.JoinPair<object, object>("", J.j.GetItemAt(aa.r()), 569, 636);
				}
			}
			else if (aa.X("WebServerUseSSL"))
			{
				if (aa.t())
				{
					return (string)NumberBlock.JoinPair<object, object>("", J.Y, 638, 571);
				}
				J.Y = aa.u();
			}
			else if (aa.X("WebServerSSLCertStoreType"))
			{
				if (aa.t())
				{
					return (string)NumberBlock.JoinPair<object, object>("", sslCertStoreType, 105, 44);
				}
				sslCertStoreType = aa.C();
			}
			else if (aa.X("WebServerSSLCertStore"))
			{
				if (aa.t())
				{
					return J.O;
				}
				J.O = aa.W();
			}
			else if (aa.X("WebServerSSLCertStorePassword"))
			{
				if (aa.t())
				{
					return sslCertStorePassword;
				}
				sslCertStorePassword = aa.W();
			}
			else if (aa.X("WebServerSSLCertSubject"))
			{
				if (aa.t())
				{
					return J.X;
				}
				J.X = aa.W();
			}
			else if (aa.X("JWTCertStoreType"))
			{
				if (aa.t())
				{
					return (string)NumberBlock.JoinPair<object, object>("", J.C, 235, 174);
				}
				J.C = aa.C();
			}
			else if (aa.X("JWTCertStore"))
			{
				if (aa.t())
				{
					return jwtCertStore;
				}
				jwtCertStore = aa.W();
			}
			else if (aa.X("JWTCertStorePassword"))
			{
				if (aa.t())
				{
					return J.q;
				}
				J.q = aa.W();
			}
			else if (aa.X("JWTCertSubject"))
			{
				if (aa.t())
				{
					return J.P;
				}
				J.P = aa.W();
			}
			else if (aa.X("JWTIssuer"))
			{
				if (aa.t())
				{
					return sT;
				}
				sT = aa.W();
			}
			else if (aa.X("JWTAudience"))
			{
				if (aa.t())
				{
					return J.u;
				}
				J.u = aa.W();
			}
			else if (aa.X("JWTSubject"))
			{
				if (aa.t())
				{
					return jwtSubject;
				}
				jwtSubject = aa.W();
			}
			else if (aa.X("JWTSignatureAlgorithm"))
			{
				if (aa.t())
				{
					return GetJwtSignatureAlgorithm();
				}
				SetJwtSignatureAlgorithm(aa.W());
			}
			else if (aa.X("JWTValidityTime"))
			{
				if (aa.t())
				{
					return (string)NumberBlock.JoinPair<object, object>("", jwtValidityTime, 831, 890);
				}
				// Seconds added to iat to form exp in AuthorizeJwt; 3600 by default.
				jwtValidityTime = aa.C();
			}
			else if (aa.X(""))
			{
				if (aa.t())
				{
					// Reads back the argument last given to LoadPrivateKey; a write loads a key
					// file or JSON text through it.
					return GetPrivateKeyJson();
				}
				LoadPrivateKey(aa.W());
			}
			else
			{
				if (aa.X("FormVarCount"))
				{
					if (aa.t())
					{
						return (string)NumberBlock.JoinPair<object, object>("", formVarNames.r(), 148, 209);
					}
					// The same count goes to both lists so names and values stay paired by index.
					int gdz = aa.C();
					formVarNames.m(gdz);
					formVarValues.m(gdz);
				}
				else if (aa.X("FormVarValue"))
				{
					int gdz = aa.r();
					// An index at or beyond the count is ignored on write and reads as "";
					// FormVarCount must be raised first.
					if (gdz >= formVarValues.r())
					{
						return "";
					}
					if (aa.t())
					{
						return formVarValues.a(gdz);
					}
					formVarValues.l(gdz, aa.W());
					return "";
				}
				else if (aa.X("FormVarName"))
				{
					int gdz = aa.r();
					if (gdz >= formVarNames.r())
					{
						return "";
					}
					if (aa.t())
					{
						return formVarNames.a(gdz);
					}
					formVarNames.l(gdz, aa.W());
					return "";
				}
				else if (aa.X("Office365Resource"))
				{
					if (aa.t())
					{
						return GetOffice365Resource();
					}
					// The resource is kept as the "resource" form variable, so RequestToken sends
					// it with every token request.
					SetOffice365Resource(aa.W());
				}
				else if (aa.X("Office365ServiceCapability"))
				{
					if (aa.t())
					{
						return su;
					}
					su = aa.W();
				}
				else if (aa.X("Office365ServiceAPIVersion"))
				{
					if (aa.t())
					{
						return sW;
					}
					sW = aa.W();
				}
				else if (aa.X("Office365ServiceEndpoint"))
				{
					if (aa.t())
					{
						return sK;
					}
				}
				else if (aa.X("GrantType"))
				{
					if (aa.t())
					{
						return (string)BufferDefaults.SetMode(grantType);
					}
					// Out-of-range values fall back to 0; e.g. 7 or -1 becomes the
					// authorization-code grant.
					grantType = aa.C();
					if (grantType < 0 || grantType > 3)
					{
						grantType = 0;
					}
				}
				else
				{
					return base.ApplySetting(aa);
				}
			}
			return "";
		}

		/// <summary>
		/// Flushes queued redirect requests on the owning thread after the base handling.
		/// </summary>
		internal override void OnDispose(int aa)
		{
			// The flush runs in finally, so redirects queued by other threads are still handled
			// when the base call throws.
			try
			{
				base.OnDispose(aa);
			}
			finally
			{
				if ((object)HashtableUtil.K() == (object)((CodecBase)this).v && !requestQueue.IsIdle())
				{
					requestQueue.Flush();
				}
			}
		}

		/// <summary>
		/// Waits until the queued redirect requests have been handled.
		/// </summary>
		private void WaitForQueue()
		{
			object p0;
			HmacMd5.ReleaseResources<object>(p0 = aqf, 985, 'Ͽ');
			try
			{
				// Waits in rounds while holding the lock taken on aqf, until the queue reports
				// idle; the finally releases the lock even if waiting throws.
				HashtableUtil.K(aqf);
				while (!requestQueue.IsIdle())
				{
					HashtableUtil.X(aqf, 20);
				}
				HashtableUtil.K(aqf);
			}
			finally
			{
				TimedLockHelper.ExitLock<object>(p0, 38, '(');
			}
		}

		internal void HandleRedirect(string aa, string ac)
		{
			// Calls off the owning thread are queued and this call blocks until the queue drains,
			// so parsing and field updates happen on that thread; aa is passed back to the
			// listener with the reply.
			if (((CodecBase)this).v != null && (object)HashtableUtil.K() != (object)((CodecBase)this).v)
			{
				requestQueue.Enqueue(aa, ac);
				WaitForQueue();
				return;
			}
			object ad = ac;
			object text = "";
			// Splits at the first '?' only when it is past position 0; e.g. "/?code=abc&state=1"
			// gives path "/" and query "code=abc&state=1", while a target starting with '?' stays
			// whole as the path and gets the 404 reply.
			int pP = nsoftware.core.CHTTPContextWrapper.IndexOfString<string, string>(ac, "?", 294, 'č');
			if (pP > 0)
			{
				ad = TextCodec3.SubstringRange(ac, 0, pP);
				text = TextCodec3.SubstringFrom(ac, pP + 1);
			}
			bool flag = false;
			StringList qbA = new StringList();
			SplitInto(TextCodec3.Y(3, text as string), "&", qbA);
			// For the implicit grant every pair that splits into exactly two parts is kept as a
			// response-side parameter and the token fields are applied; an access_token marks
			// success.
			if (IsGrantType(1))
			{
				StringList qbA2 = new StringList();
				for (int i = 0; i < qbA.r(); i++)
				{
					qbA2.K();
					SplitInto(qbA.a(i), "=", qbA2);
					if (qbA2.r() == 2)
					{
						DavLockEntry.AddAndGetIndex<ArrayList, object>(parameters, new OAuthParameter(qbA2.a(0), qbA2.a(1), false), 'Ǌ', 474);
						object obj = FileServer.ToLowerText<string>(qbA2.a(0), 267, 'ć');
						if (XmlName.AreEqual<string, string>(obj as string, "access_token", 935, 976))
						{
							this.SetAccessToken(qbA2.a(1));
							flag = true;
						}
						else if (XmlName.AreEqual<string, string>(obj as string, "refresh_token", ErrorClientSecretMissing, 851))
						{
							this.SetRefreshToken(qbA2.a(1));
						}
						else if (XmlName.AreEqual<string, string>(obj as string, "token_type", 160, 215))
						{
							SetTokenType(qbA2.a(1));
						}
						else if (XmlName.AreEqual<string, string>(obj as string, "expires_in", 343, 288))
						{
							this.SetExpiresIn(qbA2.a(1));
						}
					}
				}
			}
			else
			{
				// Otherwise only the first code pair, matched case-insensitively, is taken and the
				// rest ignored.
				StringList qbA3 = new StringList();
				for (int j = 0; j < qbA.r(); j++)
				{
					qbA3.K();
					SplitInto(qbA.a(j), "=", qbA3);
					if (qbA3.r() == 2 && TextEquals(qbA3.a(0), "code"))
					{
						authorizationCode = qbA3.a(1);
						flag = true;
						break;
					}
				}
			}
			bool notFound = false;
			// Any path but "/" gets a 404 and leaves the listener running, so a request such as
			// /favicon.ico does not end the wait for the real redirect.
			if (ad is string && !XmlName.AreEqual<string, string>(ad as string, "/", 117, 2))
			{
				notFound = true;
			}
			string[] headers = new string[1]
			{
				"Content-Type: text/html\r\n"
			};
			string[] body = new string[1]
			{
				flag ? webServerResponse : axu
			};
			if (notFound)
			{
				headers[0] = "HTTP/1.1 404 Not Found\r\nConnection: Close\r\n";
				body[0] = "Not Found";
			}
			// The handler may replace the header and body entries before they are sent.
			WriteResponse((string)ad, (string)text, headers, body);
			// The header text is completed: a status line is prefixed if none was given, a final
			// CRLF added, and Content-Length inserted when absent; e.g. the default success reply
			// becomes "HTTP/1.1 200 OK\r\nContent-Type: text/html\r\nContent-Length: N\r\n\r\n"
			// followed by the page.
			string text2 = headers[0];
			if (!TripleDesHelper.MatchStrings<string, string>(text2, "HTTP/", 362, 345))
			{
				text2 = AtomFeed.ConcatValues<string, string>("HTTP/1.1 200 OK\r\n", text2, 371, 330);
			}
			if (!Poly1305Mac.EndsWithText<string, string>(text2, "\r\n", 'Ǒ', 'ǹ'))
			{
				text2 = AtomFeed.ConcatValues<string, string>(text2, "\r\n", 278, BufferDefaults.t);
			}
			if (nsoftware.core.CHTTPContextWrapper.IndexOfString<string, string>(text2, "Content-Length", 778, '̡') < 0)
			{
				text2 = string.Concat(new object[4]
				{
					text2,
					"Content-Length: ",
					StringUtil.LengthOf<string>(body[0], 462, 493),
					"\r\n"
				});
			}
			text2 = text2 + "\r\n" + body[0];
			axt.N(aa, TextCodec3.EncodeUtf8Bytes(text2));
			axt.O(aa);
			// After a reply to "/" the listener is deactivated and stopped, whether or not a code
			// or token was found.
			if (!notFound)
			{
				axt.SetActive4(false);
				axt.Stop();
			}
		}

		public void WriteResponse(string aa, string ac, string[] ad, string[] ae)
		{
			if (handler != null)
			{
				handler.d(aa, ac, ad, ae);
			}
		}

		public void RewriteHeaders(string[] aa, string[] ac)
		{
			// The URL and command travel in one-element arrays so the handler can change them in
			// place; the flows read both back, and an empty command means no browser is launched.
			if (handler != null)
			{
				handler.r(aa, ac);
			}
		}

		public override void OnStatusNotify(int aa, string ac)
		{
			// Forwards to the handler when one is set; the overrides below follow the same
			// pattern.
			if (handler != null)
			{
				handler.S(aa, ac);
			}
		}

		public override void OnStringData(string aa, int ac, string ad, string ae)
		{
			if (handler != null)
			{
				handler.m(aa, ac, ad);
			}
		}

		public override void OnBoolArray(string aa, bool[] ac)
		{
			if (handler != null)
			{
				handler.Q(aa, ac);
			}
		}

		public override void OnIntString(int aa, string ac)
		{
			// Unlike the other overrides, the base handling runs first.
			base.OnIntString(aa, ac);
			if (handler != null)
			{
				handler.V(aa, ac);
			}
		}

		public override void OnStringPair(string aa, string ac)
		{
			if (handler != null)
			{
				handler.m(aa, ac);
			}
		}

		public override void OnLongRecord(string aa, string ac, string ad, string ae, string ag, bool ah)
		{
			if (handler != null)
			{
				handler.J(aa, ac, ad, ae, ag, ah);
			}
		}

		public override void OnFlag(int aa)
		{
			// Only code 1 is forwarded; OnBytes and OnSignal filter the same way.
			if (aa == 1 && handler != null)
			{
				handler.N(aa);
			}
		}

		public override void OnBytes(int aa, long ac, int ad, byte[] ae)
		{
			if (aa == 1 && handler != null)
			{
				handler.A(aa, ac, ad, ae);
			}
		}

		public override void OnSignal(int aa)
		{
			if (aa == 1 && handler != null)
			{
				handler.R(aa);
			}
		}

		public override void OnNamedInt(int aa, string ac)
		{
			if (handler != null)
			{
				handler.D(aa, ac);
			}
		}

		public override void OnTriple(string aa, int ac, string ad)
		{
			if (handler != null)
			{
				handler.X(aa, ac, ad);
			}
		}

		public override void OnStatusChanged(int aa, string ac, string ad)
		{
			if (handler != null)
			{
				handler.V(aa, ac, ad);
			}
		}

		/// <summary>
		/// Restores the default values of the properties.
		/// </summary>
		private void ResetProperties()
		{
			// Clears tokens, codes, the parameter list, token info results, JWT and form-variable
			// settings and the grant type. Client id and secret, server URLs, client profile,
			// listener and SSL settings, polling interval and response pages are left as they are
			// and survive OnReset.
			J.T = "";
			authorizationCode = "";
			scope = "";
			authorizationUrl = "";
			authorizationUrlPending = true;
			HashWriter.ClearArrayList<ArrayList>(parameters, 463, 428);
			refreshToken = "";
			redirectUri = "";
			J.e = false;
			J.i = 0;
			J.D = 0L;
			HashWriter.ClearArrayList<ArrayList>(J.m, 710, 677);
			HashWriter.ClearArrayList<ArrayList>(J.j, 772, 871);
			// Restores the default endpoint ValidateAccessToken queries.
			tokenInfoUrl = "https://www.googleapis.com/oauth2/v1/tokeninfo";
			jwtCertStore = "";
			J.C = 0;
			J.q = "";
			J.P = "*";
			jwtSubject = "";
			sT = "";
			J.u = "";
			jwtValidityTime = 3600;
			jwtSignatureAlgorithm = JwtAlgorithmRs256;
			J.v = "";
			formVarNames.K();
			formVarValues.K();
			su = "";
			sW = "";
			sK = "";
			grantType = 0;
		}

		private bool IsGrantType(int aa)
		{
			// True only for the profiles that use the grant-type switch, 0 and 3; e.g. grant type
			// 1 with the web profile is false, so that profile still asks for a code.
			return aa == grantType && (clientProfile == 0 || clientProfile == 3);
		}

		private static bool IsEmpty(string aa)
		{
			// A null or zero-length string counts as empty.
			return aa == null || !(StringUtil.LengthOf<string>(aa, 634, 601) > 0);
		}

		private static bool TextEquals(string aa, string ac)
		{
			// Lowercases both sides with the cultures from GetCulture and returns false when
			// either side is empty, so two empty strings never match.
			return !IsEmpty(aa) && !IsEmpty(ac) && BufferedStreamReader.ToLowerWithCulture<string, CultureInfo>(aa, CompressionStream2.GetCulture('ķ', 374), 248, '¢').Equals(ac.ToLower(CompressionStream2.GetCulture('Ġ', 353)));
		}

		/// <summary>
		/// Returns the value for a given key from the custom parameter collection.
		/// </summary>
		/// <param name="aa"></param>
		/// <returns></returns>
		private string GetParameter(string aa)
		{
			// Looks only at response-side entries, so it reads fields of the last server response;
			// a missing key gives "".
			int num = IndexOfParameter(aa, false);
			if (num >= 0)
			{
				return ((OAuthParameter)parameters.GetItemAt(num)).GetName();
			}
			return "";
		}

		/// <summary>
		/// Returns the index of a specified key in the custom parameter collection.
		/// If no match is found, -1 is returned.
		/// The search space can be restricted to HTTP requests or the remaining custom parameters.
		/// </summary>
		private int IndexOfParameter(string aa, bool ac)
		{
			// Only the search key is lowercased; stored keys are compared as stored, so only keys
			// stored in lower case can match.
			aa = FileServer.ToLowerText<string>(aa, 634, 'ɶ');
			for (int i = 0; i < parameters.ItemCount(); i++)
			{
				OAuthParameter parameter = (OAuthParameter)parameters.GetItemAt(i);
				if (parameter.GetTag() == ac && XmlName.AreEqual<string, string>(parameter.GetText(), aa, 796, 875))
				{
					return i;
				}
			}
			return -1;
		}

		private void AddParameter(string aa, string ac)
		{
			// Adds a request-side entry only when the value is non-empty and the key is not yet
			// present.
			if (IndexOfParameter(aa, true) < 0 && !IsEmpty(ac))
			{
				DavLockEntry.AddAndGetIndex<ArrayList, object>(parameters, new OAuthParameter(aa, ac), 'Ħ', 310);
			}
		}

		private static string GetBrowserCommand()
		{
			// LaunchBrowser splits the returned text at its first space into program and
			// arguments.
			string text = "win";
			if (nsoftware.core.CHTTPContextWrapper.IndexOfString<string, string>(text, "win", 213, 'þ') < 0)
			{
				return nsoftware.core.CHTTPContextWrapper.IndexOfString<string, string>(text, "mac", 109, 'F') >= 0 ? "open" : "xdg-open";
			}
			return "cmd.exe /C start";
		}

		private static void LaunchBrowser(string aa, string ac)
		{
			string text = "win";
			try
			{
				if (nsoftware.core.CHTTPContextWrapper.IndexOfString<string, string>(text, "win", 139, '\u00A0') >= 0)
				{
					// Carets are doubled first so the carets added for the other metacharacters
					// are not doubled again; the escaping keeps cmd from reading characters of the
					// URL as operators.
					ac = ac.Replace("^", "^^");
					ac = MessageFormatter.Format<string, string, string>(ac, "&", "^&", 696, '˚');
					ac = ac.Replace("|", "^|").Replace("<", "^<").Replace(">", "^>");
				}
				// Command and URL are joined with a space and split again at the first space; e.g.
				// "cmd.exe /C start" plus a URL gives program "cmd.exe" with everything after it
				// as arguments.
				aa = MessageFormatter.Format<string, string, string>(aa, " ", ac, 146, 'ó');
				ac = PaddedBlock.SliceFrom<string>(aa, CharFinder.T<string>(aa, ' ', 822, '̯'), '̓', 840);
				aa = aa.Substring(0, CharFinder.T<string>(aa, ' ', 381, 'Ť'));
				Process.Start(aa, ac);
			}
			catch (IOException ex)
			{
				// Only IOException is wrapped in CryptoException; other failures from
				// Process.Start propagate unchanged.
				IOException ex2 = ex;
				throw new CryptoException((Exception)ex2);
			}
		}

		private void SplitInto(string aa, string ac, StringList ad)
		{
			// Each token ParameterBlock yields is appended to ad; the list is not emptied here.
			ParameterBlock qbP = new ParameterBlock(aa, ac, false);
			while (qbP.Q())
			{
				ad.j(qbP.i());
			}
		}

		private void WaitInterval(int aa)
		{
			// Waits aa minutes from now, calling StartSession repeatedly, and returns early once
			// the flag OnStopping raises is set.
			DateValue deadline = (DateValue)new DateValue().AddMinutes(aa);
			while (!J.e && deadline.CompareDates(DateValue.Create()) > 0)
			{
				StartSession();
			}
		}

		/// <summary>
		/// Requests a device code from the authorization server.
		/// </summary>
		private void RequestDeviceCode()
		{
			// Posts client_id and, if set, scope to the ServerAuthURL endpoint with error checking
			// on, so an error field throws 811.
			if (IsEmpty(J.B))
			{
				throw new CryptoException(ErrorClientIdMissing, "The ClientId property must be set before calling this method.");
			}
			if (IsEmpty(J.h))
			{
				throw new CryptoException(802, "The ServerAuthURL property must be set before calling this method.");
			}
			object obj = new ByteBuffer();
			(obj as ByteBuffer).O("client_id=");
			(obj as ByteBuffer).Fj(J.B);
			if (!IsEmpty(scope))
			{
				(obj as ByteBuffer).O("&scope=");
				(obj as ByteBuffer).Fj(scope);
			}
			PostTokenRequest(J.h, ((ByteBuffer)obj).Q(), true);
			// The response fields now fill the parameter list: the device code becomes the code
			// polled for later, expires_in bounds the polling, and a non-empty interval replaces
			// the PollingInterval value.
			authorizationCode = GetParameter("device_code");
			SetExpiresIn(GetParameter("expires_in"));
			object obj2 = GetParameter("interval");
			if (!IsEmpty((string)obj2))
			{
				J.g = base.X((string)obj2);
			}
		}

		/// <summary>
		/// Polls the token server until the device has been authorized.
		/// </summary>
		private void PollDeviceToken()
		{
			if (IsEmpty(J.B))
			{
				throw new CryptoException(ErrorClientIdMissing, "The ClientId property must be set before calling this method.");
			}
			if (IsEmpty(J.L))
			{
				throw new CryptoException(ErrorClientSecretMissing, "The ClientSecret property must be set before calling this method.");
			}
			if (IsEmpty(serverTokenUrl))
			{
				throw new CryptoException(810, "The ServerTokenURL property must be set before calling this method.");
			}
			if (IsEmpty(authorizationCode))
			{
				throw new CryptoException(809, "No AuthorizationCode specified. Call GetAuthorizationURL first to populate AuthorizationCode automatically.");
			}
			// The device grant URN goes with code, which carries the device code from
			// RequestDeviceCode.
			object obj = new ByteBuffer();
			(obj as ByteBuffer).O("code=");
			(obj as ByteBuffer).Fj(authorizationCode);
			((ByteBuffer)obj).O("&client_id=");
			(obj as ByteBuffer).Fj(J.B);
			((ByteBuffer)obj).O("&client_secret=");
			((ByteBuffer)obj).Fj(J.L);
			((ByteBuffer)obj).O("&grant_type=http://oauth.net/grant_type/device/1.0");
			// Seeded with authorization_pending so the loop runs at least once. Each round waits
			// one interval, subtracts it from expiresIn, posts without error checking and reads
			// the error field; e.g. expiresIn 1800 with interval 5 allows at most 360 rounds.
			object obj2 = "authorization_pending";
			while (!J.e && expiresIn > 0 && IsEmpty(J.T) && TextEquals((string)obj2, "authorization_pending"))
			{
				WaitInterval(J.g);
				expiresIn -= J.g;
				PostTokenRequest(serverTokenUrl, ((ByteBuffer)obj).Q(), false);
				obj2 = GetParameter("error");
			}
			// Any error left is thrown, including authorization_pending when time ran out, the
			// stop flag was already set, or expiresIn was already 0 on entry without a token.
			if (!IsEmpty((string)obj2))
			{
				throw new CryptoException(811, AtomFeed.ConcatValues<string, string>("Error: ", (string)obj2, 789, 812));
			}
		}

		/// <summary>
		/// Submits a token request with the authorization code, the refresh token or the JWT assertion.
		/// </summary>
		private void RequestToken(bool aa)
		{
			// aa selects a refresh (true) or a code exchange (false). The JWT profile skips the
			// client id, secret and code checks because its body carries only the grant type and
			// assertion.
			if (clientProfile != 5)
			{
				if (IsEmpty(J.B))
				{
					throw new CryptoException(ErrorClientIdMissing, "The ClientId property must be set before calling this method.");
				}
				if (IsEmpty(J.L))
				{
					throw new CryptoException(ErrorClientSecretMissing, "The ClientSecret property must be set before calling this method.");
				}
				if (!aa && IsEmpty(authorizationCode))
				{
					throw new CryptoException(809, "No AuthorizationCode specified.");
				}
			}
			if (IsEmpty(serverTokenUrl))
			{
				throw new CryptoException(810, "The ServerTokenURL property must be set before calling this method.");
			}
			object obj = new ByteBuffer();
			// The assertion is the J.v value AuthorizeJwt assembles just before calling this.
			if (clientProfile == 5)
			{
				(obj as ByteBuffer).O("grant_type=");
				((ByteBuffer)obj).Fj("urn:ietf:params:oauth:grant-type:jwt-bearer");
				((ByteBuffer)obj).O("&assertion=");
				(obj as ByteBuffer).Fj(J.v);
			}
			else
			{
				if (aa)
				{
					(obj as ByteBuffer).O("refresh_token=");
					(obj as ByteBuffer).Fj(refreshToken);
				}
				else
				{
					((ByteBuffer)obj).O("code=");
					((ByteBuffer)obj).Fj(authorizationCode);
					(obj as ByteBuffer).O("&redirect_uri=");
					((ByteBuffer)obj).Fj(redirectUri);
				}
				((ByteBuffer)obj).O("&client_id=");
				((ByteBuffer)obj).Fj(J.B);
				(obj as ByteBuffer).O("&client_secret=");
				(obj as ByteBuffer).Fj(J.L);
				(obj as ByteBuffer).O(AtomFeed.ConcatValues<string, string>("&grant_type=", aa ? "refresh_token" : "authorization_code", 584, 625));
			}
			// With the Office365ServiceCapability and Office365ServiceAPIVersion settings set but
			// no resource form variable, the discovery URL is sent as the first resource.
			if (!IsEmpty(su) && !IsEmpty(sW) && IsEmpty(GetOffice365Resource()))
			{
				SetOffice365Resource(DiscoveryUrl);
			}
			// Extra form variables, including any resource, are appended to every token request;
			// names go in verbatim.
			for (int i = 0; i < formVarNames.r(); i++)
			{
				(obj as ByteBuffer).O("&");
				(obj as ByteBuffer).O(formVarNames.a(i));
				(obj as ByteBuffer).O("=");
				((ByteBuffer)obj).Fj(formVarValues.a(i));
			}
			PostTokenRequest(serverTokenUrl, ((ByteBuffer)obj).Q(), true);
			// The service lookup runs only after a code exchange that produced a token; it ends in
			// a refresh with the found resource, and because that call passes true it does not
			// look up again.
			if (!aa && !IsEmpty(J.T) && !IsEmpty(su) && !IsEmpty(sW))
			{
				ResolveOffice365Resource();
			}
		}

		/// <summary>
		/// Resolves an Office 365 service resource.
		/// </summary>
		private void ResolveOffice365Resource()
		{
			// Lists services with the current bearer token, picks the entry whose capability and
			// serviceApiVersion match the settings case-insensitively, records its endpoint for
			// the Office365ServiceEndpoint setting and refreshes the token for its resource id.
			CryptoException ex = null;
			// The value from xN() is handed back to ii in finally, so the bearer value used for
			// this request does not outlive it.
			object str = xN();
			string resourceId = null;
			try
			{
				H();
				ii(AtomFeed.ConcatValues<string, string>("Bearer ", TextCodec3.O(3, J.T), 281, 288));
				Wh(DiscoveryServicesUrl);
				WL(1);
			}
			catch (CryptoException pS)
			{
				ex = pS;
			}
			finally
			{
				ii(str as string);
			}
			string text = (string)((BufferDefaults)this).M.V(yH());
			// A failure without a body is rethrown at once; with a body the entries are scanned
			// first and the failure rethrown after, so the endpoint may already be recorded.
			if (ex != null && IsEmpty(text))
			{
				throw ex;
			}
			text = nsoftware.core.CHTTPContextWrapper.TrimString<string>(text, 'ʒ', 699);
			if (!TripleDesHelper.MatchStrings<string, string>(text, "{", 353, 338))
			{
				throw new CryptoException(811, AtomFeed.ConcatValues<string, string>("Unexpected response: ", text, 81, 104));
			}
			jsonReader.GetCompressionLevel();
			jsonReader.SetTreeMode(true);
			jsonReader.SetArrayMode(true);
			jsonReader.AppendText(text);
			object obj = "/json/value";
			if (jsonReader.HasNode((string)obj))
			{
				jsonReader.RequireNode((string)obj);
				int num = jsonReader.GetNodeCount();
				// Array elements are addressed from 1, e.g. the second as "/json/value/[2]"; the
				// first match wins.
				for (int i = 1; i <= num; i++)
				{
					object[] p12 = new object[4]
					{
						(string)obj,
						"/[",
						i,
						"]"
					};
					string kg = TextValue2.JoinStrings(p12, 779, '̚');
					jsonReader.RequireNode(kg);
					object obj2 = GetJsonValue("capability");
					object obj3 = GetJsonValue("serviceApiVersion");
					if (TextCodec3.EqualsIgnoreCase((string)obj2, su) && TextCodec3.EqualsIgnoreCase((string)obj3, sW))
					{
						sK = GetJsonValue("serviceEndpointUri");
						resourceId = GetJsonValue("serviceResourceId");
						break;
					}
				}
			}
			if (ex != null)
			{
				throw ex;
			}
			if (!IsEmpty(resourceId))
			{
				SetOffice365Resource(resourceId);
				RequestToken(true);
			}
			else
			{
				// Reached when the list is missing or no entry matches.
				throw new CryptoException(812, "An Office 365 service matching the specified capability and API version could not be found.");
			}
		}

		private string GetJsonValue(string aa)
		{
			// Reads a child of the current node and steps back with "..", so repeated calls stay
			// relative to the same array element; a missing child gives "".
			string pV = "";
			if (jsonReader.HasNode(aa))
			{
				jsonReader.RequireNode(aa);
				pV = jsonReader.GetTrailingText();
				jsonReader.RequireNode("..");
			}
			return pV;
		}

		private void PostTokenRequest(string aa, string ac, bool ad)
		{
			// ad says whether an error field in the response throws; the body is sent UTF-8
			// encoded as a form post to aa.
			CryptoException ex = null;
			try
			{
				WK(TextCodec3.EncodeUtf8Bytes(ac));
				Wy("application/x-www-form-urlencoded");
				Wh(aa);
				WL(2);
			}
			catch (CryptoException pS)
			{
				ex = pS;
			}
			// A transport failure with no response body is rethrown at once; otherwise the body is
			// parsed first so token fields and the error are recorded before the failure is
			// rethrown.
			string text = (string)((BufferDefaults)this).M.V(yH());
			if (ex != null && IsEmpty(text))
			{
				throw ex;
			}
			// The whole list is cleared, including entries from SetParameter and
			// BuildAuthorizationUrl, before the response's top-level fields are stored as
			// response-side entries.
			HashWriter.ClearArrayList<ArrayList>(parameters, 638, 541);
			text = nsoftware.core.CHTTPContextWrapper.TrimString<string>(text, 'ǒ', 507);
			if (!TripleDesHelper.MatchStrings<string, string>(text, "{", 505, 458))
			{
				throw new CryptoException(811, AtomFeed.ConcatValues<string, string>("Unexpected response: ", text, 66, 123));
			}
			jsonReader.GetCompressionLevel();
			jsonReader.SetTreeMode(true);
			jsonReader.SetArrayMode(true);
			jsonReader.AppendText(text);
			jsonReader.RequireNode("/");
			for (PathNode dD = (PathNode)(object)jsonReader.currentNode.GetFirstChild(); dD != null; dD = (PathNode)(object)dD.GetNextSibling())
			{
				DavLockEntry.AddAndGetIndex<ArrayList, object>(parameters, new OAuthParameter(dD.GetName(), dD.GetText(), false), 'Ȟ', 526);
			}
			// Known fields update the session, keys matched case-insensitively; e.g.
			// {"access_token":"abc","token_type":"bearer","expires_in":"3600"} sets the token,
			// type 0 and 3600.
			for (int i = 0; i < parameters.ItemCount(); i++)
			{
				OAuthParameter obj = (OAuthParameter)parameters.GetItemAt(i);
				if (!obj.GetTag())
				{
					string text2 = FileServer.ToLowerText<string>(obj.GetText(), 794, '̖');
					if (XmlName.AreEqual<string, string>(text2, "access_token", 880, 775))
					{
						SetAccessToken(obj.GetName());
					}
					else if (XmlName.AreEqual<string, string>(text2, "refresh_token", 281, 366))
					{
						SetRefreshToken(obj.GetName());
					}
					else if (XmlName.AreEqual<string, string>(text2, "token_type", 137, 254))
					{
						SetTokenType(obj.GetName());
					}
					else if (XmlName.AreEqual<string, string>(text2, "expires_in", 149, 226))
					{
						SetExpiresIn(obj.GetName());
					}
				}
			}
			if (ex != null)
			{
				throw ex;
			}
			// Callers that poll pass false and read the error field themselves.
			if (ad)
			{
				object obj2 = GetParameter("error");
				if (!IsEmpty((string)obj2))
				{
					throw new CryptoException(811, "Error: " + (string)obj2);
				}
			}
		}

		/// <summary>
		/// Requests authorization from the OAuth 2.0 Client profile.
		/// </summary>
		private void AuthorizeApplication()
		{
			// An existing access token ends the flow without any request.
			if (!IsEmpty(J.T))
			{
				return;
			}
			if (IsEmpty(authorizationCode))
			{
				if (IsEmpty(redirectUri))
				{
					if (!((SocketListenerBase)axt).GetHeaders())
					{
						StartWebServer();
					}
					object[] array = new object[5];
					array[0] = J.Y ? "https" : "http";
					array[1] = "://";
					array[2] = J.k;
					array[3] = ":";
					array[4] = axt.GetLocalPort();
					redirectUri = TextValue2.JoinStrings(array, 684, 'ʽ');
				}
				// A custom URL from the AuthorizationURL setting is used once; the flag is set
				// back so the next call builds a fresh URL.
				if (authorizationUrlPending)
				{
					authorizationUrl = BuildAuthorizationUrl();
				}
				authorizationUrlPending = true;
				string[] array2 = new string[1]
				{
					GetBrowserCommand()
				};
				// The mobile profile gets an empty command, so no browser is launched unless the
				// handler supplies one in RewriteHeaders.
				if (clientProfile == 3)
				{
					array2[0] = "";
				}
				string[] array3 = new string[1]
				{
					authorizationUrl
				};
				RewriteHeaders(array3, array2);
				authorizationUrl = array3[0];
				if (!IsEmpty(array2[0]))
				{
					LaunchBrowser(array2[0], authorizationUrl);
				}
				// Waiting needs the listener; when it isn't available and no code is set, the flow
				// fails with 809.
				if (((SocketListenerBase)axt).GetHeaders())
				{
					axt.SetActive4(true);
					// A positive BrowserResponseTimeout sets a deadline from the current
					// ArrayCopier.P() value; passing it stops the listener and throws 201.
					if (J.i > 0)
					{
						J.D = ArrayCopier.P() + J.i * ((CodecBase)this).g;
					}
					// Each round calls StartSession on the session and the listener; a raised stop
					// flag deactivates the listener with SetActive4(false), the same call
					// HandleRedirect makes after a real redirect.
					while (axt.IsIndenting() && !J.e)
					{
						StartSession();
						axt.StartSession();
						if (J.e)
						{
							axt.SetActive4(false);
						}
						if (J.i > 0 && ArrayCopier.P() > J.D)
						{
							axt.SetActive4(false);
							StopWebServer();
							throw new CryptoException(201, "Timeout.");
						}
					}
					// With ReUseWebServer off the listener is stopped; on, the default, it stays
					// up for the next flow.
					if (!J.N)
					{
						StopWebServer();
					}
				}
				else
				{
					throw new CryptoException(809, "The AuthorizationCode property must be set before calling this method.");
				}
			}
			// Exchanges the code, whether it came from the redirect or was set beforehand;
			// RequestToken throws 809 if the wait ended without one.
			RequestToken(false);
		}

		/// <summary>
		/// Requests authorization from the web client profile.
		/// The authorization code must be set before the token can be requested.
		/// </summary>
		private void AuthorizeWeb()
		{
			if (!IsEmpty(J.T))
			{
				return;
			}
			// Without a code the URL is built so it can be read through the AuthorizationURL
			// setting, and the call fails with 809; the application sends the user there, sets the
			// code it receives and calls again.
			if (IsEmpty(authorizationCode))
			{
				if (authorizationUrlPending)
				{
					authorizationUrl = BuildAuthorizationUrl();
				}
				authorizationUrlPending = true;
				throw new CryptoException(809, "The AuthorizationCode property must be set before calling this method.");
			}
			RequestToken(false);
		}

		/// <summary>
		/// Builds and signs a JWT assertion and exchanges it for a token.
		/// </summary>
		private void AuthorizeJwt()
		{
			if (!IsEmpty(J.T))
			{
				return;
			}
			// The assertion is built in J.v as three parts joined by '.': the encoded header, the
			// encoded claims and the encoded signature over the first two.
			J.v = "";
			TextBuilder claims = new TextBuilder();
			BeginJsonObject(claims);
			AppendJsonField("typ", "JWT", claims);
			AppendJsonField("alg", jwtSignatureAlgorithm, claims);
			EndJsonObject(claims);
			J.v = TextCodec3.O(14, claims.ToText());
			// iat is the current Unix time in seconds and exp adds JWTValidityTime; e.g. iat 1000
			// with the default 3600 gives exp 4600. Empty claims such as an unset subject are left
			// out.
			long issuedAt = DateValue.Create().ToUnixMilliseconds() / 1000L;
			claims = new TextBuilder();
			BeginJsonObject(claims);
			AppendJsonField("iss", sT, claims);
			AppendJsonField("scope", scope, claims);
			AppendJsonField("aud", J.u, claims);
			AppendJsonField("iat", issuedAt, claims);
			AppendJsonField("exp", issuedAt + jwtValidityTime, claims);
			AppendJsonField("sub", jwtSubject, claims);
			EndJsonObject(claims);
			J.v = MessageFormatter.Format<string, string, string>(J.v, ".", TextCodec3.O(14, claims.ToText()), 442, 'Ǜ');
			// Anything but RS256, case-insensitive, fails with 814 before any signing, even though
			// the header already names it.
			if (IsEmpty(jwtSignatureAlgorithm) || !TextCodec3.EqualsIgnoreCase(jwtSignatureAlgorithm, JwtAlgorithmRs256))
			{
				throw new CryptoException(814, "Invalid JWT signature algorithm.");
			}
			// The signing key comes from the JWT certificate settings, which LoadPrivateKey can
			// fill from a service account key.
			J.v = MessageFormatter.Format<string, string, string>(J.v, ".", TextCodec3.TrimNulTerminator(TextCodec3.P(14, SignJwt(J.v, J.C, jwtCertStore, J.q, J.P))), 833, '̠');
			// The JWT profile makes RequestToken send the assertion instead of client credentials.
			RequestToken(false);
		}

		/// <summary>
		/// Requests a token through the implicit grant.
		/// </summary>
		private void AuthorizeImplicit()
		{
			if (!IsEmpty(J.T))
			{
				return;
			}
			// Same browser and listener steps as AuthorizeApplication, but no exchange follows:
			// the token comes from HandleRedirect parsing the redirect query, and if none arrives
			// GetAuthorizationHeader fails with 801.
			if (IsEmpty(redirectUri))
			{
				if (!((SocketListenerBase)axt).GetHeaders())
				{
					StartWebServer();
				}
				object[] array = new object[5];
				array[0] = J.Y ? "https" : "http";
				array[1] = "://";
				array[2] = J.k;
				array[3] = ":";
				array[4] = axt.GetLocalPort();
				redirectUri = TextValue2.JoinStrings(array, 528, 'ȁ');
			}
			if (authorizationUrlPending)
			{
				authorizationUrl = BuildAuthorizationUrl();
			}
			authorizationUrlPending = true;
			string[] command = new string[1]
			{
				GetBrowserCommand()
			};
			if (clientProfile == 3)
			{
				command[0] = "";
			}
			string[] url = new string[1]
			{
				authorizationUrl
			};
			RewriteHeaders(url, command);
			authorizationUrl = url[0];
			if (!IsEmpty(command[0]))
			{
				LaunchBrowser(command[0], authorizationUrl);
			}
			if (((SocketListenerBase)axt).GetHeaders())
			{
				axt.SetActive4(true);
				if (J.i > 0)
				{
					J.D = ArrayCopier.P() + J.i * ((CodecBase)this).g;
				}
				while (axt.IsIndenting() && !J.e)
				{
					StartSession();
					axt.StartSession();
					if (J.e)
					{
						axt.SetActive4(false);
					}
					if (J.i > 0 && ArrayCopier.P() > J.D)
					{
						axt.SetActive4(false);
						StopWebServer();
						throw new CryptoException(201, "Timeout.");
					}
				}
				if (!J.N)
				{
					StopWebServer();
				}
			}
		}

		/// <summary>
		/// Requests a token with the resource owner password grant.
		/// </summary>
		private void AuthorizePassword()
		{
			// The client id and secret are sent as username and password. There is no early return
			// on an existing token, so each call posts again.
			ByteBuffer buffer = new ByteBuffer();
			buffer.O("grant_type=password");
			buffer.O("&username=");
			buffer.Fj(J.B);
			buffer.O("&password=");
			buffer.Fj(J.L);
			if (StringUtil.LengthOf<string>(scope, 243, 208) > 0)
			{
				buffer.O("&scope=");
				buffer.Fj(scope);
			}
			for (int i = 0; i < formVarNames.r(); i++)
			{
				buffer.O("&");
				buffer.O(formVarNames.a(i));
				buffer.O("=");
				buffer.Fj(formVarValues.a(i));
			}
			// ij and iW receive the client id and secret only for this post; finally clears them
			// even when it throws.
			try
			{
				ij(J.B);
				iW(J.L);
				PostTokenRequest(serverTokenUrl, buffer.Q(), true);
			}
			finally
			{
				ij("");
				iW("");
			}
		}

		/// <summary>
		/// Requests a token with the client credentials grant.
		/// </summary>
		private void AuthorizeClientCredentials()
		{
			// Only the grant type, optional scope and form variables go in the body; the client id
			// and secret reach ij and iW for the post and are cleared afterwards, as in
			// AuthorizePassword.
			ByteBuffer buffer = new ByteBuffer();
			buffer.O("grant_type=client_credentials");
			if (StringUtil.LengthOf<string>(scope, 1011, 976) > 0)
			{
				buffer.O("&scope=");
				buffer.Fj(scope);
			}
			for (int i = 0; i < formVarNames.r(); i++)
			{
				buffer.O("&");
				buffer.O(formVarNames.a(i));
				buffer.O("=");
				buffer.Fj(formVarValues.a(i));
			}
			try
			{
				ij(J.B);
				iW(J.L);
				PostTokenRequest(serverTokenUrl, buffer.Q(), true);
			}
			finally
			{
				ij("");
				iW("");
			}
		}

		private static byte[] SignJwt(string aa, int ac, string ad, string ae, string ag)
		{
			// Signs the UTF-8 bytes of header.claims with SHA-256 using the certificate from store
			// type ac, store ad, password ae and subject ag; any failure, including loading the
			// certificate, becomes error 815 with the cause's message.
			byte[] signature = null;
			try
			{
				Certificate certificate = new Certificate(ac, ad, ae, ag);
				signature = CryptoBridge.SignWithAlgorithm(CertificateHelper.f(certificate), TextCodec3.EncodeUtf8Bytes(aa), "sha256") as byte[];
			}
			catch (Exception ex)
			{
				throw new CryptoException(ex, 815, AtomFeed.ConcatValues<string, string>("The JWT signature operation failed: ", PgpException.Y(ex), 142, 183));
			}
			return signature;
		}

		private static void AppendJsonField(string aa, object ac, TextBuilder ad)
		{
			// Writes one name:value pair with a trailing comma for EndJsonObject to drop; null and
			// empty strings are skipped. Strings are quoted and other values such as the long iat
			// are not, e.g. iat 1000 gives "iat":1000, and iss "x" gives "iss":"x",.
			if (ac == null || (ac is string && HeaderField.AreObjectsEqual<object, object>(ac, "", 422, 493)))
			{
				return;
			}
			ad.Append("\"").Append(aa).Append("\":");
			if (ac is string)
			{
				ad.Append("\"");
			}
			ad.Append(EscapeJson(ac == null ? "" : PrimaryChannel.ConvertToString<object>(ac, 600, 'ȓ')));
			if (ac is string)
			{
				ad.Append("\"");
			}
			ad.Append(",");
		}

		private static void BeginJsonObject(TextBuilder aa)
		{
			aa.Append("{");
		}

		private static void EndJsonObject(TextBuilder aa)
		{
			// Drops the single trailing comma left by the last field; with no fields the result is
			// {}.
			if (aa.Length > 0 && aa[aa.Length - 1] == ',')
			{
				aa.SetLength(aa.Length - 1);
			}
			aa.Append("}");
		}

		private static string EscapeJson(string aa)
		{
			// Escapes quotes, backslashes, forward slashes and the newline, return, tab, backspace
			// and form feed characters; other characters, other control characters included, are
			// copied as they are. E.g. a"b becomes a\"b.
			string result = "";
			for (int i = 0; i < aa.Length; i++)
			{
				char c = CryptoHelpers.GetCharAt<string>(aa, i, 646, 685);
				if (c == '"')
				{
					result = AtomFeed.ConcatValues<string, string>(result, "\\\"", 182, 143);
				}
				else if (c == '\n')
				{
					result = AtomFeed.ConcatValues<string, string>(result, "\\n", 609, 600);
				}
				else if (c == '\r')
				{
					result = AtomFeed.ConcatValues<string, string>(result, "\\r", 149, 172);
				}
				else if (c == '\t')
				{
					result = AtomFeed.ConcatValues<string, string>(result, "\\t", 982, 1007);
				}
				else if (c == '\b')
				{
					result = AtomFeed.ConcatValues<string, string>(result, "\\b", 315, 258);
				}
				else if (c == '\f')
				{
					result = AtomFeed.ConcatValues<string, string>(result, "\\f", 234, 211);
				}
				else if (c == '/')
				{
					result = AtomFeed.ConcatValues<string, string>(result, "\\/", 972, 1013);
				}
				else if (c == '\\')
				{
					result = AtomFeed.ConcatValues<string, string>(result, "\\\\", 745, 720);
				}
				else
				{
					result = string.Concat((object)result, c);
				}
			}
			return result;
		}

		private static string ReadJsonValue(JsonDomNavigator aa, string ac)
		{
			// Returns "" when the path is absent or the navigator throws.
			try
			{
				if (aa.HasNode(ac))
				{
					aa.RequireNode(ac);
					return aa.GetTrailingText();
				}
			}
			catch (Exception)
			{
			}
			return "";
		}

		private string GetJwtSignatureAlgorithm()
		{
			// Shows the internal RS256 as RSA-SHA256; other values are returned as stored.
			if (TextEquals(jwtSignatureAlgorithm, JwtAlgorithmRs256))
			{
				return JwtAlgorithmRsaSha256;
			}
			return jwtSignatureAlgorithm;
		}

		private void SetJwtSignatureAlgorithm(string aa)
		{
			// RSA-SHA256 in any case is stored as RS256 and reads back as RSA-SHA256; anything
			// else is stored verbatim and later rejected by AuthorizeJwt unless it is RS256.
			if (TextEquals(aa, JwtAlgorithmRsaSha256))
			{
				jwtSignatureAlgorithm = JwtAlgorithmRs256;
			}
			else
			{
				jwtSignatureAlgorithm = aa;
			}
		}

		/// <summary>
		/// Requests authorization from the device client profile.
		/// </summary>
		private void AuthorizeDevice()
		{
			if (!IsEmpty(J.T))
			{
				return;
			}
			// First call: BuildAuthorizationUrl requests the device code, which fills
			// authorizationCode, and the call still fails with 809 so the application can show the
			// verification URL and DeviceUserCode. The next call finds the code and polls.
			if (IsEmpty(authorizationCode))
			{
				authorizationUrl = BuildAuthorizationUrl();
				throw new CryptoException(809, "DeviceUserCode must be set before calling this method.");
			}
			PollDeviceToken();
		}

		/// <summary>
		/// Prepares the authorization URL for the browser client profile, which cannot get the token itself.
		/// </summary>
		private void AuthorizeBrowser()
		{
			if (!IsEmpty(J.T))
			{
				return;
			}
			// Always ends in 809; building the URL first lets the application read it through the
			// AuthorizationURL setting and open it itself.
			if (IsEmpty(authorizationCode))
			{
				if (authorizationUrlPending)
				{
					authorizationUrl = BuildAuthorizationUrl();
				}
				authorizationUrlPending = true;
			}
			throw new CryptoException(809, "GetAuthorization is not supported when ClientProfile is set to cfBrowser.");
		}

		private void SetOffice365Resource(string aa)
		{
			// An existing "resource" entry is overwritten; otherwise a name and value are appended
			// together so the two lists stay aligned.
			int num = formVarNames.V("resource");
			if (num > -1)
			{
				formVarValues.l(num, aa);
			}
			else
			{
				formVarNames.j("resource");
				formVarValues.j(aa);
			}
		}

		private string GetOffice365Resource()
		{
			// Returns "" when no resource form variable exists.
			int num = formVarNames.V("resource");
			if (num > -1)
			{
				return formVarValues.a(num);
			}
			return "";
		}
	}
}
