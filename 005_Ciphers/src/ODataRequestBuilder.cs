/*
 * Publishes OData details of the current request onto the context's current item. It records the
 * unescaped path and query and, when a service host request exists, stores the body for Atom or
 * JSON content types. It also stores the absolute request URL as odata:link. Last, it copies every
 * request parameter whose name starts with '$' under an "odata:" name. The method writes only into
 * context items and returns null.
 */
using System.IO;
using MelmeTro;

namespace Ciphers {

  internal sealed class ODataRequestBuilder {

    /// <summary>
    /// Content type whose bodies are stored under both odata:postdata and atom:postdata.
    /// </summary>
    private static string ATOMTYPE = "application/atom+xml";
    /// <summary>
    /// Content type whose bodies are stored only under json:postdata.
    /// </summary>
    private static string jsonType = "application/json";

    /// <summary>
    /// Publishes the OData request details to the current item.
    /// </summary>
    /// <param name="context"></param>
    /// <param name="request">Request to read the path, query and parameters from.</param>
    /// <param name="ignoreWSDL"></param>
    /// <returns></returns>
    public AnnotationSource BuildODataLinks(FeedContext context, RequestReader request, bool ignoreWSDL) {
      string           path = request.GetPathInfo();
      string           query = request.GetQueryString();
      AnnotationSource global = context.GetCurrentItem();

      // Only when ignoreWSDL is set and the current row yields a non-null H("") result: the
      // "@wsdl" input value is set to null, odata:wsdl is marked "true", and the output mode is
      // cleared.
      if (ignoreWSDL && context.GetCurrentRow().H("") != null) {
        context.GetItemByName("_input").kT("@wsdl", (string)null);
        global.kT("odata:wsdl", "true");
        context.OutputOptions.Mode = "";
      }

      global.kT("odata:path", StringUtil.UnescapeValue(path));
      global.kT("odata:query", StringUtil.UnescapeValue(query));

      // The host can be null or have no request. In that case no body or link is recorded, but
      // path, query and '$' parameters are still published.
      IServiceHost host = ConfigurationStore.E();
      if (host != null && host.GetRequest() != null) {
        object _type = host.GetRequest().GetHeader("Content-Type");
        try {
          if (_type is string) {
            // An empty or null body stores nothing, so the postdata names stay unset.
            if (ZipEntryMetadata.EvaluateStringCondition((string)_type, ATOMTYPE, 779, 891)) {
              string _postData = host.GetRequest().ReadBody();
              if (!StringUtil.IsNullOrEmpty(_postData)) {
                global.kf("odata:postdata", _postData);
                global.kf("atom:postdata", _postData);
              }
            } else if (ZipEntryMetadata.EvaluateStringCondition((string)_type, jsonType, 466, 418)) {
              string _postData = host.GetRequest().ReadBody();
              if (!StringUtil.IsNullOrEmpty(_postData)) {
                global.kf("json:postdata", _postData);
              }
            }
          }

          string _scheme = "http";
          // The scheme becomes "https" only when the HTTPS server variable, after TransformValue,
          // compares equal to "on".
          if (ObjectStack.AreStringsEqual(CsvWriter.TransformValue(host.GetRequest().GetServerVariable("HTTPS"), 774, 796), "on", 1016, 902)) {
            _scheme = "https";
          }
          string location = _scheme + "://" + host.GetRequest().GetServerVariable("HTTP_HOST") + host.GetRequest().GetUrlPath();
          string _query = host.GetRequest().GetQueryString();
          if (!StringUtil.IsNullOrEmpty(_query)) {
            location = location + "?" + _query;
          }
          global.kf("odata:link", location);
        }
        catch (IOException) {}
      }

      string[] names = request.GetAllKeys();
      for (int n = 0; n < names.Length; n++) {
        string _name = names[n];
        // Only names that begin with '$' are OData options. Empty names and all others are
        // skipped.
        if (StringUtil.IsNullOrEmpty(_name) || _name[0] != '$') {
          continue;
        }
        string[] values = request.GetValues(_name);
        // The '$' is dropped, so "$filter" becomes "odata:filter". Repeated values follow the same
        // "#" suffix rule as the input binder.
        string cName = "odata:" + ByteConverter.SubstringFromIndex(_name, 1);
        if (values.Length == 0) {
          global.fz(cName, "");
        } else for (int v = 0; v < values.Length; v++) {
          if (v == 0) {
            global.fz(cName, values[v]);
          }
          else {
            global.fz(cName + "#", values[v]);
          }
        }
      }
      return null;
    }
  }
}
