/*
 * Acts as an OAuth 2.0 client that obtains an access token and turns it into a "Bearer"
 * Authorization header value. GetAuthorizationHeader picks a flow from the client profile (HH)
 * and, for the application and mobile profiles, from the grant type (state.Limit). Each flow
 * either throws so the caller can finish a step, or ends in PostTokenRequest, which posts a
 * form-encoded body, parses the JSON reply into the parameters list and copies access_token,
 * refresh_token, token_type and expires_in into the shared state object. Browser-based flows start
 * a loopback listener whose requests reach HandleCallback, which captures the code or token,
 * writes an HTML reply and ends the wait. ClientId, ServerAuthURL and ServerTokenURL (as each flow
 * requires) must be set before the call, and a stored refresh token makes every profile go
 * straight to a refresh request.
 */
namespace Asn1Codec
{
  using System;
  using System.Collections;
  using System.Globalization;
  using System.IO;
  /// <summary>
  ///  The OAuthClient component allows users to log in using OAuth, and works with most OAuth-enabled authorization servers.
  /// </summary>
  internal sealed class OAuthClient : ClientBase
  {
    /// <summary>
    /// Error codes carried by the OpmlException instances thrown below; the timeout in the browser
    /// wait loops uses the literal 201 instead of one of these.
    /// </summary>
    public const int ErrorNoAccessToken = 801;
    public const int ErrorServerAuthUrlMissing = 802;
    public const int ErrorClientIdMissing = 803;
    public const int ErrorClientSecretMissing = 804;
    public const int ErrorOperationFailed = 805;
    public const int ErrorUnsupportedTokenType = 806;
    public const int ErrorUnsupportedFlow = 807;
    public const int ErrorUnexpectedStatus = 808;
    public const int ErrorAuthorizationCodeMissing = 809;
    public const int ErrorServerTokenUrlMissing = 810;
    public const int ErrorResponse = 811;
    public const int ErrorServiceNotFound = 812;
    public const int ErrorInvalidJwtAlgorithm = 814;
    public const int ErrorJwtSignatureFailed = 815;
    /// <summary>
    /// Client profile values stored in HH; GetAuthorizationHeader switches on them, and a value
    /// outside this set matches no case, so the call ends with ErrorNoAccessToken.
    /// </summary>
    private const int ClientProfileApplication = 0;
    private const int ClientProfileWebServer = 1;
    private const int ClientProfileDevice = 2;
    private const int ClientProfileMobile = 3;
    private const int ClientProfileBrowser = 4;
    private const int ClientProfileJwt = 5;
    /// <summary>
    /// Values for state.Mode as set by SetTokenType; GetAuthorizationHeader accepts only
    /// ModeBearer.
    /// </summary>
    private const int ModeBearer = 0;
    private const int ModeMac = 1;
    public const int TokenTypeBearer = 0;
    public const int TokenTypeMac = 1;
    public const int TokenTypeUnknown = 2;
    /// <summary>
    /// Matches case 3 of the grant-type switch in GetAuthorizationHeader, which runs the
    /// client-credentials flow.
    /// </summary>
    public const int GrantClientCredentials = 3;
    public const int GrantPasswordAlias = 3;
    /// <summary>
    /// RS256 is the form kept in Ut and checked before signing; RSA-SHA256 is the spelling the
    /// JWTSignatureAlgorithm setting reports and also accepts.
    /// </summary>
    private const string JwtAlgorithmRs256 = "RS256";
    private const string JwtAlgorithmRsaSha256 = "RSA-SHA256";
    /// <summary>
    /// The services URL is queried with the first access token when an Office 365 capability and
    /// API version are set; the resource value is sent as the default "resource" form variable for
    /// that first token.
    /// </summary>
    private const string Office365DiscoveryServicesUrl = "https://api.office.com/discovery/v2.0/me/services";
    private const string Office365DiscoveryResource = "https://api.office.com/discovery/";
    /// <summary>
    /// Set only when the container implements IColumnSink; every event forwarder at the end of the
    /// class checks it for null, so events are silently dropped without a sink.
    /// </summary>
    private IColumnSink sink;
    /// <summary>
    /// Holds the last authorization URL; the authorize methods rebuild it only while
    /// authorizationUrlAuto is true, and they set the flag back to true after each use, so a URL
    /// set through the AuthorizationURL setting is used for one attempt only.
    /// </summary>
    private string authorizationUrl;
    private bool authorizationUrlAuto;
    private string clientSecret;
    /// <summary>
    /// Holds two kinds of TextValue entries told apart by their enabled flag: enabled ones are
    /// request parameters that BuildAuthorizationUrl writes into the URL, disabled ones are fields
    /// of the last token response read by GetParameterValue.
    /// </summary>
    private EntryList parameters;
    private string refreshToken;
    private string redirectUri;
    private string serverTokenUrl;
    /// <summary>
    /// Holds loopback callbacks that arrive on a thread other than WorkerThread until
    /// WaitForMilliseconds flushes them on the worker thread.
    /// </summary>
    private BatchSender callbackQueue;
    private JsonTreeReader jsonReader;
    /// <summary>
    /// Absolute deadline compared with ArrayCopier2.x() in the browser wait loops; it is computed
    /// only when state.Revision is above zero.
    /// </summary>
    private long browserDeadline;
    /// <summary>
    /// Set by Interrupt and cleared at the start of GetAuthorizationHeader; the polling and browser
    /// wait loops stop when it is true.
    /// </summary>
    private bool interrupted;
    private bool webServerUseSsl;
    private string webServerCertPassword;
    private string jwtCertPassword;
    /// <summary>
    /// Seconds added to the JWT "iat" claim to form "exp".
    /// </summary>
    private int jwtValidityTime;
    /// <summary>
    /// Most settings live here under unrelated names: Thumbprint is the access token, Subject the
    /// authorization or device code, Issuer the scope, Serial the client id, Signature the server
    /// auth URL, Mode the token type, Position the expiry, Offset the polling interval, Revision
    /// the browser timeout, Label and Depth the listener host and port, Limit the grant type,
    /// Target the JWT assertion, Resolver the form variable names, LeftNode and RightNode the
    /// token-info names and values, Extra and Format the JWT certificate store and subject, and Key
    /// the loopback listener.
    /// </summary>
    private CmsSignedDataCodec.SignedDataFields state;
    private int HH;          // client profile (ClientProfile* codes)
    private int Hb;          // web server SSL certificate store type
    private int HO;          // JWT certificate store type
    private string UM;       // JWT issuer (client e-mail)
    private string Ut;       // JWT algorithm
    /// <summary>
    /// Holds the raw value given to LoadPrivateKey, a file path or JSON text; the extracted key
    /// itself goes to state.Extra.
    /// </summary>
    private string Uh;       // private key
    private string gnz;      // token-info URL
    /// <summary>
    /// Parallel to state.Resolver by index: entry i here is the value of the form variable named at
    /// index i there, so both lists are always resized and appended together.
    /// </summary>
    private StringList goa;  // form variable values
    private string Ug;       // Office365 service capability
    private string Ue;       // Office365 service API version
    private string Uw;       // Office365 service endpoint

    /// <summary>
    /// Sets defaults, then ResetProperties at the end overwrites the per-authorization fields
    /// again; the values set only here (host "localhost", port, polling interval 5, expiry 1000,
    /// listener reuse, SSL settings, HTML replies) survive ResetState.
    /// </summary>
    public OAuthClient(object container, object globals) : base(container, globals)
    {
      this.state = new CmsSignedDataCodec.SignedDataFields();
      this.sink = null;
      this.authorizationUrlAuto = true;
      this.HH = 0;
      this.parameters = new EntryList();
      this.state.Key = null;
      this.callbackQueue = null;
      this.state.IsValid = true;
      this.state.Depth = 0;
      this.state.Label = "localhost";
      this.state.Mode = ModeBearer;
      this.state.Offset = 5;
      this.state.Position = 1000;
      this.state.Revision = 0;
      this.browserDeadline = 0;
      this.interrupted = false;
      this.state.Limit = 0;
      this.gnz = "";
      this.state.LeftNode = new EntryList();
      this.state.RightNode = new EntryList();
      this.webServerUseSsl = false;
      this.Hb = 0;
      this.state.Cache = "";
      this.webServerCertPassword = "";
      this.state.Source = "*";
      this.HO = 0;
      this.state.Extra = "";
      this.jwtCertPassword = "";
      this.state.Format = "*";
      this.state.Tag = "";
      this.UM = "";
      this.state.Identifier = "";
      this.Ut = "";
      this.jwtValidityTime = 3600;
      this.Uh = "";
      this.state.Resolver = new StringList();
      this.goa = new StringList();
      this.Ug = "";
      this.Ue = "";
      this.Uw = "";
      // The container doubles as the event sink only when it implements IColumnSink; otherwise
      // sink stays null.
      if (container is IColumnSink)
      {
        this.sink = (IColumnSink) container;
      }

      // The loopback listener, the callback queue and the JSON reader are all created with this
      // client as their owner and share the same globals.
      this.state.Key = new SessionHandler(this, globals);
      this.callbackQueue = new BatchSender(this, globals);
      this.jsonReader = new JsonTreeReader(this, globals);
      // HTML sent by HandleCallback when a code or token was found in the redirect; the next line
      // is the page sent when none was found.
      this.state.Alias = "<html><body><h3 style='color:green;margin:30px'>OAuth Get Authorization Successful!</h3></body></html>";
      this.state.Description = "<html><body><h3 style='color:red;margin:30px'>OAuth Get Authorization Failed!</h3></body></html>";
      this.ic(1);
      this.ResetProperties();
    }
    /// <summary>
    /// The access token returned by the authorization server.
    /// </summary>
    public string GetAccessToken()
    {
      return this.state.Thumbprint;
    }

    public void SetAccessToken(string value)
    {
      this.state.Thumbprint = value;
    }
    /// <summary>
    /// The code used to receive the final access token.
    /// </summary>
    public string GetAuthorizationCode()
    {
      return this.state.Subject;
    }

