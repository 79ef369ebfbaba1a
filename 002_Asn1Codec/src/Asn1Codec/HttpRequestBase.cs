/*
 * Holds the settings for one HTTP request and sends it through a subclass. The settings can be
 * filled from a MIRORELContext's named inputs or set one at a time through getters and setters.
 * Each verb method stores an HTTP method name (and a URL in its overload), then calls the abstract
 * PrepareRequest and returns GetCopyright's result. The subclass therefore reads the shared
 * protected fields as they stand at that moment. Settings stay in place between calls unless Clear
 * or a setter replaces them.
 */
using System.IO;
using System.Security.Authentication;
using System.Net.Sockets;
using System.Net.Security;
using MelmeTro;

namespace Asn1Codec
{
/// <summary>
/// Abstract base whose fields are protected internal, so subclasses and the rest of the assembly
/// read them directly; the accessors below are thin wrappers that add no checks except SetSubject
/// and SetParentText.
/// </summary>
public abstract class HttpRequestBase : IDocumentStore
{
	protected internal MIRORELContext RequestContext;
	protected internal string Url;
	protected internal ObjectHashtable Headers;
	/// <summary>
	/// HeaderNames and HeaderValues are parallel arrays filled only from context inputs; headers
	/// added later through SetDescription go into Headers alone.
	/// </summary>
	protected internal string[] HeaderNames;
	protected internal string[] HeaderValues;
	protected internal string[] InternalConfigs;
	protected internal string User;
	protected internal string Password;
	protected internal string AuthScheme;
	protected internal string KerberosSpn;
	protected internal string KerberosRealm;
	protected internal string KerberosKdc;
	protected internal string ProxyServer;
	protected internal string ProxyAuto;
	/// <summary>
	/// Stays -1 until LoadFromContext reads a proxy port or SetRating assigns one.
	/// </summary>
	protected internal int ProxyPort;
	protected internal string ProxyUser;
	protected internal string ProxyPassword;
	protected internal string ProxyAuthScheme;
	protected internal string ProxyAuthToken;
	protected internal string ProxySslType;
	protected internal string FirewallServer;
	protected internal int FirewallPort;
	protected internal string FirewallUser;
	protected internal string FirewallPassword;
	protected internal string FirewallType;
	protected internal ObjectHashtable QueryParams;
	protected internal int Timeout;
	protected internal string ContentType;
	protected internal string LocalFile;
	protected internal string IfModifiedSince;
	protected internal string Method;
	protected internal string RequestData;
	/// <summary>
	/// The constructor never fills Body; it starts as null, unlike Payload and ResponseBuffer,
	/// which start as empty arrays.
	/// </summary>
	protected internal byte[] Body;
	protected internal bool FollowRedirects;
	protected internal ObjectHashtable Cookies;
	protected internal ObjectHashtable FormData;
	protected internal byte[] Payload;
	protected internal byte[] ResponseBuffer;
	protected internal ObjectHashtable PostValues;
	protected internal string Boundary;
	protected internal byte[] FileContent;
	protected internal string HttpVersion;
	protected internal string EncType;
	protected internal string RecordFile;
	protected internal bool EnableLogging;
	protected internal string Charset;
	protected internal string Referer;
	protected internal string ResponseEncoding;
	protected internal string Accept;
	protected internal string CustomMethod;
	protected internal CallbackBase ClientCertificate;
	protected internal string LogFile;
	protected internal int Verbosity;
	protected internal string ConnectionId;
	protected internal string UserAgent;
	protected internal bool UseManagedSecurityApi;
	/// <summary>
	/// Called by every verb method after Method (and possibly Url) is set; a subclass builds and
	/// performs the request from the current field values here.
	/// </summary>
	protected internal abstract void PrepareRequest();

	public abstract void SetTitle(string name, string value);

	public abstract string GetSubject();

	public abstract string GetPublisher();

	public abstract int GetVersion();

	public abstract string GetLicense();

	public abstract string GetCopyright();

	public abstract byte[] GetThumbnailBytes();

	public abstract System.IO.Stream OpenThumbnailStream();

	internal byte[] RawBody;

