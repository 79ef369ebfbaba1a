using System;
using System.Web;

using MelmeTro;

namespace MelmeTro.Formatters {

  /// <summary>
  /// Exposes the toabsolutepath formatter.
  /// </summary>
  public class ToAbsolutePath : FormatterBase, IFormatter {
    AttributeDefinition _attr;
    public ToAbsolutePath() {
      _attr = new AttributeDefinition();
      String __tmp = "toabsolutepath";
      _attr.Name = __tmp;
    }

    public String GetInfo() {
      return "<mirorel:info title='[rss:attr | " + _attr.Name + "()]' desc='Makes a relative web application file path absolute.'>"
            + "<ns prefix='Path'           name=http://www.provider.example/formatters/path />"
            + "<output desc='Absolute file path.'/>"
            + "</mirorel:info>";
    }

    /// <summary>
    /// Resolves against the current request, so it throws unless an HTTP context exists.
    /// </summary>
    public override String Format(String rawString, String[] arParams) {
      if (HttpContext.Current == null) {
        throw new MIRORELException(_attr.Name, "The formatter " + _attr.Name
              + " can only be called from a web server containing a valid HTTP Context.");
      }
      // Null, empty or slash-containing input gets a "~" prefix so MapPath resolves from the
      // application root: "/data/a.txt" becomes "~/data/a.txt", and empty becomes "~", the root
      // itself. Names without a slash stay relative to the current request's directory.
      if (rawString == null || rawString.Length == 0 || rawString.Contains("/")) {
        rawString = "~" + rawString;
      }
      try {
        return HttpContext.Current.Server.MapPath(rawString);
      }
      catch (Exception) {
        throw new MIRORELException(_attr.Name, "The formatter " + _attr.Name
          + " can only be called from a web server containing a valid HTTP Context.");
      }
    }
  }

  /// <summary>
  /// Exposes the urlresolve formatter.
  /// </summary>
  public class UrlResolve : FormatterBase, IFormatter {
    public String GetInfo() {
      return "<mirorel:info title='[rss:attr | urlresolve()]' desc='Makes a relative path relative to the application root.'>"
            + "<ns prefix=HTML             name=http://www.provider.example/formatters/html />"
            + "<output desc='Relative file path.'/>"
            + "</mirorel:info>";
    }
    public override String Format(String rawString, String[] arParams) {
      // Input that is empty or contains a slash is returned with the "~" prefix and is not
      // resolved further.
      if (String.IsNullOrEmpty(rawString) || rawString.Contains("/")) {
        rawString = "~" + rawString;
        return rawString;
      }
      // Only slash-free names reach ResolveUrl, through a throwaway Control.
      return new System.Web.UI.Control().ResolveUrl(rawString);
    }
  }
}
