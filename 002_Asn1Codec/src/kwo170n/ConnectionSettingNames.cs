/*
 * Collects connection-string key names as string members of one class, so other code in the
 * assembly can refer to a key through a member instead of repeating its literal. Every member
 * before Uy is a const, and C# copies a const's text into each use at compile time. Uy is a static
 * field assigned once when the type initializes. The class has no instance members and no methods,
 * and is read only through its type name. The keys are stored in mixed letter case, and a few
 * names appear twice with different case.
 */
namespace kwo170n
{
	/// <summary>
	/// Declared internal, so only code in the same assembly can reference these members.
	/// </summary>
	internal class ConnectionSettingNames
	{
		/// <summary>
		/// Each value keeps its own spelling and case, such as "PseudoColumns" next to "rtk".
		/// Editing a value changes the literal that every user of that member compiles against.
		/// </summary>
		public const string x = "PseudoColumns";

		public const string y = "rtk";

		public const string k = "server";

		public const string F = "host";

		public const string s = "port";

		public const string P = "database";

		public const string n = "url";

		public const string U = "stsurl";

		public const string q = "user";

		/// <summary>
		/// t and q hold only the key names "password" and "user"; this class keeps no credential
		/// value.
		/// </summary>
		public const string t = "password";

		public const string W = "usesso";

		public const string a = "UseSSL";

		public const string j = "cookies";

		public const string o = "authscheme";

		public const string R = "authcookie";

		public const string L = "accesstoken";

		/// <summary>
		/// I, G and h are key names as well; nothing here holds an actual key or region value.
		/// </summary>
		public const string I = "AccessKey";

		public const string G = "SecretKey";

		public const string h = "Region";

		public const string C = "folderoption";

		public const string d = "Group";

		public const string e = "LoginType";

		public const string V = "LoginURL";

		public const string m = "PageSize";

		public const string B = "Domain";

		public const string z = "usesystemsspi";

		public const string yx = "usedisplaynames";

		public const string yy = "createmultilookupidcolumns";

		public const string yk = "requireservertime";

		public const string yF = "RowScanDepth";

		public const string ys = "connectionobject";

		public const string yP = "WebConsolePort";

		public const string yn = "N1QLPort";

		public const string yU = "Company";

		public const string yq = "Configuration";

		public const string yt = "Language";

		public const string yW = "objectserver";

		public const string ya = "DisableTypeDetection";

		public const string yj = "NumberColumnMode";

		public const string yo = "MaximumRequestRetries";

		public const string yR = "RetryWaitTime";

		public const string yL = "SeparatorCharacter";

		public const string yI = "kerberosspn";

		public const string yG = "kerberostoken";

		public const string yh = "CallbackUrl";

		public const string yC = "OAuthLaunchBrowserCmd";

		public const string yd = "sharepointedition";

		public const string ye = "TypeDetectionScheme";

		public const string yV = "FlattenArrays";

		public const string ym = "FlattenObjects";

		public const string yB = "PeriodsSeparator";

		public const string yz = "Tables";

		public const string kx = "Views";

		public const string ky = "Location";

		public const string kk = "delimiter";

		public const string kF = "IncludeDualTable";

		public const string ks = "enablemultiplesyncs";

		/// <summary>
		/// kP through ka all start with "cachemetadata", and some values are prefixes of others,
		/// such as "cachemetadatatable" and "cachemetadatatablecolumns"; each one is a separate
		/// complete key.
		/// </summary>
		public const string kP = "cachemetadata";

		public const string kn = "cachemetadatatable";

		public const string kU = "cachemetadatatablecolumns";

		public const string kq = "cachemetadataprocedures";

		public const string kt = "cachemetadataprocedureparameters";

		public const string kW = "cachemetadataschema";

		public const string ka = "cachemetadataindex";

		public const string kj = "allowcustomfunctions";

		public const string ko = "storesuppercaseidentifiers";

		public const string kR = "storeslowercaseidentifiers";

		public const string kL = "enforceprimarykeys";

		public const string kI = "cachetransactionsize";

		public const string kG = "cachecommandtimeout";

		public const string kh = "replaceinvaliddateswithnull";

		public const string kC = "ignoretypeerrors";

		/// <summary>
		/// kd holds "supportenhancedsql" while PF further down holds "SupportEnhancedSQL"; the two
		/// strings differ only in letter case and are not equal under an ordinal comparison.
		/// </summary>
		public const string kd = "supportenhancedsql";

		public const string ke = "preloaddatalocation";

		public const string kV = "defaultcolumnsize";

		public const string km = "enableforeignkeydetection";

		public const string kB = "catalog";

		public const string kz = "schema";

		public const string Fx = "profile";

		public const string Fy = "allowreadonlycolumnsinupdate";

		public const string Fk = "applicationsettings";

		public const string FF = "profilesettings";

		public const string Fs = "maxlogfilesize";

		/// <summary>
		/// FP, Fn and FU start with an underscore, which is part of the key text itself.
		/// </summary>
		public const string FP = "_userconnection";

		public const string Fn = "_connection";

		public const string FU = "_defaultlocation";

		public const string Fq = "autocache";

		public const string Ft = "offline";

		public const string FW = "allowupdategrams";

		public const string Fa = "integerprecision";

		public const string Fj = "convertdatetimetogmt";

		public const string Fo = "culture";