	/// <summary>
	/// Sets every field to its default: a 60 timeout, HTTP version "1.1", encoding type "URL",
	/// charset "utf-8", redirects followed, logging on at verbosity 1, proxy SSL type "auto", and
	/// empty tables for headers, query values, cookies, form data and post values.
	/// </summary>
	public HttpRequestBase()
	{
		Url = null;
		Headers = new ObjectHashtable();
		HeaderNames = null;
		HeaderValues = null;
		InternalConfigs = null;
		User = null;
		Password = null;
		AuthScheme = "";
		KerberosSpn = "";
		KerberosRealm = "";
		KerberosKdc = "";
		ProxyServer = null;
		ProxyAuto = "false";
		ProxyPort = -1;
		ProxyUser = null;
		ProxyPassword = null;
		ProxyAuthScheme = null;
		ProxyAuthToken = null;
		ProxySslType = "auto";
		FirewallServer = null;
		FirewallPort = -1;
		FirewallUser = null;
		FirewallPassword = null;
		FirewallType = null;
		QueryParams = new ObjectHashtable();
		Timeout = 60;
		ContentType = null;
		LocalFile = null;
		IfModifiedSince = null;
		Method = null;
		RequestData = null;
		Body = null;
		FollowRedirects = true;
		Cookies = new ObjectHashtable();
		FormData = new ObjectHashtable();
		Payload = new byte[0];
		ResponseBuffer = new byte[0];
		PostValues = new ObjectHashtable();
		Boundary = null;
		FileContent = null;
		HttpVersion = "1.1";
		EncType = "URL";
		RecordFile = null;
		EnableLogging = true;
		Charset = "utf-8";
		Referer = null;
		ResponseEncoding = "";
		Accept = "";
		CustomMethod = null;
		ClientCertificate = null;
		LogFile = null;
		Verbosity = 1;
		ConnectionId = null;
		UserAgent = null;
		UseManagedSecurityApi = false;
	}

	/// <summary>
	/// Runs the default constructor first, so any input the context leaves out keeps its default.
	/// </summary>
	public HttpRequestBase(MIRORELContext context)
		: this()
	{
		RequestContext = context;
		LoadFromContext(context);
	}

	public HttpRequestBase(string url,
		MIRORELContext context)
		: this()
	{
		RequestContext = context;
		// LoadFromContext sets Url from the context, so the explicit url must be assigned
		// afterwards to take effect.
		LoadFromContext(context);
		// This url replaces the one from the context after the http/https check in LoadFromContext
		// has already run, so it is never checked.
		Url = url;
	}

	/// <summary>
	/// Joins the table's entries as key=value pairs separated by "&amp;", passing each value
	/// through StringUtil.aa first. For a table with keys a and b the text is "a=…&amp;b=…". An
	/// empty table produces no pairs. Values are cast to string, so each entry must hold a string.
	/// </summary>
	protected internal string BuildQueryString(ObjectHashtable values)
	{
		ArrayListEnumerator keys;
		string query;
		TextBuilder builder;
		builder = new TextBuilder();
		keys = values.GetKeyList();
		while (keys.HasNext())
		{
			string key;
			key = (string) keys.Next();
			// The builder is empty only before the first pair, so no "&" comes before the first
			// pair or after the last.
			if (builder.Length > 0)
			{
				builder.Append("&");
			}
			builder.Append(key);
			builder.Append("=");
			builder.Append(StringUtil.aa((string) values.Get(key)));
		}
		query = ValueHelper2.ConvertToString<object>(builder, 'ˇ', 740);
		return query;
	}

