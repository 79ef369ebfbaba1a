/*
 * Exposes HTTP cookies as named items under "_cookies". A name is either a plain cookie name such
 * as "sid" or "cookie:key" for one sub-value of a multi-value cookie, and ResolveValue and
 * SetAttribute split names at the colon in the same way. Plain reads go through the host's request
 * object, while keyed reads, listing and all writes use the current HttpContext. Writes go to the
 * response cookie collection, which updates an existing cookie or creates and adds a new one. The
 * host is fetched once, in the constructor, from ConfigurationStore.
 */
namespace Ciphers {
  using System;
  using System.Collections.Specialized;
  using System.Web;

  internal sealed class CookieHandler:Asn1Codec.ItemBase
  {
    public const string CookiesName = "_cookies";

    /// <summary>
    /// If host ends up null, SelectItems returns an empty list and SetAttribute writes nothing.
    /// </summary>
    public CookieHandler(Asn1Codec.RequestContext context) {
      this.CookieNameFilter = "*";
      this.host = null;
      this.Response = null;

      this.ItemName = CookiesName;

      this.host = ConfigurationStore.GetHost();
      this.Response = context;
    }

    /// <summary>
    /// Wildcard checked by SelectItems against "cookie:key" names. It defaults to "*" and is set by
    /// CloneSelected.
    /// </summary>
    public string CookieNameFilter;
    private const string Underscores = "___";
    private IServiceHost host;

    public override Asn1Codec.FeedElement CloneSelected(string filter, bool flag) {
      CookieHandler handler = new CookieHandler(this.Response);

      handler.CookieNameFilter = filter;
      Asn1Codec.FeedElement result = (Asn1Codec.FeedElement)handler;

      return result;
    }

    /// <summary>
    /// Example: "prefs:theme" gives cookieName from TransformValue("prefs") and key "theme", while
    /// "sid" leaves cookieName "" and key "sid". The result is "" rather than null when nothing is
    /// found.
    /// </summary>
    public override string ResolveValue(string name, bool flag) {
      string cookieName = "";
      string key = name;
      string value = "";
      int colon = DotIndexFinder.IndexOf<string>(name, ':', 773, 867);

      if(colon != -1) {
        cookieName = CsvWriter.TransformValue<string>(ByteConverter.Substring(name, 0, colon), 192, 218);
        key = ByteConverter.SubstringFromIndex(name, colon + 1);
      }

      // With no cookie name, the host request is asked for the key. The lookup runs twice, once to
      // test for null and once to take the value.
      if(!(AtomFeedWriter3.GetStringLength<string>(cookieName, 'ï', 147) > 0)) {
        if(this.host.GetRequest().GetCookieValue(key) != null) {
          value = this.host.GetRequest().GetCookieValue(key);
        }
      } else {
        HttpContext context = ContentWrapper.GetCurrentContext(854, '̤') as HttpContext;

        // A keyed read needs both the cookie and its Values collection. A missing sub-key becomes
        // "" through the ?? operator.
        if(!(BlobState.GetCookie<HttpCookieCollection, string>(context.Request.Cookies, cookieName, 260, 269) == null || context.Request.Cookies[cookieName].Values == null)) {
          value = context.Request.Cookies[cookieName].Values[key] ?? "";
        }
      }

      return value;
    }

