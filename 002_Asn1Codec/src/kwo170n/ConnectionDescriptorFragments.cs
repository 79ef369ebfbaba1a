/*
 * Static catalogue of connection-setting text, with a private constructor so it cannot be created
 * from outside. Most constants are markup fragments that declare input or output parameters, each
 * with a description and sometimes allowed values, a default or a source key. Many plain key-name
 * constants repeat the name attribute of a fragment exactly, so renaming one side without the
 * other splits them apart. The rest are four groups of small integer codes and two fixed
 * descriptive strings. The y overloads build a namespace declaration for a named operation set,
 * filling in a missing prefix or version.
 */
namespace kwo170n
{
	internal class ConnectionDescriptorFragments
	{
		/// <summary>
		/// Namespace declaration whose prefix matches the ssl: prefix used by the output names in
		/// d, V and P.
		/// </summary>
		public const string u = "<ns prefix='ssl' name='http://www.melmetro.com/ns?ssl/' />";

		/// <summary>
		/// Same form as u for the meta prefix; no fragment in this class uses a meta: name.
		/// </summary>
		public const string t = "<ns prefix='meta' name='http://www.melmetro.com/ns?meta/' />";

		/// <summary>
		/// sslmode allows exactly the four listed values and declares NONE as its default.
		/// </summary>
		public const string q = "<input name=sslmode              desc='The SSL mode to use while connecting to your server.' default='NONE' values='NONE,IMPLICIT,EXPLICIT,AUTO' />";

		/// <summary>
		/// Unlike q, this fragment puts values before default, so attribute order is not fixed
		/// across fragments; tC holds this key name.
		/// </summary>
		public const string B = "<input name=transfermode         desc='The mode to be used to transfer the file.' values='DEFAULT,ASCII,BINARY' default='DEFAULT'/>";

		/// <summary>
		/// Three inputs in one fragment: the two key inputs name their source keys through a source
		/// attribute, and the secret one is also marked with password style; the token input has
		/// neither.
		/// </summary>
		public const string e = "<input name=accesskey           desc='The Amazon Web Services access key.' source='aws_accesskey'/><input name=secretkey           desc='The Amazon Web Services secret key.' source='aws_secretkey' style='password'/><input name=authtoken           desc='The access token Id for a Google Web application.'/>";

		/// <summary>
		/// Header name/value inputs whose names end in #; tw and tJ hold the same names without the
		/// #.
		/// </summary>
		public const string f = "<input name=header:name#            desc='The name for each custom header to pass with the request.' /><input name=header:value#           desc='The value for each custom header to pass with the request.' />";

		/// <summary>
		/// P begins with this exact element and then V, followed by the remaining certificate
		/// outputs.
		/// </summary>
		public const string d = "<output name=ssl:issuer          desc='The issuer of the SSL certificate.' />";

		public const string V = "<output name=ssl:subject         desc='The subject of the SSL certificate.' />";

		/// <summary>
		/// Its ssl:status# entry is tied by its description to the showsslstatus input declared in
		/// a.
		/// </summary>
		public const string P = "<output name=ssl:issuer          desc='The issuer of the SSL certificate.' /><output name=ssl:subject         desc='The subject of the SSL certificate.' /><output name=ssl:effectivedate    desc='A date before which the certificate is not valid.'/><output name=ssl:expirationdate   desc='A date after which the certificate is not valid.'/><output name=ssl:issuer           desc='The issuer of the SSL certificate.' /><output name=ssl:publickey        desc='The public key of the certificate.'/><output name=ssl:serialnum        desc='The serial number of the certificate encoded as a String.'/><output name=ssl:status#          desc='Shows the progress of the secure connection. Only returned if &apos;showsslstatus&apos; is TRUE.'/><output name=ssl:subject          desc='The subject of the SSL certificate.' />";

		/// <summary>
		/// Its description ties this log output to the showlog input declared in N.
		/// </summary>
		public const string K = "<output name=log#                desc='The log for all the communication between the client and the server. Only returned if &apos;showlog&apos; is TRUE.'/>";

		/// <summary>
		/// Unlike K and the status entry in P, this error output has no input that switches it on.
		/// </summary>
		public const string M = "<output name=error#              desc='List of any nonfatal errors encountered during the operation.'/>";

