namespace Asn1Codec
{
  /// <summary>The names the response's callers use, on the ResponseWriter interface.</summary>
  internal static class ResponseWriterCalls
  {
    public static void AX(this ResponseWriter response, int code, string description) { response.SetStatus(code, description); }

    public static void XD(this ResponseWriter response) { response.ClearContent(); }

    public static int XV(this ResponseWriter response) { return response.GetStatusCode(); }
  }
}