    /// <summary>
    /// Listing reads the current HttpContext request cookies and returns a new list on each call.
    /// </summary>
    public override Asn1Codec.ObjectStack2 SelectItems(string pattern, bool flag) {
      Asn1Codec.ObjectStack2 names;

      if(pattern == null) {
        pattern = "*";
      }
      names = new Asn1Codec.ObjectStack2();

      if(this.host != null) {
        HttpContext context = ContentWrapper.GetCurrentContext(44, '^') as HttpContext;

        string[] cookieNames = FeedbackSizeWriter.GetAllKeys<HttpCookieCollection>(context.Request.Cookies, 'À', 157);

        for(int i = 0; i < cookieNames.Length; i++) {
          string cookieName = cookieNames[i];
          HttpCookie cookie = BlobState.GetCookie<HttpCookieCollection, string>(context.Request.Cookies, cookieName, 994, 1003) as HttpCookie;

          // A cookie with sub-keys contributes one "cookie:key" entry per sub-key, and each entry
          // must match both pattern and CookieNameFilter. A cookie without sub-keys goes to the
          // else branch and is added by plain name with no pattern check.
          if(TreeNode.HasKeys<HttpCookie>(cookie, '\u0379', 821)) {
            string[] keys = FeedNode.GetAllKeys<NameValueCollection>(CodecException.GetValues<HttpCookie>(cookie, 858, 'ͯ'), 814, '̙') as string[];

            for(int j = 0; j < keys.Length; j++) {
              string attr = Pbkdf2.JoinStrings<string, string, string>(cookieName, ":", keys[j], 'ķ', 'Ŀ');

              if(WildcardMatcher.MatchPattern(attr, pattern) && WildcardMatcher.MatchPattern(attr, CookieNameFilter)) {
                FinallyElement.AppendItem<object, System.Collections.ArrayList>(names, attr, 126, ';');
              }
            }
          } else {
            names.Add(cookieName);
          }
        }
      }

      return names;
    }

    /// <summary>
    /// Writes only touch the response cookies. A plain name sets the whole cookie value, and
    /// "cookie:key" sets one entry in that cookie's Values.
    /// </summary>
    public override void SetAttribute(string name, string value) {
      string cookieName = "";
      string key = name;
      HttpContext context = ContentWrapper.GetCurrentContext(916, 'Ϧ') as HttpContext;

      int colon = DotIndexFinder.IndexOf<string>(name, ':', 364, 266);

      HttpCookie cookie;

      if(colon != -1) {
        cookieName = CsvWriter.TransformValue<string>(ByteConverter.Substring(name, 0, colon), 81, 75);
        key = ByteConverter.SubstringFromIndex(name, colon + 1);
      }

      // Without a host nothing is written, though the context and colon position have already been
      // computed.
      if(this.host != null) {
        if(!(AtomFeedWriter3.GetStringLength<string>(cookieName, ';', 770) > 0)) {
          // An existing response cookie with this name is updated in place; otherwise a new one is
          // created, given the value and added.
          cookie = BlobState.GetCookie<HttpCookieCollection, string>(EncryptedDataEncoder.GetCookies<HttpResponse>(SessionProvider.GetResponse<HttpContext>(context, 'ϴ', 'ά'), 'ɚ', 'Ʉ'), key, 754, 763) as HttpCookie;

          if(cookie == null) {
            cookie = new HttpCookie(key);

            ResourcePath.SetCookieValue<HttpCookie, string>(cookie, value, 567, 'ɵ');

            FeedFileReader.AddCookie<HttpCookieCollection, HttpCookie>(EncryptedDataEncoder.GetCookies<HttpResponse>(SessionProvider.GetResponse<HttpContext>(context, 'ɡ', 'ȹ'), 'ϩ', 'Ϸ'), cookie, 266, 271);
          } else {
            ResourcePath.SetCookieValue<HttpCookie, string>(cookie, value, 508, 'ƾ');
          }
        } else {
          // The keyed branch looks up the response cookie by cookieName. If that cookie is
          // missing, a new one is created with only this sub-key and added.
          cookie = EncryptedDataEncoder.GetCookies<HttpResponse>(SessionProvider.GetResponse<HttpContext>(context, 'ʍ', '˕'), 'ɥ', 'ɻ')[cookieName];

          if(cookie == null) {
            cookie = new HttpCookie(cookieName);

            cookie.Values[key] = value;
            context.Response.Cookies.Add(cookie);
          } else {
            cookie.Values[key] = value;
          }
        }
      }
    }
  }
}
