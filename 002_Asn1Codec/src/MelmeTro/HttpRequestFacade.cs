/*
 * Presents an HttpRequest through IHttpRequestFacade and merges three parameter sources: the form,
 * the query string, and bare query tokens that have no '='. The constructor parses those bare
 * tokens once into _params, so every later name or value lookup sees them. GetValues gives form
 * values precedence over everything from the URL.
 */
using System;
using System.Collections;
using System.IO;
using System.Web;
using MelmeTro;

namespace MelmeTro
{
    internal class HttpRequestFacade : IHttpRequestFacade{
        /// <summary>
        /// Bare query tokens in raw URL order, not URL-decoded; filled once by LoadMerged.
        /// </summary>
        private ArrayList _params;
        private void LoadMerged()
        {
            String query = req.Url.Query;
            if (String.IsNullOrEmpty(query))
                return;
            // Drops the leading '?' and splits on '&'. For "?debug&x=1" the pieces are "debug" and
            // "x=1", and only "debug" has no '=' and is kept.
            String[] pairs = query.Substring(1).Split('&');
            foreach (string pair in pairs)
            {
                String[] kv = pair.Split('=');
                // Only a piece with no '=' at all counts as a bare token; "x=" splits into two
                // parts and is skipped.
                if (kv.Length == 1)
                    _params.Add(kv[0]);
            }
        }
        
        private HttpRequest req= null;

        public HttpRequestFacade(HttpRequest req)
        {
            this.req = req;
            _params = new ArrayList();
            // Must run after req is assigned, since LoadMerged reads req.Url.
            LoadMerged();
        }
        internal HttpRequest Unwrap()
        {
            return this.req;
        }
        public String AppPath
        {
	        get { return req.ApplicationPath; }
        }

        public String[] Names
        {
            get
            {
                // The array is sized to the sum of the three sources and filled in order: bare
                // tokens, query keys, then form keys. A name that appears in several sources
                // appears several times.
                var al =
                    new String[_params.Count
                        + req.QueryString.Count
                        + req.Form.Count];
                var i = 0;
                foreach (var p in _params) al[i++] = (String) p;
                foreach (var q in req.QueryString.AllKeys) al[i++] = q;
                foreach (var f in req.Form.AllKeys) al[i++] = f;
                return al;
            }
        }
        public String GetValue(String key)
        {
            String[] ps = this.GetValues(key);
            return ps != null && ps.Length > 0 ? ps[0] : null;
        }

        public String[] GetValues(String key)
        {
            var values = new System.Collections.Generic.List<String>();
            // When the form has the key, its values are returned alone and the URL is ignored.
            if (req.Form[key] != null)
                return req.Form.GetValues(key);
            // A bare token contributes an empty string ahead of any query values; for "?a&a=1" the
            // result is ["", "1"]. A key found nowhere gives an empty array, which GetValue turns
            // into null.
            if (_params.Contains(key))
                values.Add("");
            if (req.QueryString[key] != null)
                values.AddRange(req.QueryString.GetValues(key));
            return values.ToArray();
        }

        public String HttpMethod{        	
            get { return req.HttpMethod; }
        }

        public String UserHostAddress
        {
            get { return req.UserHostAddress; }
        }

        public string GetBaseUrl()
        {
            return this.req.Url.ToString();
        }

        public int ContentLength
        {
            get { return req.ContentLength; }
        }

        public string[] Keys
        {
            get { return req.QueryString.AllKeys; }
        }

        public String GetQueryStringValue(String key)
        {
            return req.QueryString[key];
        }

        public string[] CookieNames
        {
            get
            {			    
                var names = new String[req.Cookies.Count];
			    int i = 0;
			    foreach (String c in req.Cookies)
				    names[i++] = c;
			    return names;
		    }
	    }

        public string GetCookieValue(string key)
        {
            var value = req.Cookies[key];
            return value != null ? value.Value : null;
        }
        
        public String RequestPath
        {
            get { return req.Url.AbsolutePath; }
        }

        public String RequestType
        {
            get { return req.HttpMethod; }
        }

        public String ContentType
        {
            get { return req.ContentType; }
        }

        public string[] HeaderNames
        {
            get { return req.Headers.AllKeys; }
        }

        public string GetHeader(string key)
        {
            return req.Headers[key];
        }

        public IStreamReadFacade GetFile()
        {
            return (IStreamReadFacade)req.InputStream;
        }

        public String ReadContent()
        {
            var encoding = req.ContentEncoding;
            // Both the reader and the request input stream are disposed when reading ends, so the
            // body can be read only once through this method.
            using (var br = req.InputStream)
            using (var sd = new StreamReader(br, encoding))
                return sd.ReadToEnd();
        }

        public String RawUrl
        {
            get { return req.RawUrl; }
        }

        public string GetValueFor(String key)
        {
            // The request indexer searches query string, form, cookies and server variables, in
            // that order, returning the first match.
            return req[key];
        }

        public string[] FormKeys
        {
            get { return req.Form.AllKeys; }
        }

        public string GetKey(string key)
        {
            return req.QueryString[key];
        }

        public string GetFormValue(String key)
        {
            return req.Form[key];
        }

        public string[] QueryKeys
        {
            get { return req.QueryString.AllKeys; }
        }

        public String RemoteAddress
        {
            get { return req.UserHostAddress; }
        }

        public String QueryString
        {
            get { return req.QueryString.ToString(); }
        }

        public Boolean IsSecureConnection
        {
            get { return req.IsSecureConnection; }
        }

        public Boolean IsInRole(String role)
        {
            // Checks the principal of the current thread's context, not one tied to the wrapped
            // request.
            return HttpContext.Current.User.IsInRole(role);
        }

        public void Transfer(String path)
        {
            // Passing true keeps the form and query string for the target page.
            HttpContext.Current.Server.Transfer(path, true);
        }
    }
}