    public void SetAuthorizationCode(string value)
    {
      this.state.Subject = value;
    }
    /// <summary>
    /// The scope requested from the authorization server.
    /// </summary>
    public string GetScope()
    {
      return this.state.Issuer;
    }

    public void SetScope(string value)
    {
      this.state.Issuer = value;
    }
    /// <summary>
    /// The OAuth client id.
    /// </summary>
    public string GetClientId()
    {
      return this.state.Serial;
    }

    public void SetClientId(string value)
    {
      this.state.Serial = value;
    }

    /// <summary>
    /// Phase exposes HH, the client profile; the setter stores any integer without checking it
    /// against the ClientProfile constants.
    /// </summary>
    public int GetPhase()
    {
      return this.HH;
    }

    public void SetPhase(int value)
    {
      this.HH = value;
    }
    /// <summary>
    /// The OAuth client secret.
    /// </summary>
    public string GetClientSecret()
    {
      return this.clientSecret;
    }

    public void SetClientSecret(string value)
    {
      this.clientSecret = value;
    }
    /// <summary>
    /// The detailed results of authorization.
    /// </summary>
    public EntryList GetParameters()
    {
      // Returns the live list itself, so it shows both the request parameters and the last
      // response fields, and PostTokenRequest empties it on every call.
      return this.parameters;
    }
    /// <summary>
    /// A persistence token for future use.
    /// </summary>
    public string GetRefreshToken()
    {
      return this.refreshToken;
    }

    public void SetRefreshToken(string value)
    {
      this.refreshToken = value;
    }

    public string GetRedirectUri()
    {
      return this.redirectUri;
    }

    public void SetRedirectUri(string value)
    {
      this.redirectUri = value;
    }

    public string GetServerAuthUrl()
    {
      return this.state.Signature;
    }

    public void SetServerAuthUrl(string value)
    {
      this.state.Signature = value;
    }

    public string GetServerTokenUrl()
    {
      return this.serverTokenUrl;
    }

    public void SetServerTokenUrl(string value)
    {
      this.serverTokenUrl = value;
    }

    /// <summary>
    /// The value is normalized through GetPathPart before comparison; anything other than "bearer"
    /// or "mac" leaves Mode as it was.
    /// </summary>
    public void SetTokenType(string value)
    {
      value = MelmeTro.includes.infoModal_rst.GetPathPart<string>(value, 351, 360);
      if (MelmeTro.unauth_rst.StringsEqual<string, string>(value, "bearer", 987, 934))
      {
        this.state.Mode = ModeBearer;
      }
      else if (MelmeTro.unauth_rst.StringsEqual<string, string>(value, "mac", 683, 726))
      {
        this.state.Mode = ModeMac;
      }
    }
    /// <summary>
    /// Returns the current value set for AuthorizationTokenType.
    /// </summary>
    public string GetTokenTypeName()
    {
      switch (this.state.Mode)
      {
        case ModeBearer:
          return "Bearer";
        case ModeMac:
          return "MAC";
        default:
          return "Unknown";
      }
    }
    /// <summary>
    /// The time in seconds that the token will be valid.
    /// </summary>
    public int GetExpiresIn()
    {
      return this.state.Position;
    }

    /// <summary>
    /// A blank value keeps the previous expiry, which ResetProperties never resets, so the
    /// constructor default of 1000 remains until a server sends expires_in.
    /// </summary>
    private void SetExpiresIn(string value)
    {
      if (!IsBlank(value))
      {
        this.state.Position = ((SessionBase) this).ParseInteger(value);
      }
    }

    public string GetPrivateKey()
    {
      return this.Uh;
    }

    /// <summary>
    /// If the value names an accessible file, its bytes are read and converted to text; otherwise
    /// the value itself is parsed as JSON. A "private_key" field becomes the JWT certificate store
    /// with store type 7, an empty password and subject "*", and "client_email" becomes the JWT
    /// issuer. Every exception is swallowed, so unreadable or non-JSON input leaves the JWT
    /// settings unchanged while Uh still records the value.
    /// </summary>
    public void LoadPrivateKey(string value)
    {
      this.Uh = value;
      string content = value;
      FileStreamReader reader = null;
      try
      {
        try
        {
          FileNode file = new FileNode(content);
          if (file.IsAccessible())
          {
            reader = new FileStreamReader(file);
            byte[] data = new byte[reader.ReadLength()];
            reader.ReadBlock(data, 0, data.Length);
            content = BufferHelper.UI(data);
          }

          // A separate reader is used so parsing the key file does not disturb the shared
          // jsonReader that holds the last token response.
          JsonTreeReader json = new JsonTreeReader(null, new object());
          json.SetBuildTree(true);
          json.SetSynchronizeEvents(true);
          json.AppendText(content);
          string privateKey = ReadJsonPath(json, "/json/private_key");
          if (ValueHelper.MeasureStringLength<string>(privateKey, 244, 225) > 0)
          {
            this.state.Extra = privateKey;
            this.HO = 7;
            this.jwtCertPassword = "";
            this.state.Format = "*";
          }

          string clientEmail = ReadJsonPath(json, "/json/client_email");
          if (ValueHelper.MeasureStringLength<string>(clientEmail, 583, 594) > 0)
          {
            this.UM = clientEmail;
          }
        }
        catch (Exception)
        {
        }
      }
      finally
      {
        if (reader != null)
        {
          try
          {
            reader.Close();
          }
          catch (Exception)
          {
          }

          reader = null;
        }
      }
    }

    /// <summary>
    /// Clears everything tied to one authorization: tokens, code, scope, URL, parameters,
    /// token-info fields, JWT settings and form variables. It leaves the client id, secret, server
    /// URLs, profile, token type, expiry and polling interval untouched, and puts a fixed
    /// token-info URL and RS256 back in place.
    /// </summary>
    private void ResetProperties()
    {
      this.state.Thumbprint = "";
      this.state.Subject = "";
      this.state.Issuer = "";
      this.authorizationUrl = "";
      this.authorizationUrlAuto = true;
      TableInfoCollection.ClearList<ArrayList>(this.parameters, 35, 4);
      this.refreshToken = "";
      this.redirectUri = "";
      this.interrupted = false;
      this.state.Revision = 0;
      this.browserDeadline = 0;
      TableInfoCollection.ClearList<ArrayList>(this.state.LeftNode, 717, 746);
      TableInfoCollection.ClearList<ArrayList>(this.state.RightNode, 102, 65);
      this.gnz = "https://www.googleapis.com/oauth2/v1/tokeninfo";
      this.state.Extra = "";
      this.HO = 0;
      this.jwtCertPassword = "";
      this.state.Format = "*";
      this.state.Tag = "";
      this.UM = "";
      this.state.Identifier = "";
      this.jwtValidityTime = 3600;
      this.Ut = JwtAlgorithmRs256;
      this.state.Target = "";
      this.state.Resolver.B();
      this.goa.B();
      this.Ug = "";
      this.Ue = "";
      this.Uw = "";
      this.state.Limit = 0;
    }

    /// <summary>
    /// True only for the application and mobile profiles, since those are the only ones whose flow
    /// GetAuthorizationHeader picks by grant type; grant type 1 is the one that gets response_type
    /// "token" and token parsing in HandleCallback.
    /// </summary>
    private bool IsGrantType(int grantType)
    {
      return grantType == this.state.Limit && (this.HH == ClientProfileApplication || this.HH == ClientProfileMobile);
    }

    /// <summary>
    /// Null counts as blank as well as a string whose measured length is zero.
    /// </summary>
    private static bool IsBlank(string value)
    {
      return value == null || !(ValueHelper.MeasureStringLength<string>(value, 506, 495) > 0);
    }

    /// <summary>
    /// Returns false when either side is blank, so two empty strings never compare equal;
    /// PollDeviceToken relies on this to leave its loop once the "error" field is absent.
    /// </summary>
    private static bool EqualsIgnoreCase(string first, string second)
    {
      if (IsBlank(first) || IsBlank(second))
      {
        return false;
      }

      return MelmeTro.help.odata.pg_RSBnull_rst.ToLowerWithCulture<CultureInfo, string>(first, RsaEncryptedKey.s(66, 't'), 996, 'Ϧ').Equals(second.ToLower(RsaEncryptedKey.s(321, 'ŷ')));
    }

    /// <summary>
    /// Searches only disabled entries, i.e. response fields; a name that is missing yields ""
    /// instead of null.
    /// </summary>
    private string GetParameterValue(string name)
    {
      int index = this.FindParameter(name, false);
      if (index < 0)
      {
        return "";
      }

      return ((TextValue) this.parameters.PeekItem(index)).GetInner();
    }

    /// <summary>
    /// Linear search returning the first entry whose enabled flag equals the argument and whose
    /// normalized name matches, or -1.
    /// </summary>
    private int FindParameter(string name, bool enabled)
    {
      name = MelmeTro.includes.infoModal_rst.GetPathPart<string>(name, 990, 1001);
      for (int index = 0; index < this.parameters.GetCount(); index++)
      {
        TextValue item = (TextValue) this.parameters.PeekItem(index);
        if (item.IsEnabled() == enabled && MelmeTro.unauth_rst.StringsEqual<string, string>(item.ToText(), name, ErrorServerTokenUrlMissing, 855))
        {
          return index;
        }
      }

      return -1;
    }

    /// <summary>
    /// Adds an enabled request parameter only when none of that name exists and the value is not
    /// blank, so a value set earlier with SetParameter wins over the property-derived one; for
    /// example SetParameter("scope", "a") keeps "a" even when Scope is "b".
    /// </summary>
    private void AddParameter(string name, string value)
    {
      if (this.FindParameter(name, true) < 0 && !IsBlank(value))
      {
        EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(this.parameters, new TextValue(name, value), 88, 'N');
      }
    }

    private static string GetBrowserLaunchCommand()
    {
      string platform = "win";
      if (StringIndexer.N<string, string>(platform, "win", 992, 912) >= 0)
      {
        return "cmd.exe /C start";
      }

      if (StringIndexer.N<string, string>(platform, "mac", 614, 534) >= 0)
      {
        return "open";
      }

      return "xdg-open";
    }

