/*
 * Creates and prepares per-request contexts. The constructor reads operation names from the
 * settings at configPath, falls back to fixed defaults, and sets up an event dispatcher, a logger
 * and a request handle. CreateContext wraps a new RequestContext in an OperationContext and fills
 * in the HTTP method, the user agent and proxy settings. ApplyParameters, SetInputItem and
 * ProcessResponse then fill its "_input" item and finish by refreshing the "_meta" link. Static
 * parallel lists record operations, their item arrays and their result items by a shared index,
 * and every new handler overwrites the static operation names.
 */
using System;
using System.Collections;
using MelmeTro;

namespace Asn1Codec
{
internal sealed class MirorelRequestHandler {

    /// <summary>
    /// Operation names read from the settings.
    /// </summary>
    /// <type>String</type>
	public static string LogOperation = "";
	public static string AccessLogOperation = "";
	public static string AuthenticateOperation = "";
	public static string AuthorizeOperation = "";
	public static string WebStartOperation = "";
	public static string WebEndOperation = "";

	public static string DefaultOperation = "";

	public static string PlatformName = ".NET";

    public const string ApiVersion = "v2";
    internal const string EmptyValue = "";
    internal const string CacheExtension = ".cache";
    internal const string ExtensionMarker = "x";
    internal const string LocalCacheUriPrefix = "rsbcache://local/";
    internal const string InvalidSnoValue = "INVALID_UNDEFINED_SNO";
    /// <summary>
    /// Both URIs embed ApiVersion at compile time, so changing ApiVersion changes both namespaces.
    /// </summary>
    public const string NamespaceUri = ("http://www.melmetro.com/ns?BeldeVio/" + ApiVersion + "/");
    public const string AnonymousNamespaceUri = ("http://www.melmetro.com/ns?BeldeVio/" + ApiVersion + "/anonymous/");
    private string configPath;
    private string settingsPath;
    private EventDispatcher dispatcher;
    private int pendingCount;
    /// <summary>
    /// Source holds the DiagnosticLogger and Target holds the request handle. Label holds the
    /// serial number that is copied into every context; the constructor sets it to InvalidSnoValue.
    /// </summary>
    private StaticHeaderTable.Entry state = new StaticHeaderTable.Entry();
    private ErrorInfo errorContext;

	private static void UpdateMetaLink(RequestContext f)
	{
		object w = f.PeekResultItem();
		object z = Utilities2.BuildQueryString(w as FeedElement);
		object meta = f.GetOrAddItem("_meta");
		(meta as FeedElement).SetAttribute("rss:link", MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(Utilities2.GetAppUrl(), "?@html", 837, 'ͼ'));
		f.output.QueryString = z as string;
	}

    /// <summary>
    /// A null config path becomes an empty string. The settings path is kept as given and is also
    /// passed to AssemblyLoader.
    /// </summary>
    public MirorelRequestHandler(string srcpath_file, string settingspath_file) {
        configPath = null;
        settingsPath = null;
        state.Source = null;
        dispatcher = null;
        state.Label = InvalidSnoValue;
        pendingCount = 0;
        state.Target = null;
        errorContext = null;

        if (srcpath_file == null) {
            configPath = EmptyValue;
        } else {
            configPath = srcpath_file;
        }

        settingsPath = settingspath_file;
        object o = new ProfileStore(configPath);

        // Writes the same entry into the shared static store on every construction.
        defaultStore.Put("send", "portSendToPort");

        //Operation Names
        LogOperation = ((ProfileStore)o).GetProfileValue("logoperation");
        if (StringUtil.IsNullOrEmpty(LogOperation)) {
            LogOperation = "appSetAppLogs";
        }
        AccessLogOperation = ((ProfileStore)o).GetProfileValue("accessoperation");
        if (StringUtil.IsNullOrEmpty(AccessLogOperation)) {
            AccessLogOperation = "appSetRequestLogs";
        }
        AuthenticateOperation = (o as ProfileStore).GetProfileValue("authenticateoperation");
        if (StringUtil.IsNullOrEmpty(AuthenticateOperation)) {
            AuthenticateOperation = "appAuthenticate";
        }
        AuthorizeOperation = (o as ProfileStore).GetProfileValue("authorizeoperation");
        if (StringUtil.IsNullOrEmpty(AuthorizeOperation)) {
            AuthorizeOperation = "appAuthorize";
        }
        WebStartOperation = ((ProfileStore)o).GetProfileValue("webstartoperation");
        if (StringUtil.IsNullOrEmpty(WebStartOperation)) {
            WebStartOperation = "appWebStart";
        }
        WebEndOperation = ((ProfileStore)o).GetProfileValue("webendoperation");
        if (StringUtil.IsNullOrEmpty(WebEndOperation)) {
            WebEndOperation = "appWebEnd";
        }

        // The dispatcher is created before the logger because the logger takes the dispatcher as
        // input. The logger comes before the loader for the same reason.
        dispatcher = new EventDispatcher(this);
        //Initialize logging
        state.Source = new DiagnosticLogger(dispatcher);

        object loader = new AssemblyLoader(settingsPath, state.Source);
        // The as cast leaves the handle null when the loader is not a CatalogPath.
        state.Target = loader as CatalogPath;
    }
    
