using System;

namespace MelmeTro {
/// <summary>
/// The current HTTP context as the runtime reads it: the user, the request, the response and the
/// session, each behind its own facade.
/// </summary>
internal interface IHttpContextFacade
{
    String AuthType { get; }
    IHttpRequestFacade Request { get; }
    IHttpResponseFacade Response { get; }
    IHttpSessionFacade Session { get; }
    String User { get; }
    Boolean IsSecureConnection { get; }
    Boolean IsInRole(String r);
    String Map(String T);
}

/// <summary>
/// The HTTP request: its values (form, query string, cookies, headers), its address and body.
/// </summary>
internal interface IHttpRequestFacade
{
    String AppPath { get; }
    String[] Names { get; }
    String GetValue(String key);
    String[] GetValues(String key);
    String HttpMethod { get; }
    String UserHostAddress { get; }
    string GetBaseUrl();
    int ContentLength { get; }
    string[] Keys { get; }
    String GetQueryStringValue(String key);
    string[] CookieNames { get; }
    string GetCookieValue(string key);
    String RequestPath { get; }
    String RequestType { get; }
    String ContentType { get; }
    string[] HeaderNames { get; }
    string GetHeader(string key);
    IStreamReadFacade GetFile();
    String ReadContent();
    String RawUrl { get; }
    string GetValueFor(String key);
    string[] FormKeys { get; }
    string GetKey(string key);
    string GetFormValue(String key);
    string[] QueryKeys { get; }
    String RemoteAddress { get; }
    String QueryString { get; }
    Boolean IsSecureConnection { get; }
    Boolean IsInRole(String role);
    void Transfer(String path);
}

/// <summary>
/// The HTTP response: headers, cookies, status, redirect and body output.
/// </summary>
internal interface IHttpResponseFacade
{
    void SetHeader(String key, String value);
    void SetCookie(String key, String value);
    void End();
    void SetResponse(int statusCode, String statusDescription);
    Boolean BufferOutput { get; set; }
    int StatusCode { get; }
    void SetStatusCode(int sc);
    void SetStatusDescription(String sd);
    void Redirect(String url);
    void DoFlush(byte[] bytes, int offset, int count);
    String ContentType { get; set; }
}

/// <summary>
/// The HTTP session's values by name.
/// </summary>
internal interface IHttpSessionFacade
{
    String[] Names { get; }
    String GetValue(String key);
    void SetValue(String key, String value);
}

/// <summary>
/// An uploaded request body read as a stream; HttpRequestFacade.GetFile casts the request's input
/// stream to it.
/// </summary>
internal interface IStreamReadFacade
{
}
}