		public const string FR = "AllowPreparedStatement";

		public const string FL = "Normalizeschema";

		public const string FI = "readonly";

		public const string FG = "maxprecision";

		public const string Fh = "ignoretypes";

		public const string FC = "OAuthSettingsLocation";

		public const string Fd = "SSLCert";

		public const string Fe = "SSLAcceptServerCert";

		public const string FV = "SSLServerCert";

		public const string Fm = "Logfile";

		public const string FB = "Verbosity";

		/// <summary>
		/// Fz through sF all start with "Firewall" and ss through sj all start with "Proxy"; each
		/// member holds one complete key.
		/// </summary>
		public const string Fz = "FirewallServer";

		public const string sx = "FirewallType";

		public const string sy = "FirewallUser";

		public const string sk = "FirewallPassword";

		public const string sF = "FirewallPort";

		public const string ss = "ProxyAutoDetect";

		public const string sP = "ProxyAuthScheme";

		public const string sn = "ProxySSLType";

		public const string sU = "ProxyServer";

		public const string sq = "ProxyUser";

		public const string st = "ProxyPassword";

		public const string sW = "ProxyPort";

		public const string sa = "ProxyDomain";

		public const string sj = "ProxyExceptions";

		public const string so = "Timeout";

		public const string sR = "HTTPTestFile";

		public const string sL = "GenerateHTTPTestFile";

		public const string sI = "GenerateHTTPTestFileParams";

		public const string sG = "UseHTTPLight";

		public const string sh = "UseManagedSecurityAPI";

		public const string sC = "UseInternalSecurityAPI";

		public const string sd = "UseHTTPKeepAlive";

		public const string se = "RecordToFile";

		public const string sV = "OAuthTokenLeaseTime";

		public const string sm = "OEMOAuthSuccess";

		public const string sB = "OEMOAuthFailure";

		/// <summary>
		/// sz, Px, Py and Pk share the text "SSLClientCert": Px is exactly that text and the other
		/// three extend it.
		/// </summary>
		public const string sz = "SSLClientCertType";

		public const string Px = "SSLClientCert";

		public const string Py = "SSLClientCertPassword";

		public const string Pk = "SSLClientCertSubject";

		public const string PF = "SupportEnhancedSQL";

		public const string Ps = "AllowNonKeyColumnInWhereClause";

		public const string PP = "BooleanAsBit";

		public const string Pn = "querycache";

		public const string PU = "schemacacheduration";

		public const string Pq = "tempdblocation";

		/// <summary>
		/// Pt through Ph all begin with "cache", while Pq ("tempdblocation") and PC
		/// ("QueryCacheLocation") sit among them without that prefix.
		/// </summary>
		public const string Pt = "cachedriver";

		public const string PW = "cacheprovider";

		public const string Pa = "cacheconnection";

		public const string Pj = "cachestatusprovider";

		public const string Po = "cachestatusconnection";

		public const string PR = "cachelocation";

		public const string PL = "cachecatalog";

		public const string PI = "cacheschema";

		public const string PG = "cacheoptions";

		public const string Ph = "cachedbtype";

		public const string PC = "QueryCacheLocation";

		public const string Pd = "CacheQueryResult";

		public const string Pe = "CacheTolerance";

		public const string PV = "NormalizeQuery";

		public const string Pm = "UpperCaseIdentifiers";

		public const string PB = "filename";

		public const string Pz = "CheckPromptMode";

		public const string nx = "PromptMode";

		public const string ny = "ReplicateIgnoreDeletedErrors";

		public const string nk = "ReturnCatalog";

		public const string nF = "ReturnSchema";

		public const string ns = "ConnectOnOpen";

		/// <summary>
		/// nP and nn both contain "generateschemafiles", but nn adds a leading "_ignore_" and is
		/// all lower case, so they are different keys.
		/// </summary>
		public const string nP = "GenerateSchemaFiles";

		public const string nn = "_ignore_generateschemafiles";

		public const string nU = "OutputKey";

		public const string nq = "DateTimeStringFormat";

		public const string nt = "ReplaceInvalidTypesWithNull";

		public const string nW = "ReplicateQueryIndividualRecords";

		public const string na = "KerberosKDC";

		public const string nj = "KerberosRealm";

		public const string no = "SearchBase";

		/// <summary>
		/// nR, nL, nI and nG hold LDAP key names; na and nj just above hold "KerberosKDC" and
		/// "KerberosRealm" in mixed case, unlike yI and yG higher up, which are lower case.
		/// </summary>
		public const string nR = "DefaultLDAPUser";

		public const string nL = "LDAPPassword";

		public const string nI = "LDAPServer";

		public const string nG = "LDAPPort";

		public const string nh = "SearchFilter";

		public const string nC = "SQLEngineCacheSize";

		public const string nd = "ReplicateWaitTime";

		public const string ne = "ReplicateTimeCheckColumns";

		public const string nV = "DisableAutoCommitInBatch";

		public const string nm = "EscapedSQL";

		public const string nB = "BatchSize";

		public const string nz = "MinimumDateTime";

		public const string Ux = "MaxThreads";

		/// <summary>
		/// Uy is built at type initialization by calling ProcessOptions.A.L, so unlike the constants it is a
		/// static field read at run time.
		/// </summary>
		public static string Uy = ProcessOptions.A.L(OptionKey.FT, "QueryPassthrough");
	}
}