    public CatalogPath GetRequestHandle() {
        return state.Target;
    }

    public string GetConfigPath() {
        return configPath;
    }

    public string GetServiceName() {
        return settingsPath;
    }

    public DiagnosticLogger GetRequestSink() {
        return state.Source;
    }
	
	public EventDispatcher GetHostBridge() {
		return dispatcher;
	}

    public void ApplyParameters(MIRORELContext f, IDictionary k) {
	    CopyInputParams(((OperationContext) f).GetSource(), k);
    }
	
	public static void CopyInputParams(RequestContext f, IDictionary k) {
		// The "_input" item is fetched or created, and RemoveAttribute("*") runs on it before any
		// copying, even when the dictionary is null.
		object n = f.GetOrAddItem("_input");
		(n as FeedElement).RemoveAttribute("*");
		if (k != null) {
			IEnumerator q = ArrayCopyHelper.GetKeys(k);
			while (q.MoveNext()) {
				string w = (string) q.Current;
				object z = ArrayCopyHelper.GetValue(k, w);
				// Keys that ParseEndpoint rejects are passed through StringUtil.aF before use.
				if (Utilities2.ParseEndpoint(w) == null) {
					w = StringUtil.aF(w);
				}
				// A string value is set once. Each element of an IList is set under the key
				// followed by "#", one call per element in list order. Values of any other type
				// are dropped.
				if (z is string) {
					(n as FeedElement).SetAttribute(w, z as string);
				} else if (z is IList) {
					foreach (object ad in (IList) z) {
						(n as FeedElement).SetAttribute(MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(w, "#", 624, 'ɉ'), (string) ad);
					}
				}
			}
		}
		// Format options are applied after all values are in place, and then the meta link is
		// rebuilt from the updated state.
		f.ApplyFormatOptions();
		UpdateMetaLink(f);
	}

	/// <summary>
	/// Follows the same sequence as CopyInputParams, but the new input is copied from the node of
	/// the given item through CopyFrom.
	/// </summary>
	public void SetInputItem(MIRORELContext f, MIRORELItem k) {
		object n = ((OperationContext) f).GetSource();
		object q = (n as RequestContext).GetOrAddItem("_input");
		(q as FeedElement).RemoveAttribute("*");
		object w = ((AttributeItem)(object) k).GetNode();
		(q as FeedElement).CopyFrom((FeedElement) w, false);
		(n as RequestContext).ApplyFormatOptions();
		UpdateMetaLink(n as RequestContext);
	}
	