    /// <summary>
    /// Builds "command url" and splits it at the first space into program and arguments; for
    /// "cmd.exe /C start" the program is "cmd.exe" and the arguments are the rest from that space
    /// on, ending with the URL.
    /// </summary>
    private static void LaunchBrowser(string command, string url)
    {
      string platform = "win";
      try
      {
        if (StringIndexer.N<string, string>(platform, "win", 888, 776) >= 0)
        {
          // cmd treats ^, &, |, < and > as special, so each is prefixed with a caret; carets are
          // doubled first so the carets inserted afterwards are not doubled again.
          url = url.Replace("^", "^^");
          url = ItemCollector2.ReplaceText<string, string, string>(url, "&", "^&", 649, 705);
          url = url.Replace("|", "^|").Replace("<", "^<").Replace(">", "^>");
        }

        command = MessageFormatter.y<string, string, string>(command, " ", url, 'ɯ', 579);
        url = SyncStatusTable.SubstringFrom<string>(command, ResponseState.FindCharIndex<string>(command, ' ', '\u0381', 'ν'), 595, 606);
        command = command.Substring(0, ResponseState.FindCharIndex<string>(command, ' ', '¼', '\u0080'));
        System.Diagnostics.Process.Start(command, url);
      }
      catch (IOException ex)
      {
        throw new OpmlException(ex);
      }
    }

    /// <summary>
    /// Appends each token to result without clearing it first.
    /// </summary>
    private void SplitInto(string text, string delimiters, StringList result)
    {
      StringTokenizer tokenizer = new StringTokenizer(text, delimiters, false);
      while (tokenizer.HasMoreTokens())
      {
        result.P(tokenizer.NextToken());
      }
    }

    /// <summary>
    /// The deadline is now plus interval through AddMinutes; the loop calls WaitUntilDeadline until
    /// that time has passed or Interrupt sets the flag.
    /// </summary>
    private void WaitInterval(int interval)
    {
      DateValue deadline = new DateValue().AddMinutes(interval);
      while (!this.interrupted && deadline.CompareTo2(DateValue.CreateDefault()) > 0)
      {
        this.WaitUntilDeadline();
      }
    }

    /// <summary>
    /// Posts client_id and an optional scope to the server auth URL rather than the token URL; with
    /// checkError true, an "error" field in the reply throws.
    /// </summary>
    private void RequestDeviceCode()
    {
      if (IsBlank(this.state.Serial))
      {
        throw new OpmlException(ErrorClientIdMissing, "The ClientId property must be set before calling this method.");
      }

      if (IsBlank(this.state.Signature))
      {
        throw new OpmlException(ErrorServerAuthUrlMissing, "The ServerAuthURL property must be set before calling this method.");
      }

      ByteBuffer3 body = new ByteBuffer3();
      body.l("client_id=");
      body.hc(this.state.Serial);
      if (!IsBlank(this.state.Issuer))
      {
        body.l("&scope=");
        body.hc(this.state.Issuer);
      }

      this.PostTokenRequest(this.state.Signature, body.o(), true);
      // The device code is kept in the authorization-code slot, which is how PollDeviceToken and
      // AuthorizeDevice later find it; expires_in and interval from the same reply set the poll
      // budget and the wait between polls.
      this.state.Subject = this.GetParameterValue("device_code");
      this.SetExpiresIn(this.GetParameterValue("expires_in"));
      string interval = this.GetParameterValue("interval");
      if (!IsBlank(interval))
      {
        this.state.Offset = ((SessionBase) this).ParseInteger(interval);
      }
    }

    /// <summary>
    /// Repeats the token request until a token arrives, the server reports an error other than
    /// authorization_pending, the expiry budget runs out or Interrupt is called; checkError is
    /// false so the pending reply does not throw inside the loop.
    /// </summary>
    private void PollDeviceToken()
    {
      if (IsBlank(this.state.Serial))
      {
        throw new OpmlException(ErrorClientIdMissing, "The ClientId property must be set before calling this method.");
      }

      if (IsBlank(this.clientSecret))
      {
        throw new OpmlException(ErrorClientSecretMissing, "The ClientSecret property must be set before calling this method.");
      }

      if (IsBlank(this.serverTokenUrl))
      {
        throw new OpmlException(ErrorServerTokenUrlMissing, "The ServerTokenURL property must be set before calling this method.");
      }

      if (IsBlank(this.state.Subject))
      {
        throw new OpmlException(ErrorAuthorizationCodeMissing, "No AuthorizationCode specified. Call GetAuthorizationURL first to populate AuthorizationCode automatically.");
      }

      ByteBuffer3 body = new ByteBuffer3();
      body.l("code=");
      body.hc(this.state.Subject);
      body.l("&client_id=");
      body.hc(this.state.Serial);
      body.l("&client_secret=");
      body.hc(this.clientSecret);
      body.l("&grant_type=http://oauth.net/grant_type/device/1.0");
      string error = "authorization_pending";
      while (!this.interrupted && this.state.Position > 0 && IsBlank(this.state.Thumbprint) && EqualsIgnoreCase(error, "authorization_pending"))
      {
        this.WaitInterval(this.state.Offset);
        // Position is used as the remaining lifetime in seconds; with expires_in 1800 and interval
        // 5, the loop runs at most 360 times.
        this.state.Position = this.state.Position - this.state.Offset;
        this.PostTokenRequest(this.serverTokenUrl, body.o(), false);
        error = this.GetParameterValue("error");
      }

      // Any error text left at the end throws, including "authorization_pending" when the budget
      // reached zero before the user approved.
      if (!IsBlank(error))
      {
        throw new OpmlException(ErrorResponse, MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("Error: ", error, 803, '̚'));
      }
    }

    /// <summary>
    /// Posts the token request for the code, refresh and JWT cases; the JWT profile skips the
    /// client id, secret and code checks because the signed assertion in state.Target replaces
    /// them.
    /// </summary>
    private void RequestToken(bool refresh)
    {
      if (this.HH != ClientProfileJwt)
      {
        if (IsBlank(this.state.Serial))
        {
          throw new OpmlException(ErrorClientIdMissing, "The ClientId property must be set before calling this method.");
        }

        if (IsBlank(this.clientSecret))
        {
          throw new OpmlException(ErrorClientSecretMissing, "The ClientSecret property must be set before calling this method.");
        }

        if (!refresh && IsBlank(this.state.Subject))
        {
          throw new OpmlException(ErrorAuthorizationCodeMissing, "No AuthorizationCode specified.");
        }
      }

      if (IsBlank(this.serverTokenUrl))
      {
        throw new OpmlException(ErrorServerTokenUrlMissing, "The ServerTokenURL property must be set before calling this method.");
      }

      ByteBuffer3 body = new ByteBuffer3();
      if (this.HH == ClientProfileJwt)
      {
        body.l("grant_type=");
        body.hc("urn:ietf:params:oauth:grant-type:jwt-bearer");
        body.l("&assertion=");
        body.hc(this.state.Target);
      }
      else
      {
        if (refresh)
        {
          body.l("refresh_token=");
          body.hc(this.refreshToken);
        }
        else
        {
          body.l("code=");
          body.hc(this.state.Subject);
          body.l("&redirect_uri=");
          body.hc(this.redirectUri);
        }

        body.l("&client_id=");
        body.hc(this.state.Serial);
        body.l("&client_secret=");
        body.hc(this.clientSecret);
        body.l(MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("&grant_type=", refresh ? "refresh_token" : "authorization_code", 1019, 'ς'));
      }

      // When an Office 365 capability and API version are configured but no resource form variable
      // exists, the discovery resource is added so the first token is issued for the discovery
      // service.
      if (!IsBlank(this.Ug) && !IsBlank(this.Ue) && IsBlank(this.GetOffice365Resource()))
      {
        this.SetOffice365Resource(Office365DiscoveryResource);
      }

      // Each form variable is appended as "&name=value"; the name is appended as given through l
      // and the value through hc, and both lists are read at the same index.
      for (int index = 0; index < this.state.Resolver.v(); index++)
      {
        body.l("&");
        body.l(this.state.Resolver.J(index));
        body.l("=");
        body.hc(this.goa.J(index));
      }

      this.PostTokenRequest(this.serverTokenUrl, body.o(), true);
      // Discovery runs only after a first (non-refresh) token, and it ends by calling
      // RequestToken(true), so the refresh flag is what keeps this from calling discovery again.
      if (!refresh && !IsBlank(this.state.Thumbprint) && !IsBlank(this.Ug) && !IsBlank(this.Ue))
      {
        this.DiscoverOffice365Service();
      }
    }

