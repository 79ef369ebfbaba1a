/*
 * Declares an internal view of an HTTP response: headers, cookies, status, content type, redirect
 * location, caching, byte and file output, content clearing and a client-connected check.
 * WebContext.GetResponse returns it.
 */
namespace Asn1Codec
{
  internal interface ResponseWriter
  {
    void AddHeader(string key, string value);

    void SetCookie(string key, string value);

    void ClearContent();

    void SetStatus(int code, string description);

    bool IsClientConnected();

    /// <summary>
    /// This is a separate member from SetStatus, which also takes a description.
    /// </summary>
    void SetStatusCode(int code);

    int GetStatusCode();

    void SetContentType(string contentType);

    void WriteFileAndFlush(string path);

    void SetRedirectLocation(string location);

    void WriteBytes(byte[] buffer, int offset, int length);

    void SetCacheable(bool cacheable);

    string GetContentType();
  }
}