	/// <summary>
	/// Reads every supported input name from the context into the fields, validating as it goes. It
	/// throws if the URL has the wrong scheme, if header names and values differ in count, or,
	/// through SetSubject, if the HTTP version is unknown. Fields read before the throw keep their
	/// new values.
	/// </summary>
	protected internal void LoadFromContext(MIRORELContext context)
	{
		RequestContext = context;
		Url = context.GetInput("url");
		string[] cookieNames;
		int index;
		int configCount, nameCount, valueCount;
		string cookieName, headerName, headerValue;
		string proxySslType;
		string firewallServer;
		if (!(Url == null || MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(
			MelmeTro.includes.infoModal_rst.GetPathPart<string>(Url, 738, 725), "http://", 21, 61)
			|| MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(
			MelmeTro.includes.infoModal_rst.GetPathPart<string>(Url, 594, 613), "https://", 704, 744)))
		{
			throw LocalizedMessages.CreateException("HttpException",
				"The url must begin with http:// or https://", new object[0]);
		}
		User = context.GetInput("user");
		Password = context.GetInput("password");
		AuthScheme = context.GetInput("authscheme");
		KerberosSpn = context.GetInput("kerberosspn");
		KerberosRealm = context.GetInput("kerberosrealm");
		KerberosKdc = context.GetInput("kerberoskdc");
		// Every input attribute matching "cookie:*" is read. The first seven characters, the
		// length of "cookie:", are cut from its name, and the value is stored under the rest in
		// QueryParams.
		cookieNames = RequestContext.GetInputItem().ListAttrs("cookie:*");
		if (cookieNames != null)
		{
			index = 0;
			while (index < cookieNames.Length)
			{
				cookieName = cookieNames[index];
				QueryParams.Put(ByteConverter.SubstringFrom(cookieName, 7), RequestContext.GetInput(
					cookieName));
				index++;
			}
		}
		// The presence test uses GetInputCount, but the array size comes from GetAttrCount on the
		// input item.
		if (context.GetInputCount("internalconfig") > 0)
		{
			configCount = context.GetInputItem().GetAttrCount("internalconfig");
			InternalConfigs = new string[configCount];
			index = 0;
			while (index < configCount)
			{
				InternalConfigs[index] = context.GetInput("internalconfig", index);
				index++;
			}
		}
		RecordFile = context.GetInput("recordtofile");
		if (context.GetInputCount("header:name") > 0)
		{
			nameCount = context.GetInputItem().GetAttrCount("header:name");
			valueCount = context.GetInputCount("header:value");
			// Names and values pair up by index, so unequal counts stop loading with an exception
			// instead of pairing the wrong entries.
			if (nameCount != valueCount)
			{
				throw new LocalizedException(
					"Mismatch between header:name and header:value parameters");
			}
			HeaderNames = new string[nameCount];
			HeaderValues = new string[valueCount];
			index = 0;
			while (index < nameCount)
			{
				headerName = context.GetInput("header:name", index);
				headerValue = context.GetInput("header:value", index);
				HeaderNames[index] = headerName;
				HeaderValues[index] = headerValue;
				// Besides the ordered arrays, each pair also goes into the Headers table keyed by
				// name.
				Headers.Put(headerName, headerValue);
				index++;
			}
		}
		// The default timeout of 60 stays unless the timeout input passes this check.
		if (!StringUtil.aR(context.GetInput("timeout")))
		{
			Timeout = StringUtil.e(context, "timeout",
				"http");
		}
		ProxyServer = context.GetInput("proxy_server");
		ProxyAuto = context.GetInput("proxy_auto");
		// When the proxy_auto input fails this check it becomes "false"; otherwise it keeps a
		// transformed form of the given value.
		if (StringUtil.aR(ProxyAuto))
		{
			ProxyAuto = "false";
		}
		else
		{
			ProxyAuto = MelmeTro.includes.infoModal_rst.GetPathPart<string>(ProxyAuto, 190, 137);
		}
		// Proxy port, credentials, token, scheme and SSL type are read only when a proxy server is
		// given and proxy_auto is not "true". Otherwise ProxyPort stays -1 and the others stay
		// null.
		if (!StringUtil.aR(ProxyServer) && !MelmeTro.unauth_rst.StringsEqual<string, string>(ProxyAuto,
			"true",
			624, 525))
		{
			ProxyPort = StringUtil.e(context, "proxy_port", "http");
			ProxyUser = context.GetInput("proxy_user");
			ProxyPassword = context.GetInput("proxy_password");
			ProxyAuthToken = context.GetInput("proxy_authtoken");
			ProxyAuthScheme = context.GetInput("proxy_authscheme");
			proxySslType = context.GetInput("proxy_ssltype");
			// A missing proxy_ssltype leaves the "auto" default rather than storing null.
			if (!(proxySslType == null))
			{
				ProxySslType = proxySslType;
			}
		}
		firewallServer = context.GetInput("firewall_server");
		// The firewall server is stored even when absent, but port, user, password and type are
		// read only when a server is given.
		SetThumbnailText(firewallServer);
		if (!StringUtil.aR(firewallServer))
		{
			SetCount(StringUtil.e(context, "firewall_port", "http"));
			SetPrimaryLink(context.GetInput("firewall_user"));
			SetSecondaryLink(context.GetInput("firewall_password"));
			SetComment(context.GetInput("firewall_type"));
		}
		Method = context.GetInput("method");
		// An absent followredirects input keeps redirects on. Any given value is handed to
		// ParseBoolFlag.
		if (StringUtil.aR(context.GetInput("followredirects")))
		{
			FollowRedirects = true;
		}
		else
		{
			FollowRedirects = execmodel.SelectStatement.ParseBoolFlag<string>(context.GetInput("followredirects"), '/', 27);
		}
		IfModifiedSince = context.GetInput("ifmodifiedsince");
		ContentType = context.GetInput("contenttype");
		SetParentText(context.GetInput("data"));
		// Goes through SetSubject, so a null version becomes "1.1" and an unrecognized one throws.
		SetSubject(context.GetInput("httpversion"));
		EncType = context.GetInput("enctype");
		if (StringUtil.aR(EncType))
		{
			EncType = "URL";
		}
		// Referer and charset replace their defaults only when given, so charset stays "utf-8"
		// otherwise.
		string referer = context.GetInput("referer");
		if (!StringUtil.aR(referer))
		{
			this.Referer = referer;
		}
		string charset = context.GetInput("charset");
		if (!StringUtil.aR(charset))
		{
			this.Charset = charset;
		}
		// The log file and connection id are read only when a verbosity input is present; without
		// it, logfile is ignored and Verbosity stays 1.
		if (!StringUtil.aR(context.GetInput("verbosity")))
		{
			LogFile = context.GetInput("logfile");
			Verbosity = StringUtil.rW(context.GetInput("verbosity"), 1);
			this.ConnectionId = context.GetInput("connectionid");
		}
		// The input name here is mixed case, "UseManagedSecurityAPI", unlike the lowercase names
		// above; false is passed along with it.
		UseManagedSecurityApi = StringUtil.rg(context.GetInput("UseManagedSecurityAPI"),
			false);
	}