    /// <summary>
    /// Calls the discovery services URL with the current access token, finds the service matching
    /// Ug and Ue, stores its endpoint in Uw and requests a new token for its resource id.
    /// </summary>
    private void DiscoverOffice365Service()
    {
      OpmlException error = null;
      // Whatever fr() returns here is passed back to iJ in the finally block, after iJ was given
      // the Bearer string for this one request.
      string previousAuthorization = this.fr();
      string resource = null;
      try
      {
        base.a();
        this.iJ(MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("Bearer ", BufferHelper.r(3, this.state.Thumbprint), 733, 'ˤ'));
        this.hR(Office365DiscoveryServicesUrl);
        this.hU(1);
      }
      catch (OpmlException ex)
      {
        error = ex;
      }
      finally
      {
        this.iJ(previousAuthorization);
      }

      string response = ((SessionBase) this).Settings.BytesToText(this.Qo());
      // A failed request rethrows at once only when no body came back; otherwise the body is
      // parsed first and the stored exception is rethrown after the lookup.
      if (error != null && IsBlank(response))
      {
        throw error;
      }

      response = MelmeTro.help.odata.IfHelpPage.NormalizeValue<string>(response, 730, 'ʸ');
      if (MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(response, "{", 86, 126))
      {
        this.jsonReader.IsAbsoluteTimeout();
        this.jsonReader.SetBuildTree(true);
        this.jsonReader.SetSynchronizeEvents(true);
        this.jsonReader.AppendText(response);
        string valuePath = "/json/value";
        if (this.jsonReader.CheckPathExists(valuePath))
        {
          this.jsonReader.ValidatePath(valuePath);
          int count = this.jsonReader.GetCurrentNodeCount();
          // The JSON array is indexed from 1, and the reader is moved into each element so
          // ReadJsonValue can read its fields by relative name.
          for (int index = 1; index <= count; index++)
          {
            this.jsonReader.ValidatePath(ColumnLookup.a(new object[] { valuePath, "/[", index, "]" }, '¯', 166));
            string capability = this.ReadJsonValue("capability");
            string apiVersion = this.ReadJsonValue("serviceApiVersion");
            // Both values are compared ordinally, so case must match exactly; the first matching
            // element wins and the loop stops.
            if (BufferHelper.EqualsOrdinal(capability, this.Ug) && BufferHelper.EqualsOrdinal(apiVersion, this.Ue))
            {
              this.Uw = this.ReadJsonValue("serviceEndpointUri");
              resource = this.ReadJsonValue("serviceResourceId");
              break;
            }
          }
        }
      }
      else
      {
        throw new OpmlException(ErrorResponse, MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("Unexpected response: ", response, 615, 'ɞ'));
      }

      if (error != null)
      {
        throw error;
      }

      // A match stores the resource and requests a new token with the refresh token; no match
      // throws ErrorServiceNotFound even though a valid discovery token exists.
      if (!IsBlank(resource))
      {
        this.SetOffice365Resource(resource);
        this.RequestToken(true);
      }
      else
      {
        throw new OpmlException(ErrorServiceNotFound, "An Office 365 service matching the specified capability and API version could not be found.");
      }
    }

    /// <summary>
    /// Reads a child of the reader's current node and moves back up with "..", so the caller stays
    /// on the same array element for the next field; a missing field yields "".
    /// </summary>
    private string ReadJsonValue(string name)
    {
      string value = "";
      if (this.jsonReader.CheckPathExists(name))
      {
        this.jsonReader.ValidatePath(name);
        value = this.jsonReader.GetNodeValueText();
        this.jsonReader.ValidatePath("..");
      }

      return value;
    }

    /// <summary>
    /// Sends one form-encoded request and turns the JSON reply into disabled parameter entries,
    /// copying the four known token fields into state. A transport exception is held until the body
    /// is parsed, so a JSON error body still updates the parameters before the exception is
    /// rethrown.
    /// </summary>
    private void PostTokenRequest(string url, string body, bool checkError)
    {
      OpmlException error = null;
      try
      {
        this.hd(BufferHelper.UL(body));
        this.hs("application/x-www-form-urlencoded");
        this.hR(url);
        this.hU(2);
      }
      catch (OpmlException ex)
      {
        error = ex;
      }

      string response = ((SessionBase) this).Settings.BytesToText(this.Qo());
      if (error != null && IsBlank(response))
      {
        throw error;
      }

      // The whole list is emptied, including enabled request parameters set with SetParameter, so
      // only the fields of this reply remain afterwards.
      TableInfoCollection.ClearList<ArrayList>(this.parameters, 447, 408);
      response = MelmeTro.help.odata.IfHelpPage.NormalizeValue<string>(response, 380, 'Ğ');
      if (MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(response, "{", 506, 466))
      {
        this.jsonReader.IsAbsoluteTimeout();
        this.jsonReader.SetBuildTree(true);
        this.jsonReader.SetSynchronizeEvents(true);
        this.jsonReader.AppendText(response);
        this.jsonReader.ValidatePath("/");
        // Only top-level members are taken, each stored as a disabled entry of key and value text.
        PathNode node = this.jsonReader.ContainerNode.GetFirstChild();
        while (node != null)
        {
          EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(this.parameters, new TextValue(node.GetKey(), node.GetName(), false), 983, 'ρ');
          node = node.GetPreviousSibling();
        }
      }
      else
      {
        throw new OpmlException(ErrorResponse, MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("Unexpected response: ", response, 41, '\u0010'));
      }

      // Known names are matched after normalization through GetPathPart; a field missing from the
      // reply leaves the earlier value in state.
      for (int index = 0; index < this.parameters.GetCount(); index++)
      {
        TextValue item = (TextValue) this.parameters.PeekItem(index);
        if (!item.IsEnabled())
        {
          string name = MelmeTro.includes.infoModal_rst.GetPathPart<string>(item.ToText(), 454, 497);
          if (MelmeTro.unauth_rst.StringsEqual<string, string>(name, "access_token", 904, 1013))
          {
            this.SetAccessToken(item.GetInner());
          }
          else if (MelmeTro.unauth_rst.StringsEqual<string, string>(name, "refresh_token", 719, 690))
          {
            this.SetRefreshToken(item.GetInner());
          }
          else if (MelmeTro.unauth_rst.StringsEqual<string, string>(name, "token_type", 734, 675))
          {
            this.SetTokenType(item.GetInner());
          }
          else if (MelmeTro.unauth_rst.StringsEqual<string, string>(name, "expires_in", 236, 145))
          {
            this.SetExpiresIn(item.GetInner());
          }
        }
      }

      if (error != null)
      {
        throw error;
      }

      // Callers that treat an "error" field as fatal pass true; PollDeviceToken passes false
      // because it must keep polling on authorization_pending.
      if (checkError)
      {
        string errorText = this.GetParameterValue("error");
        if (!IsBlank(errorText))
        {
          throw new OpmlException(ErrorResponse, "Error: " + errorText);
        }
      }
    }

    /// <summary>
    /// With no code yet, starts the loopback listener if needed, opens the browser on the
    /// authorization URL, waits until HandleCallback stores a code, then exchanges it with
    /// RequestToken(false). A code set by the caller skips the browser part.
    /// </summary>
    private void AuthorizeApplication()
    {
      if (!IsBlank(this.state.Thumbprint))
      {
        return;
      }

      if (IsBlank(this.state.Subject))
      {
        if (IsBlank(this.redirectUri))
        {
          // The listener is started only when state.Key.IsAbsoluteTimeout() is false, so a
          // listener kept running by ReUseWebServer is reused.
          if (!this.state.Key.IsAbsoluteTimeout())
          {
            this.StartLoopbackServer();
          }

          this.redirectUri = ColumnLookup.a(new object[] { this.webServerUseSsl ? "https" : "http", "://", this.state.Label, ":", this.state.Key.GetLocalPort() }, 'Ȑ', 537);
        }

        if (this.authorizationUrlAuto)
        {
          this.authorizationUrl = this.BuildAuthorizationUrl();
        }

        this.authorizationUrlAuto = true;
        // NotifyBrowser gets the URL and the launch command in one-element arrays so the sink can
        // replace either; an empty command skips launching, and the mobile profile starts with an
        // empty command so only the sink is told.
        string[] command = new string[] { GetBrowserLaunchCommand() };
        if (this.HH == ClientProfileMobile)
        {
          command[0] = "";
        }

        string[] url = new string[] { this.authorizationUrl };
        this.NotifyBrowser(url, command);
        this.authorizationUrl = url[0];
        if (!IsBlank(command[0]))
        {
          LaunchBrowser(command[0], this.authorizationUrl);
        }

        // Without a running listener no code can arrive, so the else branch throws
        // ErrorAuthorizationCodeMissing.
        if (this.state.Key.IsAbsoluteTimeout())
        {
          this.state.Key.StopInternal(true);
          if (this.state.Revision > 0)
          {
            // The timeout is Revision multiples of TimeoutMilliseconds; Revision 2 with 60000
            // gives a deadline 120000 later, and Revision 0 means no deadline.
            this.browserDeadline = ArrayCopier2.x() + this.state.Revision * ((ScriptSession) this).TimeoutMilliseconds;
          }

          // Each pass waits on both this client and the listener; an interrupt or the deadline
          // calls StopInternal(false), and the deadline also stops the listener and throws
          // "Timeout.".
          while (this.state.Key.AcquireMasterThread() && !this.interrupted)
          {
            this.WaitUntilDeadline();
            this.state.Key.WaitUntilDeadline();
            if (this.interrupted)
            {
              this.state.Key.StopInternal(false);
            }

            if (this.state.Revision > 0 && ArrayCopier2.x() > this.browserDeadline)
            {
              this.state.Key.StopInternal(false);
              this.StopLoopbackServer();
              throw new OpmlException(201, "Timeout.");
            }
          }

          // The listener is stopped unless ReUseWebServer (state.IsValid) asks to keep it for the
          // next authorization.
          if (!this.state.IsValid)
          {
            this.StopLoopbackServer();
          }
        }
        else
        {
          throw new OpmlException(ErrorAuthorizationCodeMissing, "The AuthorizationCode property must be set before calling this method.");
        }
      }

      this.RequestToken(false);
    }

    /// <summary>
    /// No listener is used: without a code it builds the authorization URL for the caller to show
    /// and throws, and the caller sets AuthorizationCode and calls again to exchange it.
    /// </summary>
    private void AuthorizeWebServer()
    {
      if (!IsBlank(this.state.Thumbprint))
      {
        return;
      }

      if (IsBlank(this.state.Subject))
      {
        if (this.authorizationUrlAuto)
        {
          this.authorizationUrl = this.BuildAuthorizationUrl();
        }

        this.authorizationUrlAuto = true;
        throw new OpmlException(ErrorAuthorizationCodeMissing, "The AuthorizationCode property must be set before calling this method.");
      }

      this.RequestToken(false);
    }

