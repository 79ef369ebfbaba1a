namespace Asn1Codec
{
  /// <summary>The names the response's callers use, on the ResponseWriter interface.</summary>
  internal static class ResponseWriterCalls
  {
    public static void AX(this ResponseWriter response, int code, string description) { response.SetStatus(code, description); }

    public static void XD(this ResponseWriter response) { response.ClearContent(); }

    public static int XV(this ResponseWriter response) { return response.GetStatusCode(); }

    public static void SetStatus(this ResponseWriter response, int code) { response.SetStatusCode(code); }

    public static void Redirect(this ResponseWriter response, string location) { ((ResponseAdapter)response).GetHttpResponse().Redirect(location, false); }

    public static void WriteFile(this ResponseWriter response, string path) { response.WriteFileAndFlush(path); }

    public static void Write(this ResponseWriter response, byte[] buffer, int offset, int count) { response.WriteBytes(buffer, offset, count); }

    public static string GetRedirectLocation(this ResponseWriter response) { return ((ResponseAdapter)response).GetHttpResponse().RedirectLocation; }

    public static bool GetBufferOutput(this ResponseWriter response) { return ((ResponseAdapter)response).GetHttpResponse().BufferOutput; }

    public static void SetBufferOutput(this ResponseWriter response, bool buffer) { ((ResponseAdapter)response).GetHttpResponse().BufferOutput = buffer; }

    public static void SetStatusDescription(this ResponseWriter response, string description) { ((ResponseAdapter)response).GetHttpResponse().StatusDescription = description; }
  }
}