	public void SetEnableLogging(bool enabled)
	{
		EnableLogging = enabled;
	}

	public void SetRecordFile(string path)
	{
		RecordFile = path;
	}

	public void SetLogFile(string path)
	{
		LogFile = path;
	}

	public void SetVerbosity(int level)
	{
		Verbosity = level;
	}

	public void SetPair(string name, string value)
	{
		PostValues.Put(name, value);
	}

	public void Attach(CallbackBase certificate)
	{
		ClientCertificate = certificate;
	}

	public void SetDescription(string name, string value)
	{
		Headers.Put(name, value);
	}

	/// <summary>
	/// Sends a GET to the current Url and returns GetCopyright's result after PrepareRequest has
	/// run. The verb methods that follow work the same way, differing only in the method name they
	/// store and in whether they first replace Url.
	/// </summary>
	public string GetTitle()
	{
		string result;
		// Method keeps "get" after this call, so a later Send repeats this verb unless Method
		// changes.
		Method = "get";
		PrepareRequest();
		result = GetCopyright();
		return result;
	}

	public string FindByTitle(string url)
	{
		string result;
		Url = url;
		Method = "get";
		PrepareRequest();
		result = GetCopyright();
		return result;
	}

	public string GetAuthor()
	{
		string result;
		Method = "post";
		PrepareRequest();
		result = GetCopyright();
		return result;
	}

	public string FindByAuthor(string url)
	{
		string result;
		Url = url;
		Method = "post";
		PrepareRequest();
		result = GetCopyright();
		return result;
	}

	public string GetDescription()
	{
		string result;
		Method = "put";
		PrepareRequest();
		result = GetCopyright();
		return result;
	}

	public string FindByDescription(string url)
	{
		string result;
		Url = url;
		Method = "put";
		PrepareRequest();
		result = GetCopyright();
		return result;
	}

	public string Patch()
	{
		string result;
		Method = "patch";
		PrepareRequest();
		result = GetCopyright();
		return result;
	}

	public string Patch(string url)
	{
		string result;
		Url = url;
		Method = "patch";
		PrepareRequest();
		result = GetCopyright();
		return result;
	}

	public string GetCategory()
	{
		string result;
		Method = "delete";
		PrepareRequest();
		result = GetCopyright();
		return result;
	}

	public string FindByCategory(string url)
	{
		string result;
		Url = url;
		Method = "delete";
		PrepareRequest();
		result = GetCopyright();
		return result;
	}