		/// <summary>
		/// R holds this input's key name; its default is given through a def attribute with TRUSTED
		/// rather than a default attribute.
		/// </summary>
		public const string G = "<input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thumbprint, or the SHA-1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/>";

		/// <summary>
		/// Client certificate inputs for store name, store type (one of a fixed list of store
		/// kinds), password and subject, where an asterisk picks the first certificate in the
		/// store.
		/// </summary>
		public const string dxe = "<input name='sslclientcert'     desc='The name of the certificate store for the client certificate.' /><input name='sslclientcerttype' desc='The store type of the client certificate.' values='USER,MACHINE,PFXFILE,PFXBLOB,JKSFILE,JKSBLOB,PEMKEY_FILE,PEMKEY_BLOB,PUBLIC_KEY_FILE,PUBLIC_KEY_BLOB,SSHPUBLIC_KEY_BLOB,P7BFILE,P7BBLOB,SSHPUBLIC_KEY_FILE,PPKFILE,PPKBLOB,XMLFILE,XMLBLOB' /><input name='sslclientcertpassword' desc='The password of the client certificate.' /><input name='sslclientcertsubject' desc='The subject of the client certificate. Using an asterisk will find the first certificate in the store.' />";

		/// <summary>
		/// Defaults to FALSE, so the ssl:status# output in P is withheld unless TRUE is passed.
		/// </summary>
		public const string a = "<input name=showsslstatus       desc='Whether to return the list of SSL status messages.' values='FALSE,TRUE' default='FALSE'/>";

		/// <summary>
		/// Defaults to FALSE, so the log# output in K is withheld unless TRUE is passed.
		/// </summary>
		public const string N = "<input name=showlog             desc='Whether to return the list of log messages generated during the operation.' value='FALSE,TRUE' default='FALSE'/>";

		/// <summary>
		/// Key name matching the sslcert input declared in G.
		/// </summary>
		public const string R = "sslcert";

		/// <summary>
		/// tl holds this key; UTF-8 is the declared default.
		/// </summary>
		public const string I = "<input name='charset'           desc='The charset of the exchanged/transferred data.' default='UTF-8'/>";

		/// <summary>
		/// tR holds this key, and the verbosity input in C refers to it.
		/// </summary>
		public const string l = "<input name='logfile'           desc='The file where exchanged/transferred data is logged.'/>";

		/// <summary>
		/// Has neither a default nor a value list; by its description it only applies to the file
		/// named by logfile.
		/// </summary>
		public const string C = "<input name='verbosity'         desc='The detail level to use when logging the exchanged/transferred data to the file specified by the logfile input.'/>";

		/// <summary>
		/// Declared default is 60 seconds; by its description, 0 turns the limit off.
		/// </summary>
		public const string H = "<input name='timeout'           desc='The timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />";

		/// <summary>
		/// By their descriptions, both inputs apply only when authscheme is Negotiate.
		/// </summary>
		public const string w = "<input name='kerberoskdc'       desc='The KDC setting of Kerberos, available when authscheme is Negotiate. '/><input name='kerberosrealm'     desc='The Realm setting of Kerberos, available when authscheme is Negotiate. '/>";

		/// <summary>
		/// tx holds this key without the trailing #.
		/// </summary>
		public const string J = "<input name=internalconfig#     desc='Sets an internal configuration setting.'/>";

		/// <summary>
		/// Five firewall inputs, each with a source key equal to its name except firewall_server,
		/// whose source is firewall_host; the type defaults to NONE among four listed values.
		/// </summary>
		public const string x = "<input name='firewall_server'   desc='The IP address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='The port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='The user Id used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='The password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>";

		/// <summary>
		/// Eight proxy inputs: the first five carry source keys equal to their names, proxy_auto
		/// defaults to FALSE, and authscheme and ssltype use def for BASIC and AUTO.
		/// </summary>
		public const string S = "<input name='proxy_server'      desc='The IP address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not the proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='The port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='The user Id used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='The password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The authentication scheme of the proxy server.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The SSL type of the proxy server.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>";