    /// <summary>
    /// Builds header and claim JSON, encodes each through BufferHelper.r(14, ...), joins them with
    /// ".", appends the RS256 signature of that string and posts it as a jwt-bearer assertion.
    /// Empty claims such as an unset subject are left out.
    /// </summary>
    private void AuthorizeJwt()
    {
      if (!IsBlank(this.state.Thumbprint))
      {
        return;
      }

      this.state.Target = "";
      TextBuilder2 json = new TextBuilder2();
      BeginJsonObject(json);
      AppendJsonProperty("typ", "JWT", json);
      AppendJsonProperty("alg", this.Ut, json);
      EndJsonObject(json);
      this.state.Target = BufferHelper.r(14, json.ToText());
      // Seconds since the Unix epoch; with the default validity of 3600 an iat of 1000 gives an
      // exp of 4600.
      long issuedAt = DateValue.CreateDefault().ToUnixMilliseconds() / 1000L;
      json = new TextBuilder2();
      BeginJsonObject(json);
      AppendJsonProperty("iss", this.UM, json);
      AppendJsonProperty("scope", this.state.Issuer, json);
      AppendJsonProperty("aud", this.state.Identifier, json);
      AppendJsonProperty("iat", issuedAt, json);
      AppendJsonProperty("exp", issuedAt + this.jwtValidityTime, json);
      AppendJsonProperty("sub", this.state.Tag, json);
      EndJsonObject(json);
      this.state.Target = MessageFormatter.y<string, string, string>(this.state.Target, ".", BufferHelper.r(14, json.ToText()), 'ʴ', 664);
      // Only the exact string "RS256" is signed; any other algorithm throws
      // ErrorInvalidJwtAlgorithm before a request is made.
      if (!IsBlank(this.Ut) && BufferHelper.EqualsOrdinal(this.Ut, JwtAlgorithmRs256))
      {
        this.state.Target = MessageFormatter.y<string, string, string>(this.state.Target, ".", BufferHelper.UI(BufferHelper.x(14, SignJwt(this.state.Target, this.HO, this.state.Extra, this.jwtCertPassword, this.state.Format))), '̾', 786);
      }
      else
      {
        throw new OpmlException(ErrorInvalidJwtAlgorithm, "Invalid JWT signature algorithm.");
      }

      this.RequestToken(false);
    }

    /// <summary>
    /// Same browser and listener steps as AuthorizeApplication but with no token request at the
    /// end: the token arrives in the redirect and HandleCallback stores it. If no listener is
    /// running it returns without a token, and GetAuthorizationHeader then throws
    /// ErrorNoAccessToken.
    /// </summary>
    private void AuthorizeImplicit()
    {
      if (!IsBlank(this.state.Thumbprint))
      {
        return;
      }

      if (IsBlank(this.redirectUri))
      {
        if (!this.state.Key.IsAbsoluteTimeout())
        {
          this.StartLoopbackServer();
        }

        this.redirectUri = ColumnLookup.a(new object[] { this.webServerUseSsl ? "https" : "http", "://", this.state.Label, ":", this.state.Key.GetLocalPort() }, '͈', 833);
      }

      if (this.authorizationUrlAuto)
      {
        this.authorizationUrl = this.BuildAuthorizationUrl();
      }

      this.authorizationUrlAuto = true;
      string[] command = new string[] { GetBrowserLaunchCommand() };
      if (this.HH == ClientProfileMobile)
      {
        command[0] = "";
      }

      string[] url = new string[] { this.authorizationUrl };
      this.NotifyBrowser(url, command);
      this.authorizationUrl = url[0];
      if (!IsBlank(command[0]))
      {
        LaunchBrowser(command[0], this.authorizationUrl);
      }

      if (this.state.Key.IsAbsoluteTimeout())
      {
        this.state.Key.StopInternal(true);
        if (this.state.Revision > 0)
        {
          this.browserDeadline = ArrayCopier2.x() + this.state.Revision * ((ScriptSession) this).TimeoutMilliseconds;
        }

        while (this.state.Key.AcquireMasterThread() && !this.interrupted)
        {
          this.WaitUntilDeadline();
          this.state.Key.WaitUntilDeadline();
          if (this.interrupted)
          {
            this.state.Key.StopInternal(false);
          }

          if (this.state.Revision > 0 && ArrayCopier2.x() > this.browserDeadline)
          {
            this.state.Key.StopInternal(false);
            this.StopLoopbackServer();
            throw new OpmlException(201, "Timeout.");
          }
        }

        if (!this.state.IsValid)
        {
          this.StopLoopbackServer();
        }
      }
    }

    /// <summary>
    /// In the password grant the client id slot supplies the username and the client secret slot
    /// the password, with scope and form variables appended.
    /// </summary>
    private void AuthorizePassword()
    {
      ByteBuffer3 body = new ByteBuffer3();
      body.l("grant_type=password");
      body.l("&username=");
      body.hc(this.state.Serial);
      body.l("&password=");
      body.hc(this.clientSecret);
      if (ValueHelper.MeasureStringLength<string>(this.state.Issuer, 194, 215) > 0)
      {
        body.l("&scope=");
        body.hc(this.state.Issuer);
      }

      for (int index = 0; index < this.state.Resolver.v(); index++)
      {
        body.l("&");
        body.l(this.state.Resolver.J(index));
        body.l("=");
        body.hc(this.goa.J(index));
      }

      // iV and iL receive the same values for the request and are given "" in the finally block,
      // even when the request throws.
      try
      {
        this.iV(this.state.Serial);
        this.iL(this.clientSecret);
        this.PostTokenRequest(this.serverTokenUrl, body.o(), true);
      }
      finally
      {
        this.iV("");
        this.iL("");
      }
    }

    /// <summary>
    /// Sends grant_type=client_credentials with optional scope and form variables; the client id
    /// and secret go only to iV and iL, which are given "" in the finally block afterwards.
    /// </summary>
    private void AuthorizeClientCredentials()
    {
      ByteBuffer3 body = new ByteBuffer3();
      body.l("grant_type=client_credentials");
      if (ValueHelper.MeasureStringLength<string>(this.state.Issuer, 808, 829) > 0)
      {
        body.l("&scope=");
        body.hc(this.state.Issuer);
      }

      for (int index = 0; index < this.state.Resolver.v(); index++)
      {
        body.l("&");
        body.l(this.state.Resolver.J(index));
        body.l("=");
        body.hc(this.goa.J(index));
      }

      try
      {
        this.iV(this.state.Serial);
        this.iL(this.clientSecret);
        this.PostTokenRequest(this.serverTokenUrl, body.o(), true);
      }
      finally
      {
        this.iV("");
        this.iL("");
      }
    }

    /// <summary>
    /// Loads the certificate from the given store type, store, password and subject, and signs the
    /// UTF-8 data with SHA-256; any failure is wrapped in ErrorJwtSignatureFailed with the inner
    /// error text.
    /// </summary>
    private static byte[] SignJwt(string data, int certStoreType, string certStore, string certStorePassword, string certSubject)
    {
      byte[] signature = null;
      try
      {
        CertificateHolder certificate = new CertificateHolder(certStoreType, certStore, certStorePassword, certSubject);
        signature = CryptoHelper.SignData(CertificateKeyExtractor.S(certificate), BufferHelper.UL(data), "sha256");
      }
      catch (Exception ex)
      {
        throw new OpmlException(ex, ErrorJwtSignatureFailed, MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("The JWT signature operation failed: ", OpmlException.GetErrorText(ex), 269, 'Ĵ'));
      }

      return signature;
    }

    /// <summary>
    /// Null and empty-string values are skipped; strings are quoted and other values written bare,
    /// each followed by a comma that EndJsonObject removes. ("typ", "JWT") gives "typ":"JWT", and
    /// ("iat", 1000L) gives "iat":1000,.
    /// </summary>
    private static void AppendJsonProperty(string name, object value, TextBuilder2 json)
    {
      if (value == null || (value is string && MelmeTro.MIRORELDataCollection.ValuesEqual<object, object>(value, "", 931, 988)))
      {
        return;
      }

      json.Append("\"").Append(name).Append("\":");
      if (value is string)
      {
        json.Append("\"");
      }

      json.Append(EscapeJson(value == null ? "" : ValueHelper2.ConvertToString<object>(value, '\u001F', 60)));
      if (value is string)
      {
        json.Append("\"");
      }

      json.Append(",");
    }

    private static void BeginJsonObject(TextBuilder2 json)
    {
      json.Append("{");
    }

    /// <summary>
    /// Drops a trailing comma before closing, so an object with no properties comes out as "{}".
    /// </summary>
    private static void EndJsonObject(TextBuilder2 json)
    {
      if (json.Length > 0 && json[json.Length - 1] == ',')
      {
        json.SetLength(json.Length - 1);
      }

      json.Append("}");
    }

    /// <summary>
    /// Escapes quote, backslash, slash and the newline, carriage return, tab, backspace and
    /// form-feed characters; other characters are copied unchanged. For example a"b/c becomes
    /// a\"b\/c.
    /// </summary>
    private static string EscapeJson(string value)
    {
      string result = "";
      for (int index = 0; index < value.Length; index++)
      {
        char character = ColumnVisitor.ReadCharAt<string>(value, index, '+', 'D');
        if (character == '"')
        {
          result = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(result, "\\\"", 600, 'ɡ');
        }
        else if (character == '\n')
        {
          result = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(result, "\\n", 859, '͢');
        }
        else if (character == '\r')
        {
          result = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(result, "\\r", 558, 'ȗ');
        }
        else if (character == '\t')
        {
          result = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(result, "\\t", 122, 'C');
        }
        else if (character == '\b')
        {
          result = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(result, "\\b", 652, 'ʵ');
        }
        else if (character == '\f')
        {
          result = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(result, "\\f", 769, '̸');
        }
        else if (character == '/')
        {
          result = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(result, "\\/", 799, '̦');
        }
        else if (character == '\\')
        {
          result = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(result, "\\\\", 904, 'α');
        }
        else
        {
          result = string.Concat(result, character);
        }
      }

      return result;
    }

    /// <summary>
    /// Any exception from the reader is swallowed, and a missing or failing path gives "".
    /// </summary>
    private static string ReadJsonPath(JsonTreeReader json, string path)
    {
      try
      {
        if (json.CheckPathExists(path))
        {
          json.ValidatePath(path);
          return json.GetNodeValueText();
        }
      }
      catch (Exception)
      {
      }

      return "";
    }