	public string GetKeywords()
	{
		string result;
		Method = "head";
		PrepareRequest();
		result = GetCopyright();
		return result;
	}

	public string FindByKeyword(string url)
	{
		string result;
		Url = url;
		Method = "head";
		PrepareRequest();
		result = GetCopyright();
		return result;
	}

	/// <summary>
	/// Stores "upload" as the method name; FindByTag stores the same name after setting Url.
	/// </summary>
	public string Upload()
	{
		string result;
		Method = "upload";
		PrepareRequest();
		result = GetCopyright();
		return result;
	}

	/// <summary>
	/// Unlike the other verb methods, leaves Method as it is. That is the value from the last verb
	/// call, from LoadFromContext, or null from the constructor.
	/// </summary>
	public string Send()
	{
		string result;
		PrepareRequest();
		result = GetCopyright();
		return result;
	}

	public string FindByTag(string url)
	{
		string result;
		Url = url;
		Method = "upload";
		PrepareRequest();
		result = GetCopyright();
		return result;
	}

	/// <summary>
	/// Resets only the per-request tables and the local file, with HeaderNames and HeaderValues set
	/// back to null. Cookies, form data, credentials, proxy, firewall, Method, Url and timeout
	/// settings survive.
	/// </summary>
	public void Clear()
	{
		Headers = new ObjectHashtable();
		HeaderNames = null;
		HeaderValues = null;
		QueryParams = new ObjectHashtable();
		LocalFile = null;
		PostValues = new ObjectHashtable();
	}

	public ObjectHashtable GetPrimaryLink()
	{
		return Cookies;
	}

	public void SetCookies(ObjectHashtable cookies)
	{
		Cookies = cookies;
	}

	public void SetFormData(ObjectHashtable formData)
	{
		FormData = formData;
	}

	public ObjectHashtable GetSecondaryLink()
	{
		return FormData;
	}

	public string GetComment()
	{
		return ResponseEncoding;
	}

	public void SetResponseEncoding(string encoding)
	{
		ResponseEncoding = encoding;
	}

	public string GetRevision()
	{
		return Accept;
	}

	public void SetAccept(string accept)
	{
		Accept = accept;
	}

	public string GetModifier()
	{
		return HttpVersion;
	}

	/// <summary>
	/// Normalizes the version: null or "1.1" gives "1.1", "1.0" or "1" gives "1.0", and anything
	/// else throws with the given text, leaving HttpVersion unchanged.
	/// </summary>
	public void SetSubject(string version)
	{
		if (version == null)
		{
			HttpVersion = "1.1";
			return;
		}
		else if (MelmeTro.unauth_rst.StringsEqual<string, string>(version,
			"1.0",
			601, 548) || MelmeTro.unauth_rst.StringsEqual<string, string>(version,
			"1",
			700, 705))
		{
			HttpVersion = "1.0";
			return;
		}
		else if (MelmeTro.unauth_rst.StringsEqual<string, string>(version,
			"1.1",
			796, 865))
		{
			HttpVersion = "1.1";
		}
		else
		{
			throw new LocalizedException("Unknown HTTP Protocol version: " + version);
		}
	}

	public string GetLocation()
	{
		return Url;
	}

	public void SetLocation(string url)
	{
		Url = url;
	}

	public void SetParentLink(ObjectHashtable headers)
	{
		Headers = headers;
	}

	public ObjectHashtable GetParentLink()
	{
		return Headers;
	}

	public string GetOrigin()
	{
		return User;
	}

	public void SetAuthor(string user)
	{
		User = user;
	}

	public string GetSource()
	{
		return Password;
	}

	public void SetDescriptionText(string password)
	{
		Password = password;
	}

	public string GetStatus()
	{
		return AuthScheme;
	}

	public void SetCategory(string scheme)
	{
		AuthScheme = scheme;
	}

	public string GetKerberosSpn()
	{
		return KerberosSpn;
	}

	public void SetKerberosSpn(string spn)
	{
		KerberosSpn = spn;
	}

	public string GetReference()
	{
		return ProxyServer;
	}

	public void SetKeywords(string server)
	{
		ProxyServer = server;
	}

	public string GetProxyAuto()
	{
		return ProxyAuto;
	}

	public void SetProxyAuto(string auto)
	{
		ProxyAuto = auto;
	}

	public void SetRating(int port)
	{
		ProxyPort = port;
	}

