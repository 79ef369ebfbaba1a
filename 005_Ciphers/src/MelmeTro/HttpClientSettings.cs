/*
 * Plain holder of HTTP request options as public fields with no behavior: credentials, method,
 * URL, extra headers, timeout and proxy details.
 */
namespace MelmeTro
{
  public class HttpClientSettings
  {
    public HttpClientSettings() {}

    /// <summary>
    /// Starts at -1, which matches none of the scheme constants below (0, 1, 2), so no scheme is
    /// selected by default.
    /// </summary>
    public int auth = -1;
    public string otherHeaders = null;
    public string password = null;
    public string method = null;
    public string url = null;
    public string user = null;
    public string authtoken = null;
    public static int AUTHORIZATIONSCHEME_BASIC = 0;
    public static int AUTHORIZATIONSCHEME_DIGEST = 1;
    public static int AUTHORIZATIONSCHEME_NTLM = 2;
    public int timeout = 60;
    public string proxy_type = null;
    public string proxy_server = null;
    public string proxy_user = null;
    public string proxy_port = null;
    public string proxy_password = null;
    public string proxy_auto = null;
    public string proxy_authscheme = null;
    public string proxy_ssl = null;
  }
}
