/*
 * Builds HTTP Digest authorization header values. A caller sets credentials and the request,
 * passes the server's challenge to ParseChallenge, then calls BuildHeader, which bumps the nonce
 * count and calls ComputeResponse. Challenge fields, the client nonce and the count are kept in
 * instance state that Reset clears; ClearAll also drops the credentials and request data.
 */
using System;
using System.Net.Sockets;
namespace SqlFunctions {
 internal sealed class DigestAuthenticator {
  public void Reset() {
   realm = "";
   qop = "";
   nonce = "";
   opaque = "";
   algorithm = "MD5";
   cnonce = "";
   nonceCount = 0;
  }
  public void ClearAll() {
   Reset();
   userName = "";
   password = "";
   uri = "";
   method = "";
   body = new byte[0];
  }
  private string realm = "";
  private string qop = "";
  private string nonce = "";
  private string opaque = "";
  private string algorithm = "";
  private string cnonce = "";
  private int nonceCount = 0;
  private string userName = "";
  private string password = "";
  private string uri = "";
  private string method = "";
  private byte[] body = new byte[0];
  public DigestAuthenticator() {
   ClearAll();
  }
  public void SetCredentials(string user, string pass) {
   userName = user;
   password = pass;
  }
  public void SetRequest(string requestMethod, string requestUri, byte[] requestBody) {
   method = requestMethod;
   uri = requestUri;
   body = requestBody;
   // A null body becomes empty, so auth-int hashing always has bytes to work on.
   if (body == null) {
    body = new byte[0];
   }
  }
  public void ParseChallenge(string challenge) {
   Reset();
   qop = GetParameter(challenge, "qop");
   algorithm = GetParameter(challenge, "algorithm");
   if (algorithm.Length == 0) {
    algorithm = "MD5";
   }
   realm = GetParameter(challenge, "realm");
   nonce = GetParameter(challenge, "nonce");
   opaque = GetParameter(challenge, "opaque");
   // Only the first offered option equal to auth or auth-int is kept. If none qualifies, qop ends
   // empty and the header leaves out the qop field.
   if (qop.Length > 0) {
    string[] options = ByteUtils.y(qop, ",", true);
    qop = "";
    for (int index = 0; index < options.Length; index++) {
     if (options[index].Equals("auth") || options[index].Equals("auth-int")) {
      qop = options[index];
      break;
     }
    }
   }
   // Derives a fresh client nonce by hashing the challenge fields together with ArrayUtils.J(),
   // and restarts the count at zero.
   if (qop.Length > 0 && !cnonce.StartsWith("*")) {
    object[] parts = new object[6];
    parts[0] = qop;
    parts[1] = algorithm;
    parts[2] = realm;
    parts[3] = nonce;
    parts[4] = opaque;
    parts[5] = ArrayUtils.J();
    cnonce = string.Concat(parts);
    cnonce = Hash(6, cnonce);
    nonceCount = 0;
   }
  }
  /// <summary>
  /// Returns HashPair of Hash(A1) and nonce:[nc:cnonce:qop:]Hash(A2). A1 is user:realm:password,
  /// hashed again with the nonce and client nonce for MD5-sess. A2 is method:uri, with the body
  /// hash appended for auth-int.
  /// </summary>
  public string ComputeResponse() {
   int hashType = -1;
   string clientNonce = cnonce;
   if (clientNonce.StartsWith("*")) {
    clientNonce = ByteUtils.V(clientNonce, 1);
   }
   string a1 = "";
   if (algorithm.StartsWith("MD5")) {
    hashType = 6;
    a1 = string.Concat(new string[] { userName, ":", realm, ":", password });
    if (algorithm.Equals("MD5-sess")) {
     a1 = string.Concat(new string[] { Hash(hashType, a1), ":", nonce, ":", clientNonce });
    }
   }
   string a2 = method + ":" + uri;
   if (ByteUtils.S(qop, "auth-int")) {
    a2 = a2 + ":" + Hash(hashType, ByteUtils.R(body));
   }
   string response = nonce + ":";
   if (qop.Length > 0) {
    // Uses nonceCount after BuildHeader has incremented it, so this nc matches the one written in
    // the header.
    string count = ByteUtils.R(ByteUtils.X(8, ByteUtils.D(nonceCount, 4)));
    response = string.Concat(new string[] { response, count, ":", clientNonce, ":", qop, ":" });
   }
   response += Hash(hashType, a2);
   response = HashPair(hashType, Hash(hashType, a1), response);
   return response;
  }
  public string BuildHeader() {
   // Without a user name or a parsed nonce no header can be formed, so an empty string is
   // returned.
   if (userName.Length == 0 || nonce.Length == 0) {
    return "";
   }
   SpecWriter header = new SpecWriter("Digest username=\"" + userName + "\"");
   header.wb(", realm=\"" + realm + "\"");
   if (qop.Length > 0) {
    header.wb(", qop=\"" + qop + "\"");
   }
   header.wb(", algorithm=\"" + algorithm + "\"");
   header.wb(", uri=\"" + uri + "\"");
   header.wb(", nonce=\"" + nonce + "\"");
   // The increment happens before both the nc field and ComputeResponse read the count, so the
   // first header after a challenge sends count 1.
   byte[] count = ByteUtils.X(8, ByteUtils.D(nonceCount = nonceCount + 1, 4));
   header.wb(", nc=" + ByteUtils.R(count));
   string clientNonce = cnonce;
   if (clientNonce.StartsWith("*")) {
    clientNonce = ByteUtils.V(clientNonce, 1);
   }
   header.wb(", cnonce=\"" + clientNonce + "\"");
   header.wb(", response=\"" + ComputeResponse() + "\"");
   if (opaque.Length > 0) {
    header.wb(", opaque=\"" + opaque + "\"");
   }
   return header.P();
  }
  /// <summary>
  /// Returns the value after name=, with surrounding quotes removed, ending at the first comma
  /// outside quotes, or an empty string when name= is absent. For realm in realm="a", nonce="x":
  /// start lands after the opening quote, the closing quote brings quotes to 0, the comma sets end,
  /// and end steps back over the quote so the span is just a.
  /// </summary>
  private static string GetParameter(string challenge, string name) {
   int end = -1;
   int quotes = 0;
   int start = challenge.IndexOf(name + "=");
   if (start == -1) {
    return "";
   }
   start += name.Length + 1;
   if (challenge[start] == '"') {
    quotes++;
    start++;
   }
   for (int position = start; end == -1 && position < challenge.Length; position++) {
    switch (challenge[position]) {
    case ',':
     if (quotes == 0) {
      end = position;
     }
     if (end > 0 && challenge[end - 1] == '"') {
      end--;
     }
     break;
    case '"':
     quotes--;
     break;
    }
   }
   if (end == -1) {
    end = challenge.Length;
    if (end > start && challenge[end - 1] == '"') {
     end--;
    }
   }
   return ByteUtils.B(challenge, start, end);
  }
  private static string Hash(int hashType, string text) {
   byte[] data = ByteUtils.wy(text);
   data = ByteUtils.X(hashType, data);
   data = ByteUtils.X(8, data);
   return ByteUtils.R(data);
  }
  private static string HashPair(int hashType, string first, string second) {
   return Hash(hashType, first + ":" + second);
  }
 }
}
