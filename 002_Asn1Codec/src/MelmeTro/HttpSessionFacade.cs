/*
 * Reads and writes string values in the ASP.NET session of a given context, treating a missing
 * session as empty: no names, null values, and writes that are silently dropped.
 */
using System;
using System.Web;

namespace MelmeTro {
  internal class HttpSessionFacade : IHttpSessionFacade
  {
    private HttpContext _context = null;

    public HttpSessionFacade(HttpContext context) {
      _context = context;
    }

    public String[] Names {
        get {
            // A null session yields a zero-length array instead of an exception.
            int total = _context.Session == null ? 0 : _context.Session.Count;
            String[] names = new String[total];
            for (int i = 0; i < total; i++)
                names[i] = _context.Session.Keys[i];
            return names;
        }
    }

    public String GetValue(String key) {
        Object s = _context.Session == null ? null : _context.Session[key];
        // Stored objects come back through ToString, so non-string values read as their text form.
        return s != null ? s.ToString() : null;
    }
    public void SetValue(String key, String value) {
        if (_context.Session != null)
            _context.Session[key] = value;
    }

  }
}