	public int GetRating()
	{
		return ProxyPort;
	}

	public void SetSubjectText(string user)
	{
		ProxyUser = user;
	}

	public string GetRemark()
	{
		return ProxyUser;
	}

	public void SetVersionText(string password)
	{
		ProxyPassword = password;
	}

	public string GetNote()
	{
		return ProxyPassword;
	}

	public void SetPublisherText(string scheme)
	{
		ProxyAuthScheme = scheme;
	}

	public string GetFootnote()
	{
		return ProxyAuthScheme;
	}

	public void SetLicenseText(string token)
	{
		ProxyAuthToken = token;
	}

	public string GetIdentifier()
	{
		return ProxyAuthToken;
	}

	public void SetCopyrightText(string sslType)
	{
		ProxySslType = sslType;
	}

	public string GetMarker()
	{
		return ProxySslType;
	}

	public void SetThumbnailText(string server)
	{
		FirewallServer = server;
	}

	public string GetLabel()
	{
		return FirewallServer;
	}

	public void SetCount(int port)
	{
		FirewallPort = port;
	}

	public int GetCount()
	{
		return FirewallPort;
	}

	public void SetPrimaryLink(string user)
	{
		FirewallUser = user;
	}

	public string GetTail()
	{
		return FirewallUser;
	}

	public void SetSecondaryLink(string password)
	{
		FirewallPassword = password;
	}

	public string GetHead()
	{
		return FirewallPassword;
	}

	public string GetBody()
	{
		return FirewallType;
	}

	public void SetComment(string type)
	{
		FirewallType = type;
	}

	public string GetCustomMethod()
	{
		return CustomMethod;
	}

	public void SetCustomMethod(string method)
	{
		CustomMethod = method;
	}

	public ObjectHashtable GetContentLink()
	{
		return QueryParams;
	}

	public void SetRevisionLink(ObjectHashtable queryParams)
	{
		QueryParams = queryParams;
	}

	/// <summary>
	/// Adds one entry to QueryParams, the same table that cookie inputs from LoadFromContext fill.
	/// </summary>
	public void SetRange(string name, string value)
	{
		QueryParams.Put(name, value);
	}

	public int GetSize()
	{
		return Timeout;
	}

	public void SetModifierRank(int timeout)
	{
		Timeout = timeout;
	}

	public string GetExtra()
	{
		return ContentType;
	}

	public void SetContentType(string contentType)
	{
		ContentType = contentType;
	}

	public string GetSeparator()
	{
		return LocalFile;
	}

	public void SetLocationText(string data)
	{
		SetParentText(data);
	}

	/// <summary>
	/// When LocalFile is null or empty and at least one pair was added through SetPair, returns
	/// those pairs as a query string from BuildQueryString. Otherwise returns LocalFile as stored,
	/// which can be null or empty when there are no post values.
	/// </summary>
	public string GetSuffix()
	{
		string data;
		if ((LocalFile == null || MelmeTro.unauth_rst.StringsEqual<string, string>(LocalFile,
			"",
			889, 772)) && PostValues.GetCount() > 0)
		{
			data = BuildQueryString(PostValues);
		}
		else
		{
			data = LocalFile;
		}
		return data;
	}

	public void SetParentText(string data)
	{
		// Input that fails this check leaves any earlier LocalFile in place instead of clearing
		// it.
		if (!StringUtil.aR(data))
		{
			if (MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(data,
				"file://",
				907, 931))
			{
				LocalFile = StringUtil.Q(ByteConverter.SubstringFrom(data,
					ValueHelper.MeasureStringLength<string>("file://", 263, 274)));
			}
			else
			{
				LocalFile = data;
			}
		}
	}

	public void SetOriginText(string date)
	{
		IfModifiedSince = date;
	}

	public string GetPrefix()
	{
		return IfModifiedSince;
	}

	public bool IsPrefixed()
	{
		return FollowRedirects;
	}

	public void SetPrefixed(bool follow)
	{
		FollowRedirects = follow;
	}

	public string GetAlias()
	{
		return Referer;
	}

	public void SetStatusText(string referer)
	{
		Referer = referer;
	}

	public string GetCharset()
	{
		return Charset;
	}

	public void SetCharset(string charset)
	{
		Charset = charset;
	}

	public void SetUserAgent(string userAgent)
	{
		UserAgent = userAgent;
	}
}

}
