/*
 * Declares an internal view of an HTTP request. Getters return strings and string arrays for path
 * parts, headers, cookies, query, form and server variables, body text, client address and
 * languages. Two bool checks cover Ajax and role, and TransferTo takes a path.
 */
namespace Asn1Codec
{
  internal interface HttpRequestWrapper
  {
    bool IsAjaxRequest();

    bool IsUserInRoleCheck(string role);

    string GetPathInfo();

    string[] GetCookieValues();

    string GetCookieValue(string name);

    string GetRequestPath();

    string[] GetQueryKeys();

    string GetHeader(string name);

    string GetHttpMethod();

    string GetRequestUri();

    string GetFilePath();

    string GetServerVariable(string name);

    string[] GetAcceptedLanguages();

    /// <summary>
    /// Returns the length as an int.
    /// </summary>
    int GetContentLength();

    string GetUrlPath();

    string GetApplicationPath();

    string GetServerName();

    string ReadBodyText();

    /// <summary>
    /// Returns an OutputStream, whatever the member name suggests.
    /// </summary>
    OutputStream GetRequestEncoding();

    string GetFormValue(string name);

    string[] GetServerVariableNames();

    string[] GetValues(string name);

    string GetQueryValue(string name);

    string GetParameterValue(string name);

    string[] GetAllHeaderNames();

    string[] GetAllKeys();

    string GetRequestText();

    string GetUserHostAddress();

    /// <summary>
    /// The only member here that returns nothing; WebContext.GetRequest hands out instances of this
    /// contract.
    /// </summary>
    void TransferTo(string path);
  }
}