    /// <summary>
    /// Reported values map RS256 (in any case) to RSA-SHA256; the setter maps RSA-SHA256 back to
    /// RS256 and stores any other value as given.
    /// </summary>
    private string GetJwtSignatureAlgorithm()
    {
      if (EqualsIgnoreCase(this.Ut, JwtAlgorithmRs256))
      {
        return JwtAlgorithmRsaSha256;
      }

      return this.Ut;
    }

    private void SetJwtSignatureAlgorithm(string value)
    {
      if (EqualsIgnoreCase(value, JwtAlgorithmRsaSha256))
      {
        this.Ut = JwtAlgorithmRs256;
      }
      else
      {
        this.Ut = value;
      }
    }

    /// <summary>
    /// The first call, with no device code, runs BuildAuthorizationUrl, which for this profile
    /// requests a device code and stores it; it then throws so the caller can show the user code
    /// (DeviceUserCode) and verification URL. The next call finds the code and polls.
    /// </summary>
    private void AuthorizeDevice()
    {
      if (!IsBlank(this.state.Thumbprint))
      {
        return;
      }

      if (IsBlank(this.state.Subject))
      {
        this.authorizationUrl = this.BuildAuthorizationUrl();
        throw new OpmlException(ErrorAuthorizationCodeMissing, "DeviceUserCode must be set before calling this method.");
      }

      this.PollDeviceToken();
    }

    /// <summary>
    /// The browser profile never gets a token here: unless a token is already set, it prepares the
    /// authorization URL (with response_type "token") for the caller and always throws.
    /// </summary>
    private void AuthorizeBrowser()
    {
      if (!IsBlank(this.state.Thumbprint))
      {
        return;
      }

      if (IsBlank(this.state.Subject))
      {
        if (this.authorizationUrlAuto)
        {
          this.authorizationUrl = this.BuildAuthorizationUrl();
        }

        this.authorizationUrlAuto = true;
      }

      throw new OpmlException(ErrorAuthorizationCodeMissing, "GetAuthorization is not supported when ClientProfile is set to cfBrowser.");
    }

    /// <summary>
    /// Replaces the value of an existing "resource" form variable or appends a name and value pair
    /// to both parallel lists, keeping their indexes aligned.
    /// </summary>
    private void SetOffice365Resource(string value)
    {
      int index = this.state.Resolver.M("resource");
      if (index > -1)
      {
        this.goa.B(index, value);
      }
      else
      {
        this.state.Resolver.P("resource");
        this.goa.P(value);
      }
    }

    private string GetOffice365Resource()
    {
      int index = this.state.Resolver.M("resource");
      if (index > -1)
      {
        return this.goa.J(index);
      }

      return "";
    }

    /// <summary>
    /// Adds or updates an enabled request parameter, which BuildAuthorizationUrl writes into the
    /// URL; the name is normalized before both the lookup and the add.
    /// </summary>
    public void SetParameter(string name, string value)
    {
      name = MelmeTro.includes.infoModal_rst.GetPathPart<string>(name, 248, 207);
      int index = this.FindParameter(name, true);
      if (index >= 0)
      {
        ((TextValue) this.parameters.PeekItem(index)).SetInner(value);
      }
      else
      {
        this.parameters.Add(new TextValue(MelmeTro.includes.infoModal_rst.GetPathPart<string>(name, 873, 862), value));
      }
    }
    /// <summary>
    /// Gets an access token and returns the value for the Authorization header. If a refresh token exists, it is used to request a new access token.
    /// </summary>
    public string GetAuthorizationHeader()
    {
      // Clearing the flag here means an Interrupt from an earlier call does not cut this one
      // short.
      this.interrupted = false;
      if (IsBlank(this.refreshToken))
      {
        switch (this.HH)
        {
          case ClientProfileApplication:
          case ClientProfileMobile:
            // Grant type 0 runs the browser code flow, 1 implicit, 2 password and 3 client
            // credentials; the GrantType setting clamps other values to 0.
            switch (this.state.Limit)
            {
              case 1:
                this.AuthorizeImplicit();
                break;
              case 2:
                this.AuthorizePassword();
                break;
              case 3:
                this.AuthorizeClientCredentials();
                break;
              default:
                this.AuthorizeApplication();
                break;
            }
            break;
          case ClientProfileWebServer:
            this.AuthorizeWebServer();
            break;
          case ClientProfileDevice:
            this.AuthorizeDevice();
            break;
          case ClientProfileBrowser:
            this.AuthorizeBrowser();
            break;
          case ClientProfileJwt:
            this.AuthorizeJwt();
            break;
        }
      }
      else
      {
        // A stored refresh token takes precedence for every profile, so no browser or code step
        // runs.
        this.RequestToken(true);
      }

      if (IsBlank(this.state.Thumbprint))
      {
        throw new OpmlException(ErrorNoAccessToken, "The server did not return an access token.");
      }

      // A MAC token is received and stored but still rejected here.
      if (this.state.Mode != ModeBearer)
      {
        throw new OpmlException(ErrorUnsupportedTokenType, "Unsupported token type. Only the Bearer token type is allowed.");
      }

      // The token is passed through BufferHelper.r(3, ...) before "Bearer " is prefixed.
      return MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("Bearer ", BufferHelper.r(3, this.state.Thumbprint), 332, 'ŵ');
    }
    /// <summary>
    /// The URL of the website that the user will be directed to for authentication.
    /// </summary>
    public string BuildAuthorizationUrl()
    {
      // Requires the server auth URL and client id for every profile, including the device profile
      // handled below.
      if (IsBlank(this.state.Signature))
      {
        throw new OpmlException(ErrorServerAuthUrlMissing, "The ServerAuthURL property must be set before calling this method.");
      }

      if (IsBlank(this.state.Serial))
      {
        throw new OpmlException(ErrorClientIdMissing, "The ClientId property must be set before calling this method.");
      }

      // For the device profile this posts a device-code request and returns the verification URL
      // from its reply instead of building a URL.
      if (this.HH == ClientProfileDevice)
      {
        this.RequestDeviceCode();
        return this.GetParameterValue("verification_url");
      }

      ByteBuffer3 url = new ByteBuffer3();
      url.x(this.state.Signature);
      // A ServerAuthURL that already has a query string gets '&' so the parameters extend that
      // query; otherwise '?' starts one.
      url.Y(StringIndexer.N<string, string>(this.state.Signature, "?", 660, 740) < 0 ? '?' : '&');
      // These entries stay in the list once added, so a later call with a changed scope or
      // redirect URI keeps the first values until ResetProperties or a token request empties the
      // list.
      this.AddParameter("client_id", this.state.Serial);
      this.AddParameter("response_type", this.HH == ClientProfileBrowser || this.IsGrantType(1) ? "token" : "code");
      this.AddParameter("redirect_uri", this.redirectUri);
      this.AddParameter("scope", this.state.Issuer);
      // Only enabled entries are written; response fields in the same list are disabled and
      // skipped.
      for (int index = 0; index < this.parameters.GetCount(); index++)
      {
        TextValue item = (TextValue) this.parameters.PeekItem(index);
        if (item.IsEnabled())
        {
          url.hc(item.ToText());
          url.Y('=');
          url.hc(item.GetInner());
          url.Y('&');
        }
      }

      // Each pair ends with '&' and the separator is always written, so the text always ends with
      // one extra character when hF(Q() - 1) is called.
      url.hF(url.Q() - 1);
      return url.o();
    }

    /// <summary>
    /// Opens the listener on the configured host and port (WebServerHost and WebServerPort); the
    /// redirect URI is built afterwards from the port the listener reports.
    /// </summary>
    public void StartLoopbackServer()
    {
      this.state.Key.Open(this.state.Label, this.state.Depth);
    }

    public void StopLoopbackServer()
    {
      this.state.Key.IsSslEnabled();
    }

    /// <summary>
    /// Clears the per-authorization properties and passes an empty byte array to hd before calling
    /// hU(4).
    /// </summary>
    public override void ResetState()
    {
      this.ResetProperties();
      this.hd(SessionBase.EmptyBytes);
      this.hU(4);
    }

    /// <summary>
    /// The flag is set before the base call so the loops in this class see it on their next check.
    /// </summary>
    public override void Interrupt()
    {
      this.interrupted = true;
      base.Interrupt();
    }
    /// <summary>
    /// Validates that an access token is still valid and collects the token information fields.
    /// </summary>
    public void ValidateAccessToken()
    {
      // Sends the access token to the token-info URL and stores every top-level field of the JSON
      // reply as a name and value at the same index, which the TokenInfoField settings read back.
      TableInfoCollection.ClearList<ArrayList>(this.state.RightNode, 957, 922);
      TableInfoCollection.ClearList<ArrayList>(this.state.LeftNode, 948, 915);
      OpmlException error = null;
      try
      {
        this.hd(SessionBase.EmptyBytes);
        // The token is appended to the URL as it is, after "?access_token=".
        this.hR(MessageFormatter.y<string, string, string>(this.gnz, "?access_token=", this.GetAccessToken(), '˜', 752));
        this.hU(1);
      }
      catch (OpmlException ex)
      {
        error = ex;
      }

      // As in PostTokenRequest, a failed request rethrows at once only if no body came back;
      // otherwise the fields are collected first.
      string response = ((SessionBase) this).Settings.BytesToText(this.Qo());
      if (error != null && IsBlank(response))
      {
        throw error;
      }

      string errorDescription = "";
      response = MelmeTro.help.odata.IfHelpPage.NormalizeValue<string>(response, 679, '˅');
      if (MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(response, "{", 893, 853))
      {
        this.jsonReader.IsAbsoluteTimeout();
        this.jsonReader.SetBuildTree(true);
        this.jsonReader.SetSynchronizeEvents(true);
        this.jsonReader.AppendText(response);
        this.jsonReader.ValidatePath("/");
        PathNode node = this.jsonReader.ContainerNode.GetFirstChild();
        while (node != null)
        {
          string name = MelmeTro.includes.infoModal_rst.GetPathPart<string>(node.GetKey(), 7, 48);
          string value = node.GetName();
          // The value of an "error" field becomes the message of the exception thrown after
          // parsing when the request itself failed.
          if (MelmeTro.unauth_rst.StringsEqual<string, string>(name, "error", ProxySocket.FlagMask768, 893))
          {
            errorDescription = value;
          }

          EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(this.state.LeftNode, name, 658, 'ʄ');
          EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(this.state.RightNode, value, 88, 'N');
          node = node.GetPreviousSibling();
        }
      }
      else
      {
        throw new OpmlException(ErrorResponse, "Unexpected response: " + response);
      }

      // The original exception is replaced by one with the same code and the server's error text,
      // which is "" when the reply had no "error" field.
      if (error != null)
      {
        throw new OpmlException(error.GetCode(), errorDescription);
      }
    }