	public MIRORELContext CreateContext(FeedRequestHandler f, OutputStream k, OutputStream n) {
		object q = null;
		q = new RequestContext(this, f, k, n);
		object w = ContextHolder.GetCurrent();
		// HTTP details are recorded only when the current context is a web context that has a
		// request.
		if (w is WebContext && ((WebContext) w).GetRequest() != null) {
			UpdateMetaLink(q as RequestContext);
			IComparable z = MelmeTro.includes.infoModal_rst.GetPathPart<string>(((WebContext) w).GetRequest().GetHttpMethod(), 660, 675);
			object ac = ((WebContext) w).GetRequest().GetHeader("X-HTTP-Method");
			// A POST that carries an X-HTTP-Method header is recorded with the header's method
			// instead; the POST check ignores case. Every other request records its own method.
			if (ByteConverter.EqualsOrdinalIgnoreCase(z as string, "post") && (string)ac != null) {
				(q as RequestContext).PeekItem().SetAttribute("data:httpmethod", MelmeTro.includes.infoModal_rst.GetPathPart<string>((string)ac, 921, 942));
			} else {
				(q as RequestContext).PeekItem().SetAttribute("data:httpmethod", MelmeTro.includes.infoModal_rst.GetPathPart<string>((string)z, 846, 889));
			}
			object ad = (w as WebContext).GetRequest().GetHeader("User-Agent");
			if (ad as string != null) {
				(q as RequestContext).PeekItem().SetAttribute("data:useragent", MelmeTro.includes.infoModal_rst.GetPathPart<string>((string)ad, 873, 862));
			}
		}
		(q as RequestContext).output.SettingsPath = settingsPath;
		// The profile is read again for every context, so changed proxy settings apply to later
		// contexts. A missing value leaves the output's existing setting in place.
		object af = new ProfileStore(configPath);
		object aj = ((ProfileStore) af).GetProfileValue("proxy_server");
		if (aj as string != null) {
			(q as RequestContext).output.ProxyServer = aj as string;
		}
		aj = ((ProfileStore) af).GetProfileValue("proxy_port");
		if (aj != null) {
			(q as RequestContext).output.ProxyPort = aj as string;
		}
		aj = ((ProfileStore) af).GetProfileValue("proxy_user");
		if (aj != null) {
			(q as RequestContext).output.ProxyUser = aj as string;
		}
		aj = (af as ProfileStore).GetProfileValue("proxy_password");
		if (aj != null) {
			(q as RequestContext).output.ProxyPassword = aj as string;
		}
		aj = ((ProfileStore) af).GetProfileValue("proxy_ssl");
		if (aj != null) {
			(q as RequestContext).output.ProxySsl = aj as string;
		}
		aj = ((ProfileStore) af).GetProfileValue("m");
		if (aj != null) {
			(q as RequestContext).output.ProxyMode = aj as string;
		}
		aj = (af as ProfileStore).GetProfileValue("proxy_auto");
		if (aj as string != null) {
			(q as RequestContext).output.ProxyAuto = (string) aj;
		}
		(q as RequestContext).output.ConfigPath = configPath;
		(q as RequestContext).output.SerialNumber = state.Label;
		object an = new OperationContext(q as RequestContext);
		return (MIRORELContext) an;
	}

	/// <summary>
	/// OData links are added before the server setting is applied to "_input".
	/// </summary>
	public void ProcessRequest(MIRORELContext f, HttpRequestWrapper k, bool n) {
		object q = ((OperationContext) f).GetSource();
		object w = new ODataRequestKeyWord();
		((ODataRequestKeyWord) w).AddODataLinks(q as RequestContext, k, n);
		Utilities2.ApplyServerSetting((q as RequestContext).GetOrAddItem("_input"));
	}

    public void ProcessResponse(MIRORELContext f, HttpRequestWrapper k) {
        object n = ((OperationContext) f).GetSource();

        bool isSoap = false;

        object requestFilter = k.GetAllKeys();
        int filterNumIndex = 0;
        // The scan stops at the first key equal to "@soap". A key list that is not a string array
        // counts as not SOAP.
        while (!isSoap && requestFilter is string[] && filterNumIndex < (requestFilter as string[]).Length)
        {
            isSoap = StringUtil.AreEqual("@soap", (requestFilter as string[])[filterNumIndex]);
            
            ++filterNumIndex;
        }
        ResponseWriter3 iUpdater;
        if (!isSoap) {
            object keyWord = new InputFieldKeyWord();
            iUpdater = (ResponseWriter3) keyWord;
        } else {
            iUpdater = new SoapInputParser();
        }

        // After parsing, format options and then server settings are applied, before any upload
        // values are mapped.
        iUpdater.Parse(n as RequestContext, k);

        (n as RequestContext).ApplyFormatOptions();
        Utilities2.ApplyServerSetting((n as RequestContext).GetOrAddItem("_input"));

        // Each result attribute matching "up_*" is also set under its name without the first three
        // characters, so "up_photo" is copied to "photo". The prefixed entry stays.
        if ((n as RequestContext).output.MapUploadValues) {
            object result = (n as RequestContext).PeekResultItem();
            object filterMatches = (result as FeedElement).FindMatchingItems("up_*");
            int filterIndex = 0;
            while (filterIndex < (filterMatches as ObjectStack2).GetCount()) {
                string name = (string)(filterMatches as ObjectStack2).ReadAt(filterIndex);
                object value = (result as FeedElement).GetValue(name);
                (result as FeedElement).SetAttribute(ByteConverter.SubstringFrom(name, 3), (string)value);
                ++filterIndex;
            }
        }
        
        UpdateMetaLink(n as RequestContext);
    }

