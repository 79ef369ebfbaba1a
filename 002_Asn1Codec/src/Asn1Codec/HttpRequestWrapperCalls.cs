namespace Asn1Codec
{
  /// <summary>The names the request's callers use, on the HttpRequestWrapper interface.</summary>
  internal static class HttpRequestWrapperCalls
  {
    /// <summary>The HTTP method of the request.</summary>
    public static string Xn(this HttpRequestWrapper request) { return request.GetServerVariable("REQUEST_METHOD"); }

    public static string XA(this HttpRequestWrapper request) { return request.GetUrlPath(); }

    public static string Xj(this HttpRequestWrapper request) { return request.GetApplicationPath(); }
  }
}