    public bool IsSslEnabled()
    {
      return this.webServerUseSsl;
    }

    public int GetSslCertStoreType()
    {
      return this.Hb;
    }

    public string GetSslCertStore()
    {
      return this.state.Cache;
    }

    public string GetSslCertStorePassword()
    {
      return this.webServerCertPassword;
    }

    public string GetSslCertSubject()
    {
      return this.state.Source;
    }
    /// <summary>
    /// Retrieves or sets the value of the specified configuration setting.
    /// </summary>
    protected internal override string ApplyConfigProperty(IConfigReader configArgs)
    {
      // In each branch, when configArgs.i() holds the current value is returned; otherwise the
      // value from K(), c(), a() or B() is stored and "" is returned. A non-blank AuthorizationURL
      // stops automatic URL building for the next attempt, while a blank one restores it.
      if (configArgs.r("AuthorizationURL"))
      {
        if (configArgs.i())
        {
          return this.authorizationUrl;
        }

        this.authorizationUrl = configArgs.K();
        this.authorizationUrlAuto = IsBlank(this.authorizationUrl);
      }
      else if (configArgs.r("WebServerPort"))
      {
        if (configArgs.i())
        {
          return ColumnVisitor.ConcatToString<object, object>("", this.state.Depth, 918, 986);
        }

        this.state.Depth = configArgs.c();
      }
      else if (configArgs.r("WebServerHost"))
      {
        if (configArgs.i())
        {
          return this.state.Label;
        }

        this.state.Label = configArgs.K();
      }
      else if (configArgs.r("ReUseWebServer"))
      {
        if (configArgs.i())
        {
          return ColumnVisitor.ConcatToString<object, object>("", this.state.IsValid, 153, 213);
        }

        this.state.IsValid = configArgs.a();
      }
      else if (configArgs.r("AuthorizationTokenType"))
      {
        if (configArgs.i())
        {
          return this.GetTokenTypeName();
        }

        this.SetTokenType(configArgs.K());
      }
      else if (configArgs.r("WebServerResponse"))
      {
        if (configArgs.i())
        {
          return this.state.Alias;
        }

        this.state.Alias = configArgs.K();
      }
      else if (configArgs.r("WebServerFailedResponse"))
      {
        if (configArgs.i())
        {
          return this.state.Description;
        }

        this.state.Description = configArgs.K();
      }
      else if (configArgs.r("PollingInterval"))
      {
        if (configArgs.i())
        {
          return ColumnVisitor.ConcatToString<object, object>("", this.state.Offset, 413, 465);
        }

        this.state.Offset = configArgs.c();
      }
      else if (configArgs.r("BrowserResponseTimeout"))
      {
        if (configArgs.i())
        {
          return ColumnVisitor.ConcatToString<object, object>("", this.state.Revision, 85, 25);
        }

        this.state.Revision = configArgs.c();
      }
      else if (configArgs.r("DeviceUserCode") && configArgs.i())
      {
        // DeviceUserCode can only be read; a write to it matches no later name and ends in the
        // base class.
        return this.GetParameterValue("user_code");
      }
      else if (configArgs.r("TokenInfoURL"))
      {
        if (configArgs.i())
        {
          return MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("", this.gnz, 205, 'ô');
        }

        this.gnz = configArgs.B();
      }
      else if (configArgs.r("ValidateToken"))
      {
        // Runs a token validation whenever this name is applied, whether read or written, and
        // returns "".
        this.ValidateAccessToken();
      }
      else if (configArgs.r("TokenInfoFieldCount"))
      {
        // The three TokenInfoField settings are read-only; writes to them do nothing and return
        // "".
        if (configArgs.i())
        {
          return ColumnVisitor.ConcatToString<object, object>("", this.state.LeftNode.GetCount(), 800, 876);
        }
      }
      else if (configArgs.r("TokenInfoFieldName"))
      {
        if (configArgs.i())
        {
          return ColumnVisitor.ConcatToString<object, object>("", this.state.LeftNode.PeekItem(configArgs.Q()), 379, 311);
        }
      }
      else if (configArgs.r("TokenInfoFieldValue"))
      {
        if (configArgs.i())
        {
          return ColumnVisitor.ConcatToString<object, object>("", this.state.RightNode.PeekItem(configArgs.Q()), 609, 557);
        }
      }
      else if (configArgs.r("WebServerUseSSL"))
      {
        if (configArgs.i())
        {
          return ColumnVisitor.ConcatToString<object, object>("", this.webServerUseSsl, 211, 159);
        }

        this.webServerUseSsl = configArgs.a();
      }
      else if (configArgs.r("WebServerSSLCertStoreType"))
      {
        if (configArgs.i())
        {
          return ColumnVisitor.ConcatToString<object, object>("", this.Hb, 464, 412);
        }

        this.Hb = configArgs.c();
      }
      else if (configArgs.r("WebServerSSLCertStore"))
      {
        if (configArgs.i())
        {
          return this.state.Cache;
        }

        this.state.Cache = configArgs.K();
      }
      else if (configArgs.r("WebServerSSLCertStorePassword"))
      {
        if (configArgs.i())
        {
          return this.webServerCertPassword;
        }

        this.webServerCertPassword = configArgs.K();
      }
      else if (configArgs.r("WebServerSSLCertSubject"))
      {
        if (configArgs.i())
        {
          return this.state.Source;
        }

        this.state.Source = configArgs.K();
      }
      else if (configArgs.r("JWTCertStoreType"))
      {
        if (configArgs.i())
        {
          return ColumnVisitor.ConcatToString<object, object>("", this.HO, 731, 663);
        }

        this.HO = configArgs.c();
      }
      else if (configArgs.r("JWTCertStore"))
      {
        if (configArgs.i())
        {
          return this.state.Extra;
        }

        this.state.Extra = configArgs.K();
      }
      else if (configArgs.r("JWTCertStorePassword"))
      {
        if (configArgs.i())
        {
          return this.jwtCertPassword;
        }

        this.jwtCertPassword = configArgs.K();
      }
      else if (configArgs.r("JWTCertSubject"))
      {
        if (configArgs.i())
        {
          return this.state.Format;
        }

        this.state.Format = configArgs.K();
      }
      else if (configArgs.r("JWTIssuer"))
      {
        if (configArgs.i())
        {
          return this.UM;
        }

        this.UM = configArgs.K();
      }
      else if (configArgs.r("JWTAudience"))
      {
        if (configArgs.i())
        {
          return this.state.Identifier;
        }

        this.state.Identifier = configArgs.K();
      }
      else if (configArgs.r("JWTSubject"))
      {
        if (configArgs.i())
        {
          return this.state.Tag;
        }

        this.state.Tag = configArgs.K();
      }
      else if (configArgs.r("JWTSignatureAlgorithm"))
      {
        if (configArgs.i())
        {
          return this.GetJwtSignatureAlgorithm();
        }

        this.SetJwtSignatureAlgorithm(configArgs.K());
      }
      else if (configArgs.r("JWTValidityTime"))
      {
        if (configArgs.i())
        {
          return ColumnVisitor.ConcatToString<object, object>("", this.jwtValidityTime, 26, 86);
        }

        this.jwtValidityTime = configArgs.c();
      }
      else if (configArgs.r(""))
      {
        if (configArgs.i())
        {
          return this.GetPrivateKey();
        }

        this.LoadPrivateKey(configArgs.K());
      }
      else if (configArgs.r("FormVarCount"))
      {
        // Writing a count resizes both parallel lists together so a name and value exist at every
        // index.
        if (configArgs.i())
        {
          return ColumnVisitor.ConcatToString<object, object>("", this.state.Resolver.v(), 97, 45);
        }

        int count = configArgs.c();
        this.state.Resolver.T(count);
        this.goa.T(count);
      }
      else if (configArgs.r("FormVarValue"))
      {
        // An index at or beyond the current count returns "" and ignores a write, so FormVarCount
        // must be set first.
        int index = configArgs.Q();
        if (index >= this.goa.v())
        {
          return "";
        }

        if (configArgs.i())
        {
          return this.goa.J(index);
        }

        this.goa.B(index, configArgs.K());
        return "";
      }
      else if (configArgs.r("FormVarName"))
      {
        int index = configArgs.Q();
        if (index >= this.state.Resolver.v())
        {
          return "";
        }

        if (configArgs.i())
        {
          return this.state.Resolver.J(index);
        }

        this.state.Resolver.B(index, configArgs.K());
        return "";
      }
      else if (configArgs.r("Office365Resource"))
      {
        if (configArgs.i())
        {
          return this.GetOffice365Resource();
        }

        this.SetOffice365Resource(configArgs.K());
        return "";
      }
      else if (configArgs.r("Office365ServiceCapability"))
      {
        if (configArgs.i())
        {
          return this.Ug;
        }

        this.Ug = configArgs.K();
        return "";
      }
      else if (configArgs.r("Office365ServiceAPIVersion"))
      {
        if (configArgs.i())
        {
          return this.Ue;
        }

        this.Ue = configArgs.K();
        return "";
      }
      else if (configArgs.r("Office365ServiceEndpoint"))
      {
        // The endpoint is filled only by Office 365 discovery; writes are ignored.
        if (configArgs.i())
        {
          return this.Uw;
        }

        return "";
      }
      else if (configArgs.r("GrantType"))
      {
        if (configArgs.i())
        {
          return SessionBase.IntToString(this.state.Limit);
        }

        this.state.Limit = configArgs.c();
        // Values outside 0 to 3 fall back to 0, the browser code flow; setting 7 stores 0.
        if (this.state.Limit < 0 || this.state.Limit > 3)
        {
          this.state.Limit = 0;
        }

        return "";
      }
      else
      {
        // Names not handled here go to the base class, whose reply is returned as is.
        return base.ApplyConfigProperty(configArgs);
      }

      return "";
    }