		/// <summary>
		/// Unlike the other fragments, these input names are in mixed case, and the three later
		/// inputs each refer back to CertificateStore.
		/// </summary>
		public const string O = "<input name='CertificateStore'         desc='The name of the certificate store for the client certificate. CertificateStoreType specifies the type of the certificate store specified by CertificateStore. If the store is password protected, specify the password in CertificateStorePassword.' /><input name='CertificateStoreType'     desc='The store type of the certificate store specified by the CertificateStore input.' /><input name='CertificateStorePassword' desc='The password of the certificate store specified by the CertificateStore input.' /><input name='CertificateSubject'       desc='The subject of the certificate store specified by the CertificateStore input. Using an asterisk will find the first certificate in the store.' />";

		/// <summary>
		/// z, tu, tt, tq and tB repeat the five firewall input names in x.
		/// </summary>
		public const string z = "firewall_type";

		public const string tu = "firewall_server";

		public const string tt = "firewall_port";

		public const string tq = "firewall_user";

		public const string tB = "firewall_password";

		/// <summary>
		/// te through tG repeat all eight proxy input names in S; ty has no fragment in this class.
		/// </summary>
		public const string te = "proxy_server";

		public const string tf = "proxy_auto";

		public const string td = "proxy_port";

		public const string tV = "proxy_user";

		public const string tP = "proxy_password";

		public const string tK = "proxy_ssltype";

		public const string tM = "proxy_authscheme";

		public const string tG = "proxy_authtoken";

		public const string ty = "proxy_exceptions";

		public const string ta = "useragent";

		public const string tN = "timeout";

		public const string tR = "logfile";

		public const string tI = "verbosity";

		public const string tl = "charset";

		public const string tC = "transfermode";

		public const string tH = "sensitiveurlparams";

		public const string tw = "header:name";

		public const string tJ = "header:value";

		public const string tx = "internalconfig";

		/// <summary>
		/// None of the cookie or error-handling keys from here to qd has a fragment in this class.
		/// </summary>
		public const string tS = "cookiename";

		public const string tO = "cookievalue";

		public const string tz = "errorcodepath";

		public const string qu = "errormessagepath";

		public const string qt = "errorretryvalue";

		public const string qq = "errorretrypath";

		public const string qB = "errormessageencoding";

		public const string qe = "retrymatch";

		public const string qf = "errormaxreqretries";

		public const string qd = "errorretrywaittime";

		/// <summary>
		/// Four groups of integer codes follow, and their values repeat across groups, so a number
		/// alone does not show which group it belongs to.
		/// </summary>
		public const int j = 0;

		public const int dxf = 1;

		public const int dxg = 2;

		public const int dxh = 3;

		public const int dxi = 0;

		public const int dxj = 1;

		public const int c = 2;

		public const int L = 3;

		/// <summary>
		/// This group runs from 0 to 4 out of declaration order: i=0, r=1, o=2, s=3, dxk=4.
		/// </summary>
		public const int i = 0;

		public const int s = 3;

		public const int o = 2;

		public const int dxk = 4;

		public const int r = 1;

		public const int n = 0;

		public const int Q = 1;

		public const int dxl = 2;

		public const int dxm = 3;

		/// <summary>
		/// qP is qV plus a suffix that announces gzip acceptance.
		/// </summary>
		public const string qV = "EvdeFen Data Provider Engine - www.evdefen.com";

		public const string qP = "EvdeFen Data Provider Engine - www.evdefen.com - Accepts: gzip";

		private ConnectionDescriptorFragments()
		{
		}

		/// <summary>
		/// Uses name as its own prefix, so y("x") gives the same result as y("x", "x", 1).
		/// </summary>
		public static string y(string name)
		{
			return y(name, name) as string;
		}

		/// <summary>
		/// Fixes the version at 1.
		/// </summary>
		public static string y(string name, string prefix)
		{
			return y(name, prefix, 1);
		}

		/// <summary>
		/// Passes prefix, name, the Ops/v text and the boxed int version, interleaved with fixed
		/// markup, as a seven-item array to SystemCertificateStore.B with '4' and 16; the as-cast
		/// turns a non-string result into null.
		/// </summary>
		public static string y(string name, string prefix, int version)
		{
			return (object)SystemCertificateStore.B(new object[7] { "<ns prefix='", prefix, "' name='http://www.melmetro.com/ns?", name, "Ops/v", version, "/' />" }, '4', 16) as string;
		}
	}
}
