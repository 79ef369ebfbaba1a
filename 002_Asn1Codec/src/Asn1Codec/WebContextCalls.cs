namespace Asn1Codec
{
  /// <summary>The names the web context's callers use, on the WebContext interface.</summary>
  internal static class WebContextCalls
  {
    public static HttpRequestWrapper yf(this WebContext context) { return context.GetRequest(); }
  }
}