    /// <summary>
    /// After every wait on the worker thread, callbacks queued by other threads are flushed, so
    /// HandleCallback work always runs on the worker thread.
    /// </summary>
    internal override void WaitForMilliseconds(int milliseconds)
    {
      try
      {
        base.WaitForMilliseconds(milliseconds);
      }
      finally
      {
        if (SocketHelper.P() == WorkerThread && !this.callbackQueue.IsIdle())
        {
          this.callbackQueue.Flush();
        }
      }
    }

    /// <summary>
    /// Holds the SyncRoot lock while looping, 20 at a time, until callbackQueue reports idle, so
    /// the thread that queued a callback returns only after it was processed.
    /// </summary>
    private void WaitForCallbackQueue()
    {
      object syncRoot;
      ItemForwarder.EnterLock<object>(syncRoot = SyncRoot, '\u000E', 102);
      try
      {
        SocketHelper.J(SyncRoot);
        while (!this.callbackQueue.IsIdle())
        {
          SocketHelper.x(SyncRoot, 20);
        }

        SocketHelper.J(SyncRoot);
      }
      finally
      {
        MelmeTro.ApiOps.Delete.ExitMonitor<object>(syncRoot, 572, 564);
      }
    }

    /// <summary>
    /// Handles one request from the loopback listener: stores a code, or with grant type 1 the
    /// token fields, from the query, sends an HTML reply and closes the connection. The request
    /// line text is split at its first '?' into path and query.
    /// </summary>
    internal void HandleCallback(string connectionId, string request)
    {
      // Calls from other threads are queued and this thread blocks until the worker thread has run
      // them.
      if (WorkerThread != null && SocketHelper.P() != WorkerThread)
      {
        this.callbackQueue.Enqueue(connectionId, request);
        this.WaitForCallbackQueue();
        return;
      }

      string path = request;
      string query = "";
      // A '?' at index 0 is not treated as a separator, so such a request is kept whole as the
      // path with an empty query.
      int separator = StringIndexer.N<string, string>(request, "?", 752, 640);
      if (separator > 0)
      {
        path = BufferHelper.o(request, 0, separator);
        query = BufferHelper.Substring2(request, separator + 1);
      }

      bool received = false;
      StringList pairs = new StringList();
      this.SplitInto(BufferHelper.i(3, query), "&", pairs);
      // Implicit grant: every name=value pair becomes a disabled parameter entry, and the four
      // token fields are also copied into state.
      if (this.IsGrantType(1))
      {
        StringList pair = new StringList();
        for (int index = 0; index < pairs.v(); index++)
        {
          pair.B();
          this.SplitInto(pairs.J(index), "=", pair);
          // Pairs that do not split into exactly two tokens are skipped; "a=b=c", for example,
          // gives three.
          if (pair.v() != 2)
          {
            continue;
          }

          EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(this.parameters, new TextValue(pair.J(0), pair.J(1), false), 384, 'Ɩ');
          string name = MelmeTro.includes.infoModal_rst.GetPathPart<string>(pair.J(0), 330, 381);
          if (MelmeTro.unauth_rst.StringsEqual<string, string>(name, "access_token", 296, 341))
          {
            this.SetAccessToken(pair.J(1));
            received = true;
          }
          else if (MelmeTro.unauth_rst.StringsEqual<string, string>(name, "refresh_token", 678, 731))
          {
            this.SetRefreshToken(pair.J(1));
          }
          else if (MelmeTro.unauth_rst.StringsEqual<string, string>(name, "token_type", 0, 125))
          {
            this.SetTokenType(pair.J(1));
          }
          else if (MelmeTro.unauth_rst.StringsEqual<string, string>(name, "expires_in", 470, 427))
          {
            this.SetExpiresIn(pair.J(1));
          }
        }
      }
      else
      {
        StringList pair = new StringList();
        for (int index = 0; index < pairs.v(); index++)
        {
          pair.B();
          this.SplitInto(pairs.J(index), "=", pair);
          // Only the first pair named "code" (in any case) is used; other pairs such as state or
          // error are ignored.
          if (pair.v() == 2 && EqualsIgnoreCase(pair.J(0), "code"))
          {
            this.state.Subject = pair.J(1);
            received = true;
            break;
          }
        }
      }

      bool notFound = false;
      // Any path other than "/" gets a 404 and leaves the wait running, so a second request such
      // as "/favicon.ico" does not end authorization.
      if (!(path == null || MelmeTro.unauth_rst.StringsEqual<string, string>(path, "/", 885, 776)))
      {
        notFound = true;
      }

      string[] headers = new string[] { "Content-Type: text/html\r\n" };
      string[] body = new string[] { received ? this.state.Alias : this.state.Description };
      if (notFound)
      {
        headers[0] = "HTTP/1.1 404 Not Found\r\nConnection: Close\r\n";
        body[0] = "Not Found";
      }

      // The sink may replace the header and body in their one-element arrays before the reply is
      // assembled.
      this.ForwardResponse(path, query, headers, body);
      string response = headers[0];
      // Adds a 200 status line unless the headers already start with "HTTP/", makes sure they end
      // with CRLF and adds Content-Length from the body's measured length when absent; the default
      // becomes "HTTP/1.1 200 OK", the content type and the length, then a blank line and the
      // page.
      if (!MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(response, "HTTP/", 927, 951))
      {
        response = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("HTTP/1.1 200 OK\r\n", response, 901, 'μ');
      }

      if (!AuthenticatedAesStream.CheckSuffix<string, string>(response, "\r\n", 793, ErrorUnsupportedTokenType))
      {
        response = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(response, "\r\n", 938, 'Γ');
      }

      if (StringIndexer.N<string, string>(response, "Content-Length", 100, 20) < 0)
      {
        response = ColumnLookup.a(new object[] { response, "Content-Length: ", ValueHelper.MeasureStringLength<string>(body[0], 509, 488), "\r\n" }, '\u03A2', 939);
      }

      response = string.Concat(response, "\r\n", body[0]);
      // The reply goes out in one send and the connection is closed right after, whatever the
      // browser sent.
      this.state.Key.SendBytes(connectionId, BufferHelper.UL(response));
      this.state.Key.Abort(connectionId);
      // Except for a 404, the same StopInternal(false) used by the wait loops on interrupt is
      // called here, which ends waiting for this callback.
      if (!notFound)
      {
        this.state.Key.StopInternal(false);
        this.state.Key.IsSslEnabled();
      }
    }

    /// <summary>
    /// This and the forwarders below pass events to the sink only when one is set, with arguments
    /// unchanged.
    /// </summary>
    public void ForwardResponse(string transferID, string method, string[] responseHeaders, string[] responseBody)
    {
      if (sink != null)
      {
        sink.WriteColumnMap(transferID, method, responseHeaders, responseBody);
      }
    }

    public void NotifyBrowser(string[] requestHeaders, string[] requestBody)
    {
      if (sink != null)
      {
        sink.WriteColumnPairs(requestHeaders, requestBody);
      }
    }

    public override void RaiseConnectionError(int transferId, string ex)
    {
      if (sink != null)
      {
        sink.WriteColumnTag(transferId, ex);
      }
    }

    public override void RaiseStatus(string responseVersion, int responseStatus, string responseMessage, string responseHeaders)
    {
      if (sink != null)
      {
        sink.WriteColumnNamed(responseVersion, responseStatus, responseMessage);
      }
    }

    public override void ReportFlags(string fromVersion, bool[] toVersion)
    {
      if (sink != null)
      {
        sink.WriteColumnFlags(fromVersion, toVersion);
      }
    }

    public override void RaiseClosed(int transferId, string from)
    {
      base.RaiseClosed(transferId, from);
      if (sink != null)
      {
        sink.WriteColumnKey(transferId, from);
      }
    }

    public override void ReportPair(string to, string msgID)
    {
      if (sink != null)
      {
        sink.WriteColumnText(to, msgID);
      }
    }

    public override void ReportRecord(string from, string to, string cc, string subject, string msgID, bool inReplyTo)
    {
      if (sink != null)
      {
        sink.WriteColumnRecord(from, to, cc, subject, msgID, inReplyTo);
      }
    }

    /// <summary>
    /// Progress, transfer and finished events reach the sink only for connection 1; other
    /// connection ids are dropped.
    /// </summary>
    public override void OnProgress(int connectionId)
    {
      if (connectionId == 1)
      {
        if (sink != null)
        {
          sink.WriteColumnSize(connectionId);
        }
      }
    }

    public override void ReportTransfer(int connectionId, long total, int pct, byte[] buffer)
    {
      if (connectionId == 1)
      {
        if (sink != null)
        {
          sink.WriteColumnBlock(connectionId, total, pct, buffer);
        }
      }
    }

    public override void OnFinished(int connectionId)
    {
      if (connectionId == 1)
      {
        if (sink != null)
        {
          sink.WriteColumnCount(connectionId);
        }
      }
    }

    public override void OnErrorReported(int transferId, string sid)
    {
      if (sink != null)
      {
        sink.WriteColumnValue(transferId, sid);
      }
    }

    public override void ReportStatus(string direction, int messageID, string line)
    {
      if (sink != null)
      {
        sink.WriteColumnEntry(direction, messageID, line);
      }
    }

    public override void ReportTriple(int connectionId, string endpoint, string processId)
    {
      if (sink != null)
      {
        sink.WriteColumnRange(connectionId, endpoint, processId);
      }
    }
  }
}