    /// <summary>
    /// Stops the dispatcher and drops both references. A second call finds the dispatcher null and
    /// only reassigns the fields.
    /// </summary>
    public void ReleaseResources() {
        if (dispatcher != null) {
            dispatcher.Stop();
        }
        dispatcher = null;

        //Stop Logging
        state.Source = null;
    }

    /// <summary>
    /// Exceptions are swallowed because an exception escaping a finalizer ends the process in .NET.
    /// </summary>
    ~MirorelRequestHandler() {
        try {
            ReleaseResources();
        } catch (Exception) {}
    }

    public ErrorInfo GetErrorContext() {
        return this.errorContext;
    }

    public void SetErrorContext(ErrorInfo f) {
        this.errorContext = f;
    }
	 
	public static ObjectHashtable GetDefaultStore(){
		return defaultStore;
	}

    public static bool loggingEnabled = false;
    private static ObjectHashtable defaultStore = new ObjectHashtable();
    //Operations
    private static ObjectStack2 operations = new ObjectStack2();
    private static ObjectStack2 operationItems = new ObjectStack2();
    private static ObjectStack2 operationResults = new ObjectStack2();

    /// <summary>
    /// Registers an operation together with its items.
    /// </summary>
    public static void RegisterOperation(MIRORELOperation f, MIRORELItem[] k) {
        // A null operation is not registered. The items array is stored as given, and a null
        // result slot is added so the three lists stay aligned.
        if ((object)f != null) {
            EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(operations, f, 872, ';');
            EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(operationItems, k, 711, 'ˑ');
            operationResults.Add(null);
        }
    }

    /// <summary>
    /// Replaces all three lists at once, which drops every registration and every result.
    /// </summary>
    public static void InitializeRegistries() {
        operations = new ObjectStack2();
        operationItems = new ObjectStack2();
        operationResults = new ObjectStack2();
    }

    /// <summary>
    /// Scans every entry and keeps the last match, comparing the ResolveObjectType results of the
    /// two operations by reference. -1 means the operation is not registered.
    /// </summary>
    public static int FindOperationIndex(MIRORELOperation f) {
        int k = -1;
        int n = 0;
        while (n < operations.GetCount()) {
            MIRORELOperation q = (MIRORELOperation) operations.ReadAt(n);
            if ((object)MelmeTro.OdataOps.CheckLicense.ResolveObjectType<object>(f, 656, 'ˉ') == (object)MelmeTro.OdataOps.CheckLicense.ResolveObjectType<object>(q, 562, 'ɫ')) {
                k = n;
            }
            ++n;
        }

        return k;
    }

    /// <summary>
    /// Index -1 gives null, while a registered operation whose items array is null gives an empty
    /// array.
    /// </summary>
    public static MIRORELItem[] GetItemsAt(int f) {
        object k = null;
        if (f != -1) {
            k = (MIRORELItem[])operationItems.ReadAt(f);
            if (!(k as MIRORELItem[] != null)) {
                k = new MIRORELItem[0];
            }
        }
        return k as MIRORELItem[];
    }

    /// <summary>
    /// The index comes from FindOperationIndex so that the result lines up with its operation in
    /// the parallel lists.
    /// </summary>
    public static void SetItemAt(MIRORELItem f, int k) {
        operationResults.PlaceAt(k, f);
    }

    /// <summary>
    /// Returns null when the operation is not registered or when no result has been set for it yet.
    /// </summary>
    public static MIRORELItem FindItemForOperation(MIRORELOperation f) {
        object k = null;
        int n = FindOperationIndex(f);
        if (n != -1) {
            k = (MIRORELItem)operationResults.ReadAt(n);
        }
        return (MIRORELItem)k;

    }
}
}
